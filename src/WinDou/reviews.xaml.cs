/*
 * Shows one review page. Header details come from the navigation query string. The review body is
 * fetched as HTML, extracted with a regular expression, and split across four text blocks.
 * OnNavigatedTo shows the shared progress indicator and starts getReview, which hides the
 * indicator again inside its asynchronous callback.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.Windows.Media.Imaging;
using RestSharp; 
using System.Text.RegularExpressions;
using WinDou.userControl;
using HtmlAgilityPack;


namespace WinDou.WinDou
{
    public partial class reviews : PhoneApplicationPage
    {

        string reviewID="";
        string iconUrl="";
        string rate="";
        string author1="";
        string title1 = "";

        /// <summary>
        /// Created once in the constructor so that the navigation, callback and back-key handlers
        /// all act on the same indicator.
        /// </summary>
        UCProgress gProgress = null;

        public reviews()
        {
            InitializeComponent();
            gProgress = new UCProgress();
        }


        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            // All five keys must be present, since the query-string indexer throws when a key is
            // missing.
            reviewID = NavigationContext.QueryString["reviewID"];
            iconUrl = NavigationContext.QueryString["iconURL"];
            rate = NavigationContext.QueryString["rate"];
            author1 = NavigationContext.QueryString["author"];
            title1 = NavigationContext.QueryString["title"];
            gProgress.ShowProgress();
            getReview();
            // Inserts "l" after the first 29 characters of the icon URL; a URL shorter than 29
            // characters makes Substring throw.
            String temp = iconUrl.Substring(0, 29) + "l" + iconUrl.Substring(29);
            image1.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(temp,UriKind.Absolute));
            this.title.Text = title1;
            this.author.Text = author1;
            this.textBlock4.Text = rate;
        }





        private void getReview()
        {
            //get the review web page
           var client = new RestClient();

            client.BaseUrl = new Uri("http://movie.douban.com");
            RestRequest request = new RestRequest("/review/" + reviewID + "/");

                client.ExecuteAsync(request, (response) =>
            {
                // Newlines are removed because '.' does not match a newline by default, so the
                // lazy .*? gaps in the pattern could not otherwise span lines.
                String resultSetted = response.Content.Replace("\n","");

                // Only the time and content groups are read. If nothing matches, both are empty,
                // so the time and all four text blocks end up blank.
                Regex regex = new Regex("<span property=\"v:summary\">(?<review_title>.*?)</span>.*?<div class=\"piir\">.*?content=\"(?<time>.*?)\".*?<a href=\"(?<author_id>.*?)\">.*?<span property=\"v:reviewer\">(?<name>.*?)</span>.*?<span property=\"v:itemreviewed\">(?<subject_name>.*?)</span>.*?property=\"v:rating\".*?>(?<rating>.*?)</span>.*?<span property=\"v:description\">(?<content>.*?)</span>.*?<div id=\"comments\">");
                Match match = regex.Match(resultSetted);

                time.Text=match.Groups["time"].ToString();

                // Turning <br/> into newlines lets divideStringOnce use them as preferred cut
                // points.
                string sum = match.Groups["content"].ToString().Replace("<br/>", "\n");

                // Each call fills one block and passes its leftover to the next, so summary
                // through summary3 are filled in order, each with at most 900 characters.
                divideStringOnce(divideStringOnce(divideStringOnce(divideStringOnce(sum, summary), summary1), summary2), summary3);
                gProgress.HideProgress();
                textBlock2.Visibility = System.Windows.Visibility.Visible;


            }
            );


        }

        /// <summary>
        /// Shows the inner text of the element with id link-report, with trailing white space
        /// trimmed, in summary.
        /// </summary>
        private void webClient_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {

            string htmlString = e.Result;
            var htmlDoc = new HtmlDocument();
            htmlDoc.LoadHtml(htmlString);
            var divs = htmlDoc.GetElementbyId("link-report");
            string resultSetted = divs.InnerText;
            resultSetted = resultSetted.TrimEnd();
            summary.Text = resultSetted;

            gProgress.HideProgress();

        }


        /// <summary>
        /// Puts at most 900 characters into tb and returns the remainder. A string of 900
        /// characters or fewer is shown whole and "" is returned. Longer strings are cut at the
        /// first newline found from index 800, or otherwise at the first '。'; the cut falls back to
        /// 897 if the chosen mark is absent or past 900. For example, 1500 characters with a
        /// newline at 850 shows 850 characters and returns the 649 after the newline.
        /// </summary>
        public static string divideStringOnce(string str, TextBlock tb)
        {
            // divide the string to show
            if (str.Length > 900)
            {
                int a = str.IndexOf('\n', 800);
                if (a > 900)
                {
                    a= 897;
                }
                else if (a < 0)
                {
                    a= str.IndexOf('。', 800);
                    if (a > 900 || a < 0)
                    {
                        a = 897;
                    }
                }
                tb.Text= str.Substring(0, a);
                // Skips the character at the cut only when it is the newline or '。' used as the
                // break, so the break is not carried forward and a cut at 897 loses nothing.
                str= str.Substring(str[a] == '\n' || str[a] == '。' ? a + 1 : a);

                return str;
            }
            else
            {
                tb.Text= str;
                str = "";

                return str;
            }
        }

        private void PhoneApplicationPage_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The indicator is hidden on Back only when the bar's value is exactly 1.
            if (gProgress.progressBar1.Value == 1)
            {
                gProgress.HideProgress();
            }
        }
    }
}
