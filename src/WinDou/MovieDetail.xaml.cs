/*
 * Shows one movie's details, the signed-in user's collection entry for it, and a paged list of
 * reviews, all fetched from api.douban.com as Atom XML through RestSharp. On first arrival
 * OnNavigatedTo starts the detail and first reviews requests, plus the collection request when the
 * query carries a collectionID. Each asynchronous callback parses its XML straight into the page
 * controls. The collection parse also keeps status, tags, summary and rating in the tran fields so
 * change_Click can forward them to addCollection.xaml. Reviews are appended to the bound reviews
 * collection, and reaching the list's bottom requests the next 12 using Startindex, totalResults
 * and the loadingReviews flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using System.Xml.Linq;
using WinDou.Model;
using WinDou.OAuth;
using RestSharp;
using System.Collections.ObjectModel;
using System.Windows.Controls.Primitives;
using WinDou.userControl;
using System.IO.IsolatedStorage;
using Coding4Fun.Phone.Controls;

namespace WinDou.WinDou
{
    public partial class MovieDetail : PhoneApplicationPage
    {
        /// <summary>
        /// Bound as the ItemsSource of reviewsListBox in OnNavigatedTo. reviewsXML appends each
        /// page here, and reviewsListBox_SelectionChanged reads items back by the list's selected
        /// index, so both rely on the same order.
        /// </summary>
        public ObservableCollection<reviewsModel> reviews
        {
            get;
            set;
        }
        /// <summary>
        /// Values read from the user's collection entry by collectionXML, kept only to be passed on
        /// by change_Click. Status is coded "1" for watched, "2" for wish and "3" for watching, the
        /// same codes the watched and want buttons send.
        /// </summary>
        string tranStatus = "";
        string tranTags = "";
        string tranContent = "";
        string tranRate = "";
        string movieID = "";
        /// <summary>
        /// Empty means no known collection entry. It is filled from the query string or from the
        /// collection link found in MovieXML, then used by getCollection and change_Click.
        /// </summary>
        string collectionID = "";
        /// <summary>
        /// Page size sent as max-results. The scroll handler advances Startindex by a literal 12,
        /// so the two values must change together.
        /// </summary>
        string Maxresults = "12";
        /// <summary>
        /// 1-based start-index of the most recently requested reviews page.
        /// </summary>
        int Startindex = 1;
        /// <summary>
        /// Total review count reported by the last reviews feed, compared with Startindex to stop
        /// paging. It stays 0 until the first page arrives.
        /// </summary>
        int totalResults = 0;
        /// <summary>
        /// True from a next-page request until its response comes back, whether it succeeded or
        /// failed. While set, the scroll handler sends no further request.
        /// </summary>
        bool loadingReviews;
        /// <summary>
        /// Progress overlay shown on first arrival and hidden by the movie detail callback, or by
        /// the Back key handler.
        /// </summary>
        UCProgress gProgress = null;
        /// <summary>
        /// Only the "accessToken" key is checked here, to decide whether the detail request is
        /// signed and whether adding to a collection is allowed.
        /// </summary>
        IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
        public MovieDetail()
        {
            // The reviews collection and the overlay are created here so OnNavigatedTo can use
            // both before any request returns.
            InitializeComponent();
            reviews = new ObservableCollection<reviewsModel>();
            gProgress = new UCProgress();          
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {          
            // An empty title means the detail has not loaded yet, so returning to this page with
            // Back does not refetch anything. If the detail request failed, the title stays empty
            // and the next arrival repeats every request.
            if (theMovie.Text == "")
            {
                gProgress.ShowProgress();
                // Both movieID and collectionID must be present in the query, since reading a
                // missing key from QueryString throws. An empty collectionID is allowed.
                movieID = NavigationContext.QueryString["movieID"];
                if (NavigationContext.QueryString["collectionID"] != "")
                {
                    // With a known collection entry, the want and watched buttons keep whatever
                    // visibility the page markup gives them.
                    collectionID = NavigationContext.QueryString["collectionID"];
                    getCollection();
                }
                else if (NavigationContext.QueryString["collectionID"] == "")
                {
                    // Without an entry the user can add the movie. MovieXML may still find a
                    // collection link and hide these buttons again.
                    wantButton.Visibility = System.Windows.Visibility.Visible;
                    watchedButton.Visibility = System.Windows.Visibility.Visible;
                }
                
                // The requests run concurrently. Only the detail request hides the progress
                // overlay, on both success and failure; the reviews and collection requests never
                // touch it.
                getMovieDetail();
                getReviews();               
                reviewsListBox.ItemsSource = reviews;
            }
            // When "add" is present, the two entries before this page are dropped on arrival, so
            // Back skips them; coming back to this page drops nothing more.
            if (e.NavigationMode == System.Windows.Navigation.NavigationMode.New && NavigationContext.QueryString.ContainsKey("add"))
            {
                NavigationService.RemoveBackEntry();
                NavigationService.RemoveBackEntry();
            }
        }
       
        private void getCollection()
        {
            // The OAuth header is built over the full absolute URL and method, which must match
            // the request assembled from BaseUrl and the relative path below. Unlike
            // getMovieDetail, this header is sent every time.
            OAuthHeader oauth = new OAuthHeader("http://api.douban.com/collection/" + collectionID, "GET");
            RestSharp.RestClient client = new RestSharp.RestClient();
            client.BaseUrl = new Uri("http://api.douban.com");
            var request = new RestRequest("/collection/" + collectionID, Method.GET);
            request.AddHeader("Authorization", oauth.getHeader());


            client.ExecuteAsync(request, response =>
            {
                // A failed request leaves the collection controls unchanged and shows no message.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    return;
                }
                string content = response.Content;
                collectionXML(content);

            });
        }
       
        private void collectionXML(string XMLfile)
        {
            // This throws when the response body is empty or not XML. A failed request does not
            // get here.
            XDocument xdoc = XDocument.Parse(XMLfile);
            XNamespace aw = "http://www.w3.org/2005/Atom";
            XNamespace db = "http://www.douban.com/xmlns/";
            XNamespace gd = "http://schemas.google.com/g/2005";

            // Each Atom entry is applied to the page controls in turn. With several entries the
            // later one wins for status and summary, while tags accumulate.
            foreach (XElement innerData in xdoc.Descendants(aw + "entry"))
            {
                if (innerData.Element(aw + "summary") != null)
                {
                    summary1.Text = innerData.Element(aw + "summary").Value;
                    tranContent = innerData.Element(aw + "summary").Value;
                }
                // Only the three listed statuses set ifMark, show the change button and set
                // tranStatus. Any other value leaves them as they were.
                string status = innerData.Element(db + "status").Value;
                if (status == "watched")
                {
                    ifMark.Text = "我看过这部电影";
                    change.Visibility = System.Windows.Visibility.Visible;
                    tranStatus = "1";
                }
                else if (status == "wish")
                {
                    ifMark.Text = "我想看这部电影";
                    change.Visibility = System.Windows.Visibility.Visible;
                    tranStatus = "2";
                }                 
                else if (status == "watching")
                {
                    ifMark.Text = "我在看这部电影";
                    change.Visibility = System.Windows.Visibility.Visible;
                    tranStatus = "3";
                }
                // Ratings "1" to "5" become a five-star string, so value "3" gives "★★★☆☆" and
                // tranRate "3". Any other value still shows the rating labels but leaves the star
                // text unchanged.
                foreach (XElement innerRating in innerData.Descendants(gd + "rating"))
                {
                    rate1TextBlock.Visibility = System.Windows.Visibility.Visible;
                    rateTextBlock.Visibility = System.Windows.Visibility.Visible;
                    string rat = innerRating.Attribute("value").Value;
                    if (rat == "1")
                    {
                        rating.Text = "★☆☆☆☆";
                        tranRate = "1";
                    }
                    else if (rat == "2")
                    {
                        rating.Text = "★★☆☆☆";
                        tranRate = "2";
                    }
                    else if (rat == "3")
                    {
                        rating.Text = "★★★☆☆";
                        tranRate = "3";
                    }
                    else if (rat == "4")
                    {
                        rating.Text = "★★★★☆";
                        tranRate = "4";
                    }
                    else if (rat == "5")
                    {
                        rating.Text = "★★★★★";
                        tranRate = "5";
                    }
                }
                // Each tag name is appended after a space, so tags "a" and "b" give " a b".
                // tranTags keeps that leading space when it is forwarded.
                foreach (XElement innerTag in innerData.Descendants(db + "tag"))
                {
                    biaoqian.Visibility = System.Windows.Visibility.Visible;
                    tags.Text = tags.Text + " " + innerTag.Attribute("name").Value;
                    tranTags = tranTags + " " + innerTag.Attribute("name").Value;
                }
            }
        }
        

        private void getMovieDetail()
        {
            OAuthHeader oauth = new OAuthHeader("http://api.douban.com/movie/subject/" + movieID, "GET");
            RestSharp.RestClient client = new RestSharp.RestClient();
            client.BaseUrl = new Uri("http://api.douban.com");
            var request = new RestRequest("/movie/subject/" + movieID, Method.GET);
            //根据有无access_token判断是否需要验证  
            if (settings.Contains("accessToken"))
            {
                request.AddHeader("Authorization", oauth.getHeader());
            }
            client.ExecuteAsync(request, response =>
            {
                // On failure only the progress overlay is hidden. On success MovieXML hides it
                // after filling the page.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    gProgress.HideProgress();
                    return;
                }
                string content = response.Content;                
                MovieXML(content);

            });
        }
        private void MovieXML(string XMLfile)
        {
            XDocument xdoc = XDocument.Parse(XMLfile);
            XNamespace aw = "http://www.w3.org/2005/Atom";
            XNamespace db = "http://www.douban.com/xmlns/";
            XNamespace gd = "http://schemas.google.com/g/2005";

            foreach (XElement innerData in xdoc.Descendants(aw + "entry"))
            {
                theMovie.Text = innerData.Element(aw + "title").Value;               
                if (innerData.Element(aw + "summary") != null)
                {
                    summary.Text = innerData.Element(aw + "summary").Value;
                }
                // This search runs over every link in the whole document, not just this entry, and
                // the last link with rel "image" sets the poster.
                foreach (XElement innerImg in xdoc.Descendants(aw + "link"))
                {
                    if (innerImg.Attribute("rel").Value == "image")
                    {
                        string Image = innerImg.Attribute("href").Value;
                        image1.Source = new BitmapImage(new Uri(Image, UriKind.Absolute));
                    }

                }
                // Runs only when no collection ID came with the navigation. In that case the
                // movie's own collection link, if present, reveals the user's entry.
                if (collectionID == "")
                {
                    foreach (XElement innerLink in xdoc.Descendants(aw + "link"))
                    {
                        if (innerLink.Attribute("rel").Value == "collection")
                        {                            
                            string str = innerLink.Attribute("href").Value;
                            for (int i = 0; i < str.Length; i++)
                            {
                                if (Convert.ToChar(str.Substring(i, 1)) >= '0' && Convert.ToChar(str.Substring(i, 1)) <= '9')
                                {
                                    collectionID += str.Substring(i, 1);
                                }
                            }
                            // Once an entry is found, the add buttons are hidden and the entry is
                            // fetched as if its ID had come with the navigation.
                            wantButton.Visibility = System.Windows.Visibility.Collapsed;
                            watchedButton.Visibility = System.Windows.Visibility.Collapsed;
                            getCollection();
                        }

                    }
                    
                }
                // Each known attribute name appends its value plus "/" to its text block and makes
                // the block visible. Two directors "A" and "B" add "A/B/" after the block's
                // existing text. Unknown names are ignored.
                foreach (XElement innerAttribute in innerData.Descendants(db + "attribute"))
                {
                    if (innerAttribute.Attribute("name").Value == "director")
                    {
                        dirTextBlock.Visibility = System.Windows.Visibility.Visible;
                        dirTextBlock.Text = dirTextBlock.Text + innerAttribute.Value + "/";
                    }
                    if (innerAttribute.Attribute("name").Value == "writer")
                    {
                        writerTextBlock.Visibility = System.Windows.Visibility.Visible;
                        writerTextBlock.Text = writerTextBlock.Text + innerAttribute.Value + "/";
                    }
                    if (innerAttribute.Attribute("name").Value == "cast")
                    {
                        castTextBlock.Visibility = System.Windows.Visibility.Visible;
                        castTextBlock.Text = castTextBlock.Text + innerAttribute.Value + "/";
                    }

                    if (innerAttribute.Attribute("name").Value == "country")
                    {
                        countryTextBlock.Visibility = System.Windows.Visibility.Visible;
                        countryTextBlock.Text = countryTextBlock.Text + innerAttribute.Value + "/";
                    }

                    if (innerAttribute.Attribute("name").Value == "language")
                    {
                        lanTextBlock.Visibility = System.Windows.Visibility.Visible;
                        lanTextBlock.Text = lanTextBlock.Text + innerAttribute.Value + "/";
                    }

                    if (innerAttribute.Attribute("name").Value == "pubdate")
                    {
                        pubTextBlock.Visibility = System.Windows.Visibility.Visible;
                        pubTextBlock.Text = pubTextBlock.Text + innerAttribute.Value + "/";
                    }

                    if (innerAttribute.Attribute("name").Value == "aka")
                    {
                        akaTextBlock.Visibility = System.Windows.Visibility.Visible;
                        akaTextBlock.Text = akaTextBlock.Text + innerAttribute.Value + "/";
                    }

                    if (innerAttribute.Attribute("name").Value == "movie_type")
                    {
                        typeTextBlock.Visibility = System.Windows.Visibility.Visible;
                        typeTextBlock.Text = typeTextBlock.Text + innerAttribute.Value + "/";
                    }
                    if (innerAttribute.Attribute("name").Value == "movie_duration")
                    {
                        durTextBlock.Visibility = System.Windows.Visibility.Visible;
                        durTextBlock.Text = durTextBlock.Text + innerAttribute.Value + "/";
                    }
                }

                // Unlike collectionXML, this shows the average rating exactly as given, with no
                // conversion to stars.
                foreach (XElement innerRating in innerData.Descendants(gd + "rating"))
                {
                    rateTextBlock.Text = innerRating.Attribute("average").Value;
                    rate1TextBlock.Visibility = System.Windows.Visibility.Visible;
                    rateTextBlock.Visibility = System.Windows.Visibility.Visible;
                }
            }
            // Runs once after all entries are processed, including when the feed had none.
            gProgress.HideProgress();
        }
        private void getReviews()
        {
            string URI = "/movie/subject/" + movieID + "/reviews";
            RestSharp.RestClient client = new RestSharp.RestClient();
            client.BaseUrl = new Uri("http://api.douban.com");
            var request = new RestRequest(URI, Method.GET);
            // Both values go out as query parameters, and no Authorization header is added to this
            // request.
            request.AddParameter("start-index", Startindex);
            request.AddParameter("max-results", Maxresults);
            //无验证
            client.ExecuteAsync(request, response =>
            {
                // Both the failure and success paths clear progressBar2 and loadingReviews, so the
                // list can request another page later.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    progressBar2.Visibility = System.Windows.Visibility.Collapsed;
                    loadingReviews = false;
                    return;
                }
                string content = response.Content;
                reviewsXML(content, reviews);
                progressBar2.Visibility = System.Windows.Visibility.Collapsed;
                loadingReviews = false;

            });
        }
        
        /// <summary>
        /// The reviews parameter hides the property of the same name; the only caller passes the
        /// property itself.
        /// </summary>
        private void reviewsXML(string reviewsResource, ObservableCollection<reviewsModel> reviews)
        {
            XDocument xdoc = XDocument.Parse(reviewsResource);
            XNamespace aw = "http://www.w3.org/2005/Atom";
            XNamespace os = "http://a9.com/-/spec/opensearchrss/1.0/";
            XNamespace db = "http://www.douban.com/xmlns/";
            XNamespace gd = "http://schemas.google.com/g/2005";

            foreach (XElement innerData in xdoc.Descendants(aw + "feed"))
            {
                // Convert.ToInt32 throws on a non-numeric count, so a malformed feed stops before
                // any review is added.
                string total = innerData.Element(os + "totalResults").Value;
                totalResults = Convert.ToInt32(total);
            }
            foreach (XElement innerData in xdoc.Descendants(aw + "entry"))
            {
                reviewsModel reviewsmodel = new reviewsModel();
                // The icon comes from the whole entry's links, not only those inside author, and
                // the last rel "icon" link is kept. The author name is taken from each author
                // element, so the last one wins.
                foreach (XElement innerData1 in innerData.Descendants(aw + "author"))
                {
                    foreach (XElement innerImg in innerData.Descendants(aw + "link"))
                    {
                        if (innerImg.Attribute("rel").Value == "icon")
                        {
                            reviewsmodel.icon = innerImg.Attribute("href").Value;
                        }
                    }                     
                    reviewsmodel.author = innerData1.Element(aw + "name").Value;
                }
                // Uses the same 1-to-5 star mapping as collectionXML, but any other value clears
                // the rating to an empty string. With no rating element, the field keeps its
                // default.
                foreach (XElement innerData2 in innerData.Descendants(gd + "rating"))
                {
                    string rating = innerData2.Attribute("value").Value;
                    if (rating == "1")
                    {
                        reviewsmodel.rating = "★☆☆☆☆";
                    }
                    else if (rating=="2")
                    {
                        reviewsmodel.rating = "★★☆☆☆";
                    }
                    else if (rating=="3")
                    {
                        reviewsmodel.rating = "★★★☆☆";
                    }
                    else if (rating=="4")
                    {
                        reviewsmodel.rating = "★★★★☆";
                    }
                    else if (rating=="5")
                    {
                        reviewsmodel.rating = "★★★★★";
                    }
                    else
                    {
                        reviewsmodel.rating = "";
                    }
                }
                foreach (XElement innerData3 in innerData.Descendants(aw + "link"))
                {
                    // The self link's href is kept whole here; reviewsListBox_SelectionChanged
                    // later reduces it to its digits.
                    if (innerData3.Attribute("rel").Value == "self")
                    {
                        reviewsmodel.reviewID = innerData3.Attribute("href").Value;
                    }
                }
                reviewsmodel.title = innerData.Element(aw + "title").Value;
                reviewsmodel.summary = innerData.Element(aw + "summary").Value;
                // Adding to the bound collection makes the item appear in the list straight away.
                reviews.Add(reviewsmodel);
            }
        }

        private void reviewsListBox_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {           
            // The ListBox's ScrollBars exist only after its template loads, so they are looked up
            // here. The handler is attached to every ScrollBar found, horizontal ones included,
            // and detached first, because Loaded comes again on each return to this page.
            List<ScrollBar> scrollbars = GetVisualChildCollection<ScrollBar>(reviewsListBox);        
            
            foreach (ScrollBar sb in scrollbars)
            {
                sb.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(verticalScrollBar_ValueChanged);
                sb.ValueChanged += new RoutedPropertyChangedEventHandler<double>(verticalScrollBar_ValueChanged);
            }


        }
        /// <summary>

        /// 搜索布局内的控件

        /// </summary>

        /// <typeparam 控件类型="T"></typeparam>

        /// <param 控件="parent"></param>

        public static List<T> GetVisualChildCollection<T>(object parent) where T : UIElement
        {
            // Each call returns a new list. A parent that is not a DependencyObject is passed on
            // as null by the as cast.
            List<T> visualCollection = new List<T>();
            GetVisualChildCollection<T>(parent as DependencyObject, visualCollection);
            return visualCollection;
        }

        /// <summary>
        /// 递归收集布局内所有该类型的控件
        /// </summary>
        private static void GetVisualChildCollection<T>(DependencyObject parent, List<T> visualCollection) where T : UIElement
        {
            // Searches depth-first, pre-order: a match is added before its own children are
            // searched, so nested matches are collected as well.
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

        /// <summary>
        /// The parameter type is RoutedEventArgs, which lets this method bind to
        /// RoutedPropertyChangedEventHandler&lt;double&gt; through delegate parameter
        /// contravariance. Value and Maximum are read as boxed doubles.
        /// </summary>
        private void verticalScrollBar_ValueChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            ScrollBar data = (ScrollBar)sender;
            object value = data.GetValue(RangeBase.ValueProperty);

            object maxValue = data.GetValue(RangeBase.MaximumProperty);
            if (value != null && maxValue != null)
            {
                // Being within 1 of Maximum counts as reaching the bottom. Nothing happens while
                // the previous page is still loading.
                if ((double)value >= (double)maxValue - 1 && !loadingReviews)
                {
                    // Paging stops once the next start index passes the total. With 30 reviews,
                    // pages start at 1, 13 and 25, and the next scroll to the bottom shows the
                    // toast.
                    if (Startindex + 12 > totalResults)
                    {
                        // Nothing records that the end was reached, so the toast is shown again on
                        // every later scroll to the bottom.
                        ToastPrompt toast = new ToastPrompt();
                        toast.Message = "没有更多影评了...";
                        toast.Height = 70;
                        toast.Opacity = 0.95;
                        toast.Background = new SolidColorBrush(Colors.Gray);
                        toast.FontSize = 20;
                        toast.Show();
                        progressBar2.Visibility = System.Windows.Visibility.Collapsed;
                    }
                    else
                    {
                        // Startindex moves before the request is sent. Setting loadingReviews
                        // makes the handler ignore bottom scrolls until the response arrives.
                        Startindex += 12;
                        loadingReviews = true;
                        getReviews();

                        progressBar2.Visibility = System.Windows.Visibility.Visible;
                    }
                }
            }
        }

        private void reviewsListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (reviewsListBox.SelectedIndex != -1)
            {
                // The selected index matches the reviews collection because the ListBox is bound
                // to it in the same order.
                string str = this.reviews[reviewsListBox.SelectedIndex].reviewID;
                string title = this.reviews[reviewsListBox.SelectedIndex].title;
                string ID = "";
                for (int i = 0; i < str.Length; i++)
                {
                    if (Convert.ToChar(str.Substring(i, 1)) >= '0' && Convert.ToChar(str.Substring(i, 1)) <= '9')
                    {
                        ID += str.Substring(i, 1);
                    }
                }
                NavigationService.Navigate(new Uri("/WinDou/reviewsPage.xaml?&reviewID=" + ID + "&title=" + Uri.EscapeDataString(title), UriKind.Relative));
                // Clearing the selection raises SelectionChanged again, and the -1 check turns
                // that call into a no-op. It also lets the same review be tapped again later.
                reviewsListBox.SelectedIndex = -1;
            }
        }

        private void change_Click(object sender, RoutedEventArgs e)
        {
            // mark=1 opens the existing entry with its current values. Tags and content are
            // escaped because they are free text, while the status and rate codes are passed
            // unescaped.
            NavigationService.Navigate(new Uri("/WinDou/addCollection.xaml?mark=1&collectionID="+collectionID+"&status="+tranStatus+"&movieID="+movieID+"&tags="+Uri.EscapeDataString(tranTags)+"&content="+Uri.EscapeDataString(tranContent)+"&rate="+tranRate,UriKind.Relative));
        }

        private void PhoneApplicationPage_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The overlay is hidden only when its progressBar1 reads exactly 1.0. Back navigation
            // itself is never cancelled here.
            if (gProgress.progressBar1.Value == 1.0)
            {
                gProgress.HideProgress();
            }
        }

        private void watchedButton_Click(object sender, RoutedEventArgs e)
        {
            // Adding requires a stored access token; otherwise a toast asks the user to log in and
            // nothing navigates. status=1 is the watched code also used by tranStatus.
            if (settings.Contains("accessToken"))
            {
                NavigationService.Navigate(new Uri("/WinDou/addCollection.xaml?mark=0&status=1&movieID=" + movieID, UriKind.Relative));
            }
            else
            {
                ToastPrompt toast = new ToastPrompt();
                toast.Message = "请先登录";
                toast.Height = 70;
                toast.Background = new SolidColorBrush(Colors.Gray);
                toast.Opacity = 0.93;
                toast.FontSize = 20;
                toast.Show();
            }
        }

        private void wantButton_Click(object sender, RoutedEventArgs e)
        {
            // Works like the watched button but sends status=2, the wish code.
            if (settings.Contains("accessToken"))
            {
                NavigationService.Navigate(new Uri("/WinDou/addCollection.xaml?mark=0&status=2&movieID=" + movieID, UriKind.Relative));
            }
            else
            {
                ToastPrompt toast = new ToastPrompt();
                toast.Message = "请先登录";
                toast.Height = 70;
                toast.Background = new SolidColorBrush(Colors.Gray);
                toast.Opacity = 0.93;
                toast.FontSize = 20;
                toast.Show();
            }
        }
    }
}
