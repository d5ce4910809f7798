/*
 * Shows one user's profile and the paged list of people that user follows. OnNavigatedTo reads
 * userid from the query string and starts two async GET requests against the Douban API.
 * getuserXML's reply is parsed by userXML into the text blocks and avatar. getWatchListXML's reply
 * is parsed by watchListXML into watchModel items appended to the bound watch collection. When a
 * hooked scroll bar reaches its bottom, the next page of 12 is requested, gated by loadingWatch
 * and bounded by watchNum. The gProgress overlay shown at start is hidden after a contacts page is
 * parsed or when either request fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Xml.Linq;
using System.ComponentModel;
using WinDou.Model;
using System.Collections.ObjectModel;
using System.IO.IsolatedStorage;
using RestSharp;
using WinDou.OAuth;
using Coding4Fun.Phone.Controls;
using System.Windows.Media.Imaging;
using WinDou.userControl;
using HtmlAgilityPack;

namespace WinDou.WinDou
{
    public partial class UserDetail : PhoneApplicationPage
    {
        /// <summary>
        /// Bound once to watchListbox in Init; pages are only appended, never cleared, so its item
        /// count also tells OnNavigatedTo whether data is already loaded.
        /// </summary>
        public ObservableCollection<watchModel> watch { get; set; }
        /// <summary>
        /// Filled by userXML and passed to the doumail page; it stays empty until the profile reply
        /// has been parsed.
        /// </summary>
        public string uri ="";
        /// <summary>
        /// Original avatar address from the profile's icon link, passed unchanged to the doumail
        /// page.
        /// </summary>
        public string icon = "";
        /// <summary>
        /// Set from the query string in OnNavigatedTo; every request and the movie buttons build
        /// their paths from it.
        /// </summary>
        string userid = "";

        /// <summary>
        /// Shared overlay: shown in OnNavigatedTo, hidden by response handlers and on back press.
        /// </summary>
        UCProgress gProgress = null;

        /// <summary>
        /// Sent as max-results; the scroll handler's fixed step of 12 must stay equal to it.
        /// </summary>
        string watchListMaxresults = "12";
        /// <summary>
        /// One-based start-index of the most recently requested page.
        /// </summary>
        int watchListStartindex = 1;
        /// <summary>
        /// Total followed count taken from opensearch totalResults; paging stops once the next
        /// start index would pass it.
        /// </summary>
        int watchNum = 0;
        /// <summary>
        /// True from a bottom hit's page request until its reply is handled; bottom hits wait.
        /// </summary>
        bool loadingWatch = false;

        public UserDetail()
        {
            InitializeComponent();
            Init();
        }

        void Init()
        {
            // Runs in the constructor, so the collection and overlay exist before OnNavigatedTo or
            // any response handler uses them.
            gProgress = new UCProgress();
            watch = new ObservableCollection<watchModel>();
            watchListbox.ItemsSource = watch;
        }
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            // The profile and the first page of contacts are requested in parallel; either
            // response may arrive first. Coming back keeps what was loaded.
            if (watchListbox.Items.Count != 0)
            {
                // Without this early return, the first page would be appended a second time to the
                // existing items.
                return;
            }
            gProgress.ShowProgress();
            // The dictionary indexer throws if the navigation URI has no userid parameter.
            userid = this.NavigationContext.QueryString["userid"];
            getuserXML();

            LoadingText.Visibility = Visibility.Visible;
            progressBar1.Visibility = Visibility.Visible;
            getWatchListXML();
        }
        void getuserXML()
        {
            string url = "/people/" + userid;
            var client = new RestClient("http://api.douban.com");

            var request = new RestRequest(url, Method.GET);

            client.ExecuteAsync(request, response =>
            {
                // On a failed profile request only the overlay is hidden; the profile fields keep
                // their XAML defaults.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    gProgress.HideProgress();
                    return;
                }
                string info = response.Content;

                userXML(info);

            });
        }
        void userXML(string XMLfile)
        {
            // Parse throws if the body is not well-formed XML.
            var xmldoc = XDocument.Parse(XMLfile);
            XNamespace xmlns = "http://www.douban.com/xmlns/";
            XNamespace ns = "http://www.w3.org/2005/Atom";


            foreach (var collection in xmldoc.Descendants(ns + "link"))
            {
                if (collection.Attribute("rel").Value == "icon")
                {
                    icon = collection.Attribute("href").Value;
                    string url = collection.Attribute("href").Value;

                    // Inserts the letter l at character index 29 of the icon address, so an
                    // address of 40 characters becomes 41; addresses shorter than 29 characters
                    // make Substring throw.
                    string largeUrl = url.Substring(0, 29) + "l"+ url.Substring(29);
                    image1.Source = new BitmapImage(new Uri(largeUrl, UriKind.Absolute));
                }

            }
            // Descendants searches the whole document, so for title, content, location, uid and
            // uri the last matching element in document order wins.
            foreach (var collection in xmldoc.Descendants(ns + "title"))
            {
                name11.Text = collection.Value;
            }
            foreach (var collection in xmldoc.Descendants(ns + "content"))
            {
                contentTextBlock.Text = collection.Value;
            }
            foreach (var collection in xmldoc.Descendants(xmlns + "location"))
            {
                locationTextBlock.Text = collection.Value;
            }
            foreach (var collection in xmldoc.Descendants(xmlns + "uid"))
            {
                uidTextBlock.Text = collection.Value;
            }
            foreach (var collection in xmldoc.Descendants(ns + "uri"))
            {
                uri = collection.Value;
            }
        }

        void getWatchListXML()
        {

            string url = "/people/" + userid + "/contacts";
            var client = new RestClient("http://api.douban.com");
            var request = new RestRequest(url, Method.GET);
            // For a GET request RestSharp adds these parameters to the query string.
            request.AddParameter("start-index", watchListStartindex);
            request.AddParameter("max-results", watchListMaxresults);
            client.ExecuteAsync(request, response =>
            {
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    gProgress.HideProgress();
                    LoadingText.Visibility = Visibility.Collapsed;
                    progressBar1.Visibility = Visibility.Collapsed;
                    progressBar2.Visibility = Visibility.Collapsed;
                    // Clearing the flag on failure lets a later bottom hit issue a new request.
                    loadingWatch = false;
                    return;
                }
                string watchlistinfo = response.Content;
                watchListXML(watchlistinfo, watch);
                // Cleared only after parsing, so bottom hits during the request and the parse are
                // ignored.
                loadingWatch = false;
            });
        }

        void watchListXML(string watchListresource, ObservableCollection<watchModel> watch)
        {
            var xmldoc = XDocument.Parse(watchListresource);
            XNamespace ns = "http://www.w3.org/2005/Atom";
            XNamespace os = "http://a9.com/-/spec/opensearchrss/1.0/";
            XNamespace db = "http://www.douban.com/xmlns/";

            foreach (var collection in xmldoc.Descendants(ns + "feed"))
            {
                // Convert.ToInt32 throws if totalResults is missing text or not a number; a
                // missing element makes .Value throw.
                string watchNumTemp = collection.Element(os + "totalResults").Value;
                watchNum = Convert.ToInt32(watchNumTemp);
                // An empty list shows the NebList panel instead of leaving the loading text
                // visible.
                if (watchNum == 0)
                {
                    NebList.Visibility = Visibility.Visible;
                    LoadingText.Visibility = Visibility.Collapsed;
                    progressBar1.Visibility = Visibility.Collapsed;
                }
            }

            // Element(...).Value throws if an entry lacks a title, id or signature element.
            foreach (var collection in xmldoc.Descendants(ns + "entry"))
            {
                watchModel watchmodel = new watchModel();
                foreach (var link in collection.Descendants(ns + "link"))
                {
                    // If no icon link exists, Icon keeps watchModel's default value.
                    if (link.Attribute("rel").Value == "icon")
                    {
                        watchmodel.Icon = link.Attribute("href").Value;

                    }
                }
                watchmodel.Title = collection.Element(ns + "title").Value;
                
                watchmodel.ID = collection.Element(ns + "id").Value;
                
                watchmodel.Sign = collection.Element(db + "signature").Value;
                watch.Add(watchmodel);
                // Loading indicators are hidden inside the loop, so only a page with at least one
                // entry hides them here.
                LoadingText.Visibility = Visibility.Collapsed;
                progressBar1.Visibility = Visibility.Collapsed;
                progressBar2.Visibility = Visibility.Collapsed;
            }
            // Hidden even for an empty page, after all entries have been added.
            gProgress.HideProgress();
        }

       
        private void watchListbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Setting SelectedIndex back to -1 below raises this handler again; the guard makes
            // that second call do nothing.
            if (watchListbox.SelectedIndex != -1)
            {
                string entryID = watch[watchListbox.SelectedIndex].ID;
            
                string watchid = "";

                // Keeps only the digit characters of the entry id in order, so an id of "ab12c3"
                // yields "123".
                for (int i = 0; i < entryID.Length; i++)
                {
                    if (Convert.ToChar(entryID.Substring(i, 1)) >= '0' &&
                     Convert.ToChar(entryID.Substring(i, 1)) <= '9')
                    {
                        watchid += entryID.Substring(i, 1);
                    }

                }

                // Opens a new instance of this page for the chosen contact, whose list starts
                // empty and loads its own data.
                NavigationService.Navigate(new Uri("/WinDou/UserDetail.xaml?userid=" + watchid, UriKind.Relative));
                // Clearing the selection lets the same contact be tapped again later.
                watchListbox.SelectedIndex = -1;
            }
        }

       
        private void watchListbox_Loaded(object sender, RoutedEventArgs e)
        {
            List<ScrollBar> verticalScrollbarList = GetVisualChildCollection<ScrollBar>(watchListbox);
            foreach (ScrollBar verticalScrollbar in verticalScrollbarList)
            {
                // Removing before adding keeps the handler attached once even if Loaded fires
                // several times.
                verticalScrollbar.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(verticalScrollBar_ValueChanged);
                verticalScrollbar.ValueChanged += new RoutedPropertyChangedEventHandler<double>(verticalScrollBar_ValueChanged);
            }
        }

        public static List<T> GetVisualChildCollection<T>(object parent) where T : UIElement
        {
            List<T> visualCollection = new List<T>();

            GetVisualChildCollection(parent as DependencyObject, visualCollection);
            return visualCollection;
        }

        /// <summary>
        /// 递归收集布局内所有该类型的控件
        /// </summary>
        private static void GetVisualChildCollection<T>(DependencyObject parent, List<T> visualCollection) where T : UIElement
        {
            // Depth-first walk that keeps descending below matches, so nested scroll bars are
            // collected too.
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T)
                {
                    visualCollection.Add(child as T);
                }
                GetVisualChildCollection(child, visualCollection);
            }
        }

        private void verticalScrollBar_ValueChanged(object sender, RoutedEventArgs e)
        {

            ScrollBar scrollbar = (ScrollBar)sender;
            // GetValue returns object, hence the null checks and casts below.
            var value = scrollbar.GetValue(RangeBase.ValueProperty);
            var max = scrollbar.GetValue(RangeBase.MaximumProperty);
            if (value != null && max != null)
            {
                double scrollBarValue = (double)value;
                // The bottom is reached when Value is within 1 of Maximum, e.g. Maximum 500
                // triggers at 499 or more.
                double scrollBarMaxValue = (double)max - 1;

                // ValueChanged fires repeatedly while scrolling; the flag keeps one page request
                // outstanding at a time.
                if (scrollBarValue >= scrollBarMaxValue && !loadingWatch)
                {

                    // For example, with 30 followed, the indexes 1, 13 and 25 are fetched; the
                    // next bottom hit shows the toast.
                    if ((watchListStartindex + 12 > watchNum))
                    {
                        // This branch leaves the start index unchanged, so every further bottom
                        // hit shows the toast again.
                        ToastPrompt toast = new ToastPrompt();
                        toast.Message = "没有更多关注的人了";
                        toast.Height = 70;
                        toast.Opacity = 0.95;
                        toast.Background = new SolidColorBrush(Colors.Gray);
                        toast.FontSize = 20;
                        toast.Show();
                        progressBar2.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        // Advanced before the call because getWatchListXML reads the field when
                        // building the request.
                        watchListStartindex = watchListStartindex + 12;
                        loadingWatch = true;
                        getWatchListXML();
                        
                        progressBar2.Visibility = Visibility.Visible;
                    }

                }
            }
        }

        // 发豆邮
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
            // Login state is judged only by whether an accessToken key is stored in the settings.
            if (!settings.Contains("accessToken"))
            {
                ToastPrompt toast = new ToastPrompt();
                toast.Message = "请先登录";
                toast.Height = 70;
                toast.Background = new SolidColorBrush(Colors.Gray);
                toast.Opacity = 0.93;
                toast.FontSize = 20;
                toast.Show();
            }
            else
            {
                // The uri and icon are the site's own addresses; the name may hold & = # and is escaped.
                NavigationService.Navigate(new Uri("/WinDou/doumailSend.xaml?uri=" + uri + "&name=" + Uri.EscapeDataString(name11.Text) + "&icon=" + icon, UriKind.Relative));
            }
        }


        

        private void watchedButton_Click(object sender, RoutedEventArgs e)
        {
            // The three movie buttons differ only in pivotID (0, 1 or 2); each passes this page's
            // userid and othersmovie=1.
            NavigationService.Navigate(new Uri("/WinDou/MoviePage.xaml?userID=" + userid + "&pivotID=0"+ "&othersmovie=1" , UriKind.Relative));
        }

        private void wishButton_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/WinDou/MoviePage.xaml?userID=" + userid + "&pivotID=1" + "&othersmovie=1", UriKind.Relative));
        }

        private void watchingButton_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/WinDou/MoviePage.xaml?userID=" + userid + "&pivotID=2" + "&othersmovie=1", UriKind.Relative));
        }



        private void PhoneApplicationPage_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Hides the overlay only when its progress value equals 1; the back navigation itself
            // is not cancelled.
            if (gProgress.progressBar1.Value == 1)
            {
                //隐藏progress
                gProgress.HideProgress();
            }
        }

    }
}
