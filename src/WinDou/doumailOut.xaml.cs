/*
 * Shows one doumail message whose ID arrives in the page's query string, and lets the user delete
 * it. On arrival the page shows a progress indicator and sends an authorized GET for that message.
 * The reply's Atom XML fills the sender's icon and name, the title, the content and the publish
 * time. The indicator is hidden when parsing ends or when the reply is not OK. The delete button
 * sends an authorized DELETE to the same resource and returns to the previous page.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using RestSharp;
using WinDou.OAuth;
using System.Xml.Linq;
using System.IO.IsolatedStorage;
using WinDou.userControl;
using Coding4Fun.Phone.Controls;

namespace WinDou.WinDou
{
    public partial class doumailOut : PhoneApplicationPage
    {
        /// <summary>
        /// Set from the query string on each arrival and used by both the GET and the DELETE.
        /// </summary>
        string doumailID = "";
        UCProgress gProgress = null;
        
        public doumailOut()
        {
            InitializeComponent();
            gProgress = new UCProgress();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            gProgress.ShowProgress();
            // The query string must carry doumailID; the dictionary indexer throws if the key is
            // absent.
            doumailID = this.NavigationContext.QueryString["doumailID"];
            getMailContext();
        }

        private void getMailContext()
        {
            // The URL and verb given to the header match the request built below.
            var OAuth = new OAuthHeader("http://api.douban.com/doumail/" + doumailID, "GET");
            var client = new RestClient { BaseUrl = new Uri("http://api.douban.com") };
            var request = new RestRequest("/doumail/" + doumailID, Method.GET);
            request.AddHeader("Authorization", OAuth.getHeader());
            client.ExecuteAsync(request, response =>
            {
                // On any non-OK status the fields keep their current text and only the indicator
                // is hidden.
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
            //处理返回的XML
            XDocument doc = XDocument.Parse(XMLfile);

            XNamespace db = "http://www.douban.com/xmlns/";
            XNamespace ns = "http://www.w3.org/2005/Atom";

            // Only icon links and name elements inside db:entity elements are read; when several
            // match, the last value written to the control is the one shown.
            foreach (var item in doc.Descendants(db + "entity"))
            {
                foreach (var link in item.Descendants(ns + "link"))
                {
                    //处理头像
                    if (link.Attribute("rel").Value == "icon")
                    {
                        string url = link.Attribute("href").Value;
                        // Inserts the character 'l' at index 29 of the icon URL; an href shorter
                        // than 29 characters makes Substring throw.
                        string urlbig = url.Substring(0, 29) + 'l' + url.Substring(29);
                        image1.Source = new BitmapImage(new Uri(urlbig, UriKind.Absolute));
                    }
                }

                //处理名字
                foreach (var nameValue in item.Descendants(ns + "name"))
                {
                    name.Text = nameValue.Value;
                }
            }

            //处理title
            foreach (var titleValue in doc.Descendants(ns + "title"))
            {
                // Descendants searches the whole document, so every Atom title is visited and the
                // last one ends up in the control; content and published below work the same way.
                title.Text = titleValue.Value;
            }

            //处理内容
            foreach (var contentValue in doc.Descendants(ns + "content"))
            {
                content.Text = contentValue.Value;
            }

            //处理时间
            foreach (var timeValue in doc.Descendants(ns + "published"))
            {
                string day = "", hour = "";
                string atime = timeValue.Value;
                // Copies characters 0 to 9 and 11 to 15, so a value shaped yyyy-MM-ddTHH:mm:ss
                // becomes "yyyy-MM-dd HH:mm"; a value shorter than 16 characters throws.
                for (int i = 0; i < 10; i++)
                {
                    day += atime[i];
                }
                for (int i = 11; i < 16; i++)
                {
                    hour += atime[i];
                }
                time.Text = day + " " + hour;
            }

            //处理完毕，退出介绍progress
            gProgress.HideProgress();
        }

        private void button2_Click(object sender, RoutedEventArgs e)
        {
            //删除豆邮
            var OAuth = new OAuthHeader("http://api.douban.com/doumail/" + doumailID, "DELETE");
            // Same pairing of URL and verb as in getMailContext, here with DELETE.
            var client = new RestClient { BaseUrl = new Uri("http://api.douban.com") };
            var request = new RestRequest("/doumail/" + doumailID, Method.DELETE);
            request.AddHeader("Authorization", OAuth.getHeader());
            // The toast tells whether the site deleted the mail, and the page goes back at once
            // without waiting for the delete to finish.
            client.ExecuteAsync(request, response =>
            {
                ToastPrompt toast = new ToastPrompt
                {
                    Message = response.StatusCode == HttpStatusCode.OK ? "删除成功" : "删除失败",
                    Height = 70,
                    Opacity = .93,
                    Background = new SolidColorBrush(Colors.Gray),
                    FontSize = 20,//字体大小
                };
                toast.Show();
            });
            NavigationService.GoBack();
        }


        private void PhoneApplicationPage_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The back press is not cancelled, so navigation goes ahead; the indicator is hidden
            // first only when its bar value equals 1.
            if (gProgress.progressBar1.Value == 1)
                gProgress.HideProgress();
        }
    }
}
