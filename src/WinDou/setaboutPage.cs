/*
 * A settings and about page where each button runs its own action: it can clear saved settings and
 * show a prompt whose button returns to the main page, open a user detail page when the network is
 * up or show a toast if not, remove the app's isolated storage, or launch the phone's review and
 * email tasks. The only field holds the logout prompt.
 */
using System;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace WinDou.WinDou
{
    public partial class setaboutPage : Microsoft.Phone.Controls.PhoneApplicationPage
    {
        /// <summary>
        /// Replaced with a new prompt on each logout. Nothing else in the page reads it.
        /// </summary>
        private Coding4Fun.Phone.Controls.MessagePrompt messagePrompt;

        public setaboutPage()
        {
            InitializeComponent();
        }

        private void button1_Click(object sender, System.Windows.RoutedEventArgs e)
        {
        }
        private void customButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.NavigationService.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
        }
        private void logoutButton_Click(object sender, RoutedEventArgs e)
        {
            // Every saved application setting is cleared before the confirmation appears, so the
            // data is gone even if the prompt is never answered.
            IsolatedStorageSettings.ApplicationSettings.Clear();

            messagePrompt = new Coding4Fun.Phone.Controls.MessagePrompt();
            messagePrompt.Message = "注销成功。";
            // The default popup buttons are removed, so the custom button added below is the only
            // action on the prompt.
            messagePrompt.ActionPopUpButtons.Clear();
            //customisations
            messagePrompt.Background = new SolidColorBrush(Colors.Gray);
            Button customButton = new Button { Content = "确定" };
            // Clicking it runs customButton_Click, which navigates to the main page.
            customButton.Click += new RoutedEventHandler(customButton_Click);
            messagePrompt.ActionPopUpButtons.Add(customButton);
            messagePrompt.Show();
        }

        private void dalrorixButton_Click(object sender, RoutedEventArgs e)
        {
            // The network is checked first. If it is down, the detail page is not opened and a
            // gray toast is shown instead.
            Boolean networkIsAvailable = System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
            if (networkIsAvailable)
            {
                // The user id is passed as a query string parameter on the relative page URI.
                this.NavigationService.Navigate(new Uri("/WinDou/UserDetail.xaml?userid=51440071", UriKind.Relative));
            }
            else
            {
                Coding4Fun.Phone.Controls.ToastPrompt tip = new Coding4Fun.Phone.Controls.ToastPrompt { Message = "请检查网络", Height = 70, Opacity = 0.93, Background = new SolidColorBrush(Colors.Gray), FontSize = 20 };
                tip.Show();
            }
        }

        private void jalvovexButton_Click(object sender, RoutedEventArgs e)
        {
            // This works the same way as dalrorixButton_Click and differs only in the user id it
            // passes.
            Boolean networkIsAvailable = System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
            if (networkIsAvailable)
            {
                this.NavigationService.Navigate(new Uri("/WinDou/UserDetail.xaml?userid=3930130", UriKind.Relative));
            }
            else
            {
                Coding4Fun.Phone.Controls.ToastPrompt tip = new Coding4Fun.Phone.Controls.ToastPrompt { Message = "请检查网络", Height = 70, Opacity = 0.93, Background = new SolidColorBrush(Colors.Gray), FontSize = 20 };
                tip.Show();
            }

        }
        private void clearButton_Click(object sender, RoutedEventArgs e)
        {
            // This removes the application's whole isolated store, with all its files and
            // directories, before the toast confirms it.
            IsolatedStorageFile.GetUserStoreForApplication().Remove();
            Coding4Fun.Phone.Controls.ToastPrompt tip = new Coding4Fun.Phone.Controls.ToastPrompt { Message = "缓存已清除", Height = 70, Background = new SolidColorBrush(Colors.Gray), Opacity = 0.93, FontSize = 20 };
            tip.Show();
        }
        private void rateButton_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Phone.Tasks.MarketplaceReviewTask marketplaceReviewTask = new Microsoft.Phone.Tasks.MarketplaceReviewTask();
            marketplaceReviewTask.Show();
        }

        private void mailButton_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Phone.Tasks.EmailComposeTask emailComposeTask = new Microsoft.Phone.Tasks.EmailComposeTask();

            // The subject and body start empty for the user to fill in, and only the recipient is
            // preset.
            emailComposeTask.Subject = "";
            emailComposeTask.Body = "";
            emailComposeTask.To = "feedback@app.example";
            emailComposeTask.Show();

        }
    }
}
