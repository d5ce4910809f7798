/*
 * Shows one movie review. On navigation the page reads reviewID and title from the query string,
 * shows a progress indicator and downloads the review's web page. When the download finishes,
 * HtmlAgilityPack parses the HTML. The element with id link-report supplies the text for
 * reviewsTextBlock. Each comment-item div under the comments element becomes a reviewsReviews
 * added to reviewComments, which the list named reviewsReviews shows because the constructor sets
 * it as ItemsSource.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using System.Net;
using System.Collections.ObjectModel;
using System.Windows.Threading;

using System.Xml.XPath;
using Coding4Fun.Phone.Controls;


using WinDou.Model;

using HtmlAgilityPack;
using WinDou.userControl;
namespace WinDou.WinDou
{
    public partial class reviewsPage : PhoneApplicationPage
    {
        /// <summary>
        /// Bound once in the constructor, so comments added later appear in the list through its
        /// change notifications.
        /// </summary>
        public ObservableCollection<reviewsReviews> reviewComments { get; set; }


        private String reviewID = "";
        private String rate = "";
        private String author1 = "";
        private String title1 = "";

        private UCProgress gProgress = null;
        public reviewsPage()
        {
            InitializeComponent();
            gProgress = new UCProgress();
            reviewComments = new ObservableCollection<reviewsReviews>();

            reviewsReviews.ItemsSource = reviewComments;
 
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // The query string indexer expects both reviewID and title to be present in the
            // navigation URI.
            reviewID = this.NavigationContext.QueryString["reviewID"];
            title1 = this.NavigationContext.QueryString["title"];


            gProgress.ShowProgress();
            getReview();
            reviewsContext.Header = title1;
        }

        private void getReview()
        {
            var web = new WebClient();
            web.DownloadStringAsync(new Uri("http://movie.douban.com/review/" + reviewID + "/"));
            web.DownloadStringCompleted += new DownloadStringCompletedEventHandler(webClient_DownloadStringCompleted);
        }

        private void webClient_DownloadStringCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            // On a failed download only the progress indicator is hidden, and the page keeps empty
            // text and no comments.
            if (e.Error != null)
            {
                gProgress.HideProgress();
                return;
            }
            string reviewHTML = e.Result;
            HtmlDocument htmlDocument = new HtmlDocument();
            htmlDocument.LoadHtml(reviewHTML);
            HtmlNode review = htmlDocument.GetElementbyId("link-report");
            reviewsTextBlock.Text = review.SelectSingleNode(".//span").InnerText;
            gProgress.HideProgress();

            HtmlNode comments = htmlDocument.GetElementbyId("comments");
            HtmlNodeCollection commentsCollection = comments.SelectNodes(".//div[@class='comment-item']");
            // SelectNodes returns null rather than an empty collection when nothing matches, so a
            // review without comments stops here.
            if (commentsCollection == null)
            {
                return;
            }

            foreach (HtmlNode comment in commentsCollection)
            {
                reviewsReviews reviewComment = new reviewsReviews();
                String time = comment.SelectSingleNode(".//span").InnerText;
                reviewComment.time = time;
                
                // Takes the whole text under the comment item, then removes the time text and
                // literal nbsp entities. For example, "2010-05-01 good film" with time
                // "2010-05-01" leaves " good film".
                String saying = comment.SelectSingleNode(".//.").InnerText;
                saying = saying.Replace(time, "");
                saying = saying.Replace(@"&nbsp;", "");
                
                
                reviewComment.saying = saying;
                reviewComments.Add(reviewComment);
            }                 
        }

    }
}
