/*
 * Runs two searches on one page, one for people and one for movies, against a remote REST API, and
 * shows the results in two list boxes. A search button checks the network and the keyword, resets
 * paging to the first entry, clears old results and sends a request whose XML reply is parsed into
 * the observable collection bound to that list. Scrolling near the bottom of a list requests the
 * next page of 20 until the reported total is reached. A loading flag per list keeps a second page
 * request from starting while one is in flight. Movie requests carry an OAuth header only when an
 * access token is stored in the application settings. Tapping a result opens a detail page,
 * passing ids reduced to their digits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.IsolatedStorage;
using System.Net.NetworkInformation;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Microsoft.Phone.Controls;
using System.Xml.Linq;
using WinDou.OAuth;
using RestSharp;
using System.Collections.ObjectModel;
using WinDou.Model;
using Coding4Fun.Phone.Controls;

namespace WinDou.WinDou
{
    public partial class searchPage: PhoneApplicationPage
    {
        /// <summary>
        /// Bound to watchedListbox in the constructor, so it holds the movie results even though
        /// that list's name suggests otherwise.
        /// </summary>
        public ObservableCollection<movieModel> movieResult { get; set; }
        /// <summary>
        /// Bound to findPeopleListbox and filled from the people search; the selection handler
        /// indexes it by the list's SelectedIndex, so its order must match the list.
        /// </summary>
        public ObservableCollection<watchModel> watch { get; set; }
        private string peopleKeyword = "";
        private string movieKeyword = "";
        /// <summary>
        /// Sent as max-results on every request; the scroll handlers advance the start index by a
        /// hard-coded 20, so this page size and that step have to stay equal or entries are skipped
        /// or repeated.
        /// </summary>
        private string maxResults = "20";
        /// <summary>
        /// One-based start-index for the people search. It is reset to 1 by each new search and
        /// moved forward by 20 for each further page.
        /// </summary>
        private int peoplestartIndex = 1;
        private int moviestartIndex = 1;
        /// <summary>
        /// Total result count taken from the last parsed people feed; it stays 0 until a reply has
        /// been parsed, and the scroll handler compares the start index against it.
        /// </summary>
        private int watchNum = 0;
        private int movieNum = 0;
        /// <summary>
        /// True from the moment a next-page request is started until its callback runs, whatever
        /// the status code, so repeated scroll events near the bottom start no duplicate requests.
        /// </summary>
        private bool loadingPeople;
        private bool loadingMovies;
        public searchPage()
        {
            InitializeComponent();
            watch = new ObservableCollection<watchModel>();
            movieResult = new ObservableCollection<movieModel>();
            // Assigning the collections as ItemsSource means every Add or Clear on them updates
            // the lists directly, so the parsers never touch the list boxes.
            findPeopleListbox.ItemsSource = watch;
            watchedListbox.ItemsSource = movieResult;
        }
        /// <summary>
        /// Parses one people reply and appends each entry to the given collection, leaving existing
        /// items in place, which is how later pages extend the list.
        /// </summary>
        private void watchListXML(string watchListresource, ObservableCollection<watchModel> watch)
        {
            XDocument xdoc = XDocument.Parse(watchListresource);
            XNamespace atom = "http://www.w3.org/2005/Atom";
            XNamespace opensearch = "http://a9.com/-/spec/opensearchrss/1.0/";
            XNamespace db = "http://www.douban.com/xmlns/";
           // The feed's totalResults is read into watchNum. A total of 0 shows the empty-result
           // panel and hides the loading indicators, because no entry loop iteration would hide
           // them.
           foreach (XElement el in xdoc.Descendants(atom + "feed"))
                {
                    String dStr = el.Element(opensearch + "totalResults").Value;
                    watchNum = System.Convert.ToInt32(dStr);
                    if (watchNum == 0)
                    {
                        NebList.Visibility = Visibility.Visible;
                        LoadingText.Visibility = Visibility.Collapsed;
                        progressBar1.Visibility = Visibility.Collapsed;
                    }
            }
            foreach (XElement el in xdoc.Descendants(atom + "entry"))
                {
                    watchModel person = new watchModel();
                    // Only links whose rel is icon are used; if several match, the last one wins,
                    // and with none the Icon stays unset.
                    foreach (XElement el2 in el.Descendants(atom + "link"))
                    {
                        if (el2.Attribute("rel").Value == "icon")
                        {
                            person.Icon = el2.Attribute("href").Value;
                        }
                    }
                    person.Title = el.Element(atom + "title").Value;
                    person.ID = el.Element(atom + "id").Value;
                    person.Sign = el.Element(db + "signature").Value;
                    watch.Add(person);
                    // The loading indicators are hidden inside the loop, so they disappear once at
                    // least one entry has been added; the zero-total branch above covers the case
                    // with no entries.
                    LoadingText.Visibility = Visibility.Collapsed;
                    progressBar1.Visibility = Visibility.Collapsed;
                    progressBar2.Visibility = Visibility.Collapsed;
                }
        }
        private void searchButton_Click(object sender, RoutedEventArgs e)
        {
            // Without a network the search is not started and a toast is shown instead, so no
            // request is sent and the lists keep their old content.
            Boolean network = NetworkInterface.GetIsNetworkAvailable();
            if (network == true)
            {
                peopleKeyword = input.Text;
                if (peopleKeyword == "")
                {
                    ToastPrompt ToastPrompt = new ToastPrompt();
                    ToastPrompt.Message = "请输入搜索内容";
                    ToastPrompt.Height = 70;
                    ToastPrompt.Opacity = 0.95;
                    ToastPrompt.Background = new SolidColorBrush(Colors.Gray);
                    ToastPrompt.FontSize = 20;
                    ToastPrompt.Show();
                }
                else
                {
                    // A new search always starts again from the first entry, whatever page the
                    // previous search reached.
                    peoplestartIndex = 1;
                    // Old results are cleared only when the list shows items; both branches then
                    // show the loading indicators and call searchPeople, which reads peopleKeyword
                    // and peoplestartIndex as set just above.
                    if (findPeopleListbox.Items.Count != 0)
                    {
                        watch.Clear();
                        LoadingText.Visibility = Visibility.Visible;
                        progressBar1.Visibility = Visibility.Visible;
                        searchPeople();
                    }
                    else
                    {
                        LoadingText.Visibility = Visibility.Visible;
                        progressBar1.Visibility = Visibility.Visible;
                        
                        searchPeople();
                    }        
                }
            }
            else
            {
                ToastPrompt ToastPrompt = new ToastPrompt();
                ToastPrompt.Message = "请检查网络";
                ToastPrompt.Height = 70;
                ToastPrompt.Opacity = 0.93;
                ToastPrompt.Background = new SolidColorBrush(Colors.Gray);
                ToastPrompt.FontSize = 20;
                ToastPrompt.Show();
            }
        }
        /// <summary>
        /// Sends one unauthenticated people search using the keyword, start index and page size
        /// held in the fields at the time of the call, and hands a successful reply to watchListXML
        /// for the watch collection.
        /// </summary>
        private void searchPeople()
        {
            String path = "/people";
            var client = new RestClient()
            {
                BaseUrl = new Uri("http://api.douban.com")
            };
            var request = new RestRequest(path, Method.GET);
            request.AddParameter("q", peopleKeyword);
            request.AddParameter("start-index", peoplestartIndex);
            request.AddParameter("max-results", maxResults);
            client.ExecuteAsync(request, response =>
            {
                // On any status other than OK all people loading indicators are hidden and the
                // flag is cleared, so a later scroll to the bottom can try the same page again.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    LoadingText.Visibility = Visibility.Collapsed;
                    progressBar1.Visibility = Visibility.Collapsed;
                    progressBar2.Visibility = Visibility.Collapsed;
                    loadingPeople = false;
                    return;
                }
                string result = response.Content;
                // The body of a successful reply is parsed directly. A body that is not XML
                // makes XDocument.Parse throw.
                watchListXML(result, watch);
                loadingPeople = false;
            }
                 );
        }
        /// <summary>
        /// Attached to the ScrollBars inside findPeopleListbox; it reads the current value and
        /// maximum as dependency properties and decides whether to request the next people page.
        /// </summary>
        private void verticalScrollBar_ValueChanged(object sender, RoutedEventArgs e)
        {
            ScrollBar scrollbar = (ScrollBar)sender;
            var value = scrollbar.GetValue(RangeBase.ValueProperty);
            var max = scrollbar.GetValue(RangeBase.MaximumProperty);
            if (value != null && max != null)
            {
                double currentvalue = (double)value;
                double maxvalue = (double)max;
                // The load fires once the thumb is within one unit of the maximum, so an exact
                // match with the bottom is not needed. Nothing happens while the previous page is
                // still loading.
                maxvalue = maxvalue - 1;
                if (currentvalue >= maxvalue && !loadingPeople)
                {
                    // Example: with a total of 45, pages start at 1, then 21 (21 ≤ 45), then 41
                    // (41 ≤ 45), and at 41 the check 61 > 45 shows the toast. With a total of 20,
                    // 1 + 20 = 21 > 20, so no second page is requested.
                    if(peoplestartIndex + 20 > watchNum)
                    {
                        ToastPrompt ToastPrompt = new ToastPrompt();
                        ToastPrompt.Message = "没有更多结果了";
                        ToastPrompt.Height = 70;
                        ToastPrompt.Background = new SolidColorBrush(Colors.Gray);
                        ToastPrompt.Opacity = 0.95;
                        ToastPrompt.FontSize = 20;
                        ToastPrompt.Show();
                        progressBar2.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        peoplestartIndex = peoplestartIndex + 20;
                        // The index moves forward and the flag is set before the request is sent,
                        // so any further scroll event that arrives before the reply is ignored.
                        loadingPeople = true;
                        searchPeople();
                        progressBar2.Visibility = Visibility.Visible;
                    }
                }
            }
        }
        /// <summary>
        /// Does the same for the movie list as the people handler does, using the movie index,
        /// total and flag. The stored access token decides whether the next page is fetched with or
        /// without OAuth, so later pages use the same kind of request as the first.
        /// </summary>
        private void verticalScrollBar_ValueChanged1(object sender, RoutedEventArgs e)
        {
            IsolatedStorageSettings userSettings = IsolatedStorageSettings.ApplicationSettings;  
            ScrollBar scrollbar = (ScrollBar)sender;
            var value = scrollbar.GetValue(RangeBase.ValueProperty);
            var max = scrollbar.GetValue(RangeBase.MaximumProperty);
            if (value != null && max != null)
            {
                double currentvalue = (double)value;
                double maxvalue = (double)max;

                maxvalue = maxvalue - 1;
                if (currentvalue >= maxvalue && !loadingMovies)
                {
                    if (moviestartIndex + 20 > movieNum)
                    {
                        ToastPrompt ToastPrompt = new ToastPrompt();
                        ToastPrompt.Message = "没有更多结果了";
                        ToastPrompt.Height = 70;
                        ToastPrompt.Background = new SolidColorBrush(Colors.Gray);
                        ToastPrompt.Opacity = 0.95;
                        ToastPrompt.FontSize = 20;
                        ToastPrompt.Show();
                        progressBar4.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        // The check repeats the one in searchButton2_Click; both branches advance
                        // the index and set the flag the same way and differ only in the request
                        // method.
                        if (userSettings.Contains("accessToken"))
                        {
                            moviestartIndex = moviestartIndex + 20;
                            loadingMovies = true;
                            searchMovie();
                            progressBar4.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            moviestartIndex = moviestartIndex + 20;
                            loadingMovies = true;
                            searchMovieUnsigned();
                            progressBar4.Visibility = Visibility.Visible;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Returns every element of type T found below the given parent in the visual tree; a
        /// parent that is not a DependencyObject is passed on as null.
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
            // Walks depth first and also descends into matching children, so nested matches are
            // collected too; the parent itself is never added.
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
        /// Starts a movie search the same way the people search button does, but reads
        /// searchMovieTextbox and picks the signed or unsigned request by whether accessToken is
        /// present in the application settings.
        /// </summary>
        private void searchButton2_Click(object sender, RoutedEventArgs e)
        {
            IsolatedStorageSettings userSettings = IsolatedStorageSettings.ApplicationSettings;  
            Boolean network = NetworkInterface.GetIsNetworkAvailable();
            if (network == true)
            {
                movieKeyword = searchMovieTextbox.Text;
                if (movieKeyword == "")
                {
                    ToastPrompt ToastPrompt = new ToastPrompt();
                    ToastPrompt.Message = "请输入搜索内容";
                    ToastPrompt.Height = 70;
                    ToastPrompt.Opacity = 0.95;
                    ToastPrompt.Background = new SolidColorBrush(Colors.Gray);
                    ToastPrompt.FontSize = 20;
                    ToastPrompt.Show();
                }
                else
                {
                    moviestartIndex = 1;
                    // Each of the two branches clears old movie results only when the list shows
                    // items, shows the movie loading indicators, then sends the request that
                    // matches the stored token.
                    if (userSettings.Contains("accessToken"))
                    {
                        if (watchedListbox.Items.Count != 0)
                        {
                            movieResult.Clear();
                            LoadingText1.Visibility = Visibility.Visible;
                            progressBar3.Visibility = Visibility.Visible;
                            searchMovie();
                        }
                        else
                        {
                            LoadingText1.Visibility = Visibility.Visible;
                            progressBar3.Visibility = Visibility.Visible;
                            searchMovie();
                        }
                    }
                    else
                    {
                        if (watchedListbox.Items.Count != 0)
                        {
                            movieResult.Clear();
                            LoadingText1.Visibility = Visibility.Visible;
                            progressBar3.Visibility = Visibility.Visible;
                            searchMovieUnsigned();
                        }
                        else
                        {
                            LoadingText1.Visibility = Visibility.Visible;
                            progressBar3.Visibility = Visibility.Visible;
                            searchMovieUnsigned();
                        }

                    }
                }
            }
            else
            {
                ToastPrompt ToastPrompt = new ToastPrompt();
                ToastPrompt.Message = "请检查网络";
                ToastPrompt.Height = 70;
                ToastPrompt.Opacity = 0.93;
                ToastPrompt.Background = new SolidColorBrush(Colors.Gray);
                ToastPrompt.FontSize = 20;
                ToastPrompt.Show();
            }
        }
        /// <summary>
        /// Sends the movie search with an Authorization header and passes a successful reply to
        /// searchMovieXML, using the same fields as the unsigned variant.
        /// </summary>
        private void searchMovie()
        {
            // The header is built from the endpoint plus the same keyword, start index and page
            // size that are added below as request parameters, with the keyword inserted into the
            // string without encoding.
            OAuthHeader header = new OAuthHeader("http://api.douban.com/movie/subjects" + string.Format("?q={0}&start-index={1}&max-results={2}", movieKeyword, moviestartIndex, maxResults), "GET");
            var client = new RestClient()
            {
                BaseUrl = new Uri("http://api.douban.com")
            };
            var request = new RestRequest("/movie/subjects", Method.GET);            
            request.AddHeader("Authorization", header.getHeader());
            request.AddParameter("q", movieKeyword);
            request.AddParameter("start-index", moviestartIndex);
            request.AddParameter("max-results", maxResults);
            client.ExecuteAsync(request, response =>
            {
                // On failure all movie loading indicators are hidden and loadingMovies is cleared,
                // so scrolling can retry the same page.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    LoadingText1.Visibility = Visibility.Collapsed;
                    progressBar3.Visibility = Visibility.Collapsed;
                    progressBar4.Visibility = Visibility.Collapsed;
                    loadingMovies = false;
                    return;
                }
                string result = response.Content;
                searchMovieXML(result);
                loadingMovies = false;
            }
    );
        }
        /// <summary>
        /// Sends the same movie query without any Authorization header; it is used whenever no
        /// access token is stored.
        /// </summary>
        private void searchMovieUnsigned()
        {
            String path = "/movie/subjects";
            var client = new RestClient()
            {
                BaseUrl = new Uri("http://api.douban.com")
            };
            var request = new RestRequest(path, Method.GET);
            request.AddParameter("q", movieKeyword);
            request.AddParameter("start-index", moviestartIndex);
            request.AddParameter("max-results", maxResults);
            client.ExecuteAsync(request, response =>
            {
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    LoadingText1.Visibility = Visibility.Collapsed;
                    progressBar3.Visibility = Visibility.Collapsed;
                    progressBar4.Visibility = Visibility.Collapsed;
                    loadingMovies = false;
                    return;
                }
                string result = response.Content;
                searchMovieXML(result);
                loadingMovies = false;
            }
    );
        }
        /// <summary>
        /// Parses one movie reply: it stores the feed total in movieNum and appends one movieModel
        /// per entry to movieResult, keeping earlier pages.
        /// </summary>
        private void searchMovieXML(string XMLfile)
        {
            XDocument xdoc = XDocument.Parse(XMLfile);
            XNamespace atom = "http://www.w3.org/2005/Atom";
            XNamespace db = "http://www.douban.com/xmlns/";
            XNamespace opensearch = "http://a9.com/-/spec/opensearchrss/1.0/";
            XNamespace gd = "http://schemas.google.com/g/2005";
            // A total of 0 shows the empty-result text and hides the first-page indicators, since
            // no entry would be parsed to hide them.
            foreach (XElement el in xdoc.Descendants(atom + "feed"))
                {
                    String dStr = el.Element(opensearch + "totalResults").Value;                  
                    movieNum = System.Convert.ToInt32(dStr);
                    if (movieNum == 0)
                    {
                        watchedText.Visibility = Visibility.Visible;
                        LoadingText1.Visibility = Visibility.Collapsed;
                        progressBar3.Visibility = Visibility.Collapsed;
                    }                    
            }
               foreach (XElement el in xdoc.Descendants(atom + "entry"))
                {
                    movieModel movie = new movieModel();
                   
                        // Descendants also finds nested elements, and each loop overwrites the
                        // field, so the last matching id or title in the entry is kept.
                        foreach (XElement el2 in el.Descendants(atom + "id"))
                        {
                            movie.id = el2.Value;   
                        }
                       
                         foreach (XElement el2 in el.Descendants(atom+"title"))
                        {
                            movie.title = el2.Value;
                        }
                        // Image and collection links are told apart by their rel value; an entry
                        // without a collection link leaves collectionID null, which the selection
                        // handler allows for.
                        foreach (XElement el2 in el.Descendants(atom + "link"))
                        {
                            if (el2.Attribute("rel").Value == "image")
                            {
                                movie.image = el2.Attribute("href").Value;
                            }
                            if(el2.Attribute("rel").Value == "collection")
                            {
                                movie.collectionID = el2.Attribute("href").Value;
                            }
                        }
                    // Starting from an empty string lets the six accepted attribute names be
                    // appended in document order, each followed by a slash. For example, a pubdate
                    // of 2010 followed by a director Wu gives "2010/Wu/"; any other attribute name
                    // is skipped.
                    movie.Attribute = "";
                        foreach (XElement el2 in el.Descendants(db + "attribute"))
                        {
                            if(el2.Attribute("name").Value == "pubdate")
                            {
                                movie.Attribute = movie.Attribute + el2.Value+"/";
                            }
                            if( el2.Attribute("name").Value == "cast")
                            {
                                movie.Attribute = movie.Attribute + el2.Value + "/";
                            }
                            if (el2.Attribute("name").Value== "country")
                            {
                                movie.Attribute = movie.Attribute + el2.Value + "/";
                            }
                            if (el2.Attribute("name").Value == "director")
                            {
                                movie.Attribute = movie.Attribute + el2.Value + "/";
                            }
                            if (el2.Attribute("name").Value == "aka")
                            {
                                movie.Attribute = movie.Attribute + el2.Value + "/";
                            }
                            if (el2.Attribute("name").Value == "language") 
                            {
                                movie.Attribute = movie.Attribute + el2.Value + "/";
                            }
                        }
                        
                        movieResult.Add(movie);
                    LoadingText1.Visibility = Visibility.Collapsed;
                    progressBar3.Visibility = Visibility.Collapsed;
                    progressBar4.Visibility = Visibility.Collapsed;
                }
        }

        /// <summary>
        /// Opens the user detail page for the tapped person. Setting SelectedIndex back to -1 lets
        /// the same item be tapped again, and the SelectionChanged that this reset raises is
        /// ignored by the -1 check.
        /// </summary>
        private void findPeopleListbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (findPeopleListbox.SelectedIndex != -1)
            {
                string str = watch[findPeopleListbox.SelectedIndex].ID;
                string temp = "";
                // Every digit in the id is kept and all other characters are dropped, wherever
                // they occur: an id of "ab/12c/3" gives "123".
                foreach (char c in str)
                {
                    if (c >= '0' && c <= '9')
                    {
                        temp = temp + c;
                    }
                }
                NavigationService.Navigate(new Uri("/WinDou/UserDetail.xaml?userid=" + temp, UriKind.Relative));
                findPeopleListbox.SelectedIndex = -1;
            }
        }
        /// <summary>
        /// Opens the movie detail page with the digits of both the movie id and the collection
        /// link; the selection is reset afterwards as in the people list.
        /// </summary>
        private void watchedListbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (watchedListbox.SelectedIndex != -1)
            {
                string str = movieResult[watchedListbox.SelectedIndex].id;
                string str2 = movieResult[watchedListbox.SelectedIndex].collectionID;
                string temp = "";
                string temp2 = "";
                // A missing collection link leaves temp2 empty, so the page is still opened with
                // an empty collectionID value.
                if (str2 != null)
                {
                    foreach (char c in str2)
                    {
                        if (c >= '0' && c <= '9')
                        {
                            temp2 = temp2 + c;
                        }
                    }
                }
                foreach (char c in str)
                {
                    if (c >= '0' && c <= '9')
                    {
                        temp = temp + c;
                    }
                }
                NavigationService.Navigate(new Uri("/WinDou/MovieDetail.xaml?movieID=" + temp+"&collectionID="+temp2, UriKind.Relative));
                watchedListbox.SelectedIndex = -1;
            }
        }
        /// <summary>
        /// Runs when the list is loaded, when its visual tree, including the ScrollBars of its
        /// template, can be walked, and attaches the people paging handler to each ScrollBar found.
        /// </summary>
        private void findPeopleListbox_Loaded(object sender, RoutedEventArgs e)
        {
            List<ScrollBar> elements = GetVisualChildCollection<ScrollBar>(findPeopleListbox); 
            foreach (ScrollBar element in elements)
            {
                // Each ScrollBar found gets the handler, so a list with both bars reacts to either
                // one. Loading the list a second time detaches it first, so it runs once a change.
                element.ValueChanged -= verticalScrollBar_ValueChanged;
                element.ValueChanged += verticalScrollBar_ValueChanged;
                       
            }
        }
        /// <summary>
        /// Attaches the movie paging handler to each ScrollBar inside the movie list; removing it
        /// first means loading the list again does not attach it a second time.
        /// </summary>
        private void watchedListbox_Loaded(object sender, RoutedEventArgs e)
        {
            List<ScrollBar> elements = GetVisualChildCollection<ScrollBar>(watchedListbox); 
            foreach (ScrollBar element in elements)
            {
                element.ValueChanged -= verticalScrollBar_ValueChanged1;
                element.ValueChanged += verticalScrollBar_ValueChanged1;

            }
        }
       
    }
}
