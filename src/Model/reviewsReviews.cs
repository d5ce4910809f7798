/*
 * Holds the time, user and saying of one review comment.
 */
using System;

namespace WinDou.Model
{
    public class reviewsReviews
    {
        public String time { get; set; }
        public String user { get; set; }
        public String saying { get; set; }
    }
}
