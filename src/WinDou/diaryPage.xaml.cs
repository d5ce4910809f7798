/*
 * Loads the notes of the user whose id is stored under "id" in application settings from the
 * douban API, twelve at a time, and shows them in a list box bound to an observable collection.
 * Arriving with a network and an empty list starts the first request, and scrolling to the bottom
 * of the list asks for the next page. The shared startIndex, totalDiary and loadingDiary fields
 * decide whether that next page is requested. Each reply is parsed as an Atom feed into diaryModel
 * items. Tapping a note opens its detail page, and a context-menu item deletes it with a signed
 * DELETE request.
 */
#pragma warning disable 108
using Coding4Fun.Phone.Controls;
using Microsoft.Phone.Controls;
using System;
using System.IO.IsolatedStorage;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Navigation;
using System.Xml.Linq;
using RestSharp;
using WinDou.Model;
using WinDou.OAuth;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using HtmlAgilityPack;

namespace WinDou.WinDou
{
   public partial class diaryPage : PhoneApplicationPage
   {
      /// <summary>
      /// getDiary reads the "id" key from these settings, so that key must be stored before this
      /// page loads.
      /// </summary>
      private IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;

      /// <summary>
      /// Page size sent as max-results. The scroll handler hard-codes the same 12 when it advances
      /// startIndex, so the two must be changed together.
      /// </summary>
      private string maxResults = "12";
      /// <summary>
      /// 1-based start-index of the page that the next getDiary call requests.
      /// </summary>
      private int startIndex = 1;
      public ObservableCollection<diaryModel> mydiary { get; set; }
      /// <summary>
      /// Overwritten from the feed's totalResults on every reply. It stays 0 until the first reply
      /// is parsed.
      /// </summary>
      private int totalDiary = 0;
      // True from a bottom hit's page request until its reply is handled; bottom hits wait.
      private bool loadingDiary = false;
      /*
       * 构造方法 首先设置数据
       **/
      public diaryPage()
      {
         InitializeComponent();

         // The collection is created and bound here, so items that diaryXML adds later show up
         // without rebinding.
         mydiary = new ObservableCollection<diaryModel>();
         diaryListbox.ItemsSource = this.mydiary;
      }

      //创建一个类 数据对象
      class DataItem
      {
         private string id;
         private string title;
         public DataItem()
         {

         }
      }



      protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
      {
         bool isAvailable = System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();

         if (isAvailable == true)
         {
            // Only an empty list starts a load, so returning to this page keeps the items already
            // loaded and sends no second request.
            if (diaryListbox.Items.Count == 0)
            {
               LoadingText.Visibility = System.Windows.Visibility.Visible;
               progressBar1.Visibility = System.Windows.Visibility.Visible;
               getDiary();
            }
         }
         else
         {
            ToastPrompt showToast = new ToastPrompt();
            showToast.Message = "请检查网络";
            showToast.Height = 70;

            showToast.Background = new SolidColorBrush(Colors.Gray);
            showToast.Opacity = 0.95;

            showToast.FontSize = 20;
            showToast.Show();
         }

         if (e.NavigationMode == NavigationMode.New && NavigationContext.QueryString.ContainsKey("add"))
         {
            // The "add" key means this page was reached after posting a new note. Two back entries
            // are removed on arrival so that Back does not return through the compose pages.
            NavigationService.RemoveBackEntry();
            NavigationService.RemoveBackEntry();
            

            ToastPrompt showToast = new ToastPrompt();
            showToast.Message = "发布成功";
            showToast.Height = 70;
            showToast.Opacity = 0.93;

            showToast.Background = new SolidColorBrush(Colors.Gray);
            showToast.FontSize = 20;
            showToast.Show();
         }
      }

      private void getDiary()
      {
         string id = settings["id"] as string;
         // The header is built from the full URL with the same start-index and max-results values
         // that the RestRequest below sends as parameters. Any change to the request has to be
         // mirrored here.
         OAuthHeader auth = new OAuthHeader("http://api.douban.com/people/" + id + "/notes?start-index=" + startIndex + "&max-results=" + maxResults, "GET");


         var client = new RestClient();
         client.BaseUrl = new Uri("http://api.douban.com");

         RestRequest resq = new RestRequest();
         resq.Resource = "/people/" + id + "/notes";
         resq.Method = Method.GET;
         resq.AddHeader("Authorization", auth.getHeader());
         resq.AddParameter("start-index", startIndex);
         resq.AddParameter("max-results", maxResults);

         client.ExecuteAsync(resq, response =>
         {
            // On a failed reply all indicators are hidden and loadingDiary is cleared, so a later
            // bottom hit can try again.
            if (response.StatusCode != HttpStatusCode.OK)
            {
               LoadingText.Visibility = Visibility.Collapsed;
               progressBar1.Visibility = Visibility.Collapsed;
               progressBar2.Visibility = Visibility.Collapsed;
               loadingDiary = false;
               return;
            }
            string str = response.Content;
            diaryXML(str);
            loadingDiary = false;
         });

      }

      private void diaryXML(string XMLfile)
      {
         XDocument doc = XDocument.Parse(XMLfile);

         XNamespace ns = "http://www.w3.org/2005/Atom";
         XNamespace nsAPP = "http://www.douban.com/xmlns/";
         XNamespace nsOpenSearch = "http://a9.com/-/spec/opensearchrss/1.0/";
         // The Atom feed element carries the OpenSearch totalResults count. If that element is
         // missing, Element returns null and reading .Value throws.
         foreach (XElement x in doc.Descendants(ns + "feed"))
         {
            string totalResultsElement = x.Element(nsOpenSearch + "totalResults").Value;
            totalDiary = System.Convert.ToInt32(totalResultsElement);

            // A zero total shows the empty-list text instead of the spinner.
            if (totalDiary == 0)
            {
               diaryText.Visibility = Visibility.Visible;
               LoadingText.Visibility = Visibility.Collapsed;
               progressBar1.Visibility = Visibility.Collapsed;
            }

         }

         foreach (XElement entryElement in doc.Descendants(ns + "entry"))
         {
            diaryModel mydiary1 = new diaryModel();
            mydiary1.id = entryElement.Element(ns + "id").Value;
            mydiary1.title = entryElement.Element(ns + "title").Value;
            mydiary1.summary = entryElement.Element(ns + "summary").Value;
            String strDate = entryElement.Element(ns + "published").Value;
            String strdatePart = "";
            String strtimePart = "";
            // published is read by fixed positions in the form yyyy-MM-ddTHH:mm:ss…. Characters
            // 0–9 give the date and 11–15 give HH:mm, so the result is "yyyy-MM-dd HH:mm". Strings
            // shorter than 16 characters would throw.
            for (int i = 0; i < 10; i++)
            {
               strdatePart = strdatePart + strDate[i];
            }

            for (int i = 11; i < 16; i++)
            {
               strtimePart = strtimePart + strDate[i];
            }

            mydiary1.time = strdatePart + " " + strtimePart;


            mydiary.Add(mydiary1);
            // Indicators are hidden inside the loop, so a reply with no entries and a nonzero
            // total leaves them visible.
            LoadingText.Visibility = Visibility.Collapsed;
            progressBar1.Visibility = Visibility.Collapsed;
            progressBar2.Visibility = Visibility.Collapsed;

         }

      }

      private void diaryListbox_Loaded(object sender, RoutedEventArgs e)
      {

         // Collects every ScrollBar in the list box's visual tree. The handler is removed before
         // it is added so that a repeated Loaded event does not attach it twice.
         List<ScrollBar> scrollbars = GetVisualChildCollection<ScrollBar>(diaryListbox);
         foreach (var scrollbar in scrollbars)
         {
            scrollbar.ValueChanged -= new RoutedPropertyChangedEventHandler<double>(verticalScrollBar_ValueChanged);
            scrollbar.ValueChanged += new RoutedPropertyChangedEventHandler<double>(verticalScrollBar_ValueChanged);
         }

      }

      private void verticalScrollBar_ValueChanged(object sender, RoutedEventArgs e)
      {
         ScrollBar scrollBar = (ScrollBar)sender;

         object currentValue = scrollBar.GetValue(RangeBase.ValueProperty);
         object maxValue = scrollBar.GetValue(RangeBase.MaximumProperty);
         if (currentValue != null && maxValue != null)
         {
            var current = (double)currentValue;
            // A value within one unit of Maximum counts as the bottom of the list.
            var max = (double)maxValue - 1;
            if (current >= max && !loadingDiary)
            {
               // startIndex is 1-based and advances by the page size. Once the next page would
               // start past the total reported by the feed, no further request is made.
               if (startIndex + 12 > totalDiary)
               {
                  ToastPrompt showToast = new ToastPrompt();
                  showToast.Message = "没有更多日记了...";
                  showToast.Height = 70;

                  showToast.Background = new SolidColorBrush(Colors.Gray);
                  showToast.Opacity = 0.95;

                  showToast.FontSize = 20;
                  showToast.Show();
                  progressBar2.Visibility = System.Windows.Visibility.Collapsed;
               }
               else
               {
                  // Example with totalDiary 30: the first bottom hit checks 1+12=13, which is not
                  // over 30, so start 13 is loaded. The next check is 13+12=25, so start 25 is
                  // loaded. Then 25+12=37 is over 30 and the toast is shown.
                  startIndex += 12;
                  loadingDiary = true;
                  getDiary();
                  // The request is asynchronous, so this bar shows while it is pending. diaryXML
                  // or the failure path hides it.
                  progressBar2.Visibility = System.Windows.Visibility.Visible;
               }
            }
         }
      }
      /// <summary>
      /// 得到系统中满足的条件的一个直接子类
      /// </summary>
      public static List<T> GetVisualChildCollection<T>(object parent) where T : UIElement
      {
         List<T> visualCollection = new List<T>();
         // A parent that is not a DependencyObject is passed on as null.
         GetVisualChildCollection<T>(parent as DependencyObject, visualCollection);
         return visualCollection;
      }

      /// <summary>
      /// 递归收集布局内所有该类型的控件
      /// </summary>
      private static void GetVisualChildCollection<T>(DependencyObject parent, List<T> visualCollection) where T : UIElement
      {
         // Searches depth first through all descendants, not only direct children, and keeps
         // descending below matches as well.
         int count = VisualTreeHelper.GetChildrenCount(parent);
         for (int i = 0; i < count; i++)
         {
            DependencyObject child = VisualTreeHelper.GetChild(parent, i);
            if (child is T)
            {
               visualCollection.Add(child as T);
            }
            GetVisualChildCollection(child, visualCollection);
         }
      }


      private void diaryListbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
      {

         // Resetting SelectedIndex to -1 below fires this handler again, and this return ignores
         // that call.
         if (diaryListbox.SelectedIndex == -1)
            return;

         string originNoteID = mydiary[diaryListbox.SelectedIndex].id;


         string noteID="";
         // Keeps every digit character of the id in order and drops the rest, so "n1-2a3" becomes
         // "123".
         foreach (char c in originNoteID)
         {
            if (c >= '0' && c <= '9')
            {
               noteID += c;
            }
         }

         NavigationService.Navigate(new Uri("/WinDou/diaryDetail.xaml?noteID=" + noteID, UriKind.Relative));
         // Clearing the selection lets the same note be tapped again later.
         diaryListbox.SelectedIndex = -1;
      }

      private void button1_Click(object sender, RoutedEventArgs e)
      {
         NavigationService.Navigate(new Uri("/WinDou/newNote.xaml", UriKind.Relative));
      }

      private void MenuItem_Click(object sender, RoutedEventArgs e)
      {
         // The menu item's DataContext is the bound diaryModel. Its ListBoxItem container is
         // looked up to read that model back.
         ListBoxItem selectedItem = this.diaryListbox.ItemContainerGenerator
             .ContainerFromItem((sender as MenuItem).DataContext) as ListBoxItem;

         diaryModel dm = (diaryModel)selectedItem.Content;



         string originNoteID = dm.id;


         // Digit extraction works the same way as in the selection handler.
         string noteID = "";
         foreach (char c in originNoteID)
         {
            if (c >= '0' && c <= '9')
            {
               noteID += c;
            }
         }

         // Signed like getDiary, with the full note URL and the DELETE method.
         var auth = new OAuthHeader("http://api.douban.com/note/"+noteID, "DELETE");

         var client = new RestClient();
         client.BaseUrl = new Uri("http://api.douban.com");

         var resq = new RestRequest();
         resq.Resource = "/note/" + noteID;
         resq.Method = Method.DELETE;
         resq.AddHeader("Authorization", auth.getHeader());

         client.ExecuteAsync(resq, response =>
         {
            if (response.StatusCode == HttpStatusCode.OK)
            {
               // The note is removed from the list only on OK. A toast reports success or failure
               // either way.
               mydiary.Remove(dm);
            }

            ToastPrompt showToast = new ToastPrompt();
            showToast.Message = response.StatusCode == HttpStatusCode.OK ? "删除成功" : "删除失败";
            showToast.Height = 70;
            showToast.Opacity = 0.93;

            showToast.Background = new SolidColorBrush(Colors.Gray);
            showToast.FontSize = 20;
            showToast.Show();
         });
      }


   }
}
