/*
 * Plain data holder with Icon, ID, Title and Sign string properties, each over a private backing
 * field. There is no validation and no change notification.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace WinDou.Model
{
    public class watchModel
    {
        private string _Icon;

        /// <summary>
        /// ID is free text, with no uniqueness or format check.
        /// </summary>
        private string _ID;

        private string _Title;

        private string _Sign;

        public string Icon
        {
            get { return _Icon; }
            set { _Icon = value; }
        }

        public string ID
        {
            get { return _ID; }
            set { _ID = value; }
        }

        public string Title
        {
            get { return _Title; }
            set { _Title = value; }
        }

        public string Sign
        {
            get { return _Sign; }
            set { _Sign = value; }
        }

    }
}
