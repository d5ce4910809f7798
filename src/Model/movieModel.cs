/*
 * Holds one film's data as plain strings. Each value sits behind a get/set property backed by its
 * own private field, with no checks and no change notification, so null, empty or badly formed
 * values pass through exactly as given.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace WinDou.Model
{
    /// <summary>
    /// Plain record for one film in a user's collection or in search results; Attribute holds the
    /// joined attributes and collectionID the collection link as text.
    /// </summary>
    public class movieModel
    {
        private string _id;

        private string _title;

        private string _image;

        private string _collectionID;

        private string _Attribute;

        /// <summary>
        /// Kept as text, so any rating format the caller supplies is stored unparsed.
        /// </summary>
        private string _rating;

        /// <summary>
        /// All tags share one string; splitting or joining them is left to the code that sets and
        /// reads it.
        /// </summary>
        private string _tags;

        /// <summary>
        /// Free text stored as given, with no length limit or trimming.
        /// </summary>
        private string _mySummary;

        public string id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string title
        {
            get { return _title; }
            set { _title = value; }
        }

        public string image
        {
            get { return _image; }
            set { _image = value; }
        }

        public string collectionID
        {
            get { return _collectionID; }
            set { _collectionID = value; }
        }

        public string Attribute
        {
            get { return _Attribute; }
            set { _Attribute = value; }
        }

        public string rating
        {
            get { return _rating; }
            set { _rating = value; }
        }

        public string tags
        {
            get { return _tags; }
            set { _tags = value; }
        }

        public string mySummary
        {
            get { return _mySummary; }
            set { _mySummary = value; }
        }
    }
}
