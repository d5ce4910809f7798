/*
 * Shows the signed-in user's Douban page: a list of the people they follow, loaded twelve at a
 * time, and profile details read from application settings. Arriving with a network and an empty
 * list fetches the first page. Each reply's Atom XML adds one watchModel per entry to the watch
 * collection bound to the list box. Once the list box loads its scroll bars are hooked, and
 * reaching the bottom advances the start index and fetches the next page unless the total is
 * already covered; loadingWatch keeps these bottom-triggered requests to one at a time. Tapping a
 * person opens their detail page, and the buttons open the other pages.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.Xml.Linq;
using RestSharp;
using System.Collections.ObjectModel;
using WinDou.Model;
using WinDou.OAuth;
using System.IO.IsolatedStorage;
using Coding4Fun.Phone.Controls;
using Microsoft.Phone.Shell;


namespace WinDou.WinDou
{
    public partial class myDouban : PhoneApplicationPage
    {
        public ObservableCollection<watchModel> watch { get; set; }
        public ObservableCollection<newsModel> nebNews { get; set; }
        /// <summary>
        /// Sent as max-results; the scroll handler steps the start index by a literal 12, so the
        /// two are kept equal.
        /// </summary>
        private string watchListMaxresults = "12";//关注列表最大显示数
        /// <summary>
        /// 1-based start index of the next page to request; getWatchListXML reads it at call time.
        /// </summary>
        private int watchListStartindex = 1;//起始位置
        /// <summary>
        /// Total follow count from the latest reply's totalResults; it stays 0 until a reply has
        /// been parsed.
        /// </summary>
        private int watchNum = 0;//关注数量    
        /// <summary>
        /// True from a bottom hit's page request until its reply is handled; bottom hits wait.
        /// </summary>
        private bool loadingWatch = false;
        IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;

        public myDouban()
        {
            InitializeComponent();

            watch = new ObservableCollection<watchModel>();
            watchListbox.ItemsSource = watch;
        }

        #region 导航跳转到该页面

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            //获取关注信息            
            bool hasNetwork = NetworkInterface.GetIsNetworkAvailable();
            if (hasNetwork)
            {
                // Only an empty list triggers a load, so coming back to this page does not fetch
                // or append the first page again.
                if (watchListbox.Items.Count == 0)
                {
                    LoadingText.Visibility = Visibility.Visible;
                    progressBar1.Visibility = Visibility.Visible;
                    getWatchListXML();
                }
            }
            else
            {
                ToastPrompt toast = new ToastPrompt
                {
                    Message = "请检查网络",
                    Height = 70,
                    Background = new SolidColorBrush(Colors.Gray),
                    Opacity = .95,
                    FontSize = 20,//字体大小
                };
                toast.Show();
            }
        }

        #endregion      

        #region 处理滚动到下边界的事件

        private void verticalScrollBar_ValueChanged(object sender, RoutedEventArgs e) 
        {
            var scrollBar = (System.Windows.Controls.Primitives.ScrollBar)sender;
            object value = scrollBar.GetValue(System.Windows.Controls.Primitives.RangeBase.ValueProperty);
            object maximum = scrollBar.GetValue(System.Windows.Controls.Primitives.RangeBase.MaximumProperty);
            if (value != null && maximum != null)
            {
                double f = (double)value;
                // Anything within 1 of Maximum counts as reaching the bottom.
                double m = (double)maximum - 1;
                if (f >= m && !loadingWatch)
                {
                    // With 30 followed people, pages start at 1, 13 and 25; at the next bottom hit
                    // 25 + 12 > 30, so no more requests are made.
                    if (watchListStartindex + 12 > watchNum)
                    {
                        ToastPrompt toast = new ToastPrompt
                        {
                            Message = "没有更多关注的人了",
                            Height = 70,
                            Opacity = .95,
                            Background = new SolidColorBrush(Colors.Gray),
                            FontSize = 20,//字体大小
                        };
                        toast.Show();
                        progressBar2.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        // The index moves before the call because getWatchListXML reads the field
                        // for both the request parameters and the header URL.
                        watchListStartindex += 12;
                        loadingWatch = true;
                        getWatchListXML();
                        progressBar2.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        #endregion                    

        #region 豆瓣鸟总和程序的兼容

        private void Pivot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            // Runs on every pivot change and reloads the profile each time; the icon comes from
            // the stored file named from "icon" and the URL's last segment if it exists, else from
            // the web. Each settings key read here must exist, since the settings indexer throws
            // on a missing key.
            var imageCacher = new SingleImageCacher();
            var mine = imageCacher.tryGetImageUrl(settings["UserIcon"] as string, "icon");
            image1.Source = mine;

            uidTextBlock.Text = settings["uid"] as string;
            locationTextBlock.Text = settings["location"] as string;
            contentTextBlock.Text = settings["content"] as string;
            pivotPost.Header = settings["title"] as string;
        } 

        #endregion

        #region 获取关注列表的xml并绑定数据

        private void getWatchListXML()
        {
            //获取关注列表
            string uid = settings["id"] as string;
            // The contacts resource uses the "id" setting, not the "uid" one shown in the profile.
            string resource = "/people/" + uid + "/contacts";

            // The header URL carries the same start-index and max-results values that are added as
            // request parameters below.
            var OAuth = new OAuthHeader("http://api.douban.com" + resource + string.Format("?start-index={0}&max-results={1}", watchListStartindex, watchListMaxresults), "GET");
            var client = new RestClient { BaseUrl = new Uri("http://api.douban.com") };
            var request = new RestRequest(resource, Method.GET);
            request.AddParameter("start-index", watchListStartindex);
            request.AddParameter("max-results", watchListMaxresults);
            request.AddHeader("Authorization", OAuth.getHeader());
            client.ExecuteAsync(request, response =>
            {
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    // A failed reply hides every indicator and clears loadingWatch, so a later
                    // bottom hit can request again.
                    LoadingText.Visibility = Visibility.Collapsed;
                    progressBar1.Visibility = Visibility.Collapsed;
                    progressBar2.Visibility = Visibility.Collapsed;
                    loadingWatch = false;
                    return;
                }
                string watchListresource = response.Content;
                watchListXML(watchListresource, watch);
                // Cleared after the page is appended, which lets the scroll handler start the next
                // page on a later bottom hit.
                loadingWatch = false;

            });
        }

        private void watchListXML(string watchListresource, ObservableCollection<watchModel> watch)
        {
            XDocument doc = XDocument.Parse(watchListresource);
            XNamespace ns = "http://www.w3.org/2005/Atom";
            XNamespace os = "http://a9.com/-/spec/opensearchrss/1.0/";
            XNamespace db = "http://www.douban.com/xmlns/";

            //获取关注总数
            foreach (var feed in doc.Descendants(ns + "feed"))
            {
                string watchnum = feed.Element(os + "totalResults").Value;
                watchNum = Convert.ToInt32(watchnum);
                // A zero total shows NebList in place of the list and hides the first-load
                // indicators.
                if (watchNum == 0)
                {
                    NebList.Visibility = Visibility.Visible;
                    LoadingText.Visibility = Visibility.Collapsed;
                    progressBar1.Visibility = Visibility.Collapsed;
                }
            }

            //获取关注列表
            foreach (var item in doc.Descendants(ns + "entry"))
            {
                var user = new watchModel();

                // If several links have rel icon the last one sets Icon; an entry with none leaves
                // Icon unset.
                foreach (var link in item.Descendants(ns + "link"))
                {
                    if (link.Attribute("rel").Value == "icon")
                    {
                        user.Icon = link.Attribute("href").Value;
                    }
                }
                // An entry lacking a title, id or db:signature element makes Element return null,
                // and reading Value then throws.
                user.Title = item.Element(ns + "title").Value;
                user.ID = item.Element(ns + "id").Value;
                user.Sign = item.Element(db + "signature").Value;

                watch.Add(user);
                // Indicators are hidden for each added entry, so a reply with no entries and a
                // nonzero total leaves them as they were.
                LoadingText.Visibility = Visibility.Collapsed;
                progressBar1.Visibility = Visibility.Collapsed;
                progressBar2.Visibility = Visibility.Collapsed;
            }
        } 
        #endregion

        #region 点击关注列表跳转某个用户的首页

        private void watchListbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //重置地址到某个用户的首页
            if (watchListbox.SelectedIndex != -1)
            {
                // Keeps only the digit characters of the entry's id, in order, so an id ending in
                // "/people/12345" yields "12345"; digits elsewhere in the id are kept too.
                string watchID = watch[watchListbox.SelectedIndex].ID;
                string watchIDvalue = "";                
                foreach (char item in watchID)
                {                    
                    if (item >= '0'
                        && item <= '9')
                    {
                        watchIDvalue += item;
                    }
                }
                this.NavigationService.Navigate(new Uri("/WinDou/UserDetail.xaml?userid=" + watchIDvalue, UriKind.Relative));
                // Resetting the selection raises SelectionChanged again with -1, which the check
                // above ignores, and lets the same person be tapped again.
                watchListbox.SelectedIndex = -1;
            }
        } 
        #endregion

        #region 查找子元素并监听滚动条

        /// <summary>
        /// Returns every descendant of type T in depth-first order; the parent itself is not
        /// tested.
        /// </summary>
        public static List<T> GetVisualChildCollection<T>(object parent) where T : UIElement
        {
            List<T> visualCollection = new List<T>();
            GetVisualChildCollection<T>(parent as DependencyObject, visualCollection);
            return visualCollection;
        }

        /// <summary>
        /// 递归收集布局内所有该类型的控件
        /// </summary>
        private static void GetVisualChildCollection<T>(DependencyObject parent, List<T> visualCollection) where T : UIElement
        {
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T)
                {
                    visualCollection.Add(child as T);
                }
                // Recursion also goes into children that matched, so matches nested inside other
                // matches are collected.
                GetVisualChildCollection(child, visualCollection);
            }
        }

        private void watchListbox_Loaded(object sender, RoutedEventArgs e)
        {
            // Every scroll bar found inside the list box gets the handler, whatever its
            // orientation.
            List<System.Windows.Controls.Primitives.ScrollBar> scrollBars = GetVisualChildCollection<System.Windows.Controls.Primitives.ScrollBar>(watchListbox);
            foreach (System.Windows.Controls.Primitives.ScrollBar scrollBar in scrollBars)
            {
                // Removing before adding keeps a single subscription per scroll bar when Loaded
                // fires more than once.
                scrollBar.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(verticalScrollBar_ValueChanged);
                scrollBar.ValueChanged += new RoutedPropertyChangedEventHandler<double>(verticalScrollBar_ValueChanged);
            }
        }

        #endregion

        #region 进入各个过渡页面，我的豆瓣、写广播、写豆邮、写日记
        /// <summary>
        /// Each of these buttons only navigates to its page; nothing from this page is passed
        /// along.
        /// </summary>
        private void isayButton_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/WinDou/ISay.xaml", UriKind.Relative));
        }

        private void myNoteButton_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/WinDou/diaryPage.xaml", UriKind.Relative));
        }

        private void mailButton_Click(object sender, RoutedEventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/WinDou/douMail.xaml", UriKind.Relative));
        } 
        #endregion
    }
}
