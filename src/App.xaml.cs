/*
 * Sets up the application: InitializeComponent loads its XAML first, then a new
 * PhoneApplicationFrame is created and kept in RootFrame.
 */
using System.Windows;
using Microsoft.Phone.Controls;

namespace WinDou
{
    public partial class App : Application
    {
        /// <summary>
        /// 应用程序的根框架，页面都在其中导航。
        /// </summary>
        public PhoneApplicationFrame RootFrame { get; private set; }

        public App()
        {
            InitializeComponent();
            RootFrame = new PhoneApplicationFrame();
        }
    }
}
