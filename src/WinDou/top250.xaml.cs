/*
 * Shows a ranked movie list split over ten pivot tabs, and downloads and scrapes one HTML page per
 * tab when a tab with no items is selected. myPivot_SelectionChanged checks for a network, starts
 * a WebClient download for the selected tab and binds a new ObservableCollection to that tab's
 * list box. The matching webClient_DownloadStringCompletedN handler parses the page with
 * HtmlAgilityPack and appends one movieModel1 per list entry. Each tab's progress bar visibility
 * also serves as its "download running" flag. Tapping a movie takes the digits from its stored
 * link and navigates to the detail page with them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Collections.ObjectModel;
using WinDou.Model;
using System.Net;
using RestSharp;
using HtmlAgilityPack;
using System.Net.NetworkInformation;
using Coding4Fun.Phone.Controls;

namespace WinDou.WinDou
{
    public partial class top250 : PhoneApplicationPage
    {

        /// <summary>
        /// Items for the first tab, which shows the page fetched without a start offset. The
        /// property stays null until myPivot_SelectionChanged creates it, so
        /// webClient_DownloadStringCompleted1 and toplistBox1_SelectionChanged depend on that
        /// method having run first. Positions in this collection match toplistBox1's indices
        /// because it is that list's ItemsSource.
        /// </summary>
        public ObservableCollection<movieModel1> topMovie1
        { get; set; }

        /// <summary>
        /// Items for the second tab, from the page requested with start=25.
        /// myPivot_SelectionChanged creates and binds it, webClient_DownloadStringCompleted2 fills
        /// it, and toplistBox2_SelectionChanged reads it by index.
        /// </summary>
        public ObservableCollection<movieModel1> topMovie2
        { get; set; }

        /// <summary>
        /// Items for the third tab (start=50). It is null until that tab is first fetched, and it
        /// is replaced by a new empty collection on each refetch.
        /// </summary>
        public ObservableCollection<movieModel1> topMovie3
        { get; set; }

        /// <summary>
        /// Items for the fourth tab (start=75). The same create, bind, fill and index cycle applies
        /// as for the other nine collections.
        /// </summary>
        public ObservableCollection<movieModel1> topMovie4
        { get; set; }

        /// <summary>
        /// Items for the fifth tab (start=100). The fifth completion handler writes to it and the
        /// fifth list handler reads it.
        /// </summary>
        public ObservableCollection<movieModel1> topMovie5
        { get; set; }

        /// <summary>
        /// Items for the sixth tab (start=125). It is bound to toplistBox6, so entries appear as
        /// they are added.
        /// </summary>
        public ObservableCollection<movieModel1> topMovie6
        { get; set; }

        /// <summary>
        /// Items for the seventh tab (start=150).
        /// </summary>
        public ObservableCollection<movieModel1> topMovie7
        { get; set; }

        /// <summary>
        /// Items for the eighth tab (start=175).
        /// </summary>
        public ObservableCollection<movieModel1> topMovie8
        { get; set; }

        /// <summary>
        /// Items for the ninth tab (start=200).
        /// </summary>
        public ObservableCollection<movieModel1> topMovie9
        { get; set; }

        /// <summary>
        /// Items for the tenth tab. Offsets step by 25 from 0, so tab n uses start = 25 × (n − 1);
        /// for n = 10 that gives 225, the last offset requested.
        /// </summary>
        public ObservableCollection<movieModel1> topMovie10
        { get; set; }

        

        /// <summary>
        /// Only builds the controls declared in XAML: the pivots, list boxes, progress bars and
        /// loading texts. No download starts here, and all ten collections stay null until their
        /// tab is fetched.
        /// </summary>
        public top250()
        {
            InitializeComponent();
        }

        

        /// <summary>
        /// Handles the response for the first tab. The page's HTML is parsed, each list entry
        /// becomes a movieModel1 appended to topMovie1, and the loading indicators are hidden once
        /// every entry has been added.
        /// </summary>
        private void webClient_DownloadStringCompleted1(object sender, DownloadStringCompletedEventArgs e)
        {
            // Reading e.Result would rethrow the download's error if the request failed or was
            // cancelled, so then only the indicators are hidden and the tab stays empty.
            if (e.Error != null)
            {
                progressBar1.Visibility = Visibility.Collapsed;
                LoadingText1.Visibility = Visibility.Collapsed;
                return;
            }
            // The whole page arrives as one string and nothing is cached, so each retry of this
            // tab downloads and parses the full page again.
            string result = e.Result;
            HtmlDocument htmlDocument = new HtmlDocument();//解析html的类
            // LoadHtml builds a DOM even from markup that is not well formed. The document exists
            // only for the length of this call.
            htmlDocument.LoadHtml(result);
            // Looks up the element whose id is content. Because the XPath on the next line begins
            // with //, XPath evaluates it from the document root, so the grid list is matched
            // wherever it sits in the page, not only under this element.
            HtmlNode hDocument = htmlDocument.GetElementbyId("content");
            HtmlNodeCollection liNodes = hDocument.SelectNodes("//ol[@class='grid_view']/li");
            // Entries are appended in the order they appear in the page, so the list keeps the
            // page's ranking order; the first li becomes index 0 of topMovie1.
            foreach (HtmlNode listnode in liNodes)
            {

                // A new model is built for each li, so entries never share an instance.
                movieModel1 movie = new movieModel1();
                // The poster link's href is stored as the id. The list box handlers later keep
                // only its digits, so an href of "/subject/123/" gives a movieID of "123".
                movie.id = listnode.SelectSingleNode(".//div[@class='item']/div[@class='pic']/a").Attributes["href"].Value;
                // The anchor's first child node supplies both the poster address (src) and, on the
                // next line, the title (alt). The title therefore comes from the image's alt text,
                // which requires the image to be the anchor's first child.
                movie.image = listnode.SelectSingleNode(".//div[@class='item']/div[@class='pic']/a").ChildNodes[0].Attributes["src"].Value;
                movie.title = listnode.SelectSingleNode(".//div[@class='item']/div[@class='pic']/a").ChildNodes[0].Attributes["alt"].Value;
                // SelectSingleNode returns the first p under the bd block in document order, which
                // is the detail paragraph; the quote paragraph is read separately further down.
                string info = listnode.SelectSingleNode(".//div[@class='item']/div[@class='info']/div[@class='bd']/p").InnerText;
                // The clean-up order matters. Newlines go first so the long indent runs meet on
                // one line. Then "&nbsp" and each ";" are removed, which turns "&nbsp;" into a
                // space. Trim follows, and a run of 28 spaces (the indent between the two detail
                // lines) becomes a single line break. For example, "\n  Director: X&nbsp;&nbsp;\n"
                // + 28 spaces + "1994 / Drama\n" ends up as "Director: X  \n1994 / Drama". Any
                // other ";" in the text is also lost.
                info = info.Replace("\n", "");
                info = info.Replace("&nbsp", " ");
                info = info.Replace(";", "");
                info = info.Trim();
                info = info.Replace("                            ", "\n");
                movie.info = info;
                // XPath positions start at 1. span[1] is the first span in the star block and is
                // kept as the rating text, and span[2], the second span, is kept as the count
                // text. Both stay strings exactly as the page shows them, with no number parsing.
                movie.rating = listnode.SelectSingleNode(".//div[@class='item']/div[@class='info']/div[@class='bd']/div[@class='star']/span[1]").InnerText;
                movie.rateCount = listnode.SelectSingleNode(".//div[@class='item']/div[@class='info']/div[@class='bd']/div[@class='star']/span[2]").InnerText;
                // The quote span is optional. When the lookup finds nothing, movie.quote is not
                // assigned and keeps whatever value movieModel1 gives it.
                if (listnode.SelectSingleNode(".//div[@class='item']/div[@class='info']/div[@class='bd']/p[@class='quote']/span") != null)
                    movie.quote = listnode.SelectSingleNode(".//div[@class='item']/div[@class='info']/div[@class='bd']/p[@class='quote']/span").InnerText;
                // Adding to the ObservableCollection notifies toplistBox1, which is bound to it,
                // so each movie appears as soon as it is added.
                topMovie1.Add(movie);
            }
            // The bar is collapsed only after the loop, so it keeps blocking a second fetch for
            // the whole parse. Once it is collapsed the list is no longer empty, and the guard in
            // myPivot_SelectionChanged stops further fetches of this tab.
            progressBar1.Visibility = Visibility.Collapsed;
            LoadingText1.Visibility = Visibility.Collapsed;

        }

        /// <summary>
        /// Second-tab counterpart of webClient_DownloadStringCompleted1. It uses the same node
        /// paths and text clean-up, but fills topMovie2 and toggles progressBar2 and LoadingText2.
        /// The ten handlers are copies, so a change to the scraping rules must be made in each of
        /// them.
        /// </summary>
        private void webClient_DownloadStringCompleted2(object sender, DownloadStringCompletedEventArgs e)
        {
            // After a failed download the list is still empty and the bar is collapsed.
            // myPivot_SelectionChanged treats that state as "not fetched yet", so selecting tab
            // two again retries the request.
            if (e.Error != null)
            {
                progressBar2.Visibility = Visibility.Collapsed;
                LoadingText2.Visibility = Visibility.Collapsed;
                return;
            }
            string result = e.Result;
            HtmlDocument htmlDocument = new HtmlDocument();//解析html的类
            htmlDocument.LoadHtml(result);
            HtmlNode hDocument = htmlDocument.GetElementbyId("content");
            HtmlNodeCollection liNodes = hDocument.SelectNodes("//ol[@class='grid_view']/li");
            foreach (HtmlNode listnode in liNodes)
            {

                movieModel1 movie = new movieModel1();
                movie.id = listnode.SelectSingleNode(".//div[@class='item']/div[@class='pic']/a").Attributes["href"].Value;
                movie.image = listnode.SelectSingleNode(".//div[@class='item']/div[@class='pic']/a").ChildNodes[0].Attributes["src"].Value;
                movie.title = listnode.SelectSingleNode(".//div[@class='item']/div[@class='pic']/a").ChildNodes[0].Attributes["alt"].Value;
                string info = listnode.SelectSingleNode(".//div[@class='item']/div[@class='info']/div[@class='bd']/p").InnerText;
                // As in the first handler, the 28-space literal further down must match the page's
                // indent exactly. If that width changes, the spaces remain and no line break is
                // inserted between the two detail lines.
                info = info.Replace("\n", "");
                info = info.Replace("&nbsp", " ");
                info = info.Replace(";", "");
                info = info.Trim();
                info = info.Replace("                            ", "\n");
                movie.info = info;
                movie.rating = listnode.SelectSingleNode(".//div[@class='item']/div[@class='info']/div[@class='bd']/div[@class='star']/span[1]").InnerText;
                movie.rateCount = listnode.SelectSingleNode(".//div[@class='item']/div[@class='info']/div[@class='bd']/div[@class='star']/span[2]").InnerText;
                if (listnode.SelectSingleNode(".//div[@class='item']/div[@class='info']/div[@class='bd']/p[@class='quote']/span") != null)
                    movie.quote = listnode.SelectSingleNode(".//div[@class='item']/div[@class='info']/div[@class='bd']/p[@class='quote']/span").InnerText;
                // topMovie2 already exists here. It is created in the same step that starts this
                // download, and the progress-bar guard prevents it from being replaced while the
                // download runs.
                topMovie2.Add(movie);
            }
            progressBar2.Visibility = Visibility.Collapsed;
            LoadingText2.Visibility = Visibility.Collapsed;

        }

        /// <summary>
        /// Parses the third tab's page (ranks offset by 50) into topMovie3, using the same node
        /// paths as the other nine handlers.
        /// </summary>
        private void webClient_DownloadStringCompleted3(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                progressBar3.Visibility = Visibility.Collapsed;
                LoadingText3.Visibility = Visibility.Collapsed;
                return;
            }
            string result = e.Result;
            HtmlDocument htmlDocument = new HtmlDocument();//解析html的类
            htmlDocument.LoadHtml(result);
            HtmlNode hDocument = htmlDocument.GetElementbyId("content");
            HtmlNodeCollection liNodes = hDocument.SelectNodes("//ol[@class='grid_view']/li");
            foreach (HtmlNode listnode in liNodes)
            {

                movieModel1 movie = new movieModel1();
                // Each of id, image and title looks up the same poster anchor again instead of
                // keeping it in a variable. All three read from one node.
                movie.id = listnode.SelectSingleNode(".//div[@class='item']/div[@class='pic']/a").Attributes["href"].Value;
                movie.image = listnode.SelectSingleNode(".//div[@class='item']/div[@class='pic']/a").ChildNodes[0].Attributes["src"].Value;
                movie.title = listnode.SelectSingleNode(".//div[@class='item']/div[@class='pic']/a").ChildNodes[0].Attributes["alt"].Value;
                string info = listnode.SelectSingleNode(".//div[@class='item']/div[@class='info']/div[@class='bd']/p").InnerText;
                info = info.Replace("\n", "");
                info = info.Replace("&nbsp", " ");
                info = info.Replace(";", "");
                info = info.Trim();
                info = info.Replace("                            ", "\n");
                movie.info = info;
                movie.rating = listnode.SelectSingleNode(".//div[@class='item']/div[@class='info']/div[@class='bd']/div[@class='star']/span[1]").InnerText;
                movie.rateCount = listnode.SelectSingleNode(".//div[@class='item']/div[@class='info']/div[@class='bd']/div[@class='star']/span[2]").InnerText;
                if (listnode.SelectSingleNode(".//div[@class='item']/div[@class='info']/div[@class='bd']/p[@class='quote']/span") != null)
                    movie.quote = listnode.SelectSingleNode(".//div[@class='item']/div[@class='info']/div[@class='bd']/p[@class='quote']/span").InnerText;
                // Because entries are appended in page order, positions in topMovie3 match the
                // SelectedIndex that toplistBox3_SelectionChanged reads.
                topMovie3.Add(movie);
            }
            // Collapsing the bar here lets a later selection of the tab refetch only when nothing
            // was added.
            progressBar3.Visibility = Visibility.Collapsed;
            LoadingText3.Visibility = Visibility.Collapsed;

        }

        /// <summary>
        /// Completion handler for the fourth tab (start=75). It writes to topMovie4 and hides
        /// progressBar4 and LoadingText4 when done.
        /// </summary>
        private void webClient_DownloadStringCompleted4(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                // The early return leaves topMovie4 bound but empty, so the tab shows a blank list
                // until it is selected again and refetched.
                progressBar4.Visibility = Visibility.Collapsed;
                LoadingText4.Visibility = Visibility.Collapsed;
                return;
            }
            string result = e.Result;
            HtmlDocument htmlDocument = new HtmlDocument();//解析html的类
            htmlDocument.LoadHtml(result);
            HtmlNode hDocument = htmlDocument.GetElementbyId("content");
            HtmlNodeCollection liNodes = hDocument.SelectNodes("//ol[@class='grid_view']/li");
            foreach (HtmlNode listnode in liNodes)
            {

                movieModel1 movie = new movieModel1();
                movie.id = listnode.SelectSingleNode(".//div[@class='item']/div[@class='pic']/a").Attributes["href"].Value;
                movie.image = listnode.SelectSingleNode(".//div[@class='item']/div[@class='pic']/a").ChildNodes[0].Attributes["src"].Value;
                movie.title = listnode.SelectSingleNode(".//div[@class='item']/div[@class='pic']/a").ChildNodes[0].Attributes["alt"].Value;
                string info = listnode.SelectSingleNode(".//div[@class='item']/div[@class='info']/div[@class='bd']/p").InnerText;
                info = info.Replace("\n", "");
                info = info.Replace("&nbsp", " ");
                info = info.Replace(";", "");
                info = info.Trim();
                info = info.Replace("                            ", "\n");
                movie.info = info;
                movie.rating = listnode.SelectSingleNode(".//div[@class='item']/div[@class='info']/div[@class='bd']/div[@class='star']/span[1]").InnerText;
                movie.rateCount = listnode.SelectSingleNode(".//div[@class='item']/div[@class='info']/div[@class='bd']/div[@class='star']/span[2]").InnerText;
                if (listnode.SelectSingleNode(".//div[@class='item']/div[@class='info']/div[@class='bd']/p[@class='quote']/span") != null)
                    movie.quote = listnode.SelectSingleNode(".//div[@class='item']/div[@class='info']/div[@class='bd']/p[@class='quote']/span").InnerText;
                // One entry is added per li in the grid list, so the tab holds exactly as many
                // movies as that page lists.
                topMovie4.Add(movie);
            }
            progressBar4.Visibility = Visibility.Collapsed;
            LoadingText4.Visibility = Visibility.Collapsed;

        }

        /// <summary>
        /// Fifth tab (start=100): the same scrape, with results going into topMovie5.
        /// </summary>
        private void webClient_DownloadStringCompleted5(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                progressBar5.Visibility = Visibility.Collapsed;
                LoadingText5.Visibility = Visibility.Collapsed;
                return;
            }
            string result = e.Result;
            HtmlDocument htmlDocument = new HtmlDocument();//解析html的类
            htmlDocument.LoadHtml(result);
            HtmlNode hDocument = htmlDocument.GetElementbyId("content");
            HtmlNodeCollection liNodes = hDocument.SelectNodes("//ol[@class='grid_view']/li");
            foreach (HtmlNode listnode in liNodes)
            {

                movieModel1 movie = new movieModel1();
                movie.id = listnode.SelectSingleNode(".//div[@class='item']/div[@class='pic']/a").Attributes["href"].Value;
                movie.image = listnode.SelectSingleNode(".//div[@class='item']/div[@class='pic']/a").ChildNodes[0].Attributes["src"].Value;
                movie.title = listnode.SelectSingleNode(".//div[@class='item']/div[@class='pic']/a").ChildNodes[0].Attributes["alt"].Value;
                string info = listnode.SelectSingleNode(".//div[@class='item']/div[@class='info']/div[@class='bd']/p").InnerText;
                info = info.Replace("\n", "");
                info = info.Replace("&nbsp", " ");
                info = info.Replace(";", "");
                info = info.Trim();
                info = info.Replace("                            ", "\n");
                movie.info = info;
                movie.rating = listnode.SelectSingleNode(".//div[@class='item']/div[@class='info']/div[@class='bd']/div[@class='star']/span[1]").InnerText;
                movie.rateCount = listnode.SelectSingleNode(".//div[@class='item']/div[@class='info']/div[@class='bd']/div[@class='star']/span[2]").InnerText;
                // The quote node is looked up twice: once to test it for null and once to read its
                // text.
                if (listnode.SelectSingleNode(".//div[@class='item']/div[@class='info']/div[@class='bd']/p[@class='quote']/span") != null)
                    movie.quote = listnode.SelectSingleNode(".//div[@class='item']/div[@class='info']/div[@class='bd']/p[@class='quote']/span").InnerText;
                topMovie5.Add(movie);
            }
            // The indicators are also hidden on the error path above, so every completion of this
            // download ends with them collapsed.
            progressBar5.Visibility = Visibility.Collapsed;
            LoadingText5.Visibility = Visibility.Collapsed;

        }

        /// <summary>
        /// Sixth tab (start=125). It follows the same sequence: check for an error, parse, append
        /// each entry to topMovie6, then hide the indicators.
        /// </summary>
        private void webClient_DownloadStringCompleted6(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                // Hiding the indicators on error returns the tab to the state in which the pivot
                // handler starts a new download.
                progressBar6.Visibility = Visibility.Collapsed;
                LoadingText6.Visibility = Visibility.Collapsed;
                return;
            }
            string result = e.Result;
            HtmlDocument htmlDocument = new HtmlDocument();//解析html的类
            htmlDocument.LoadHtml(result);
            HtmlNode hDocument = htmlDocument.GetElementbyId("content");
            HtmlNodeCollection liNodes = hDocument.SelectNodes("//ol[@class='grid_view']/li");
            foreach (HtmlNode listnode in liNodes)
            {

                movieModel1 movie = new movieModel1();
                movie.id = listnode.SelectSingleNode(".//div[@class='item']/div[@class='pic']/a").Attributes["href"].Value;
                movie.image = listnode.SelectSingleNode(".//div[@class='item']/div[@class='pic']/a").ChildNodes[0].Attributes["src"].Value;
                movie.title = listnode.SelectSingleNode(".//div[@class='item']/div[@class='pic']/a").ChildNodes[0].Attributes["alt"].Value;
                string info = listnode.SelectSingleNode(".//div[@class='item']/div[@class='info']/div[@class='bd']/p").InnerText;
                info = info.Replace("\n", "");
                info = info.Replace("&nbsp", " ");
                info = info.Replace(";", "");
                info = info.Trim();
                info = info.Replace("                            ", "\n");
                movie.info = info;
                // The rating and count are stored as raw text. Any formatting the page adds around
                // the number stays part of the value.
                movie.rating = listnode.SelectSingleNode(".//div[@class='item']/div[@class='info']/div[@class='bd']/div[@class='star']/span[1]").InnerText;
                movie.rateCount = listnode.SelectSingleNode(".//div[@class='item']/div[@class='info']/div[@class='bd']/div[@class='star']/span[2]").InnerText;
                if (listnode.SelectSingleNode(".//div[@class='item']/div[@class='info']/div[@class='bd']/p[@class='quote']/span") != null)
                    movie.quote = listnode.SelectSingleNode(".//div[@class='item']/div[@class='info']/div[@class='bd']/p[@class='quote']/span").InnerText;
                topMovie6.Add(movie);
            }
            progressBar6.Visibility = Visibility.Collapsed;
            LoadingText6.Visibility = Visibility.Collapsed;

        }

        /// <summary>
        /// Seventh tab (start=150), filling topMovie7 and clearing progressBar7 and LoadingText7 at
        /// the end.
        /// </summary>
        private void webClient_DownloadStringCompleted7(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                progressBar7.Visibility = Visibility.Collapsed;
                LoadingText7.Visibility = Visibility.Collapsed;
                return;
            }
            string result = e.Result;
            HtmlDocument htmlDocument = new HtmlDocument();//解析html的类
            htmlDocument.LoadHtml(result);
            HtmlNode hDocument = htmlDocument.GetElementbyId("content");
            HtmlNodeCollection liNodes = hDocument.SelectNodes("//ol[@class='grid_view']/li");
            foreach (HtmlNode listnode in liNodes)
            {

                movieModel1 movie = new movieModel1();
                movie.id = listnode.SelectSingleNode(".//div[@class='item']/div[@class='pic']/a").Attributes["href"].Value;
                movie.image = listnode.SelectSingleNode(".//div[@class='item']/div[@class='pic']/a").ChildNodes[0].Attributes["src"].Value;
                movie.title = listnode.SelectSingleNode(".//div[@class='item']/div[@class='pic']/a").ChildNodes[0].Attributes["alt"].Value;
                string info = listnode.SelectSingleNode(".//div[@class='item']/div[@class='info']/div[@class='bd']/p").InnerText;
                // The clean-up steps must keep their order: if the 28-space replacement ran before
                // newline removal, the indent would still be split by line breaks and would not
                // match.
                info = info.Replace("\n", "");
                info = info.Replace("&nbsp", " ");
                info = info.Replace(";", "");
                info = info.Trim();
                info = info.Replace("                            ", "\n");
                movie.info = info;
                movie.rating = listnode.SelectSingleNode(".//div[@class='item']/div[@class='info']/div[@class='bd']/div[@class='star']/span[1]").InnerText;
                movie.rateCount = listnode.SelectSingleNode(".//div[@class='item']/div[@class='info']/div[@class='bd']/div[@class='star']/span[2]").InnerText;
                if (listnode.SelectSingleNode(".//div[@class='item']/div[@class='info']/div[@class='bd']/p[@class='quote']/span") != null)
                    movie.quote = listnode.SelectSingleNode(".//div[@class='item']/div[@class='info']/div[@class='bd']/p[@class='quote']/span").InnerText;
                topMovie7.Add(movie);
            }
            progressBar7.Visibility = Visibility.Collapsed;
            LoadingText7.Visibility = Visibility.Collapsed;

        }

        /// <summary>
        /// Eighth tab (start=175), filling topMovie8.
        /// </summary>
        private void webClient_DownloadStringCompleted8(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                progressBar8.Visibility = Visibility.Collapsed;
                LoadingText8.Visibility = Visibility.Collapsed;
                return;
            }
            string result = e.Result;
            HtmlDocument htmlDocument = new HtmlDocument();//解析html的类
            htmlDocument.LoadHtml(result);
            HtmlNode hDocument = htmlDocument.GetElementbyId("content");
            HtmlNodeCollection liNodes = hDocument.SelectNodes("//ol[@class='grid_view']/li");
            foreach (HtmlNode listnode in liNodes)
            {

                movieModel1 movie = new movieModel1();
                // The stored id is the full href text. Only the list box handler reduces it to
                // digits, so the model keeps the original link.
                movie.id = listnode.SelectSingleNode(".//div[@class='item']/div[@class='pic']/a").Attributes["href"].Value;
                movie.image = listnode.SelectSingleNode(".//div[@class='item']/div[@class='pic']/a").ChildNodes[0].Attributes["src"].Value;
                movie.title = listnode.SelectSingleNode(".//div[@class='item']/div[@class='pic']/a").ChildNodes[0].Attributes["alt"].Value;
                string info = listnode.SelectSingleNode(".//div[@class='item']/div[@class='info']/div[@class='bd']/p").InnerText;
                info = info.Replace("\n", "");
                info = info.Replace("&nbsp", " ");
                info = info.Replace(";", "");
                info = info.Trim();
                info = info.Replace("                            ", "\n");
                movie.info = info;
                movie.rating = listnode.SelectSingleNode(".//div[@class='item']/div[@class='info']/div[@class='bd']/div[@class='star']/span[1]").InnerText;
                movie.rateCount = listnode.SelectSingleNode(".//div[@class='item']/div[@class='info']/div[@class='bd']/div[@class='star']/span[2]").InnerText;
                if (listnode.SelectSingleNode(".//div[@class='item']/div[@class='info']/div[@class='bd']/p[@class='quote']/span") != null)
                    movie.quote = listnode.SelectSingleNode(".//div[@class='item']/div[@class='info']/div[@class='bd']/p[@class='quote']/span").InnerText;
                topMovie8.Add(movie);
            }
            progressBar8.Visibility = Visibility.Collapsed;
            LoadingText8.Visibility = Visibility.Collapsed;

        }

        /// <summary>
        /// Ninth tab (start=200), filling topMovie9.
        /// </summary>
        private void webClient_DownloadStringCompleted9(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                progressBar9.Visibility = Visibility.Collapsed;
                LoadingText9.Visibility = Visibility.Collapsed;
                return;
            }
            string result = e.Result;
            HtmlDocument htmlDocument = new HtmlDocument();//解析html的类
            htmlDocument.LoadHtml(result);
            HtmlNode hDocument = htmlDocument.GetElementbyId("content");
            HtmlNodeCollection liNodes = hDocument.SelectNodes("//ol[@class='grid_view']/li");
            foreach (HtmlNode listnode in liNodes)
            {

                movieModel1 movie = new movieModel1();
                // The href, src and alt values are read through Attributes[...].Value, so each of
                // them must be present on the nodes the paths reach.
                movie.id = listnode.SelectSingleNode(".//div[@class='item']/div[@class='pic']/a").Attributes["href"].Value;
                movie.image = listnode.SelectSingleNode(".//div[@class='item']/div[@class='pic']/a").ChildNodes[0].Attributes["src"].Value;
                movie.title = listnode.SelectSingleNode(".//div[@class='item']/div[@class='pic']/a").ChildNodes[0].Attributes["alt"].Value;
                string info = listnode.SelectSingleNode(".//div[@class='item']/div[@class='info']/div[@class='bd']/p").InnerText;
                info = info.Replace("\n", "");
                info = info.Replace("&nbsp", " ");
                info = info.Replace(";", "");
                info = info.Trim();
                info = info.Replace("                            ", "\n");
                movie.info = info;
                movie.rating = listnode.SelectSingleNode(".//div[@class='item']/div[@class='info']/div[@class='bd']/div[@class='star']/span[1]").InnerText;
                movie.rateCount = listnode.SelectSingleNode(".//div[@class='item']/div[@class='info']/div[@class='bd']/div[@class='star']/span[2]").InnerText;
                if (listnode.SelectSingleNode(".//div[@class='item']/div[@class='info']/div[@class='bd']/p[@class='quote']/span") != null)
                    movie.quote = listnode.SelectSingleNode(".//div[@class='item']/div[@class='info']/div[@class='bd']/p[@class='quote']/span").InnerText;
                topMovie9.Add(movie);
            }
            progressBar9.Visibility = Visibility.Collapsed;
            LoadingText9.Visibility = Visibility.Collapsed;

        }

        /// <summary>
        /// Tenth and last tab (start=225), filling topMovie10.
        /// </summary>
        private void webClient_DownloadStringCompleted10(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                progressBar10.Visibility = Visibility.Collapsed;
                LoadingText10.Visibility = Visibility.Collapsed;
                return;
            }
            string result = e.Result;
            HtmlDocument htmlDocument = new HtmlDocument();//解析html的类
            htmlDocument.LoadHtml(result);
            HtmlNode hDocument = htmlDocument.GetElementbyId("content");
            HtmlNodeCollection liNodes = hDocument.SelectNodes("//ol[@class='grid_view']/li");
            foreach (HtmlNode listnode in liNodes)
            {

                movieModel1 movie = new movieModel1();
                movie.id = listnode.SelectSingleNode(".//div[@class='item']/div[@class='pic']/a").Attributes["href"].Value;
                movie.image = listnode.SelectSingleNode(".//div[@class='item']/div[@class='pic']/a").ChildNodes[0].Attributes["src"].Value;
                movie.title = listnode.SelectSingleNode(".//div[@class='item']/div[@class='pic']/a").ChildNodes[0].Attributes["alt"].Value;
                string info = listnode.SelectSingleNode(".//div[@class='item']/div[@class='info']/div[@class='bd']/p").InnerText;
                info = info.Replace("\n", "");
                info = info.Replace("&nbsp", " ");
                info = info.Replace(";", "");
                info = info.Trim();
                info = info.Replace("                            ", "\n");
                movie.info = info;
                movie.rating = listnode.SelectSingleNode(".//div[@class='item']/div[@class='info']/div[@class='bd']/div[@class='star']/span[1]").InnerText;
                movie.rateCount = listnode.SelectSingleNode(".//div[@class='item']/div[@class='info']/div[@class='bd']/div[@class='star']/span[2]").InnerText;
                if (listnode.SelectSingleNode(".//div[@class='item']/div[@class='info']/div[@class='bd']/p[@class='quote']/span") != null)
                    movie.quote = listnode.SelectSingleNode(".//div[@class='item']/div[@class='info']/div[@class='bd']/p[@class='quote']/span").InnerText;
                topMovie10.Add(movie);
            }
            // The indicators are collapsed after the final entry is added, which ends the busy
            // state for tab ten.
            progressBar10.Visibility = Visibility.Collapsed;
            LoadingText10.Visibility = Visibility.Collapsed;

        }

        /// <summary>
        /// Runs on every tab change. When a network is present, the selected item is compared with
        /// each of the ten pivots. For the one that matches and has nothing loaded or loading, the
        /// method shows the indicators, starts the download of that tab's page and binds a new
        /// collection. When no network is present, it shows a toast and starts nothing.
        /// </summary>
        private void myPivot_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // GetIsNetworkAvailable only reports whether some network connection is up; it does
            // not show that the site can be reached. A request that fails anyway goes through the
            // error branch of the completion handler.
            bool ok = System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
            if (ok)//需要判断网络是否存在
            {
                // The ten checks are separate ifs, but SelectedItem can equal only one pivot, so
                // at most one download starts per call.
                if (myPivot.SelectedItem == pivot1)
                {
                    // The tab is fetched while its list is empty and no download of it is running:
                    // the progress bar shows until the response is handled, so returning to this
                    // tab before then does not start a second download.
                    if (toplistBox1.Items.Count == 0 && progressBar1.Visibility == Visibility.Collapsed)
                    {
                        // The bar is made visible before the request starts; this marks the tab as
                        // busy for the guard above.
                        progressBar1.Visibility = Visibility.Visible;
                        LoadingText1.Visibility = Visibility.Visible;
                        // A new WebClient is created for each fetch and is referenced only by this
                        // local variable while its download runs.
                        WebClient webClient1 = new WebClient();
                        // The first tab requests the list without a start parameter; the other
                        // tabs' offsets count from this page as offset 0.
                        webClient1.DownloadStringAsync(new Uri("http://movie.douban.com/top250"));
                        // The handler is attached just after DownloadStringAsync returns. It is
                        // still received because the completion is reported asynchronously, after
                        // this method has returned.
                        webClient1.DownloadStringCompleted += new DownloadStringCompletedEventHandler(webClient_DownloadStringCompleted1);
                        // The new collection replaces any earlier one for this tab and is bound
                        // now, before any result arrives, so the list shows entries as the handler
                        // adds them.
                        topMovie1 = new ObservableCollection<movieModel1>();
                        toplistBox1.ItemsSource = topMovie1;
                    }
                }
                if (myPivot.SelectedItem == pivot2)
                {
                    if (toplistBox2.Items.Count == 0 && progressBar2.Visibility == Visibility.Collapsed)
                    {
                        progressBar2.Visibility = Visibility.Visible;
                        LoadingText2.Visibility = Visibility.Visible;
                        WebClient webClient2 = new WebClient();
                        // Tab two asks for the page that starts at offset 25; each later tab adds
                        // another 25.
                        webClient2.DownloadStringAsync(new Uri("http://movie.douban.com/top250?start=25"));
                        webClient2.DownloadStringCompleted += new DownloadStringCompletedEventHandler(webClient_DownloadStringCompleted2);
                        topMovie2 = new ObservableCollection<movieModel1>();
                        toplistBox2.ItemsSource = topMovie2;
                    }
                }
                if (myPivot.SelectedItem == pivot3)
                {
                    if (toplistBox3.Items.Count == 0 && progressBar3.Visibility == Visibility.Collapsed)
                    {
                        progressBar3.Visibility = Visibility.Visible;
                        LoadingText3.Visibility = Visibility.Visible;
                        WebClient webClient3 = new WebClient();
                        webClient3.DownloadStringAsync(new Uri("http://movie.douban.com/top250?start=50"));
                        webClient3.DownloadStringCompleted += new DownloadStringCompletedEventHandler(webClient_DownloadStringCompleted3);
                        topMovie3 = new ObservableCollection<movieModel1>();
                        toplistBox3.ItemsSource = topMovie3;
                    }
                }
                if (myPivot.SelectedItem == pivot4)
                {
                    if (toplistBox4.Items.Count == 0 && progressBar4.Visibility == Visibility.Collapsed)
                    {
                        progressBar4.Visibility = Visibility.Visible;
                        LoadingText4.Visibility = Visibility.Visible;
                        WebClient webClient4 = new WebClient();
                        webClient4.DownloadStringAsync(new Uri("http://movie.douban.com/top250?start=75"));
                        webClient4.DownloadStringCompleted += new DownloadStringCompletedEventHandler(webClient_DownloadStringCompleted4);
                        topMovie4 = new ObservableCollection<movieModel1>();
                        toplistBox4.ItemsSource = topMovie4;
                    }
                }
                if (myPivot.SelectedItem == pivot5)
                {
                    if (toplistBox5.Items.Count == 0 && progressBar5.Visibility == Visibility.Collapsed)
                    {
                        progressBar5.Visibility = Visibility.Visible;
                        LoadingText5.Visibility = Visibility.Visible;
                        WebClient webClient5 = new WebClient();
                        // Tab five starts at offset 100, which is 25 × 4.
                        webClient5.DownloadStringAsync(new Uri("http://movie.douban.com/top250?start=100"));
                        webClient5.DownloadStringCompleted += new DownloadStringCompletedEventHandler(webClient_DownloadStringCompleted5);
                        topMovie5 = new ObservableCollection<movieModel1>();
                        toplistBox5.ItemsSource = topMovie5;
                    }
                }
                if (myPivot.SelectedItem == pivot6)
                {
                    if (toplistBox6.Items.Count == 0 && progressBar6.Visibility == Visibility.Collapsed)
                    {
                        progressBar6.Visibility = Visibility.Visible;
                        LoadingText6.Visibility = Visibility.Visible;
                        WebClient webClient6 = new WebClient();
                        webClient6.DownloadStringAsync(new Uri("http://movie.douban.com/top250?start=125"));
                        webClient6.DownloadStringCompleted += new DownloadStringCompletedEventHandler(webClient_DownloadStringCompleted6);
                        topMovie6 = new ObservableCollection<movieModel1>();
                        toplistBox6.ItemsSource = topMovie6;
                    }
                }
                if (myPivot.SelectedItem == pivot7)
                {
                    if (toplistBox7.Items.Count == 0 && progressBar7.Visibility == Visibility.Collapsed)
                    {
                        progressBar7.Visibility = Visibility.Visible;
                        LoadingText7.Visibility = Visibility.Visible;
                        WebClient webClient7 = new WebClient();
                        webClient7.DownloadStringAsync(new Uri("http://movie.douban.com/top250?start=150"));
                        webClient7.DownloadStringCompleted += new DownloadStringCompletedEventHandler(webClient_DownloadStringCompleted7);
                        topMovie7 = new ObservableCollection<movieModel1>();
                        toplistBox7.ItemsSource = topMovie7;
                    }
                }
                if (myPivot.SelectedItem == pivot8)
                {
                    if (toplistBox8.Items.Count == 0 && progressBar8.Visibility == Visibility.Collapsed)
                    {
                        progressBar8.Visibility = Visibility.Visible;
                        LoadingText8.Visibility = Visibility.Visible;
                        WebClient webClient8 = new WebClient();
                        webClient8.DownloadStringAsync(new Uri("http://movie.douban.com/top250?start=175"));
                        webClient8.DownloadStringCompleted += new DownloadStringCompletedEventHandler(webClient_DownloadStringCompleted8);
                        topMovie8 = new ObservableCollection<movieModel1>();
                        toplistBox8.ItemsSource = topMovie8;
                    }
                }
                if (myPivot.SelectedItem == pivot9)
                {
                    if (toplistBox9.Items.Count == 0 && progressBar9.Visibility == Visibility.Collapsed)
                    {
                        progressBar9.Visibility = Visibility.Visible;
                        LoadingText9.Visibility = Visibility.Visible;
                        WebClient webClient9 = new WebClient();
                        webClient9.DownloadStringAsync(new Uri("http://movie.douban.com/top250?start=200"));
                        webClient9.DownloadStringCompleted += new DownloadStringCompletedEventHandler(webClient_DownloadStringCompleted9);
                        topMovie9 = new ObservableCollection<movieModel1>();
                        toplistBox9.ItemsSource = topMovie9;
                    }
                }
                if (myPivot.SelectedItem == pivot10)
                {
                    if (toplistBox10.Items.Count == 0 && progressBar10.Visibility == Visibility.Collapsed)
                    {
                        progressBar10.Visibility = Visibility.Visible;
                        LoadingText10.Visibility = Visibility.Visible;
                        WebClient webClient10 = new WebClient();
                        // Tab ten starts at offset 225, which is 25 × 9, the last step of the
                        // sequence.
                        webClient10.DownloadStringAsync(new Uri("http://movie.douban.com/top250?start=225"));
                        webClient10.DownloadStringCompleted += new DownloadStringCompletedEventHandler(webClient_DownloadStringCompleted10);
                        topMovie10 = new ObservableCollection<movieModel1>();
                        toplistBox10.ItemsSource = topMovie10;
                    }
                }
            }
            else
            {
                // Shown for any tab change while no network is available. Nothing is fetched and
                // the indicators stay collapsed, so selecting the tab again after connecting
                // starts the download.
                ToastPrompt toast = new ToastPrompt { Message = "请检查网络", Height = 70, Opacity = 0.93, Background = new SolidColorBrush(Colors.Gray), FontSize = 20 };
                toast.Show();
            }
        }

        /// <summary>
        /// Opens the detail page for the tapped movie on tab one. Every digit in the stored href is
        /// joined in order, so "/subject/123/" gives a movieID of "123", and digits anywhere else
        /// in the link are joined in as well. collectionID is never assigned, so the query always
        /// carries it empty.
        /// </summary>
        private void toplistBox1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex is -1 when the selection is cleared. The reset at the end of this
            // method raises this event again, and this check makes that second call do nothing.
            if (toplistBox1.SelectedIndex != -1)
            {
                // The index is valid for topMovie1 because that collection is toplistBox1's
                // ItemsSource.
                string str = topMovie1[toplistBox1.SelectedIndex].id;

                string movieID = "";
                string collectionID = "";
                for (int i = 0; i < str.Length; i++)
                {
                    // Convert.ToChar turns the one-character substring into a char so it can be
                    // compared with the '0' to '9' range. Digits outside that ASCII range are
                    // dropped.
                    if (Convert.ToChar(str.Substring(i, 1)) >= '0' && Convert.ToChar(str.Substring(i, 1)) <= '9')
                        movieID = movieID + str.Substring(i, 1);
                }

                // movieID holds only ASCII digits, so it is appended to the query without
                // escaping. The path is relative to the app package.
                NavigationService.Navigate(new Uri("/WinDou/MovieDetail.xaml?movieID=" + movieID + "&collectionID=" + collectionID, UriKind.Relative));
                // Clearing the selection lets the same movie be tapped again later; without it,
                // tapping the item that is already selected would not raise SelectionChanged.
                toplistBox1.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Tab ten's version: the same digit extraction and navigation, reading from topMovie10.
        /// </summary>
        private void toplistBox10_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (toplistBox10.SelectedIndex != -1)
            {
                string str = topMovie10[toplistBox10.SelectedIndex].id;

                string movieID = "";
                string collectionID = "";
                for (int i = 0; i < str.Length; i++)
                {
                    if (Convert.ToChar(str.Substring(i, 1)) >= '0' && Convert.ToChar(str.Substring(i, 1)) <= '9')
                        movieID = movieID + str.Substring(i, 1);
                }

                NavigationService.Navigate(new Uri("/WinDou/MovieDetail.xaml?movieID=" + movieID + "&collectionID=" + collectionID, UriKind.Relative));
                // The reset raises this handler again with SelectedIndex -1, which the check at
                // the top ignores.
                toplistBox10.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Tab nine's version, reading from topMovie9 at the tapped index.
        /// </summary>
        private void toplistBox9_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (toplistBox9.SelectedIndex != -1)
            {
                string str = topMovie9[toplistBox9.SelectedIndex].id;

                string movieID = "";
                string collectionID = "";
                for (int i = 0; i < str.Length; i++)
                {
                    if (Convert.ToChar(str.Substring(i, 1)) >= '0' && Convert.ToChar(str.Substring(i, 1)) <= '9')
                        movieID = movieID + str.Substring(i, 1);
                }

                NavigationService.Navigate(new Uri("/WinDou/MovieDetail.xaml?movieID=" + movieID + "&collectionID=" + collectionID, UriKind.Relative));
                toplistBox9.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Tab eight's version, reading from topMovie8.
        /// </summary>
        private void toplistBox8_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (toplistBox8.SelectedIndex != -1)
            {
                string str = topMovie8[toplistBox8.SelectedIndex].id;

                string movieID = "";
                string collectionID = "";
                for (int i = 0; i < str.Length; i++)
                {
                    if (Convert.ToChar(str.Substring(i, 1)) >= '0' && Convert.ToChar(str.Substring(i, 1)) <= '9')
                        movieID = movieID + str.Substring(i, 1);
                }

                NavigationService.Navigate(new Uri("/WinDou/MovieDetail.xaml?movieID=" + movieID + "&collectionID=" + collectionID, UriKind.Relative));
                toplistBox8.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Tab seven's version, reading from topMovie7.
        /// </summary>
        private void toplistBox7_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (toplistBox7.SelectedIndex != -1)
            {
                string str = topMovie7[toplistBox7.SelectedIndex].id;

                string movieID = "";
                string collectionID = "";
                for (int i = 0; i < str.Length; i++)
                {
                    if (Convert.ToChar(str.Substring(i, 1)) >= '0' && Convert.ToChar(str.Substring(i, 1)) <= '9')
                        movieID = movieID + str.Substring(i, 1);
                }

                NavigationService.Navigate(new Uri("/WinDou/MovieDetail.xaml?movieID=" + movieID + "&collectionID=" + collectionID, UriKind.Relative));
                toplistBox7.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Tab six's version, reading from topMovie6.
        /// </summary>
        private void toplistBox6_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (toplistBox6.SelectedIndex != -1)
            {
                string str = topMovie6[toplistBox6.SelectedIndex].id;

                string movieID = "";
                string collectionID = "";
                for (int i = 0; i < str.Length; i++)
                {
                    if (Convert.ToChar(str.Substring(i, 1)) >= '0' && Convert.ToChar(str.Substring(i, 1)) <= '9')
                        movieID = movieID + str.Substring(i, 1);
                }

                NavigationService.Navigate(new Uri("/WinDou/MovieDetail.xaml?movieID=" + movieID + "&collectionID=" + collectionID, UriKind.Relative));
                toplistBox6.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Tab five's version, reading from topMovie5.
        /// </summary>
        private void toplistBox5_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (toplistBox5.SelectedIndex != -1)
            {
                string str = topMovie5[toplistBox5.SelectedIndex].id;

                string movieID = "";
                string collectionID = "";
                for (int i = 0; i < str.Length; i++)
                {
                    if (Convert.ToChar(str.Substring(i, 1)) >= '0' && Convert.ToChar(str.Substring(i, 1)) <= '9')
                        movieID = movieID + str.Substring(i, 1);
                }

                NavigationService.Navigate(new Uri("/WinDou/MovieDetail.xaml?movieID=" + movieID + "&collectionID=" + collectionID, UriKind.Relative));
                toplistBox5.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Tab four's version, reading from topMovie4.
        /// </summary>
        private void toplistBox4_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (toplistBox4.SelectedIndex != -1)
            {
                string str = topMovie4[toplistBox4.SelectedIndex].id;

                string movieID = "";
                string collectionID = "";
                for (int i = 0; i < str.Length; i++)
                {
                    if (Convert.ToChar(str.Substring(i, 1)) >= '0' && Convert.ToChar(str.Substring(i, 1)) <= '9')
                        movieID = movieID + str.Substring(i, 1);
                }

                NavigationService.Navigate(new Uri("/WinDou/MovieDetail.xaml?movieID=" + movieID + "&collectionID=" + collectionID, UriKind.Relative));
                toplistBox4.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Tab three's version, reading from topMovie3.
        /// </summary>
        private void toplistBox3_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (toplistBox3.SelectedIndex != -1)
            {
                string str = topMovie3[toplistBox3.SelectedIndex].id;

                string movieID = "";
                string collectionID = "";
                for (int i = 0; i < str.Length; i++)
                {
                    if (Convert.ToChar(str.Substring(i, 1)) >= '0' && Convert.ToChar(str.Substring(i, 1)) <= '9')
                        movieID = movieID + str.Substring(i, 1);
                }

                NavigationService.Navigate(new Uri("/WinDou/MovieDetail.xaml?movieID=" + movieID + "&collectionID=" + collectionID, UriKind.Relative));
                toplistBox3.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Tab two's version, reading from topMovie2. Like the others, it builds movieID one
        /// character at a time and leaves collectionID empty.
        /// </summary>
        private void toplistBox2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (toplistBox2.SelectedIndex != -1)
            {
                string str = topMovie2[toplistBox2.SelectedIndex].id;

                string movieID = "";
                string collectionID = "";
                for (int i = 0; i < str.Length; i++)
                {
                    if (Convert.ToChar(str.Substring(i, 1)) >= '0' && Convert.ToChar(str.Substring(i, 1)) <= '9')
                        movieID = movieID + str.Substring(i, 1);
                }

                NavigationService.Navigate(new Uri("/WinDou/MovieDetail.xaml?movieID=" + movieID + "&collectionID=" + collectionID, UriKind.Relative));
                toplistBox2.SelectedIndex = -1;
            }
        }

        
    }
}
