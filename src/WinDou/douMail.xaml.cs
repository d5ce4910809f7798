/*
 * Lists doumail from the api.douban.com inbox and outbox in two bound lists, each backed by an
 * ObservableCollection and filled one page at a time. OnNavigatedTo requests the first page for
 * each list that is still empty. getInbox and getOutbox send a GET with an OAuthHeader
 * Authorization header and hand any reply containing an entry tag to inBoxXML or outBoxXML, which
 * append rows. The Loaded handlers hook each list's scroll bars, so scrolling to the end raises
 * that box's start index by 20 and fetches the next page, one request per box at a time. Tapping a
 * row opens its detail page with the digits of its id.
 */
using Coding4Fun.Phone.Controls;
using Microsoft.Phone.Controls;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Xml.Linq;
using WinDou.Model;
using WinDou.OAuth;

namespace WinDou.WinDou {
    public partial class douMail: PhoneApplicationPage {
        /// <summary>
        /// Page offsets sent as start-index, startIndex for the inbox and outboxStartIndex for the
        /// outbox; the first page starts at 1, and each scroll-to-end adds 20.
        /// </summary>
        private int startIndex = 1;
        private int outboxStartIndex = 1;
        /// <summary>
        /// True while a next page of that box is on its way; its scroll handler does nothing then.
        /// </summary>
        bool loadingInbox;
        bool loadingOutbox;
        /// <summary>
        /// Page size sent as max-results. It is separate from the literal 20 that the scroll
        /// handlers add to the offsets, so changing one means changing the other.
        /// </summary>
        private string maxResults = "20";
        public ObservableCollection<doumailModel> doumailInbox {
            get;
            set;
        }
        public ObservableCollection<doumailModel> doumailOutbox {
            get;
            set;
        }
        /// <summary>
        /// The collections are created and bound before any request, so rows the parsers add later
        /// appear in the lists, and OnNavigatedTo's Items.Count checks see them.
        /// </summary>
        public douMail() {
            InitializeComponent();
            doumailInbox = new ObservableCollection<doumailModel>();
            inBox.ItemsSource = doumailInbox;
            doumailOutbox = new ObservableCollection<doumailModel>();
            outBox.ItemsSource = doumailOutbox;
        }
        protected override void OnNavigatedTo(NavigationEventArgs e) {
            bool isConnect = NetworkInterface.GetIsNetworkAvailable();
            if(isConnect) {
                // Only an empty list is fetched, so coming back from a detail page keeps the
                // loaded rows and paging offsets instead of reloading from the first page.
                if(inBox.Items.Count == 0) {
                    LoadingText.Visibility = Visibility.Visible;
                    progressBar1.Visibility = Visibility.Visible;
                    getInbox();
                }
                if(outBox.Items.Count == 0) {
                    LoadingText1.Visibility = Visibility.Visible;
                    progressBar3.Visibility = Visibility.Visible;
                    getOutbox();
                }
            }
            else {
                // Without a network neither list is fetched and this toast is the only feedback;
                // the "add" handling below still runs.
                ToastPrompt toast = new ToastPrompt();
                toast.Message = "请检查网络";
                toast.Height = 70;
                toast.Opacity = 0.95;
                toast.Background = new SolidColorBrush(Colors.Gray);
                toast.FontSize = 20;
                toast.Show();
            }
            // When arriving with "add" after sending (not when coming back), the two back entries
            // removed are the pages used to write the message, so Back skips past them.
            if(e.NavigationMode == NavigationMode.New && this.NavigationContext.QueryString.ContainsKey("add")) {
                NavigationService.RemoveBackEntry();
                NavigationService.RemoveBackEntry();
                ToastPrompt toast = new ToastPrompt();
                toast.Message = "发送成功";
                toast.Height = 70;
                toast.Opacity = 0.93;
                toast.Background = new SolidColorBrush(Colors.Gray);
                toast.FontSize = 20;
                toast.Show();
            }
        }
        private void getInbox() {
            // OAuthHeader gets the full URL including its query, while the request below is built
            // from base URL, path and parameters. Both must carry the same start-index and
            // max-results values.
            string url = "http://api.douban.com/doumail/inbox?start-index=" + startIndex + "&max-results=" + maxResults;
            OAuthHeader oauth = new OAuthHeader(url, "GET");
            var client = new RestClient();
            client.BaseUrl = new Uri("http://api.douban.com");
            RestRequest request = new RestRequest("/doumail/inbox", Method.GET);
            request.AddHeader("Authorization", oauth.getHeader());
            request.AddParameter("start-index", startIndex);
            request.AddParameter("max-results", maxResults);
            // execute the request
            client.ExecuteAsync(request, response => {
                string XMLfile = response.Content;
                // Only a reply whose text contains the literal <entry> tag is parsed. Anything
                // else just hides the indicators.
                if(XMLfile.IndexOf("<entry>") != -1) {
                    inBoxXML(XMLfile);
                }
                else {
                    LoadingText.Visibility = Visibility.Collapsed;
                    progressBar1.Visibility = Visibility.Collapsed;
                    progressBar2.Visibility = Visibility.Collapsed;
                    // A page past the last one has no entry either; the box is empty only when its
                    // list is.
                    if(doumailInbox.Count == 0)
                        watchedText.Visibility = Visibility.Visible;
                }
                loadingInbox = false;
            });
        }
        private void getOutbox() {
            string url = "http://api.douban.com/doumail/outbox?start-index=" + outboxStartIndex + "&max-results=" + maxResults;
            OAuthHeader oauth = new OAuthHeader(url, "GET");
            var client = new RestClient();
            client.BaseUrl = new Uri("http://api.douban.com");
            RestRequest request = new RestRequest("/doumail/outbox", Method.GET);
            request.AddHeader("Authorization", oauth.getHeader());
            request.AddParameter("start-index", outboxStartIndex);
            request.AddParameter("max-results", maxResults);
            // execute the request
            client.ExecuteAsync(request, response => {
                string XMLfile = response.Content;
                // Same test as the inbox: without a literal <entry> tag the outbox reply is not
                // parsed.
                if(XMLfile.IndexOf("<entry>") != -1) {
                    outBoxXML(XMLfile);
                }
                else {
                    LoadingText1.Visibility = Visibility.Collapsed;
                    progressBar3.Visibility = Visibility.Collapsed;
                    progressBar4.Visibility = Visibility.Collapsed;
                    if(doumailOutbox.Count == 0)
                        watchedText1.Visibility = Visibility.Visible;
                }
                loadingOutbox = false;
            });
        }
        /// <summary>
        /// Appends one doumailModel per Atom entry to doumailInbox, in feed order, after any rows
        /// from earlier pages.
        /// </summary>
        private void inBoxXML(string XMLfile) {
            XDocument DouMail = XDocument.Parse(XMLfile);
            XNamespace atom = "http://www.w3.org/2005/Atom";
            XNamespace db = "http://www.douban.com/xmlns/";
            foreach(XElement item in DouMail.Descendants(atom + "entry")) {
                doumailModel thedoumail = new doumailModel();
                // If an entry has several author elements, the name of the last one is kept.
                foreach(XElement author in item.Descendants(atom + "author"))
                    thedoumail.author = author.Element(atom + "name").Value;
                // unread becomes ">" only when a db:attribute named unread has the text "true";
                // otherwise it stays null.
                foreach(var attributes in item.Descendants(db + "attribute")) {
                    if(attributes.Attribute("name").Value == "unread") {
                        if(attributes.Value == "true") {
                            thedoumail.unread = ">";
                        }
                    }
                }
                thedoumail.title = item.Element(atom + "title").Value;
                thedoumail.id = item.Element(atom + "id").Value;
                string t = "";
                string p = "";
                // published must have at least 16 characters: characters 0–9 give the date part
                // and 11–15 the hour and minute, skipping the separator at index 10.
                string s = item.Element(atom + "published").Value;
                for(int i = 0; i < 10; i++) {
                    t += s[i];
                }
                for(int i = 11; i < 16; i++) {
                    p += s[i];
                }
                thedoumail.published = t + " " + p;
                doumailInbox.Add(thedoumail);
                // Hidden once per added row. progressBar2 is the next-page indicator that the
                // scroll handler shows.
                LoadingText.Visibility = Visibility.Collapsed;
                progressBar1.Visibility = Visibility.Collapsed;
                progressBar2.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Builds outbox rows like inBoxXML, with two differences: the name comes from atom:name
        /// under db:entity instead of atom:author, and unread is never set.
        /// </summary>
        private void outBoxXML(string XMLfile) {
            XDocument DouMail = XDocument.Parse(XMLfile);
            XNamespace atom = "http://www.w3.org/2005/Atom";
            XNamespace db = "http://www.douban.com/xmlns/";
            foreach(XElement item in DouMail.Descendants(atom + "entry")) {
                doumailModel thedoumail = new doumailModel();
                foreach(XElement author in item.Descendants(db + "entity"))
                    thedoumail.author = author.Element(atom + "name").Value;
                thedoumail.id = item.Element(atom + "id").Value;
                thedoumail.title = item.Element(atom + "title").Value;
                string t = "";
                string p = "";
                string s = item.Element(atom + "published").Value;
                for(int i = 0; i < 10; i++) {
                    t += s[i];
                }
                for(int i = 11; i < 16; i++) {
                    p += s[i];
                }
                thedoumail.published = t + " " + p;
                doumailOutbox.Add(thedoumail);
                LoadingText1.Visibility = Visibility.Collapsed;
                progressBar3.Visibility = Visibility.Collapsed;
                progressBar4.Visibility = Visibility.Collapsed;
            }
        }
        private void inBox_Loaded(object sender, RoutedEventArgs e) {
            // Hooks every ScrollBar found in the list's visual tree. Removing the handler before
            // adding it keeps a repeated Loaded from attaching it twice.
            List<ScrollBar> scrollBarList = GetVisualChildCollection<ScrollBar>(inBox);
            foreach(ScrollBar sb in scrollBarList) {
                sb.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(verticalScrollBar_ValueChanged);
                sb.ValueChanged += new RoutedPropertyChangedEventHandler<double>(verticalScrollBar_ValueChanged);
            }
        }
        private void outBox_Loaded(object sender, RoutedEventArgs e) {
            // Same hookup for the outbox, using its own handler so each box pages separately.
            List<ScrollBar> scrollBarList = GetVisualChildCollection<ScrollBar>(outBox);
            foreach(ScrollBar sb in scrollBarList) {
                sb.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(verticalScrollBar_ValueChanged1);
                sb.ValueChanged += new RoutedPropertyChangedEventHandler<double>(verticalScrollBar_ValueChanged1);
            }
        }
        //加载下一页
        void verticalScrollBar_ValueChanged(object sender, RoutedEventArgs e) {
            // Runs for any ScrollBar found in the inbox. GetValue returns object, hence the null
            // checks and casts below.
            ScrollBar scrollBar = (ScrollBar)sender;
            var value = scrollBar.GetValue(RangeBase.ValueProperty);
            var max = scrollBar.GetValue(RangeBase.MaximumProperty);
            if(value != null && max != null) {
                var doubleValue = (double)value;
                // Fires when the scroll value is within 1 of its maximum. Further ValueChanged in
                // that range ask for nothing while the page asked for is on its way.
                var doubleMax = (double)max - 1.0;
                if(doubleValue >= doubleMax && !loadingInbox) {
                    loadingInbox = true;
                    // The offset is advanced before the request is sent. Example: the first page
                    // used start-index 1, the first scroll to the end asks for 21, and the next
                    // for 41.
                    startIndex += 20;
                    getInbox();
                    progressBar2.Visibility = Visibility.Visible;
                }
            }
        }
        //加载下一页
        void verticalScrollBar_ValueChanged1(object sender, RoutedEventArgs e) {
            ScrollBar scrollBar = (ScrollBar)sender;
            var value = scrollBar.GetValue(RangeBase.ValueProperty);
            var max = scrollBar.GetValue(RangeBase.MaximumProperty);
            if(value != null && max != null) {
                var doubleValue = (double)value;
                var doubleMax = (double)max - 1.0;
                // Same paging as the inbox handler, but with outboxStartIndex, loadingOutbox and
                // progressBar4.
                if(doubleValue >= doubleMax && !loadingOutbox) {
                    loadingOutbox = true;
                    outboxStartIndex += 20;
                    getOutbox();
                    progressBar4.Visibility = Visibility.Visible;
                }
            }
        }
        /// <summary>
        /// Returns every element of type T under parent, in depth-first order. The Loaded handlers
        /// call it once the list's visual tree exists.
        /// </summary>
        public static List<T> GetVisualChildCollection<T>(object parent) where T : UIElement {
            List<T> visualCollection = new List<T>();
            GetVisualChildCollection(parent as DependencyObject, visualCollection);
            return visualCollection;
        }

        /// <summary>
        /// 递归收集布局内所有该类型的控件
        /// </summary>
        private static void GetVisualChildCollection<T>(DependencyObject parent, List<T> visualCollection) where T : UIElement {
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for(int i = 0; i < count; i++) {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                // A match is still walked into, so T elements nested inside other T elements are
                // collected too.
                if(child is T) {
                    visualCollection.Add(child as T);
                }
                GetVisualChildCollection(child, visualCollection);
            }
        }
        private void inBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // Setting SelectedIndex back to -1 below raises this event again, and this check makes
            // that second call do nothing. Clearing the selection also lets the same row be tapped
            // again.
            if(inBox.SelectedIndex != -1) {
                string id = doumailInbox[inBox.SelectedIndex].id;
                string doumailID = "";
                // Keeps every digit of the id text in order and drops everything else. For
                // example, "a1/b/23" yields "123".
                foreach(char c in id) {
                    if(c >= '0' && c <= '9') {
                        doumailID += c;
                    }
                }
                NavigationService.Navigate(new Uri("/WinDou/doumailIn.xaml?doumailID=" + doumailID, UriKind.Relative));
                inBox.SelectedIndex = -1;
            }
        }
        private void outBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            if(outBox.SelectedIndex != -1) {
                // Same digit extraction as the inbox, but the row opens doumailOut.
                string id = doumailOutbox[outBox.SelectedIndex].id;
                string doumailID = "";
                foreach(char c in id) {
                    if(c >= '0' && c <= '9') {
                        doumailID += c;
                    }
                }
                NavigationService.Navigate(new Uri("/WinDou/doumailOut.xaml?doumailID=" + doumailID, UriKind.Relative));
                outBox.SelectedIndex = -1;
            }
        }
    }
}
