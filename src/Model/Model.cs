/*
 * Plain data holders with only string get/set properties and no logic: reviewsModel for one review
 * and doumailModel for one doumail row, which the douMail page fills from Atom XML and shows
 * through its bound lists.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace WinDou.Model {
    //参见http://developers.douban.com/wiki/?title=review_v2
    public class reviewsModel {
        public string author {
            get;
            set;
        }
        public string icon {
            get;
            set;
        }
        public string rating {
            get;
            set;
        }
        public string reviewID {
            get;
            set;
        }
        public string summary {
            get;
            set;
        }
        public string title {
            get;
            set;
        }
        public string updated {
            get;
            set;
        }
    }
    //参见http://developers.douban.com/wiki/?title=doumail
    public class doumailModel {
        public string title {
            get;
            set;
        }
        public string author {
            get;
            set;
        }
        /// <summary>
        /// The douMail page sets this to characters 0–9 and 11–15 of the Atom published text,
        /// joined by a space, so a value shaped yyyy-MM-ddTHH:mm:ss… reads yyyy-MM-dd HH:mm.
        /// </summary>
        public string published {
            get;
            set;
        }
        public string unread {
            get;
            set;
        }
        public string id {
            get;
            set;
        }
    }
}
