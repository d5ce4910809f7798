/*
 * Checks my film lists and marking: the watched, wished and watching lists paged by 12, opening a
 * mark, and adding or changing a mark through the form. My films and marking both need a signed-in
 * member. Signed out, each raises the sign-in toast. A saved form returns to the detail with the
 * collection id and add=1, and back from there skips the form.
 */
using System.Text.RegularExpressions;
using Xunit;

namespace WinDou.Tests
{
    public class MovieTests : AppTest
    {
        [Fact]
        public void MyFilmsListsPageByTwelveAndOpenTheMark()
        {
            SignIn();
            // Watched holds 15 marks, so one scroll adds 3. Wished holds 5, so two scrolls past
            // its end give the toast and leave no busy bar.
            Assert.Contains("watchedListbox: 12 items", Do("tap movieButton"));
            Assert.Contains("watchedListbox: 15 items", Do("scroll watchedListbox"));
            Assert.Contains("wishListbox: 5 items", Do("select moviePivot 1"));
            string screen = Do("scroll wishListbox", "scroll wishListbox");
            Assert.Contains("toast: 没有更多条目了...", screen);
            Assert.DoesNotContain("progressBar4", screen);
            Assert.Contains("watchingListbox: 3 items", Do("select moviePivot 2"));
            screen = Do("select watchingListbox 0");
            // A watching mark opens its detail with its collection id, and the page names the list
            // the film is on.
            Assert.Contains("== MovieDetail /WinDou/MovieDetail.xaml?movieID=3793023&collectionID=7021", screen);
            Assert.Contains("ifMark: 我在看这部电影", screen);
        }

        [Fact]
        public void MyFilmsLoadEachPageOnceAndAMissingMemberStopsLoading()
        {
            // Another member's films, asked for a name no member has, must drop both the bar and
            // the loading text.
            string screen = Do("open /WinDou/MoviePage.xaml?othersmovie=1&userID=nobody&pivotID=0");
            Assert.DoesNotContain("progressBar1", screen);
            Assert.DoesNotContain("LoadingText", screen);

            Do("back");
            SignIn();
            Do("tap movieButton");
            // One drag to the end: the bar's value changes again while the next page is loading.
            screen = Do("scroll watchedListbox");
            Assert.DoesNotContain("toast", screen);
            Assert.Contains("watchedListbox: 15 items", screen);
            // coming back, the same drag raises the same toasts: the handler is attached once
            int toasts = Regex.Matches(Do("scroll watchedListbox"), "toast:").Count;
            Assert.Equal(toasts, Regex.Matches(Do("select watchedListbox 0", "back", "scroll watchedListbox"), "toast:").Count);
        }

        [Fact]
        public void MarkingAFilmWatchedShowsTheMarkAndBackSkipsTheForm()
        {
            SignIn();
            Do("tap topButton", "select toplistBox1 22");
            Assert.Contains("statusTextBlock: 看过", Do("tap watchedButton"));
            string screen = Do("tap star4", "type tagsTextBox 悬疑 经典", "type contentTextBox 反转&精彩", "tap okButton");
            // Saving returns to the detail with the new collection id and add=1, showing the
            // stars, tags and comment just entered.
            Assert.Contains("== MovieDetail /WinDou/MovieDetail.xaml?movieID=1296141&collectionID=7045&add=1", screen);
            Assert.Contains("ifMark: 我看过这部电影", screen);
            Assert.Contains("rating: ★★★★☆", screen);
            Assert.Contains("tags:  悬疑 经典", screen);
            Assert.Contains("summary1: 反转&精彩", screen);
            screen = Do("tap change");
            // Change reopens the form filled from the saved mark, with the ampersand intact.
            Assert.Contains("contentTextBox: [反转&精彩]", screen);
            // Two backs go to the detail and then to the ranking, so the form is left out of the
            // back stack.
            Assert.Contains("== MovieDetail", Do("back"));
            Assert.Contains("== top250", Do("back"));
        }

        [Fact]
        public void ChangingAMarkShowsTheNewStars()
        {
            SignIn();
            Do("tap movieButton", "select watchedListbox 0");
            // My first watched film carries five stars, tags and a comment. Moving it to three
            // stars on the wish list keeps collection 7001.
            string screen = Do("tap change");
            Assert.Contains("rating: ★★★★★", screen);
            Assert.Contains("tagsTextBox: [经典 美国]", screen);
            Assert.Contains("contentTextBox: [经典就是经典。]", screen);
            screen = Do("tap star3", "tap wishButton", "tap okButton");
            Assert.Contains("collectionID=7001&add=1", screen);
            Assert.Contains("ifMark: 我想看这部电影", screen);
            Assert.Contains("rating: ★★★☆☆", screen);
        }

        [Fact]
        public void SignedOutMyFilmsAndWatchedAskToSignIn()
        {
            Assert.Contains("toast: 请先登录", Do("tap movieButton"));
            // Signed out, the watched button toasts and the app stays on the detail.
            Do("back", "tap topButton", "select toplistBox1 22");
            string screen = Do("tap watchedButton");
            Assert.Contains("toast: 请先登录", screen);
            Assert.Contains("== MovieDetail", screen);
        }
    }
}
