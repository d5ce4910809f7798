/*
 * A page that shows one note chosen by the "noteID" navigation parameter. It sends an OAuth-signed
 * GET for the note and fills the title, time, body and two flag labels from the Atom XML it gets
 * back. A button sends a signed DELETE for the same id and returns to the previous page. The
 * shared noteID and progress indicator tie the handlers together, so noteID must be set on
 * navigation before any request runs.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using System.Windows.Navigation;
using Coding4Fun.Phone.Controls;
using WinDou.OAuth;
using RestSharp;
using System.Xml.Linq;
using WinDou.userControl;


namespace WinDou.WinDou
{
    public partial class diaryDetail : PhoneApplicationPage
    {
        /// <summary>
        /// Set in OnNavigatedTo and used to build both the GET and the DELETE paths.
        /// </summary>
        string noteID = "";
        UCProgress gProgress = null;
        public diaryDetail()
        {
            InitializeComponent();
            // One indicator per page instance, shown on navigation and hidden by the load callback
            // or the back key handler.
            gProgress = new UCProgress();
        }

        // 当用户导航到此页面时执行。
        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            gProgress.ShowProgress();
            // The navigation URI must carry a noteID parameter for the page to load anything.
            noteID = NavigationContext.QueryString["noteID"];
            getNoteDetail();
        }

        private void getNoteDetail()
        {
            // The URL and method signed here match the request below, which is built from BaseUrl
            // plus the "/note/" path.
            OAuthHeader oauth = new OAuthHeader("http://api.douban.com/note/" + noteID, "GET");
            RestClient restClient = new RestClient
            {
                BaseUrl = new Uri("http://api.douban.com")
            };

            RestRequest restRequest = new RestRequest("/note/" + noteID, Method.GET);
            restRequest.AddHeader("Authorization", oauth.getHeader());

            // The callback builds the page from the response body; a failed request or an error
            // reply only hides the progress indicator.
            restClient.ExecuteAsync(restRequest, (response) =>
            {
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    gProgress.HideProgress();
                    return;
                }
                string XMLfile = response.Content;
                noteXML(XMLfile);
            }
              );
        }

        private void noteXML(string XMLfile)
        {
            //*********************
            //解析获得的XML日记文件
            //*********************
            XDocument xdoc = XDocument.Parse(XMLfile);
            // Entry fields use the Atom namespace, while the flag elements use the db namespace.
            XNamespace db = "http://www.douban.com/xmlns/";
            XNamespace atom = "http://www.w3.org/2005/Atom";

            foreach (var entry in xdoc.Descendants(atom + "entry"))
            {
                // Any db:attribute named privacy shows textBlock1 and any named can_reply shows
                // textBlock2. The attribute's content is not checked, and the labels are never
                // hidden again.
                foreach (var signal in entry.Descendants(db + "attribute"))
                {
                    if (signal.Attribute("name").Value == "privacy")
                    {
                        textBlock1.Visibility = System.Windows.Visibility.Visible;
                    }
                    if (signal.Attribute("name").Value == "can_reply")
                    {
                        textBlock2.Visibility = System.Windows.Visibility.Visible;
                    }

                }
                // If the feed had several entries, each one overwrites the fields, so the last
                // entry is what shows.
                this.title.Text = entry.Element(atom + "title").Value;

                string date = "";
                string time = "";
                string all = entry.Element(atom + "published").Value;
                // The published value must have at least 16 characters. For "YYYY-MM-DDThh:mm:ss",
                // characters 0–9 give "YYYY-MM-DD" and 11–15 give "hh:mm", shown as "YYYY-MM-DD
                // hh:mm".
                for (int i = 0; i < 10; i++)
                {
                    date = date + all[i];
                }
                for (int i = 11; i < 16; i++)
                {
                    time = time + all[i];
                }
                this.time.Text = date + " " + time;
                string cont = entry.Element(atom + "content").Value;
                // Line breaks in the HTML body become newlines, and non-breaking space entities
                // are dropped rather than turned into spaces.
                cont = cont.Replace("<br>", "\n");
                cont = cont.Replace("&nbsp;", "");
                this.content.Text =  cont;
            }
            // Reached only if parsing succeeds; an exception above leaves the indicator visible.
            gProgress.HideProgress();
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            // Signed the same way as the load request, but with the DELETE method.
            OAuthHeader oauth = new OAuthHeader("http://api.douban.com/note/" + noteID, "DELETE");
            RestClient restClient = new RestClient
            {
                BaseUrl = new Uri("http://api.douban.com")
            };

            RestRequest restRequest = new RestRequest("/note/" + noteID, Method.DELETE);

            restRequest.AddHeader("Authorization", oauth.getHeader());

            restClient.ExecuteAsync(restRequest, (response) =>
            {
                // The toast text depends only on whether the reply status was 200 OK.
                ToastPrompt toast = new ToastPrompt()
                {
                    Message = response.StatusCode == HttpStatusCode.OK ? "删除成功" : "删除失败",
                    Height = 70,
                    Opacity = 0.93,
                    Background = new SolidColorBrush(Colors.Gray),
                    FontSize =20
                };
                toast.Show();
            }
              );

            // GoBack runs right after the request is queued, without waiting for the reply, so the
            // toast telling success or failure appears after leaving the page.
            this.NavigationService.GoBack();
        }

        private void PhoneApplicationPage_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The back key does not cancel a pending request; it hides the indicator only when
            // progressBar1.Value equals 1.
            if (gProgress.progressBar1.Value == 1)
            {
                gProgress.HideProgress();
            }
        }
    }
}
