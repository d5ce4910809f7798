/*
 * Plain data holder for one movie entry. Title, info, image, id, quote, rating and rate count are
 * each a string property over a private backing field, with no validation and no change
 * notification.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace WinDou.Model
{
    public class movieModel1
    {

        private string _title;
        
        private string _info;

        private string _image;

        private string _id;

        private string _quote;

        /// <summary>
        /// Rating and rate count are stored as strings, so no numeric range or format is enforced.
        /// </summary>
        private string _rating;

        private string _rateCount;
        public string title
        {
            get { return _title; }
            set { _title = value; }
        }

        public string info
        {
            get { return _info; }
            set { _info = value; }
        }

        /// <summary>
        /// Holds whatever text the caller assigns; nothing here checks that it is a usable image
        /// address.
        /// </summary>
        public string image
        {
            get { return _image; }
            set { _image = value; }
        }

        public string id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string quote
        {
            get { return _quote; }
            set { _quote = value; }
        }

        public string rating
        {
            get { return _rating; }
            set { _rating = value; }
        }
        public string rateCount
        {
            get { return _rateCount; }
            set { _rateCount = value; }
        }
    }
}
