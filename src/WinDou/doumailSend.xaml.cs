/*
 * Lets the user write a doumail to one recipient. OnNavigatedTo shows the recipient's picture and
 * name from the uri, name and icon query values. The send button reads those values again, wraps
 * them with the typed text in an Atom entry, and POSTs it to the Douban API with an OAuth header.
 * A toast reports the outcome once the reply arrives. The UCProgress overlay is shown on
 * navigation and hidden only from the back-key handler.
 */
using System;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using WinDou.OAuth;
using System.Windows.Navigation;
using RestSharp;
using System.Windows.Media.Imaging;
using Coding4Fun.Phone.Controls;
using System.Xml;
using System.ComponentModel;
using WinDou.userControl;

namespace WinDou.WinDou
{
    public partial class doumailSend : PhoneApplicationPage
    {
        private UCProgress gProgress = null;
        // Constructor
        public doumailSend()
        {
            InitializeComponent();
            gProgress = new UCProgress();
        }


        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            gProgress.ShowProgress();
            // All three keys must be in the query string, or the indexer throws. uri is read here
            // but only used when sending.
            string uri = NavigationContext.QueryString["uri"];
            string name = NavigationContext.QueryString["name"];
            string icon = NavigationContext.QueryString["icon"];
            // The icon value must be an absolute URL, because the single-argument Uri constructor
            // rejects relative ones.
            image1.Source = new BitmapImage(new System.Uri(icon));
            person.Text = name;
        }

       

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // The query string is read again rather than kept from OnNavigatedTo. By this point
            // the frame has already unescaped the name.
            string uri = NavigationContext.QueryString["uri"];
            string name = NavigationContext.QueryString["name"];
            string icon = NavigationContext.QueryString["icon"];
            // Each value is escaped as it is put in. The receiver is named by its uri; the title is
            // the recipient's name.
            string data = "<entry><db:entity name=\"receiver\"><uri>"+System.Security.SecurityElement.Escape(uri)+"</uri></db:entity>"
               + "<db:attribute name=\"title\">"+System.Security.SecurityElement.Escape(name)+"</db:attribute>"
               + "<db:attribute name=\"content\">"+System.Security.SecurityElement.Escape(textBox.Text)+"</db:attribute></entry>";

            // The signed URL and method must match the POST built below: base URL plus "/doumail".
            OAuthHeader token_oauth = new OAuthHeader("http://api.douban.com/doumail", "POST");

            RestClient apiClient = new RestClient();

            apiClient.BaseUrl = new Uri("http://api.douban.com");
            RestRequest request = new RestRequest("/doumail", Method.POST);
            request.RequestFormat = DataFormat.Xml;
            request.AddHeader("Authorization", token_oauth.getHeader());
            // The entry is added as a raw request body with the atom+xml content type, so it is
            // sent as the string built above rather than serialized from an object.
            request.AddParameter("application/atom+xml", data, ParameterType.RequestBody);
            // The toast tells whether the site took the mail (201 Created).
            apiClient.ExecuteAsync(request, response =>
            {
                ToastPrompt success = new ToastPrompt();

                success.Message = response.StatusCode == HttpStatusCode.Created ? "发送成功" : "发送失败";
                success.Height = 70;
                success.Opacity = 0.7;
                success.Background = new SolidColorBrush(Colors.Gray);
                success.FontSize = 20;

                success.Show();

            });
          
        }
        private void PhoneApplicationPage_BackKeyPress(object sender, CancelEventArgs e)
        {
            // As on the reading page, the overlay is hidden on back only when its bar value is
            // exactly 1.0. The back navigation is not cancelled.
            if (this.gProgress.progressBar1.Value == 1.0)
            {
                this.gProgress.HideProgress();
            }
        }
    }
}
