/*
 * Builds a movie chart page from one download of the chart web page. While a network is available,
 * a single WebClient fetches the HTML, and three completion handlers each parse the same string
 * with HtmlAgilityPack. The first handler fills an observable list of movieModel1 rows shown in
 * newlistBox1. The second fills ten buttons from the element with id listCont2, and the third
 * fills ten more buttons plus text blocks from listCont1. Each entry's href is kept in a string
 * field; tapping a row or button takes the digits of that href and navigates to MovieDetail.xaml
 * with them as movieID and an empty collectionID.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.Collections.ObjectModel;
using Coding4Fun.Phone.Controls;
using WinDou.Model;
using System.Windows.Media;
using System.Net.NetworkInformation;
using HtmlAgilityPack;

namespace WinDou.WinDou
{
    public partial class newPage : PhoneApplicationPage
    {
        /// <summary>
        /// Backing store for newMovie1. It is set in the constructor only when a network is
        /// available, and stays null otherwise.
        /// </summary>
        private ObservableCollection<movieModel1> newMovieList;
        /// <summary>
        /// Plain wrapper with no change notification. The list box receives this object once as its
        /// ItemsSource, so assigning a new collection here later would not reach the list box; rows
        /// are added to the existing collection instead.
        /// </summary>
        public ObservableCollection<movieModel1> newMovie1
        {
            get { return newMovieList; }
            set
            {
                newMovieList = value;
            }
        }

        /// <summary>
        /// Hrefs of the entries in the listCont2 block, filled by
        /// webClient_DownloadStringCompleted1: goodlinkN holds the anchor of li[N+1], because li[1]
        /// is a heading. They start empty, so a button clicked before loading runs its loop zero
        /// times and navigates with an empty movieID.
        /// </summary>
        private string goodlink1 = "";
        private string goodlink2 = "";
        private string goodlink3 = "";
        private string goodlink4 = "";
        private string goodlink5 = "";
        private string goodlink6 = "";
        private string goodlink7 = "";
        private string goodlink8 = "";
        private string goodlink9 = "";
        private string goodlink10 = "";

        /// <summary>
        /// Same scheme for the listCont1 block filled by webClient_DownloadStringCompleted2:
        /// seallinkN comes from li[N+1] and is read by hyperlinkButton(N+10)_Click.
        /// </summary>
        private string seallink1 = "";
        private string seallink2 = "";
        private string seallink3 = "";
        private string seallink4 = "";
        private string seallink5 = "";
        private string seallink6 = "";
        private string seallink7 = "";
        private string seallink8 = "";
        private string seallink9 = "";
        private string seallink10 = "";

        public newPage()
        {
            InitializeComponent();
            // Checked once, at construction. Without a network the page only shows a toast and
            // starts no download, so neither the list nor the buttons are ever filled.
            bool haveInternet = NetworkInterface.GetIsNetworkAvailable();
            if (haveInternet)
            {
                // The indicator stays visible until the first completion handler hides it, whether
                // on success or on error.
                progressBar1.Visibility = Visibility.Visible;
                LoadingText1.Visibility = Visibility.Visible;
                // One client serves all three handlers, so the page is fetched once and each
                // handler builds its own DOM from the same result string.
                WebClient webClient = new WebClient();
                webClient.DownloadStringAsync(new Uri("http://movie.douban.com/chart", UriKind.Absolute));
                // Handlers of a multicast event run in the order they were added, so the movie
                // list is filled before the two button blocks.
                webClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(webClient_DownloadStringCompleted);
                webClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(webClient_DownloadStringCompleted1);
                webClient.DownloadStringCompleted += new DownloadStringCompletedEventHandler(webClient_DownloadStringCompleted2);
                // The first completion handler adds to this collection, so it must exist before
                // that handler runs.
                newMovie1 = new ObservableCollection<movieModel1>();
                // Binding the observable collection makes each Add in the first handler appear as
                // a new row with no further code.
                newlistBox1.ItemsSource = newMovie1;
            }
            else
            {
                // Shown in place of the progress indicator; nothing else on the page changes in
                // this branch.
                var t = new ToastPrompt()
                {
                    Message = "请检查网络",
                    Height = 70,
                    Opacity = 0.93,
                    Background = new SolidColorBrush(Colors.Gray),
                    FontSize = 20
                };
                t.Show();
            }
        }
        /// <summary>
        /// Parses the chart tables into movieModel1 rows. Under the element with id content, every
        /// table inside a div of class indent is one movie, and its fields come from fixed
        /// positions inside that table.
        /// </summary>
        void webClient_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            // Only this handler hides the progress indicator on failure; the other two handlers
            // just return and leave their controls as they were.
            if (e.Error != null)
            {
                progressBar1.Visibility = Visibility.Collapsed;
                LoadingText1.Visibility = Visibility.Collapsed;
                return;
            }
            string result = e.Result;
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(result);
            HtmlNode node = doc.GetElementbyId("content");
            // The leading .// keeps the search inside content; each matching table becomes one
            // row, in document order.
            HtmlNodeCollection top10lists = node.SelectNodes(".//div[@class='indent']/table");
            foreach (HtmlNode node1 in top10lists)
            {
                movieModel1 m = new movieModel1();
                // id keeps the full href of the poster anchor; the numeric movie ID is taken from
                // it only when the row is tapped.
                m.id = node1.SelectSingleNode(".//a[@class='nbg']").Attributes["href"].Value;
                m.title = node1.SelectSingleNode(".//a[@class='nbg']").Attributes["title"].Value;
                // The first img anywhere in the table supplies the poster address.
                m.image = node1.SelectSingleNode(".//img").Attributes["src"].Value;
                m.info = node1.SelectSingleNode(".//p[@class='pl']").InnerText;
                // XPath positions are 1-based: span[2] and span[3] are the second and third span
                // children inside the star block, read as the rating and the rating count. Both
                // are stored as text, not numbers.
                m.rating = node1.SelectSingleNode(".//div[@class='star clearfix']//span[2]").InnerText;
                m.rateCount = node1.SelectSingleNode(".//div[@class='star clearfix']//span[3]").InnerText;
                // Each Add updates the bound list box at once, so rows appear one by one while the
                // loop runs.
                newMovie1.Add(m);
            }
            // Hidden only after every table has been turned into a row.
            progressBar1.Visibility = Visibility.Collapsed;
            LoadingText1.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Opens the detail page for the tapped row, using the same digit extraction as the button
        /// handlers.
        /// </summary>
        private void newlistBox1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Resetting SelectedIndex below raises this event again with -1; this check makes that
            // second call do nothing.
            if (newlistBox1.SelectedIndex != -1)
            {
                // SelectedIndex matches the position in newMovie1 because the list box is bound
                // directly to that collection.
                string movieid = this.newMovie1[this.newlistBox1.SelectedIndex].id;
                string movieID = "";
                // Never filled, so the query always carries collectionID with an empty value.
                string collectionID = "";
                // Keeps every ASCII digit of the href in order and drops everything else. For a
                // href like "a/12b3/", movieID becomes "123"; digits anywhere in the href join the
                // ID, not only those of one path segment.
                for (int i = 0; i < movieid.Length; i++)
                {
                    // Substring(i, 1) always yields exactly one character, which is what
                    // Convert.ToChar(string) needs.
                    if (Convert.ToChar(movieid.Substring(i, 1)) >= '0' && Convert.ToChar(movieid.Substring(i, 1)) <= '9')
                    {
                        movieID += movieid.Substring(i, 1);
                    }
                }
                // Relative URI inside the app; both values travel as query-string parameters.
                NavigationService.Navigate(new Uri(@"/WinDou/MovieDetail.xaml?movieID=" + movieID + @"&collectionID=" + collectionID, UriKind.Relative));
                // Clearing the selection lets the same row be tapped again, since tapping an
                // already selected item does not change the selection.
                newlistBox1.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Fills the listCont2 block. li[1] holds a heading shown in textBlock1, and li[2] to
        /// li[11] are ten entries whose anchor text goes to hyperlinkButton1-10 and whose href goes
        /// to goodlink1-10.
        /// </summary>
        void webClient_DownloadStringCompleted1(object sender, DownloadStringCompletedEventArgs e)
        {
            // On error the buttons keep the content they had, and the goodlink fields stay as they
            // were, empty before a first load.
            if (e.Error != null)
            {
                return;
            }
            string result = e.Result;
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(result);
            // Parsed again from the same result string rather than sharing the first handler's
            // document.
            HtmlNode node = doc.GetElementbyId("listCont2");
            // Only the heading's span text is read from li[1]; it has no link.
            this.textBlock1.Text = node.SelectSingleNode(".//li[1]/span").InnerText;
            this.hyperlinkButton1.Content = node.SelectSingleNode(".//li[2]/div[2]/a").InnerText;
            // The title and link are read from the anchor inside the entry's second div, so
            // whitespace before it does not matter.
            this.goodlink1 = node.SelectSingleNode(".//li[2]/div[2]/a").Attributes["href"].Value;
            // Each pair below repeats the pattern one li further down: li[k+1] feeds
            // hyperlinkButtonk and goodlinkk, so li[3] gives button 2 and goodlink2.
            this.hyperlinkButton2.Content = node.SelectSingleNode(".//li[3]/div[2]/a").InnerText;
            this.goodlink2 = node.SelectSingleNode(".//li[3]/div[2]/a").Attributes["href"].Value;
            this.hyperlinkButton3.Content = node.SelectSingleNode(".//li[4]/div[2]/a").InnerText;
            this.goodlink3 = node.SelectSingleNode(".//li[4]/div[2]/a").Attributes["href"].Value;
            this.hyperlinkButton4.Content = node.SelectSingleNode(".//li[5]/div[2]/a").InnerText;
            this.goodlink4 = node.SelectSingleNode(".//li[5]/div[2]/a").Attributes["href"].Value;
            this.hyperlinkButton5.Content = node.SelectSingleNode(".//li[6]/div[2]/a").InnerText;
            this.goodlink5 = node.SelectSingleNode(".//li[6]/div[2]/a").Attributes["href"].Value;
            this.hyperlinkButton6.Content = node.SelectSingleNode(".//li[7]/div[2]/a").InnerText;
            this.goodlink6 = node.SelectSingleNode(".//li[7]/div[2]/a").Attributes["href"].Value;
            this.hyperlinkButton7.Content = node.SelectSingleNode(".//li[8]/div[2]/a").InnerText;
            this.goodlink7 = node.SelectSingleNode(".//li[8]/div[2]/a").Attributes["href"].Value;
            this.hyperlinkButton8.Content = node.SelectSingleNode(".//li[9]/div[2]/a").InnerText;
            this.goodlink8 = node.SelectSingleNode(".//li[9]/div[2]/a").Attributes["href"].Value;
            this.hyperlinkButton9.Content = node.SelectSingleNode(".//li[10]/div[2]/a").InnerText;
            this.goodlink9 = node.SelectSingleNode(".//li[10]/div[2]/a").Attributes["href"].Value;
            // li[11] is the last entry read; any further li items in the block are ignored.
            this.hyperlinkButton10.Content = node.SelectSingleNode(".//li[11]/div[2]/a").InnerText;
            this.goodlink10 = node.SelectSingleNode(".//li[11]/div[2]/a").Attributes["href"].Value;
        }

        /// <summary>
        /// Fills the listCont1 block like listCont2, but each entry also has a span whose text goes
        /// to a text block. li[k+1] feeds hyperlinkButton(k+10), seallinkk and textBlock(k+21), so
        /// li[2] gives button 11, seallink1 and textBlock22.
        /// </summary>
        void webClient_DownloadStringCompleted2(object sender, DownloadStringCompletedEventArgs e)
        {
            // On error the buttons, text blocks and seallink fields keep their current values.
            if (e.Error != null)
            {
                return;
            }
            string result = e.Result;
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(result);
            HtmlNode node = doc.GetElementbyId("listCont1");
            // The heading span of li[1] goes to nABlock1, not into the numbered text blocks.
            this.nABlock1.Text = node.SelectSingleNode(".//li[1]/span").InnerText;
            // As in the first list, the anchor is selected by path (div[2]/a), so whitespace
            // before it does not matter.
            this.hyperlinkButton11.Content = node.SelectSingleNode(".//li[2]/div[2]/a").InnerText;
            this.seallink1 = node.SelectSingleNode(".//li[2]/div[2]/a").Attributes["href"].Value;
            // Besides the anchor, the span of each entry is shown next to its button.
            this.textBlock22.Text = node.SelectSingleNode(".//li[2]/span").InnerText;
            this.hyperlinkButton12.Content = node.SelectSingleNode(".//li[3]/div[2]/a").InnerText;
            this.seallink2 = node.SelectSingleNode(".//li[3]/div[2]/a").Attributes["href"].Value;
            this.textBlock23.Text = node.SelectSingleNode(".//li[3]/span").InnerText;
            this.hyperlinkButton13.Content = node.SelectSingleNode(".//li[4]/div[2]/a").InnerText;
            this.seallink3 = node.SelectSingleNode(".//li[4]/div[2]/a").Attributes["href"].Value;
            this.textBlock24.Text = node.SelectSingleNode(".//li[4]/span").InnerText;
            this.hyperlinkButton14.Content = node.SelectSingleNode(".//li[5]/div[2]/a").InnerText;
            this.seallink4 = node.SelectSingleNode(".//li[5]/div[2]/a").Attributes["href"].Value;
            this.textBlock25.Text = node.SelectSingleNode(".//li[5]/span").InnerText;
            this.hyperlinkButton15.Content = node.SelectSingleNode(".//li[6]/div[2]/a").InnerText;
            this.seallink5 = node.SelectSingleNode(".//li[6]/div[2]/a").Attributes["href"].Value;
            this.textBlock26.Text = node.SelectSingleNode(".//li[6]/span").InnerText;
            this.hyperlinkButton16.Content = node.SelectSingleNode(".//li[7]/div[2]/a").InnerText;
            this.seallink6 = node.SelectSingleNode(".//li[7]/div[2]/a").Attributes["href"].Value;
            this.textBlock27.Text = node.SelectSingleNode(".//li[7]/span").InnerText;
            this.hyperlinkButton17.Content = node.SelectSingleNode(".//li[8]/div[2]/a").InnerText;
            this.seallink7 = node.SelectSingleNode(".//li[8]/div[2]/a").Attributes["href"].Value;
            this.textBlock28.Text = node.SelectSingleNode(".//li[8]/span").InnerText;
            this.hyperlinkButton18.Content = node.SelectSingleNode(".//li[9]/div[2]/a").InnerText;
            this.seallink8 = node.SelectSingleNode(".//li[9]/div[2]/a").Attributes["href"].Value;
            this.textBlock29.Text = node.SelectSingleNode(".//li[9]/span").InnerText;
            this.hyperlinkButton19.Content = node.SelectSingleNode(".//li[10]/div[2]/a").InnerText;
            this.seallink9 = node.SelectSingleNode(".//li[10]/div[2]/a").Attributes["href"].Value;
            this.textBlock30.Text = node.SelectSingleNode(".//li[10]/span").InnerText;
            // The tenth and last entry, li[11], fills hyperlinkButton20 and seallink10.
            this.hyperlinkButton20.Content = node.SelectSingleNode(".//li[11]/div[2]/a").InnerText;
            this.seallink10 = node.SelectSingleNode(".//li[11]/div[2]/a").Attributes["href"].Value;
            // textBlock31 takes the span of li[11], closing the run textBlock22 to textBlock31.
            this.textBlock31.Text = node.SelectSingleNode(".//li[11]/span").InnerText;
        }

        /// <summary>
        /// Opens the detail page for the first listCont2 entry: every ASCII digit of goodlink1 is
        /// joined into movieID, and an empty field gives an empty movieID.
        /// </summary>
        private void hyperlinkButton1_Click(object sender, RoutedEventArgs e)
        {
            string movieID = "";
            string collectionID = "";
            // The loop reads the href through str1; goodlink1 is the same string, so both sides of
            // the test look at the same character.
            string str1 = this.goodlink1;
            for (int i = 0; i < str1.Length; i++)
            {
                if (Convert.ToChar(this.goodlink1.Substring(i, 1)) >= '0' && Convert.ToChar(str1.Substring(i, 1)) <= '9')
                {
                    movieID += str1.Substring(i, 1);
                }
            }
            // Same target and query layout as the list-row handler, with collectionID left empty.
            NavigationService.Navigate(new Uri(@"/WinDou/MovieDetail.xaml?movieID=" + movieID + @"&collectionID=" + collectionID, UriKind.Relative));
        }

        /// <summary>
        /// Same extraction as hyperlinkButton1_Click, applied to goodlink2, the href of li[3] in
        /// listCont2.
        /// </summary>
        private void hyperlinkButton2_Click(object sender, RoutedEventArgs e)
        {
            string movieID = "";
            string collectionID = "";
            string str1 = this.goodlink2;
            for (int i = 0; i < str1.Length; i++)
            {
                if (Convert.ToChar(this.goodlink2.Substring(i, 1)) >= '0' && Convert.ToChar(str1.Substring(i, 1)) <= '9')
                {
                    movieID += str1.Substring(i, 1);
                }
            }
            NavigationService.Navigate(new Uri(@"/WinDou/MovieDetail.xaml?movieID=" + movieID + @"&collectionID=" + collectionID, UriKind.Relative));
        }

        /// <summary>
        /// Same extraction, applied to goodlink3, the href of li[4] in listCont2.
        /// </summary>
        private void hyperlinkButton3_Click(object sender, RoutedEventArgs e)
        {
            string movieID = "";
            string collectionID = "";
            string str1 = this.goodlink3;
            for (int i = 0; i < str1.Length; i++)
            {
                if (Convert.ToChar(this.goodlink3.Substring(i, 1)) >= '0' && Convert.ToChar(str1.Substring(i, 1)) <= '9')
                {
                    movieID += str1.Substring(i, 1);
                }
            }
            NavigationService.Navigate(new Uri(@"/WinDou/MovieDetail.xaml?movieID=" + movieID + @"&collectionID=" + collectionID, UriKind.Relative));
        }

        /// <summary>
        /// Same extraction, applied to goodlink4, the href of li[5] in listCont2.
        /// </summary>
        private void hyperlinkButton4_Click(object sender, RoutedEventArgs e)
        {
            string movieID = "";
            string collectionID = "";
            string str1 = this.goodlink4;
            for (int i = 0; i < str1.Length; i++)
            {
                if (Convert.ToChar(this.goodlink4.Substring(i, 1)) >= '0' && Convert.ToChar(str1.Substring(i, 1)) <= '9')
                {
                    movieID += str1.Substring(i, 1);
                }
            }
            NavigationService.Navigate(new Uri(@"/WinDou/MovieDetail.xaml?movieID=" + movieID + @"&collectionID=" + collectionID, UriKind.Relative));
        }

        /// <summary>
        /// Same extraction, applied to goodlink5, the href of li[6] in listCont2.
        /// </summary>
        private void hyperlinkButton5_Click(object sender, RoutedEventArgs e)
        {
            string movieID = "";
            string collectionID = "";
            string str1 = this.goodlink5;
            for (int i = 0; i < str1.Length; i++)
            {
                if (Convert.ToChar(this.goodlink5.Substring(i, 1)) >= '0' && Convert.ToChar(str1.Substring(i, 1)) <= '9')
                {
                    movieID += str1.Substring(i, 1);
                }
            }
            NavigationService.Navigate(new Uri(@"/WinDou/MovieDetail.xaml?movieID=" + movieID + @"&collectionID=" + collectionID, UriKind.Relative));
        }

        /// <summary>
        /// Same extraction, applied to goodlink6, the href of li[7] in listCont2.
        /// </summary>
        private void hyperlinkButton6_Click(object sender, RoutedEventArgs e)
        {
            string movieID = "";
            string collectionID = "";
            string str1 = this.goodlink6;
            for (int i = 0; i < str1.Length; i++)
            {
                if (Convert.ToChar(this.goodlink6.Substring(i, 1)) >= '0' && Convert.ToChar(str1.Substring(i, 1)) <= '9')
                {
                    movieID += str1.Substring(i, 1);
                }
            }
            NavigationService.Navigate(new Uri(@"/WinDou/MovieDetail.xaml?movieID=" + movieID + @"&collectionID=" + collectionID, UriKind.Relative));
        }

        /// <summary>
        /// Same extraction, applied to goodlink7, the href of li[8] in listCont2.
        /// </summary>
        private void hyperlinkButton7_Click(object sender, RoutedEventArgs e)
        {
            string movieID = "";
            string collectionID = "";
            string str1 = this.goodlink7;
            for (int i = 0; i < str1.Length; i++)
            {
                if (Convert.ToChar(this.goodlink7.Substring(i, 1)) >= '0' && Convert.ToChar(str1.Substring(i, 1)) <= '9')
                {
                    movieID += str1.Substring(i, 1);
                }
            }
            NavigationService.Navigate(new Uri(@"/WinDou/MovieDetail.xaml?movieID=" + movieID + @"&collectionID=" + collectionID, UriKind.Relative));
        }

        /// <summary>
        /// Same extraction, applied to goodlink8, the href of li[9] in listCont2.
        /// </summary>
        private void hyperlinkButton8_Click(object sender, RoutedEventArgs e)
        {
            string movieID = "";
            string collectionID = "";
            string str1 = this.goodlink8;
            for (int i = 0; i < str1.Length; i++)
            {
                if (Convert.ToChar(this.goodlink8.Substring(i, 1)) >= '0' && Convert.ToChar(str1.Substring(i, 1)) <= '9')
                {
                    movieID += str1.Substring(i, 1);
                }
            }
            NavigationService.Navigate(new Uri(@"/WinDou/MovieDetail.xaml?movieID=" + movieID + @"&collectionID=" + collectionID, UriKind.Relative));
        }

        /// <summary>
        /// Same extraction, applied to goodlink9, the href of li[10] in listCont2.
        /// </summary>
        private void hyperlinkButton9_Click(object sender, RoutedEventArgs e)
        {
            string movieID = "";
            string collectionID = "";
            string str1 = this.goodlink9;
            for (int i = 0; i < str1.Length; i++)
            {
                if (Convert.ToChar(this.goodlink9.Substring(i, 1)) >= '0' && Convert.ToChar(str1.Substring(i, 1)) <= '9')
                {
                    movieID += str1.Substring(i, 1);
                }
            }
            NavigationService.Navigate(new Uri(@"/WinDou/MovieDetail.xaml?movieID=" + movieID + @"&collectionID=" + collectionID, UriKind.Relative));
        }

        /// <summary>
        /// Same extraction, applied to goodlink10, the href of li[11], the last listCont2 entry.
        /// </summary>
        private void hyperlinkButton10_Click(object sender, RoutedEventArgs e)
        {
            string movieID = "";
            string collectionID = "";
            string str1 = this.goodlink10;
            for (int i = 0; i < str1.Length; i++)
            {
                if (Convert.ToChar(this.goodlink10.Substring(i, 1)) >= '0' && Convert.ToChar(str1.Substring(i, 1)) <= '9')
                {
                    movieID += str1.Substring(i, 1);
                }
            }
            NavigationService.Navigate(new Uri(@"/WinDou/MovieDetail.xaml?movieID=" + movieID + @"&collectionID=" + collectionID, UriKind.Relative));
        }

        /// <summary>
        /// First button of the listCont1 block: the digits of seallink1, the href of li[2], become
        /// movieID.
        /// </summary>
        private void hyperlinkButton11_Click(object sender, RoutedEventArgs e)
        {
            string movieID = "";
            string collectionID = "";
            string str1 = this.seallink1;
            for (int i = 0; i < str1.Length; i++)
            {
                if (Convert.ToChar(this.seallink1.Substring(i, 1)) >= '0' && Convert.ToChar(str1.Substring(i, 1)) <= '9')
                {
                    movieID += str1.Substring(i, 1);
                }
            }
            NavigationService.Navigate(new Uri(@"/WinDou/MovieDetail.xaml?movieID=" + movieID + @"&collectionID=" + collectionID, UriKind.Relative));
        }

        /// <summary>
        /// Same extraction, applied to seallink2, the href of li[3] in listCont1.
        /// </summary>
        private void hyperlinkButton12_Click(object sender, RoutedEventArgs e)
        {
            string movieID = "";
            string collectionID = "";
            string str1 = this.seallink2;
            for (int i = 0; i < str1.Length; i++)
            {
                if (Convert.ToChar(this.seallink2.Substring(i, 1)) >= '0' && Convert.ToChar(str1.Substring(i, 1)) <= '9')
                {
                    movieID += str1.Substring(i, 1);
                }
            }
            NavigationService.Navigate(new Uri(@"/WinDou/MovieDetail.xaml?movieID=" + movieID + @"&collectionID=" + collectionID, UriKind.Relative));
        }

        /// <summary>
        /// Same extraction, applied to seallink3, the href of li[4] in listCont1.
        /// </summary>
        private void hyperlinkButton13_Click(object sender, RoutedEventArgs e)
        {
            string movieID = "";
            string collectionID = "";
            string str1 = this.seallink3;
            for (int i = 0; i < str1.Length; i++)
            {
                if (Convert.ToChar(this.seallink3.Substring(i, 1)) >= '0' && Convert.ToChar(str1.Substring(i, 1)) <= '9')
                {
                    movieID += str1.Substring(i, 1);
                }
            }
            NavigationService.Navigate(new Uri(@"/WinDou/MovieDetail.xaml?movieID=" + movieID + @"&collectionID=" + collectionID, UriKind.Relative));
        }

        /// <summary>
        /// Same extraction, applied to seallink4, the href of li[5] in listCont1.
        /// </summary>
        private void hyperlinkButton14_Click(object sender, RoutedEventArgs e)
        {
            string movieID = "";
            string collectionID = "";
            string str1 = this.seallink4;
            for (int i = 0; i < str1.Length; i++)
            {
                if (Convert.ToChar(this.seallink4.Substring(i, 1)) >= '0' && Convert.ToChar(str1.Substring(i, 1)) <= '9')
                {
                    movieID += str1.Substring(i, 1);
                }
            }
            NavigationService.Navigate(new Uri(@"/WinDou/MovieDetail.xaml?movieID=" + movieID + @"&collectionID=" + collectionID, UriKind.Relative));
        }

        /// <summary>
        /// Same extraction, applied to seallink5, the href of li[6] in listCont1.
        /// </summary>
        private void hyperlinkButton15_Click(object sender, RoutedEventArgs e)
        {
            string movieID = "";
            string collectionID = "";
            string str1 = this.seallink5;
            for (int i = 0; i < str1.Length; i++)
            {
                if (Convert.ToChar(this.seallink5.Substring(i, 1)) >= '0' && Convert.ToChar(str1.Substring(i, 1)) <= '9')
                {
                    movieID += str1.Substring(i, 1);
                }
            }
            NavigationService.Navigate(new Uri(@"/WinDou/MovieDetail.xaml?movieID=" + movieID + @"&collectionID=" + collectionID, UriKind.Relative));
        }

        /// <summary>
        /// Same extraction, applied to seallink6, the href of li[7] in listCont1.
        /// </summary>
        private void hyperlinkButton16_Click(object sender, RoutedEventArgs e)
        {
            string movieID = "";
            string collectionID = "";
            string str1 = this.seallink6;
            for (int i = 0; i < str1.Length; i++)
            {
                if (Convert.ToChar(this.seallink6.Substring(i, 1)) >= '0' && Convert.ToChar(str1.Substring(i, 1)) <= '9')
                {
                    movieID += str1.Substring(i, 1);
                }
            }
            NavigationService.Navigate(new Uri(@"/WinDou/MovieDetail.xaml?movieID=" + movieID + @"&collectionID=" + collectionID, UriKind.Relative));
        }

        /// <summary>
        /// Same extraction, applied to seallink7, the href of li[8] in listCont1.
        /// </summary>
        private void hyperlinkButton17_Click(object sender, RoutedEventArgs e)
        {
            string movieID = "";
            string collectionID = "";
            string str1 = this.seallink7;
            for (int i = 0; i < str1.Length; i++)
            {
                if (Convert.ToChar(this.seallink7.Substring(i, 1)) >= '0' && Convert.ToChar(str1.Substring(i, 1)) <= '9')
                {
                    movieID += str1.Substring(i, 1);
                }
            }
            NavigationService.Navigate(new Uri(@"/WinDou/MovieDetail.xaml?movieID=" + movieID + @"&collectionID=" + collectionID, UriKind.Relative));
        }

        /// <summary>
        /// Same extraction, applied to seallink8, the href of li[9] in listCont1.
        /// </summary>
        private void hyperlinkButton18_Click(object sender, RoutedEventArgs e)
        {
            string movieID = "";
            string collectionID = "";
            string str1 = this.seallink8;
            for (int i = 0; i < str1.Length; i++)
            {
                if (Convert.ToChar(this.seallink8.Substring(i, 1)) >= '0' && Convert.ToChar(str1.Substring(i, 1)) <= '9')
                {
                    movieID += str1.Substring(i, 1);
                }
            }
            NavigationService.Navigate(new Uri(@"/WinDou/MovieDetail.xaml?movieID=" + movieID + @"&collectionID=" + collectionID, UriKind.Relative));
        }

        /// <summary>
        /// Same extraction, applied to seallink9, the href of li[10] in listCont1.
        /// </summary>
        private void hyperlinkButton19_Click(object sender, RoutedEventArgs e)
        {
            string movieID = "";
            string collectionID = "";
            string str1 = this.seallink9;
            for (int i = 0; i < str1.Length; i++)
            {
                if (Convert.ToChar(this.seallink9.Substring(i, 1)) >= '0' && Convert.ToChar(str1.Substring(i, 1)) <= '9')
                {
                    movieID += str1.Substring(i, 1);
                }
            }
            NavigationService.Navigate(new Uri(@"/WinDou/MovieDetail.xaml?movieID=" + movieID + @"&collectionID=" + collectionID, UriKind.Relative));
        }

        /// <summary>
        /// Same extraction, applied to seallink10, the href of li[11], the last listCont1 entry.
        /// </summary>
        private void hyperlinkButton20_Click(object sender, RoutedEventArgs e)
        {
            string movieID = "";
            string collectionID = "";
            string str1 = this.seallink10;
            for (int i = 0; i < str1.Length; i++)
            {
                if (Convert.ToChar(this.seallink10.Substring(i, 1)) >= '0' && Convert.ToChar(str1.Substring(i, 1)) <= '9')
                {
                    movieID += str1.Substring(i, 1);
                }
            }
            NavigationService.Navigate(new Uri(@"/WinDou/MovieDetail.xaml?movieID=" + movieID + @"&collectionID=" + collectionID, UriKind.Relative));
        }
    }
}
