/*
 * The app's start page. Each button click navigates to one WinDou page by relative URI. When the
 * title panel loads, it reads the isolated-storage settings and may swap the login button for a
 * my-Douban button painted with the cached user icon. The back key clears the whole back stack and
 * then asks the user to confirm leaving, so declining keeps the app on this page with nothing left
 * behind it.
 */
using System;
using System.Windows;
using System.IO.IsolatedStorage; 
using Microsoft.Phone.Controls;
using System.ComponentModel;
using System.Linq;
using WinDou.Model;
using System.Windows.Media.Imaging;
using System.Windows.Media;
namespace WinDou
{
    public partial class MainPage : PhoneApplicationPage
    {
        public MainPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Every back-stack entry is removed before the dialog is shown, whatever the user then
        /// answers. Even if leaving is cancelled, no earlier page can be returned to.
        /// </summary>
        private void PhoneApplicationPage_BackKeyPress(object sender, CancelEventArgs e)
        {
            // Count() is the LINQ extension over the BackStack enumeration. The count is taken
            // once because each RemoveBackEntry call shrinks the stack the loop would otherwise
            // read.
            int count = this.NavigationService.BackStack.Count();

            if (count > 0)
            {
                for (int back = 0; back < count; back++)
                {
                    this.NavigationService.RemoveBackEntry();
                }
            }

            // Cancel sets e.Cancel and keeps the app on this page. OK lets the back press go
            // ahead, which with the now empty back stack leaves the app.
            if (MessageBox.Show("确定退出douying？", "提示", MessageBoxButton.OKCancel) == MessageBoxResult.Cancel)
            {
                e.Cancel = true;
            }
            base.OnBackKeyPress(e);
        }

     


        private void movieButton_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/WinDou/MoviePage.xaml?othersmovie=0", UriKind.Relative));
        }

        private void loginButton_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/WinDou/OAuth.xaml", UriKind.Relative));
        }

        private void myDoubanButton_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/WinDou/myDouban.xaml", UriKind.Relative));
        }

        private void searchButton_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/WinDou/searchPage.xaml", UriKind.Relative));

        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
           
            NavigationService.Navigate(new Uri("/WinDou/setaboutPage.xaml", UriKind.Relative));
        
        }

        private void topButton_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/WinDou/top250.xaml", UriKind.Relative));

        }

        private void newButton_Click(object sender, RoutedEventArgs e)
        {
            NavigationService.Navigate(new Uri("/WinDou/newPage.xaml", UriKind.Relative));

        }

        private void TitlePanel_Loaded(object sender, RoutedEventArgs e)
        {
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
            
                // The buttons are swapped only when both an access token and a user icon URL are
                // stored. Otherwise both buttons keep their XAML settings.
                if (settings.Contains("accessToken"))
                {
                    if (settings.Contains("UserIcon"))
                    {

                        loginButton.Visibility = System.Windows.Visibility.Collapsed;
                        myDoubanButton.Visibility = System.Windows.Visibility.Visible;

                        ImageBrush image = new ImageBrush();
                        SingleImageCacher imageCacher = new SingleImageCacher();
                        // The stored setting goes through an as-cast, so a non-string value
                        // reaches tryGetImageUrl as null. The returned bitmap becomes the button's
                        // background brush.
                        BitmapImage img = imageCacher.tryGetImageUrl(settings["UserIcon"] as string, "icon");
                        image.ImageSource = img;
                        myDoubanButton.Background = image;
                    }

                }
            
        }

       
    }
}
