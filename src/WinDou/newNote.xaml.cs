/*
 * Publishes a diary note. The click handler builds an Atom entry from the title and content boxes
 * and POSTs it to /notes with an OAuth Authorization header. When the asynchronous response
 * arrives, it navigates to the diary list page with add=1.
 */
using System;
using System.Windows;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using RestSharp;
using WinDou.OAuth;

namespace WinDou.WinDou
{
    public partial class newNote : PhoneApplicationPage
    {
        public newNote()
        {
            InitializeComponent();
        }

        private void sendButton_Click(object sender, RoutedEventArgs e)
        {
            // 日记以Atom entry发布，XElement负责转义标题和内容里的 < 和 &
            XNamespace atom = "http://www.w3.org/2005/Atom";
            string data = new XElement(atom + "entry", new XElement(atom + "title", titleTextBox.Text),
                new XElement(atom + "content", contentTextBox.Text)).ToString();

            OAuthHeader oauth = new OAuthHeader("http://api.douban.com/notes", "POST");
            RestClient restClient = new RestClient
            {
                BaseUrl = new Uri("http://api.douban.com")
            };

            RestRequest restRequest = new RestRequest("/notes", Method.POST);
            restRequest.AddHeader("Authorization", oauth.getHeader());
            // The parameter name serves as the body's content type, so the entry is sent as raw
            // application/atom+xml.
            restRequest.AddParameter("application/atom+xml", data, ParameterType.RequestBody);

            // 发布成功后回到日记列表，add=1 让列表页去掉写日记的两页并提示发布成功
            restClient.ExecuteAsync(restRequest, (response) =>
            {
                // This runs for every response because the status is never checked.
                NavigationService.Navigate(new Uri("/WinDou/diaryPage.xaml?add=1", UriKind.Relative));
            });
        }
    }
}
