/*
 * Shows one received doumail. On navigation it reads doumailID from the query string and GETs the
 * Atom entry from the Douban API with an OAuth Authorization header. It then fills the sender
 * picture, name, title, content and time from the XML. The uri and icon fields, set while parsing,
 * feed the reply button, which passes them with the sender name to doumailSend. The delete button
 * sends a DELETE for the same ID. A UCProgress overlay is shown at navigation and hidden once
 * parsing ends or the GET returns a non-200 status.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Xml.Linq;
using System.Windows.Media.Imaging;
using WinDou.OAuth;
using RestSharp;
using Coding4Fun.Phone.Controls;
using System.Windows.Media;
using System.ComponentModel;
using WinDou.userControl;

namespace WinDou.WinDou
{
    public partial class doumailIn : PhoneApplicationPage
    {
        /// <summary>
        /// Taken from the query string in OnNavigatedTo. Both the GET and the DELETE build their
        /// URL from it, so it must be set before either runs.
        /// </summary>
        private string doumailID = "";
        /// <summary>
        /// The sender's uri from the entry's author element. It decides whether reply is offered
        /// and is passed on to doumailSend.
        /// </summary>
        public string uri = "";
        /// <summary>
        /// The sender's icon href exactly as given in the feed, before the large-size rewrite. This
        /// is the form handed to doumailSend.
        /// </summary>
        public string icon = "";
        private UCProgress gProgress =null;
        // Constructor
        public doumailIn()
        {
            InitializeComponent();
            gProgress = new UCProgress();
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            gProgress.ShowProgress(); 
            doumailID = this.NavigationContext.QueryString["doumailID"];
            getMailContext();
        
        }
      
        private void getMailContext()
        {
            // The header is built from the full absolute URL and the method. These must match what
            // RestClient actually sends, which is the base URL joined with the resource path.
            OAuthHeader token_oauth = new OAuthHeader("http://api.douban.com/doumail/" + doumailID, "GET");

            RestClient apiClient = new RestClient();

            apiClient.BaseUrl = new Uri("http://api.douban.com");
            RestRequest request = new RestRequest("/doumail/" + doumailID,Method.GET);

            request.AddHeader("Authorization", token_oauth.getHeader());
            apiClient.ExecuteAsync(request, response =>
            {
                // On any status other than 200 the overlay is hidden and the fields stay empty; no
                // message is shown.
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    gProgress.HideProgress();
                    return;
                }
                string XMLfile = response.Content;

                mailContextXML(XMLfile);
            });
        
        }
        
        private void mailContextXML(string XMLfile)
        {

            XDocument xdoc = XDocument.Parse(XMLfile);
            
            XNamespace ns = "http://www.w3.org/2005/Atom";
            // Every Atom author element is walked. If more than one matches, the last value found
            // wins for each field, and the same holds for title, content and published below.
            foreach (XElement author in xdoc.Descendants(ns + "author"))
            {
                foreach (XElement link in author.Descendants(ns + "link"))
                {
                    if (link.Attribute("rel").Value == "icon")
                    {
                        icon = link.Attribute("href").Value;
                        string url = link.Attribute("href").Value;

                        // Builds the larger picture URL by inserting "l" after the first 29
                        // characters of the href. The href must be at least 29 characters long;
                        // the icon field keeps the unmodified href.
                        string largeUrl = url.Substring(0, 29) + "l" + url.Substring(29);
                        image1.Source = new BitmapImage(new System.Uri(largeUrl));
                    }
                }
                foreach (XElement nameElement in author.Descendants(ns + "name"))
                {
                    name.Text = nameElement.Value;
                }
                foreach (XElement uriElement in author.Descendants(ns + "uri"))
                {
                    uri = uriElement.Value;
                }

            }
            // Descendants matches every Atom title anywhere in the entry, so the last one in
            // document order is the one displayed.
            foreach (XElement titleElement in xdoc.Descendants(ns + "title"))
            {
                title.Text = titleElement.Value;
            }
            foreach (XElement contentElement in xdoc.Descendants(ns + "content"))
            {
                content.Text = contentElement.Value;
            }
            foreach (XElement publishedElement in xdoc.Descendants(ns + "published"))
            {
                string YMD = "";
                string H = "";

                string text = publishedElement.Value;
                // Copies characters 0 to 9 (the date part of the timestamp) and 11 to 15 (hour and
                // minute). This skips the separator at index 10 and drops seconds and zone. The
                // published text must be at least 16 characters long.
                for (int i = 0; i < 10; i++)
                {
                    YMD += text[i];
                }

                for (int i = 11; i < 16; i++)
                {
                    H += text[i];
                }
                time.Text = YMD + " " + H;

            }

            //judge
            string prefix = "";
            if (uri == "http://www.douban.com")
            {
                button1.Visibility = Visibility.Collapsed;
            }
            else
            {
                for (int i = 0; i < 27; i++)
                {
                    prefix += uri[i];
                }
                if (prefix == "http://api.douban.com/site/")
                    button1.Visibility = Visibility.Collapsed;
            }
            // Hidden only after every field is filled, so the overlay covers the page until
            // parsing is done.
            gProgress.HideProgress();

        }



        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // The name is escaped, as it may hold "&" or "#"; the frame decodes it for doumailSend.
            NavigationService.Navigate(new Uri("/WinDou/doumailSend.xaml?uri=" + uri + "&name=" + Uri.EscapeDataString(name.Text) + "&icon=" + icon, UriKind.Relative));    
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            // Built the same way as the GET header: the signed URL and method must match the
            // DELETE request below.
            OAuthHeader token_oauth = new OAuthHeader("http://api.douban.com/doumail/" + doumailID, "DELETE");

            RestClient apiClient = new RestClient();

            apiClient.BaseUrl = new Uri("http://api.douban.com");
            RestRequest request = new RestRequest("/doumail/" + doumailID, Method.DELETE);

            request.AddHeader("Authorization", token_oauth.getHeader());
            apiClient.ExecuteAsync(request, response =>
            {
                ToastPrompt success = new ToastPrompt();

                // Only a 200 reply counts as deleted; any other status shows the failure text.
                success.Message = response.StatusCode == HttpStatusCode.OK ? "删除成功" : "删除失败";
                success.Height = 70;
                success.Opacity = 0.93;
                success.Background = new SolidColorBrush(Colors.Gray);
                success.FontSize = 20;

                success.Show();
            });

            // Leaves the page at once, before the DELETE completes; the toast then tells whether the
            // site deleted the mail.
            this.NavigationService.GoBack();
        }

        private void PhoneApplicationPage_BackKeyPress(object sender, CancelEventArgs e)
        {
            // The overlay is hidden on back only when its bar value is exactly 1.0. The back
            // navigation itself is never cancelled here.
            if (this.gProgress.progressBar1.Value == 1.0)
            {
                this.gProgress.HideProgress();
            }
        }
      }


   
}
