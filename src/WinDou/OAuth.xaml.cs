/*
 * Runs a three-step OAuth 1.0 sign-in against Douban on a phone page, then caches the signed-in
 * user's profile. When the page loads, it signs and sends a request-token call, keeps the returned
 * token and secret in fields, and opens the authorize page in the embedded browser with that
 * token. After the user approves there and taps finish, the request token and secret sign an
 * access-token call, and the returned token pair is written to application settings. FirstGet then
 * reads the current user's Atom profile into the same settings, and a prompt sends the user back
 * to the main page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using WinDou.OAuth;
using System.IO;
using System.IO.IsolatedStorage;
using WinDou.userControl;
using Coding4Fun.Phone.Controls;
using System.Security.Cryptography;
using System.Text;
using RestSharp;
using OAuth;
using System.Xml.Linq;
using System.Windows.Resources;
using System.Net.NetworkInformation;

namespace WinDou.WinDou
{
    public partial class OAuth : PhoneApplicationPage
    {
        /// <summary>
        /// Consumer credentials: both token calls are signed with these, and the key is also sent
        /// as oauth_consumer_key.
        /// </summary>
        string apiKey = "YOUR_API_KEY";
        string apiKeySecret = "YOUR_API_KEY_SECRET";                                                                
        /// <summary>
        /// Set when the request-token response arrives. finishButton_Click signs with them, so it
        /// depends on that response having been handled first.
        /// </summary>
        string requestToken  = "";
        string requestTokenSecret = "";
        /// <summary>
        /// Set from the access-token response and then persisted to application settings.
        /// </summary>
        string accessToken = "";
        string accessTokenSecret = "";
        Uri requestTokenUri = new Uri("http://www.douban.com/service/auth/request_token");
        Uri accessTokenUri = new Uri("https://www.douban.com/service/auth/access_token");
        string authorizationUri = "http://www.douban.com/service/auth/authorize?oauth_token=";
        Uri miniblogUri = new Uri("http://api.douban.com/miniblog/saying");
        /// <summary>
        /// Supplies the nonce, timestamp and HMAC-SHA1 signature for each token request; one
        /// instance serves both steps.
        /// </summary>
        OAuthBase oAuth = new OAuthBase();
        /// <summary>
        /// Progress overlay shown from the finish tap until the profile is saved or a step fails.
        /// </summary>
        UCProgress gProgress = null;

        public OAuth()
        {
            InitializeComponent();
            gProgress = new UCProgress();
            // The browser's navigation events toggle progressBar1, so each page of the authorize
            // flow shows a loading bar.
            webBrowser1.Navigated +=new EventHandler<System.Windows.Navigation.NavigationEventArgs>(Browser_Navigated);
            webBrowser1.Navigating +=new EventHandler<NavigatingEventArgs>(Browser_Navigating);

        }

        private void goMainPage()
        {


            // MessageBox
            messagePrompt = new MessagePrompt
            {
                Message = "您已完成豆瓣授权，点击确定返回首页。"
            };

            // The prompt's default buttons are removed, so the only way out is the custom button,
            // whose handler navigates to the main page.
            messagePrompt.ActionPopUpButtons.Clear();
            messagePrompt.Background = new SolidColorBrush(Colors.Gray);
            messagePrompt.Opacity = 0.93;
            var customButton = new Button() { Content = "确定" };
            customButton.Click += new RoutedEventHandler(customButton_Click);
            messagePrompt.ActionPopUpButtons.Add(customButton);
            messagePrompt.Show();  

        }

        /// <summary>
        /// Turns a form-encoded body into a dictionary by splitting on '&amp;' and then splitting
        /// each piece on '='. For example, "oauth_token=abc&amp;oauth_token_secret=xyz" gives two
        /// entries, and a bare "flag" maps to an empty string. Null or empty input gives an empty
        /// dictionary. Values are not URL-decoded, only the text between the first and second '='
        /// is kept, and a repeated name makes Add throw.
        /// </summary>
        private Dictionary<string, string> parseResponse(string parameters)
        {
            Dictionary<string, string> response = new Dictionary<string, string>();

            if (!string.IsNullOrEmpty(parameters))
            {
                foreach (string parameter in parameters.Split(new char[] { '&' }))
                {
                    if (!string.IsNullOrEmpty(parameter))
                    {
                        if (parameter.IndexOf('=') > -1)
                        {
                            string[] temp = parameter.Split(new char[] { '=' });
                            response.Add(temp[0], temp[1]);
                        }
                        else
                        {
                            response.Add(parameter, string.Empty);
                        }
                    }
                }
            }

            return response;
        }


        /// <summary>
        /// Saves a downloaded stream to Images/userIcon.png in isolated storage, creating the
        /// Images directory first. The whole stream is read into a buffer sized from its Length
        /// before the stream and the first store handle are disposed. The file is then opened with
        /// FileMode.Create, so any earlier icon is replaced.
        /// </summary>
        void wc_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
         {
             IsolatedStorageFile isFo = IsolatedStorageFile.GetUserStoreForApplication();//取得存储区域
             isFo.CreateDirectory("Images");
             if (isFo.FileExists("Images"))
             {
                 isFo.DeleteFile("Images");
             }
            // 写入文件
            byte[] buffer = new byte[e.Result.Length];
            e.Result.Read(buffer, 0, buffer.Length);
            e.Result.Dispose();
            isFo.Dispose();
            using (IsolatedStorageFile isf = IsolatedStorageFile.GetUserStoreForApplication() )
            {  
                using (Stream stream1 = isf.OpenFile("Images/userIcon.png", FileMode.Create))
                {
                    stream1.Write(buffer, 0, buffer.Length);  
                }     
            } 
         }



        // 页面加载时执行。
        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Without a network, only a toast is shown and the OAuth flow is not started; the page
            // has to load again before step 1 runs.
            bool isNetwork = NetworkInterface.GetIsNetworkAvailable();
            if (!isNetwork)
            {
                ToastPrompt toastPrompt = new ToastPrompt
                {  
                    Message = "请检查网络"      
                };
                toastPrompt.Height = 70;
                toastPrompt.Opacity = 0.93;
                toastPrompt.Background = new SolidColorBrush(Colors.Gray);
                toastPrompt.FontSize = 20;      
                toastPrompt.Show();   
            }

            else
            {
            // Step 1: OAuth获取临时Request Token
            string normalizedUrl, normalizedParameters;
            Uri uriMethod = requestTokenUri;
            string strNonce = oAuth.GenerateNonce();
            string strTimeStamp = oAuth.GenerateTimeStamp();

            // The token and token secret are passed as empty strings because none exists yet in
            // step 1. The signature covers GET, requestTokenUri and the same nonce and timestamp
            // placed in the query below, so those values must stay identical. It is URL-encoded
            // because it can contain characters reserved in a query string.
            string signature = HttpUtility.UrlEncode(oAuth.GenerateSignature(uriMethod, apiKey, apiKeySecret, string.Empty, string.Empty, "GET", strTimeStamp, strNonce, OAuthBase.SignatureTypes.HMACSHA1, out normalizedUrl, out normalizedParameters));

            // This path is relative to the BaseUrl set below, and the two together must equal
            // requestTokenUri, which the signature was computed over.
            StringBuilder parameters = new StringBuilder("/service/auth/request_token");
            parameters.AppendFormat("?oauth_consumer_key={0}&", this.apiKey);
            parameters.AppendFormat("oauth_nonce={0}&", strNonce);
            parameters.AppendFormat("oauth_timestamp={0}&", strTimeStamp);
            parameters.AppendFormat("oauth_signature_method={0}&", "HMAC-SHA1");
            parameters.AppendFormat("oauth_version={0}&", "1.0");         
            parameters.AppendFormat("oauth_signature={0}", signature);
            
            string responseBody ="";
           
            var client = new RestSharp.RestClient();
            client.BaseUrl = new Uri("http://www.douban.com");
            var request = new RestRequest(parameters.ToString(), Method.GET);       
            // The lambda runs when the response arrives. It stores the returned oauth_token and
            // oauth_token_secret in the fields and appends the token to authorizationUri, so the
            // browser opens the approval page for that token.
            client.ExecuteAsync(request, response =>     
            {         
                // Step 2: 获取Verifier       
                if (response.StatusCode != HttpStatusCode.OK)
                {
                    // Any non-200 reply, including one that never reached the server, ends step 1
                    // with the failure toast and no browser navigation.
                    showFailToast();
                    return;
                }
                responseBody = response.Content;
                Dictionary<string, string> responseValues = parseResponse(responseBody);
                requestToken = responseValues["oauth_token"];
                requestTokenSecret = responseValues["oauth_token_secret"];
                string strWebUri = authorizationUri + requestToken;
                webBrowser1.Navigate(new Uri(strWebUri, UriKind.Absolute));     
            }); 
              
            }
        }


        // 进入链接前Loading动画开启
        void Browser_Navigating(object sender, NavigatingEventArgs e)
        {
            progressBar1.Visibility = Visibility.Visible;  
        }

        // 链接完成Loading动画关闭
        void Browser_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e) 
        {
            progressBar1.Visibility = Visibility.Collapsed;  
        }
        
     
        // 返回Main Page
        private void backButton_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.RelativeOrAbsolute));    
        }

         // 获取当前账户的用户信息
        private void FirstGet(IsolatedStorageSettings settings)
        {
            // The header is built for the percent-encoded form of the same path that request2
            // sends with a literal '@'; both name the current user.
            OAuthHeader _OAuthHeader = new OAuthHeader("http://api.douban.com/people/" + "%40me", "GET");  
            var client = new RestSharp.RestClient();
            client.BaseUrl = new Uri("http://api.douban.com");

            var request2 = new RestRequest("/people/" + "@me", Method.GET);
            request2.AddHeader("Authorization", _OAuthHeader.getHeader());            
            client.ExecuteAsync(request2, response1 =>
            {           
              if (response1.StatusCode != HttpStatusCode.OK)
              {
                  gProgress.HideProgress();
                  showFailToast();
                  return;
              }
              string result = response1.Content;
              // The response is parsed as Atom. Most profile fields are in the Atom namespace, but
              // location and uid use the namespace held in ns1.
              XDocument doc = XDocument.Parse(result);     
              XNamespace ns1 = "http://www.douban.com/xmlns/";
              XNamespace atomns = "http://www.w3.org/2005/Atom";

              IEnumerable<XElement> items =
              from h in doc.Descendants(atomns + "entry")
              select h;
              foreach (XElement g in items)
              {          
                      string title = g.Element(atomns + "title").Value;
                      string entryID = g.Element(atomns + "id").Value;
                      string id = "";
                      int i;
                      for (i = 0; i < entryID.Length; i++)
                      {
                          if ((Convert.ToChar(entryID.Substring(i, 1)) >= '0') && (Convert.ToChar(entryID.Substring(i, 1)) <= '9'))
                          {
                              id += entryID.Substring(i, 1);
                          }
                      }               
                      // Casting a missing element to string gives null, and the null-conditional
                      // on Attribute does the same for locationID, so a profile without a location
                      // stores empty strings. Title, id, uid and content are read with .Value and
                      // must be present.
                      string location = (string)g.Element(ns1+"location") ?? "";  
                      String locationID =  (string)g.Element(ns1 + "location")?.Attribute("id") ?? "";
                      string uid = g.Element(ns1 + "uid").Value;
                      string content = g.Element(atomns + "content").Value;                    
                      IEnumerable<XElement> items2 = from h in g.Descendants(atomns + "link")
                                                     select h;
                      foreach (XElement g1 in items2)
                      {
                          // Only the link whose rel is icon sets UserIcon.
                          if (g1.Attribute("rel").Value == "icon")
                          {
                              String links = g1.Attribute("href").Value;   
                              // Inserts the letter l after the first 29 characters of the href, so
                              // a 40-character link becomes 41 characters with l at index 29; the
                              // href must be at least 29 characters long.
                              string links1 = links.Substring(0, 29) + @"l" + links.Substring(29);                       
                              settings.Add("UserIcon", links1);  
                          }      
                         
                      } 
                        // These keys, together with UserIcon and the access-token pair, make up
                        // the cached profile.
                        settings.Add("id", id);
                        settings.Add("title", title);
                        settings.Add("uid", uid);
                        settings.Add("content", content);
                        settings.Add("location", location);
                        settings.Add("locationID", locationID);
              }
              // 资料保存后才提示返回首页
              gProgress.HideProgress();
              // On the failure path above, the same progress is hidden but no prompt is shown, so
              // the user stays on this page.
              goMainPage();
            });
            
           
            }


        /// <summary>
        /// Step 3 runs when the user taps finish after approving in the browser. It signs the
        /// access-token call with the request token and secret saved in step 1, sends it, and on
        /// success saves the access token pair and starts FirstGet.
        /// </summary>
        private void finishButton_Click(object sender, RoutedEventArgs e)
        {
            // Step 3: 获取Access Token    
            // https://www.douban.com/service/auth/access_token?oauth_consumer_key=your_api_key&oauth_nonce=OAUTH_NONCE&oauth_timestamp=OAUTH_TIMESTAMP&oauth_signature_method=HMAC-SHA1&oauth_version=1.0&oauth_signature=OAUTH_SIGNATURE&oauth_token=OAUTH_TOKEN
            // 显示progress 
            gProgress.ShowProgress();

            string normalizedUrl, normalizedParameters;
            Uri uriMethod = accessTokenUri;
            string strNonce = oAuth.GenerateNonce();
            string strTimeStamp = oAuth.GenerateTimeStamp();
            // Unlike step 1, the token and token secret are included, so both the HMAC-SHA1 key
            // and the base string depend on the values from the request-token response.
            string signature = HttpUtility.UrlEncode(oAuth.GenerateSignature(uriMethod, apiKey , apiKeySecret, requestToken, requestTokenSecret , "GET", strTimeStamp, strNonce, OAuthBase.SignatureTypes.HMACSHA1, out normalizedUrl, out normalizedParameters));

            StringBuilder parameters = new StringBuilder("/service/auth/access_token");
            parameters.AppendFormat("?oauth_consumer_key={0}&", this.apiKey);
            parameters.AppendFormat("oauth_nonce={0}&", strNonce);
            parameters.AppendFormat("oauth_timestamp={0}&", strTimeStamp);
            parameters.AppendFormat("oauth_signature_method={0}&", "HMAC-SHA1");
            parameters.AppendFormat("oauth_version={0}&", "1.0");
            parameters.AppendFormat("oauth_signature={0}&", signature);
            // oauth_token follows the signature in the query; OAuth 1.0 signs the parameters
            // sorted by name, so their order in the URL does not affect verification.
            parameters.AppendFormat("oauth_token={0}&", requestToken);        
            string responseBody = "";      
            var client = new RestSharp.RestClient();
            client.BaseUrl = new Uri("https://www.douban.com");
            var request = new RestRequest(parameters.ToString(), Method.GET);    
            client.ExecuteAsync(request, response =>
            {            
                // No status check is made here. The reply counts as failed only when one of the
                // two keys is missing from the parsed body.
                responseBody = response.Content;
                Dictionary<string, string> responseValues = parseResponse(responseBody);
                try
                {
                    accessToken = responseValues["oauth_token"];
                    accessTokenSecret = responseValues["oauth_token_secret"];                  
                }
                catch
                {
                    // A missing key throws KeyNotFoundException, which is caught to hide the
                    // progress and show the failure toast; nothing is written to settings in that
                    // case.
                    gProgress.HideProgress();
                    showFailToast();
                    return;
                }

                // 保存Token到后台存储
                IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
                // The pair goes into application-wide settings before the profile request is sent.
                settings.Add("accessToken", accessToken);
                settings.Add("accessTokenSecret", accessTokenSecret);

                // FirstGet finishes the flow: it adds the profile keys to the same settings object
                // and then shows the return prompt.
                FirstGet(settings);
                     
            });
        
        }

        /// <summary>
        /// Assigned and shown by goMainPage; its single button's handler, customButton_Click,
        /// leaves the page.
        /// </summary>
        MessagePrompt messagePrompt;

        // 授权失败时提示用户重试
        private void showFailToast()
        {
            new ToastPrompt { Message = "授权失败，请重试", Height = 70, Opacity = 0.93, Background = new SolidColorBrush(Colors.Gray), FontSize = 20 }.Show();
        }

        private void customButton_Click(object sender, RoutedEventArgs e)
        {
            // 当当前账户的当前信息显示回后主页面
            NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.RelativeOrAbsolute));  
        }



        // 返回按钮逻辑
        // 返回时隐藏progress
        private void PhoneApplicationPage_BackKeyPress(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The overlay is hidden only when its bar's Value is 1. The key press itself is not
            // cancelled, so back navigation proceeds either way.
            if (gProgress.progressBar1.Value == 1)
            {
                // 隐藏gProgress
                gProgress.HideProgress();
            }
        }
    }
}
