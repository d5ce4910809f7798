/*
 * Plain data holder for a diary entry: title, time, summary and id are each a string property over
 * a private backing field. There is no validation and no change notification.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace WinDou.Model
{
    public class diaryModel
    {
        private string _title;

        /// <summary>
        /// Time is kept as raw text and is never parsed or formatted here.
        /// </summary>
        private string _time;

        private string _summary;

        private string _id;

        public string title
        {
            get { return _title; }
            set { _title = value; }
        }

        public string time
        {
            get { return _time; }
            set { _time = value; }
        }

        public string summary
        {
            get { return _summary; }
            set { _summary = value; }
        }

        public string id
        {
            get { return _id; }
            set { _id = value; }
        }
    }
}
