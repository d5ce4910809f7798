/*
 * Code-behind that only loads the page's XAML-defined layout and adds no behavior of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using RestSharp;

using Coding4Fun.Phone.Controls;


namespace WinDou.WinDou
{
    public partial class markPage : PhoneApplicationPage
    {
        public markPage()
        {
            InitializeComponent();
        }
    }
}
