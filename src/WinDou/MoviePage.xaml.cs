/*
 * Shows a user's movie collection from the api.douban.com people collection endpoint in three
 * pivot lists: watched, wish and watching. Each list is requested 12 entries at a time, starting
 * from a 1-based start index. The reply is parsed from Atom XML into movieModel items, which are
 * appended to an ObservableCollection bound to a ListBox. OnNavigatedTo fetches only the lists
 * that are still empty, for either another user from the query string or the stored own ID.
 * ScrollBar handlers request the next page when a list is scrolled to its end, and selecting an
 * item opens MovieDetail with digits taken from the item's links.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using WinDou.Model;
using WinDou.OAuth;
using RestSharp;
using System.Xml.Linq;
using System.IO.IsolatedStorage;
using Coding4Fun.Phone.Controls;
using System.Net.NetworkInformation;

namespace WinDou.WinDou
{
    public partial class MoviePage : PhoneApplicationPage
    {
        /// <summary>
        /// Backing field for the watched list; it holds the same instance that watchedListbox uses
        /// as ItemsSource.
        /// </summary>
        private ObservableCollection<movieModel> watchedMovieList;
        /// <summary>
        /// The constructor binds watchedListbox.ItemsSource once, so assigning a new collection
        /// through this setter leaves the ListBox showing the old one.
        /// </summary>
        public ObservableCollection<movieModel> watchedMovie
        {
            get { return this.watchedMovieList; }
            set { this.watchedMovieList = value; }
        }
        private ObservableCollection<movieModel> wishMovieList;
        public ObservableCollection<movieModel> wishMovie
        {
            get { return this.wishMovieList; }
            set { this.wishMovieList = value; }
        }
        private ObservableCollection<movieModel> watchingMovieList;
        public ObservableCollection<movieModel> watchingMovie
        {
            get { return this.watchingMovieList; }
            set { this.watchingMovieList = value; }
        }

        /// <summary>
        /// The logged-in user's ID, read from settings in the constructor; it stays empty when no
        /// accessToken is stored.
        /// </summary>
        private string myID="";
        /// <summary>
        /// Pivot index requested by the caller as a string; it is only set when another user's
        /// movies are shown.
        /// </summary>
        private string pivotID = "";
        /// <summary>
        /// The other user's ID from the query string. An empty value means the page shows the
        /// logged-in user's own lists, and the scroll handlers pick myID instead.
        /// </summary>
        private string userID = "";
        /// <summary>
        /// Sent as max-results on every request. The scroll handlers advance the start indexes by a
        /// literal 12, so this value and those steps must change together or pages will overlap or
        /// skip.
        /// </summary>
        private string MovieMaxresults = "12";

        /// <summary>
        /// 1-based start-index for each list's next request. The scroll handlers raise it before
        /// they call the matching fetch method, which reads it when it builds its query.
        /// </summary>
        private int watchedMovieStartindex = 1;
        private int wishMovieStartindex = 1;
        private int watchingMovieStartindex = 1;

        /// <summary>
        /// Each list's totalResults from the last parsed feed. Paging compares against it, so while
        /// it is 0 (before the first reply) a scroll to the end only shows the no-more toast.
        /// </summary>
        private int totalWatched = 0;
        private int totalWish = 0;
        private int totalWatching = 0;

        /// <summary>
        /// Set by a scroll handler just before it requests a further page, and cleared by that
        /// request's callback, so that further scroll events cannot start a second request for the
        /// same list while one is running.
        /// </summary>
        private bool loadingWatched;
        private bool loadingWish;
        private bool loadingWatching;

        /// <summary>
        /// Shared app settings; "accessToken" decides whether requests are signed and whether the
        /// own lists may be loaded, and "id" supplies myID.
        /// </summary>
        private IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
        
        /// <summary>
        /// Binds each ListBox to its collection before any request runs, so items added later by
        /// the XML parsers show up without rebinding.
        /// </summary>
        public MoviePage()
        {
            InitializeComponent();
            watchedMovie = new ObservableCollection<movieModel>();
            watchedListbox.ItemsSource = watchedMovie;

            wishMovie = new ObservableCollection<movieModel>();
            wishListbox.ItemsSource = wishMovie;

            watchingMovie = new ObservableCollection<movieModel>();
            watchingListbox.ItemsSource = watchingMovie;

            // myID is read only when a token is stored; the "id" entry is then expected to hold a
            // string, because the as-cast yields null otherwise.
            if (settings.Contains("accessToken"))
            {
                myID = settings["id"] as string;
            }
        }

        /// <summary>
        /// Runs after OnNavigatedTo. It moves the pivot to the tab the caller asked for, so another
        /// user's page can open on the watched, wish or watching list directly.
        /// </summary>
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Requires an "othersmovie" key in the query string; indexing a missing key throws.
            // With value "1" a "pivotID" key must be present as well.
            if (NavigationContext.QueryString["othersmovie"] == "1")
            {
                pivotID = NavigationContext.QueryString["pivotID"];
            }

            // Only "0", "1" and "2" change the selection; any other value leaves the pivot on its
            // default tab.
            if (pivotID != "")
            {
                if (pivotID == "0")
                {
                    moviePivot.SelectedIndex = 0;
                }
                if (pivotID == "1")
                {
                    moviePivot.SelectedIndex = 1;
                }
                if (pivotID == "2")
                {
                    moviePivot.SelectedIndex = 2;
                }
            }
        }

        /// <summary>
        /// Chooses whose lists to load from the "othersmovie" query value: "1" loads the user in
        /// "userID", and "0" loads the logged-in user. Any other value loads nothing.
        /// </summary>
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
            if (NavigationContext.QueryString["othersmovie"] == "1")
            {
                
                userID=NavigationContext.QueryString["userID"];
                // Lists that already hold items are not fetched again, so returning from
                // MovieDetail keeps the loaded pages and their scroll position.
                if (watchedListbox.Items.Count == 0)
                {
                    LoadingText.Visibility = Visibility.Visible;
                    progressBar1.Visibility = Visibility.Visible;
                    // Each fetch runs on its own, so the three lists fill in whatever order their
                    // replies arrive.
                    getWatchedMovie(userID);
                }

                if (wishListbox.Items.Count == 0)
                {
                    LoadingText1.Visibility = Visibility.Visible;
                    progressBar3.Visibility = Visibility.Visible;
                    getWishMovie(userID);
                }

                if (watchingListbox.Items.Count == 0)
                {
                    LoadingText2.Visibility = Visibility.Visible;
                    progressBar5.Visibility = Visibility.Visible;
                    getWatchingMovie(userID);
                }
            }
            else if(NavigationContext.QueryString["othersmovie"] == "0")
            {
                // The network check is made only for the own-lists branch; the other-user branch
                // above sends its requests without it.
                bool isNetOk = System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
                if (isNetOk == true)
                {
                    // The own lists load only with a stored token and while no other user's ID has
                    // been set on this page instance; otherwise the toast below asks the user to
                    // log in first.
                    if (settings.Contains("accessToken")&&userID=="")
                    {
                        if (watchedListbox.Items.Count == 0)
                        {
                            LoadingText.Visibility = Visibility.Visible;
                            progressBar1.Visibility = Visibility.Visible;
                            getWatchedMovie(myID);
                        }

                        if (wishListbox.Items.Count == 0)
                        {
                            LoadingText1.Visibility = Visibility.Visible;
                            progressBar3.Visibility = Visibility.Visible;
                            getWishMovie(myID);
                        }

                        if (watchingListbox.Items.Count == 0)
                        {
                            LoadingText2.Visibility = Visibility.Visible;
                            progressBar5.Visibility = Visibility.Visible;
                            getWatchingMovie(myID);
                        }
                    }
                    else
                    {
                        // Shown when there is no token or userID is already set; it loads nothing.
                        ToastPrompt toast1 = new ToastPrompt();
                        toast1.Message = "请先登录";
                        toast1.Height = 70;
                        toast1.Background = new SolidColorBrush(Colors.Gray);
                        toast1.Opacity = 0.93;
                        toast1.FontSize = 20;
                        toast1.Show();
                    }
                }
                else
                {
                    // Shown when no network interface is available; nothing is requested.
                    ToastPrompt toast = new ToastPrompt();
                    toast.Message = "请检查网络";
                    toast.Height = 70;
                    toast.Opacity = 0.93;
                    toast.Background = new SolidColorBrush(Colors.Gray);
                    toast.FontSize = 20;
                    toast.Show();
                }
            }
        }

        /////看过的电影
        private void getWatchedMovie(string ID)
        {
            // The signed URL repeats the resource path and the four query values that are added to
            // the request below, using the current start index; keep both in step when changing
            // either.
            OAuthHeader oauth = new OAuthHeader(string.Format("http://api.douban.com/people/{0}/collection?cat=movie&status=watched&start-index={1}&max-results={2}", ID,watchedMovieStartindex,MovieMaxresults), "GET");
            // A fresh client and request are built on each call, so each page fetch is independent
            // and holds no state between calls.
            RestClient client = new RestClient();
            client.BaseUrl = new Uri("http://api.douban.com");
            var request = new RestRequest
            {
                Resource = "/people/" + ID + "/collection",
                Method = Method.GET
            };
            // Without a stored token the request goes out with no Authorization header.
            if (settings.Contains("accessToken"))
            {
                request.AddHeader("Authorization", oauth.getHeader());
            }
            
            // RestSharp sends these as query parameters on a GET, giving the same query string
            // that the signed URL above spells out.
            request.AddParameter("start-index",watchedMovieStartindex);
            request.AddParameter("max-results",MovieMaxresults);
            request.AddParameter("cat", "movie");
            request.AddParameter("status", "watched");

            // A failed request only hides this list's loading indicators.
            client.ExecuteAsync(request, (response) =>
            {
                // On success the reply is parsed before the flag is cleared, so a scroll that
                // arrives while parsing cannot start an overlapping request.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    LoadingText.Visibility = Visibility.Collapsed;
                    progressBar1.Visibility = Visibility.Collapsed;
                    progressBar2.Visibility = Visibility.Collapsed;
                    loadingWatched = false;
                    return;
                }
                string content = response.Content;

                // The parser also hides the loading indicators, once for each entry it adds, or
                // once for a zero total.
                watchMovieXML(content);
                loadingWatched = false;
            });
        }

        private void watchMovieXML(string XMLfile)
        {
            // Parse throws on empty or non-XML content; a failed request does not get here.
            XDocument xdoc = XDocument.Parse(XMLfile);
            // Atom, Douban, OpenSearch and Google Data namespaces; element lookups must use these
            // exact URIs or they will match nothing.
            XNamespace nsAtom = "http://www.w3.org/2005/Atom";
            XNamespace ns = "http://www.douban.com/xmlns/";
            XNamespace nsOpenSearch = "http://a9.com/-/spec/opensearchrss/1.0/";
            XNamespace gd = "http://schemas.google.com/g/2005";
            // The feed root must hold an OpenSearch totalResults element with an integer value; a
            // missing element or a non-numeric value throws before any entry is read.
            foreach (XElement feed in xdoc.Descendants(nsAtom + "feed"))
            {
                string totalString = feed.Element(nsOpenSearch + "totalResults").Value;
                totalWatched = Convert.ToInt32(totalString);
                // When the total is 0 there are no entries, so the loop below adds nothing; the
                // empty-list text is shown and the indicators are hidden here instead.
                if (totalWatched == 0)
                {
                    watchedText.Visibility = Visibility.Visible;

                    LoadingText.Visibility = Visibility.Collapsed;
                    progressBar1.Visibility = Visibility.Collapsed;
                }
            }
            // Each Atom entry is one collection item. The entries of this page are appended after
            // the items already in the list, which is how paging accumulates.
            foreach (XElement entry in xdoc.Descendants(nsAtom + "entry"))
            {
                // Fields that a reply leaves out keep movieModel's defaults.
                movieModel movie = new movieModel();

                //影评
                if (entry.Element(nsAtom + "summary") != null)
                {
                    // summary is optional; it is copied only when present as a direct child of the
                    // entry.
                    movie.mySummary = entry.Element(nsAtom + "summary").Value;
                }
                //电影id，名字，封面链接，收藏链接
                foreach (XElement subject in entry.Descendants(ns + "subject"))
                {
                    // These loops assign on each match, so when a subject holds several id or
                    // title elements the last one in document order wins.
                    foreach (XElement id in subject.Descendants(nsAtom + "id"))
                    {
                        movie.id = id.Value;
                    }
                    foreach (XElement title in subject.Descendants(nsAtom + "title"))
                    {
                        movie.title = title.Value;
                    }
                    // Every link is expected to carry a rel attribute; a link without one throws
                    // here. Only the image and collection links are kept.
                    foreach (XElement link in subject.Descendants(nsAtom + "link"))
                    {
                        if (link.Attribute("rel").Value == "image")
                        {
                            movie.image = link.Attribute("href").Value;
                        }
                        if (link.Attribute("rel").Value == "collection")
                        {
                            movie.collectionID = link.Attribute("href").Value;
                        }
                    }
                    // Reset to empty so that the appends below start from nothing.
                    movie.Attribute = "";
                    // Only six attribute names are kept, in document order, each followed by "/".
                    // For example, pubdate "2010", a genre and country "USA" give "2010/USA/",
                    // because the genre matches no branch.
                    foreach (XElement attribute in subject.Descendants(ns + "attribute"))
                    {
                        if (attribute.Attribute("name").Value == "pubdate")
                        {
                            movie.Attribute += attribute.Value+"/";
                        }
                        if (attribute.Attribute("name").Value == "cast")
                        {
                            movie.Attribute += attribute.Value+"/";
                        }
                        if (attribute.Attribute("name").Value == "country")
                        {
                            movie.Attribute += attribute.Value+"/";
                        }
                        if (attribute.Attribute("name").Value == "director")
                        {
                            movie.Attribute += attribute.Value+"/";
                        }
                        if (attribute.Attribute("name").Value == "aka")
                        {
                            movie.Attribute += attribute.Value+"/";
                        }
                        if (attribute.Attribute("name").Value == "language")
                        {
                            movie.Attribute += attribute.Value+"/";
                        }
                    }
                    // The check looks for a direct child, but the loop reads every descendant
                    // rating. Values 1 to 5 become filled and empty stars, any other value becomes
                    // empty, and with several ratings the last one wins.
                    if (entry.Element(gd + "rating") != null)
                    {
                        foreach (XElement rating in entry.Descendants(gd + "rating"))
                        {
                            string myrating = rating.Attribute("value").Value;
                            if (myrating == "1")
                            {
                                movie.rating = "★☆☆☆☆";
                            }
                            else if (myrating == "2")
                            {
                                movie.rating = "★★☆☆☆";
                            }
                            else if (myrating == "3")
                            {
                                movie.rating = "★★★☆☆";
                            }
                            else if (myrating == "4")
                            {
                                movie.rating = "★★★★☆";
                            }
                            else if (myrating == "5")
                            {
                                movie.rating = "★★★★★";
                            }
                            else
                            {
                                movie.rating = "";
                            }
                        }
                    }
                    // The tag names are joined after a fixed label. For example, tags "a" and "b"
                    // give "   标签: a b".
                    if (entry.Element(ns + "tag") != null)
                    {
                        string tagstring = "   标签:";
                        foreach (XElement tag in entry.Descendants(ns + "tag"))
                        {
                            tagstring = tagstring + " " + tag.Attribute("name").Value;
                        }
                        movie.tags = tagstring;

                    }
                    // The item is added inside the subject loop, so an entry with no subject is
                    // dropped and an entry with two subjects is added twice.
                    watchedMovie.Add(movie);
                    // Each added item hides the loading indicators again; the first item is what
                    // turns them off.
                    LoadingText.Visibility = Visibility.Collapsed;
                    progressBar1.Visibility = Visibility.Collapsed;
                    progressBar2.Visibility = Visibility.Collapsed;
                }
            }
        }
 
        
        //////想看的电影
        private void getWishMovie(string ID)
        {
            // Same flow as getWatchedMovie with status "wish", wishMovieStartindex, the
            // loadingWish flag and this list's indicators.
            OAuthHeader oauth = new OAuthHeader(string.Format("http://api.douban.com/people/{0}/collection?cat=movie&status=wish&start-index={1}&max-results={2}", ID,wishMovieStartindex,MovieMaxresults), "GET");
            RestClient client = new RestClient();
            client.BaseUrl = new Uri("http://api.douban.com");
            var request = new RestRequest
            {
                Resource = "/people/" + ID + "/collection",
                Method = Method.GET
            };
            if (settings.Contains("accessToken"))
            {
                request.AddHeader("Authorization", oauth.getHeader());
            }
            
            request.AddParameter("start-index",wishMovieStartindex);
            request.AddParameter("max-results",MovieMaxresults);
            request.AddParameter("cat", "movie");
            request.AddParameter("status", "wish");

            // On a non-OK status only this list's indicators are hidden and its flag cleared; no
            // items change.
            client.ExecuteAsync(request, (response) =>
            {
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    LoadingText1.Visibility = Visibility.Collapsed;
                    progressBar3.Visibility = Visibility.Collapsed;
                    progressBar4.Visibility = Visibility.Collapsed;
                    loadingWish = false;
                    return;
                }
                string content = response.Content;

                // The flag is cleared only after wishMovieXML has returned, as in the watched
                // fetch.
                wishMovieXML(content);
                loadingWish = false;
            });
        }

        private void wishMovieXML(string XMLfile)
        {
            // Parses like watchMovieXML but fills wishMovie and totalWish. It reads no gd:rating,
            // so wish items keep movieModel's default rating.
            XDocument xdoc = XDocument.Parse(XMLfile);
            XNamespace nsAtom = "http://www.w3.org/2005/Atom";
            XNamespace ns = "http://www.douban.com/xmlns/";
            XNamespace nsOpenSearch = "http://a9.com/-/spec/opensearchrss/1.0/";
            XNamespace gd = "http://schemas.google.com/g/2005";
            foreach (XElement feed in xdoc.Descendants(nsAtom + "feed"))
            {
                string totalString = feed.Element(nsOpenSearch + "totalResults").Value;
                // The same totalResults rules apply: the element must exist and hold an integer.
                totalWish = Convert.ToInt32(totalString);
                if (totalWish == 0)
                {
                    wishText.Visibility = Visibility.Visible;

                    LoadingText1.Visibility = Visibility.Collapsed;
                    progressBar3.Visibility = Visibility.Collapsed;
                }
            }
            // The entries are appended to wishMovie, after any page loaded earlier.
            foreach (XElement entry in xdoc.Descendants(nsAtom + "entry"))
            {
                movieModel movie = new movieModel();

                //影评
                if (entry.Element(nsAtom + "summary") != null)
                {
                    movie.mySummary = entry.Element(nsAtom + "summary").Value;
                }
                //电影id，名字，封面链接，收藏链接
                foreach (XElement subject in entry.Descendants(ns + "subject"))
                {
                    foreach (XElement id in subject.Descendants(nsAtom + "id"))
                    {
                        movie.id = id.Value;
                    }
                    foreach (XElement title in subject.Descendants(nsAtom + "title"))
                    {
                        movie.title = title.Value;
                    }
                    foreach (XElement link in subject.Descendants(nsAtom + "link"))
                    {
                        if (link.Attribute("rel").Value == "image")
                        {
                            movie.image = link.Attribute("href").Value;
                        }
                        if (link.Attribute("rel").Value == "collection")
                        {
                            movie.collectionID = link.Attribute("href").Value;
                        }
                    }
                    movie.Attribute = "";
                    foreach (XElement attribute in subject.Descendants(ns + "attribute"))
                    {
                        if (attribute.Attribute("name").Value == "pubdate")
                        {
                            movie.Attribute += attribute.Value+"/";
                        }
                        if (attribute.Attribute("name").Value == "cast")
                        {
                            movie.Attribute += attribute.Value+"/";
                        }
                        if (attribute.Attribute("name").Value == "country")
                        {
                            movie.Attribute += attribute.Value+"/";
                        }
                        if (attribute.Attribute("name").Value == "director")
                        {
                            movie.Attribute += attribute.Value+"/";
                        }
                        if (attribute.Attribute("name").Value == "aka")
                        {
                            movie.Attribute += attribute.Value+"/";
                        }
                        if (attribute.Attribute("name").Value == "language")
                        {
                            movie.Attribute += attribute.Value+"/";
                        }
                    }
                    // No rating block comes before the tags here, in contrast to the watched and
                    // watching parsers.
                    if (entry.Element(ns + "tag") != null)
                    {
                        string tagstring = "   标签:";
                        foreach (XElement tag in entry.Descendants(ns + "tag"))
                        {
                            tagstring = tagstring + " " + tag.Attribute("name").Value;
                        }
                        movie.tags = tagstring;

                    }
                    // As in the other parsers, an entry is added once for each subject it holds.
                    wishMovie.Add(movie);
                    LoadingText1.Visibility = Visibility.Collapsed;
                    progressBar3.Visibility = Visibility.Collapsed;
                    progressBar4.Visibility = Visibility.Collapsed;
                }
            }
        }

        /////在看的电影
        private void getWatchingMovie(string ID)
        {
            // Same flow as getWatchedMovie with status "watching", watchingMovieStartindex, the
            // loadingWatching flag and this list's indicators.
            OAuthHeader oauth = new OAuthHeader(string.Format("http://api.douban.com/people/{0}/collection?cat=movie&status=watching&start-index={1}&max-results={2}", ID, watchingMovieStartindex, MovieMaxresults), "GET");
            RestClient client = new RestClient();
            client.BaseUrl = new Uri("http://api.douban.com");
            var request = new RestRequest
            {
                Resource = "/people/" + ID + "/collection",
                Method = Method.GET
            };
            if (settings.Contains("accessToken"))
            {
                request.AddHeader("Authorization", oauth.getHeader());
            }
            
            request.AddParameter("start-index", watchingMovieStartindex);
            request.AddParameter("max-results", MovieMaxresults);
            request.AddParameter("cat", "movie");
            request.AddParameter("status", "watching");

            // A failed request only hides this list's indicators and clears loadingWatching.
            client.ExecuteAsync(request, (response) =>
            {
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    LoadingText2.Visibility = Visibility.Collapsed;
                    progressBar5.Visibility = Visibility.Collapsed;
                    progressBar6.Visibility = Visibility.Collapsed;
                    loadingWatching = false;
                    return;
                }
                string content = response.Content;

                // The parser runs before the flag is cleared, so the paging guard stays set until
                // the new items are in the list.
                watchingMovieXML(content);
                loadingWatching = false;
            });
        }

        private void watchingMovieXML(string XMLfile)
        {
            // Parses like watchMovieXML, including the star rating, but fills watchingMovie and
            // totalWatching.
            XDocument xdoc = XDocument.Parse(XMLfile);
            XNamespace nsAtom = "http://www.w3.org/2005/Atom";
            XNamespace ns = "http://www.douban.com/xmlns/";
            XNamespace nsOpenSearch = "http://a9.com/-/spec/opensearchrss/1.0/";
            XNamespace gd = "http://schemas.google.com/g/2005";
            foreach (XElement feed in xdoc.Descendants(nsAtom + "feed"))
            {
                string totalString = feed.Element(nsOpenSearch + "totalResults").Value;
                // A total of 0 shows watchingText and hides the indicators, because no entry will
                // do so.
                totalWatching = Convert.ToInt32(totalString);
                if (totalWatching == 0)
                {
                    watchingText.Visibility = Visibility.Visible;

                    LoadingText2.Visibility = Visibility.Collapsed;
                    progressBar5.Visibility = Visibility.Collapsed;
                }
            }
            foreach (XElement entry in xdoc.Descendants(nsAtom + "entry"))
            {
                movieModel movie = new movieModel();

                //影评
                if (entry.Element(nsAtom + "summary") != null)
                {
                    movie.mySummary = entry.Element(nsAtom + "summary").Value;
                }
                //电影id，名字，封面链接，收藏链接
                foreach (XElement subject in entry.Descendants(ns + "subject"))
                {
                    foreach (XElement id in subject.Descendants(nsAtom + "id"))
                    {
                        movie.id = id.Value;
                    }
                    foreach (XElement title in subject.Descendants(nsAtom + "title"))
                    {
                        movie.title = title.Value;
                    }
                    foreach (XElement link in subject.Descendants(nsAtom + "link"))
                    {
                        if (link.Attribute("rel").Value == "image")
                        {
                            movie.image = link.Attribute("href").Value;
                        }
                        if (link.Attribute("rel").Value == "collection")
                        {
                            movie.collectionID = link.Attribute("href").Value;
                        }
                    }
                    movie.Attribute = "";
                    foreach (XElement attribute in subject.Descendants(ns + "attribute"))
                    {
                        if (attribute.Attribute("name").Value == "pubdate")
                        {
                            movie.Attribute += attribute.Value+"/";
                        }
                        if (attribute.Attribute("name").Value == "cast")
                        {
                            movie.Attribute += attribute.Value+"/";
                        }
                        if (attribute.Attribute("name").Value == "country")
                        {
                            movie.Attribute += attribute.Value+"/";
                        }
                        if (attribute.Attribute("name").Value == "director")
                        {
                            movie.Attribute += attribute.Value+"/";
                        }
                        if (attribute.Attribute("name").Value == "aka")
                        {
                            movie.Attribute += attribute.Value+"/";
                        }
                        if (attribute.Attribute("name").Value == "language")
                        {
                            movie.Attribute += attribute.Value+"/";
                        }
                    }
                    // The rating is mapped to stars exactly as in watchMovieXML.
                    if (entry.Element(gd + "rating") != null)
                    {
                        foreach (XElement rating in entry.Descendants(gd + "rating"))
                        {
                            string myrating = rating.Attribute("value").Value;
                            if (myrating == "1")
                            {
                                movie.rating = "★☆☆☆☆";
                            }
                            else if (myrating == "2")
                            {
                                movie.rating = "★★☆☆☆";
                            }
                            else if (myrating == "3")
                            {
                                movie.rating = "★★★☆☆";
                            }
                            else if (myrating == "4")
                            {
                                movie.rating = "★★★★☆";
                            }
                            else if (myrating == "5")
                            {
                                movie.rating = "★★★★★";
                            }
                            else
                            {
                                movie.rating = "";
                            }
                        }
                    }
                    if (entry.Element(ns + "tag") != null)
                    {
                        string tagstring = "   标签:";
                        foreach (XElement tag in entry.Descendants(ns + "tag"))
                        {
                            tagstring = tagstring + " " + tag.Attribute("name").Value;
                        }
                        movie.tags = tagstring;

                    }
                    // The item is appended inside the subject loop, so the entry count and the
                    // added-item count match only when each entry has one subject.
                    watchingMovie.Add(movie);

                    LoadingText2.Visibility = Visibility.Collapsed;
                    progressBar5.Visibility = Visibility.Collapsed;
                    progressBar6.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void watchedListbox_Loaded(object sender, RoutedEventArgs e)
        {
            // The ScrollBar exists only once the ListBox template has been applied, which is why
            // it is looked up in Loaded rather than in the constructor. Loaded comes again on
            // each return to this page, so the handler is detached before it is attached.
            List<ScrollBar> result = GetVisualChildCollection<ScrollBar>(watchedListbox);
            // Every ScrollBar found in the ListBox's visual tree gets the handler; nothing here
            // filters by orientation.
            foreach (ScrollBar sb in result)
            {
                sb.ValueChanged -=new RoutedPropertyChangedEventHandler<double>(verticalScrollBar_ValueChanged);
                sb.ValueChanged +=new RoutedPropertyChangedEventHandler<double>(verticalScrollBar_ValueChanged);
            }
        }

        /// <summary>
        /// Same attach pattern as watchedListbox_Loaded, wired to the wish list's handler.
        /// </summary>
        private void wishListbox_Loaded(object sender, RoutedEventArgs e)
        {
            List<ScrollBar> result = GetVisualChildCollection<ScrollBar>(wishListbox);
            foreach (ScrollBar sb in result)
            {
                sb.ValueChanged -=new RoutedPropertyChangedEventHandler<double>(verticalScrollBar_ValueChanged1);
                sb.ValueChanged +=new RoutedPropertyChangedEventHandler<double>(verticalScrollBar_ValueChanged1);
            }
        }

        /// <summary>
        /// Same attach pattern, wired to the watching list's handler.
        /// </summary>
        private void watchingListbox_Loaded(object sender, RoutedEventArgs e)
        {
            List<ScrollBar> result = GetVisualChildCollection<ScrollBar>(watchingListbox);
            foreach (ScrollBar sb in result)
            {
                sb.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(verticalScrollBar_ValueChanged2);
                sb.ValueChanged += new RoutedPropertyChangedEventHandler<double>(verticalScrollBar_ValueChanged2);
            }
        }

        /// <summary>
        /// Takes RoutedEventArgs so that it fits RoutedPropertyChangedEventHandler&lt;double&gt;
        /// through delegate parameter variance; the current value is read back from the ScrollBar
        /// instead of from the event args.
        /// </summary>
        private void verticalScrollBar_ValueChanged(object sender, RoutedEventArgs e)
        {
            ScrollBar scrollBar = (ScrollBar)sender;
            // GetValue returns boxed doubles, which are unboxed below after the null check.
            object value = scrollBar.GetValue(RangeBase.ValueProperty);
            object maximum = scrollBar.GetValue(RangeBase.MaximumProperty);
            double MaxValue=0.0;
            if (value != null && maximum != null)
            {
                double doubleValue = (double)value;
	            // Subtracting 1 lets a position just short of the end count as the end. Nothing
	            // happens while the previous page is still loading.
	            MaxValue=(double)maximum-1;
                if (doubleValue >= MaxValue && !loadingWatched)
	            {
		            // The start index is 1-based and grows by 12 per page. With a total of 30,
		            // requests start at 1, 13 and 25. The next start, 37, passes the total, so the
		            // next scroll to the end shows this toast instead of fetching.
		            if(watchedMovieStartindex+12>totalWatched)//超過電影數
                    {
                        ToastPrompt toast = new ToastPrompt();
                        toast.Message = "没有更多条目了...";
                        toast.Height = 70;
                        toast.Opacity = 0.95;
                        toast.Background = new SolidColorBrush(Colors.Gray);
                        toast.FontSize = 20;
                        toast.Show();
                        progressBar2.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        // The index is raised and the flag set before the request starts. This is
                        // the only place the flag is set, which blocks repeat fetches from the
                        // scroll events that follow.
                        watchedMovieStartindex=watchedMovieStartindex+12;
                        loadingWatched = true;
                        // Pages follow whichever user the page is showing: the other user when
                        // userID is set, otherwise the logged-in user.
                        if (userID != "")
                        {
                            getWatchedMovie(userID);
                        }
                        else if (userID == "")
                        {
                            getWatchedMovie(myID);
                        }
                        // progressBar2 is the paging indicator; a success or a failure in the
                        // fetch callback hides it again.
                        progressBar2.Visibility = Visibility.Visible;
                    }
	            }
            }   
        }

        /// <summary>
        /// Pages the wish list like the watched handler. With a total of 12 the first request
        /// starts at 1, and 1+12=13 is over 12, so the first scroll to the end shows the toast.
        /// With a total of 13 it fetches from 13.
        /// </summary>
        private void verticalScrollBar_ValueChanged1(object sender, RoutedEventArgs e)
        {
            ScrollBar scrollBar = (ScrollBar)sender;
            object value = scrollBar.GetValue(RangeBase.ValueProperty);
            object maximum = scrollBar.GetValue(RangeBase.MaximumProperty);
            double MaxValue = 0.0;
            if (value != null && maximum != null)
            {
                double doubleValue = (double)value;
                MaxValue = (double)maximum-1;
                if (doubleValue >= MaxValue && !loadingWish)
                {
                    // This check uses the literal 12, which must match MovieMaxresults.
                    if (wishMovieStartindex + 12 > totalWish)//超過電影數
                    {
                        ToastPrompt toast = new ToastPrompt();
                        toast.Message = "没有更多条目了...";
                        toast.Height = 70;
                        toast.Background = new SolidColorBrush(Colors.Gray);
                        toast.Opacity = 0.95;
                        toast.FontSize = 20;
                        toast.Show();
                        progressBar4.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        wishMovieStartindex = wishMovieStartindex + 12;
                        loadingWish = true;
                        if (userID != "")
                        {
                            getWishMovie(userID);
                        }
                        else if (userID == "")
                        {
                            getWishMovie(myID);
                        }
                        progressBar4.Visibility = Visibility.Visible;
                    }
                }
            } 
        }

        /// <summary>
        /// Pages the watching list in the same way, using watchingMovieStartindex, totalWatching
        /// and progressBar6.
        /// </summary>
        private void verticalScrollBar_ValueChanged2(object sender, RoutedEventArgs e)
        {
            ScrollBar scrollBar = (ScrollBar)sender;
            object value = scrollBar.GetValue(RangeBase.ValueProperty);
            object maximum = scrollBar.GetValue(RangeBase.MaximumProperty);
            double MaxValue = 0.0;
            if (value != null && maximum != null)
            {
                double doubleValue = (double)value;
                MaxValue = (double)maximum - 1;
                if (doubleValue >= MaxValue && !loadingWatching)
                {
                    // For example, with a total of 25 the requests start at 1 and 13, and a later
                    // start at 25 would still be allowed because 13+12 is not over 25.
                    if (watchingMovieStartindex + 12 > totalWatching)//超過電影數
                    {
                        ToastPrompt toast = new ToastPrompt();
                        toast.Message = "没有更多条目了...";
                        toast.Height = 70;
                        toast.Opacity = 0.95;
                        toast.Background = new SolidColorBrush(Colors.Gray);
                        toast.FontSize = 20;
                        toast.Show();
                        progressBar6.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        watchingMovieStartindex = watchingMovieStartindex + 12;
                        loadingWatching = true;
                        if (userID != "")
                        {
                            getWatchingMovie(userID);
                        }
                        else if (userID == "")
                        {
                            getWatchingMovie(myID);
                        }
                        progressBar6.Visibility = Visibility.Visible;
                    }
                }
            } 
        }

        /// <summary>
        /// Public entry point that returns every descendant of type T, in depth-first order, by
        /// filling one list through the recursive overload.
        /// </summary>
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
            // Walks children in visual-tree order. A matching child is added before its own
            // children are searched, so matches nested inside matches are included too.
            int count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is T)
                {
                    visualCollection.Add(child as T);
                }
                // The recursion goes into every child, matched or not, so the whole subtree under
                // the parent is visited.
                GetVisualChildCollection(child, visualCollection);
            }
        }
        
        /// <summary>
        /// Opens MovieDetail for the tapped item, passing only the digits taken from the item's id
        /// and collection link.
        /// </summary>
        private void watchedListbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (watchedListbox.SelectedIndex != -1)
            {
                // SelectedIndex indexes the collection directly, which works because that
                // collection is the ListBox's ItemsSource and keeps the same order.
                string strID = watchedMovie[watchedListbox.SelectedIndex].id;
                string strCollectionID = watchedMovie[watchedListbox.SelectedIndex].collectionID;
                string strID1 = "";
                string strCollectID = "";
                // Keeps only the characters 0 to 9, concatenated in order. For example, "ab/12/c3"
                // gives "123". The id must not be null; it is set only when the subject holds an
                // atom:id.
                for (int n = 0; n < strID.Length; n++)
                {
                    if (Convert.ToChar(strID.Substring(n, 1)) >= '0' && Convert.ToChar(strID.Substring(n, 1)) <= '9')
                    {
                        strID1 += strID.Substring(n, 1);
                    }
                }
                // A missing collection link leaves collectionID empty in the query string.
                if (strCollectionID != null)
                {
                    for (int n = 0; n < strCollectionID.Length; n++)
                    {
                        if (Convert.ToChar(strCollectionID.Substring(n, 1)) >= '0' && Convert.ToChar(strCollectionID.Substring(n, 1)) <= '9')
                        {
                            strCollectID += strCollectionID.Substring(n, 1);
                        }
                    }
                }
                // Both values are pure digit strings, so they go into the URI without escaping.
                NavigationService.Navigate(new Uri("/WinDou/MovieDetail.xaml?movieID="+strID1+"&collectionID="+strCollectID, UriKind.Relative));
                // Clearing the selection lets the same item be tapped again. It raises
                // SelectionChanged once more, and the -1 guard above ignores that call.
                watchedListbox.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Same digit extraction and navigation as the watched list, reading from wishMovie.
        /// </summary>
        private void wishListbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (wishListbox.SelectedIndex != -1)
            {
                string strID = wishMovie[wishListbox.SelectedIndex].id;
                string strCollectionID = wishMovie[wishListbox.SelectedIndex].collectionID;
                string strID1 = "";
                string strCollectID = "";
                for (int n = 0; n < strID.Length; n++)
                {
                    if (Convert.ToChar(strID.Substring(n, 1)) >= '0' && Convert.ToChar(strID.Substring(n, 1)) <= '9')
                    {
                        strID1 += strID.Substring(n, 1);
                    }
                }
                if (strCollectionID != null)
                {
                    for (int n = 0; n < strCollectionID.Length; n++)
                    {
                        if (Convert.ToChar(strCollectionID.Substring(n, 1)) >= '0' && Convert.ToChar(strCollectionID.Substring(n, 1)) <= '9')
                        {
                            strCollectID += strCollectionID.Substring(n, 1);
                        }
                    }
                }
                NavigationService.Navigate(new Uri("/WinDou/MovieDetail.xaml?movieID="+strID1+"&collectionID="+strCollectID, UriKind.Relative));
                wishListbox.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Same digit extraction and navigation as the watched list, reading from watchingMovie.
        /// </summary>
        private void watchingListbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (watchingListbox.SelectedIndex != -1)
            {
                string strID = watchingMovie[watchingListbox.SelectedIndex].id;
                string strCollectionID = watchingMovie[watchingListbox.SelectedIndex].collectionID;
                string strID1 = "";
                string strCollectID = "";
                for (int n = 0; n < strID.Length; n++)
                {
                    if (Convert.ToChar(strID.Substring(n, 1)) >= '0' && Convert.ToChar(strID.Substring(n, 1)) <= '9')
                    {
                        strID1 += strID.Substring(n, 1);
                    }
                }
                if (strCollectionID != null)
                {
                    for (int n = 0; n < strCollectionID.Length; n++)
                    {
                        if (Convert.ToChar(strCollectionID.Substring(n, 1)) >= '0' && Convert.ToChar(strCollectionID.Substring(n, 1)) <= '9')
                        {
                            strCollectID += strCollectionID.Substring(n, 1);
                        }
                    }
                }
                NavigationService.Navigate(new Uri("/WinDou/MovieDetail.xaml?movieID=" + strID1 + "&collectionID=" + strCollectID, UriKind.Relative));
                watchingListbox.SelectedIndex = -1;
            }
        }
    }
}
