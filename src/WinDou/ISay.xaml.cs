/*
 * Posts the text box's content as a new miniblog saying. The click handler wraps the text in an
 * Atom entry and builds a POST to /miniblog/saying with an OAuth Authorization header for that URL
 * and method. It sends the request asynchronously through RestSharp. When the callback runs, it
 * shows a gray toast and navigates back to the previous page.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using RestSharp;
using WinDou.OAuth;
using Coding4Fun.Phone.Controls;

namespace WinDou.WinDou
{
    public partial class ISay : PhoneApplicationPage
    {
        public ISay()
        {
            InitializeComponent();
        }

        // 发广播：把文本框的内容作为Atom entry的content发到miniblog/saying
        private void sendButton_Click(object sender, RoutedEventArgs e)
        {
            XNamespace ns = "http://www.w3.org/2005/Atom";
            // XElement escapes "<" and "&" in the text, so any saying gives well-formed XML.
            string data = new XElement(ns + "entry", new XElement(ns + "content", textBox.Text)).ToString();

            OAuthHeader oauth = new OAuthHeader("http://api.douban.com/miniblog/saying", "POST");
            var client = new RestClient { BaseUrl = new Uri("http://api.douban.com") };
            var request = new RestRequest("/miniblog/saying", Method.POST);
            request.AddHeader("Authorization", oauth.getHeader());
            // RestSharp uses the parameter name as the content type of a RequestBody parameter, so
            // the Atom XML goes out as the raw body labelled application/atom+xml.
            request.AddParameter("application/atom+xml", data, ParameterType.RequestBody);
            // The callback never reads the response, so the toast and GoBack follow any reply,
            // whatever its status.
            client.ExecuteAsync(request, response =>
            {
                ToastPrompt toast = new ToastPrompt
                {
                    Message = "发送成功",
                    Height = 70,
                    Opacity = 0.93,
                    Background = new SolidColorBrush(Colors.Gray),
                    FontSize = 20,
                };
                toast.Show();
                NavigationService.GoBack();
            });
        }
    }
}
