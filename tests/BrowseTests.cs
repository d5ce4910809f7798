/*
 * Drives the browsing pages through the AppTest helpers. Each Do call runs its steps in order
 * (tap, select, type, scroll, back, open) and returns the resulting screen as text. The assertions
 * search that text for list counts, item fields, toasts and the header of the current page. State
 * carries over from one Do call to the next within a test, so each check depends on where the
 * earlier steps left the app. The tests cover the ranking tabs, the new-films chart, film and
 * people search with paging, the film detail with my mark and its reviews, and pages opened for
 * ids that do not exist.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;

namespace WinDou.Tests
{
    public class BrowseTests : AppTest
    {
        /// <summary>
        /// Start of the film detail header. Tests append an id followed by &amp; so that a longer
        /// id sharing the same leading digits cannot match.
        /// </summary>
        const string Detail = "== MovieDetail /WinDou/MovieDetail.xaml?movieID=";

        [Fact]
        public void Top250TabsLoadTheirPlacesAndAFilmOpensItsDetail()
        {
            // The first tab fills on arrival, so a ranking page holds 25 films.
            string screen = Do("tap topButton");
            Assert.Contains("toplistBox1: 25 items", screen);
            Assert.Contains("0: title=肖申克的救赎;", screen);

            // Each pivot tab loads its own slice of the ranking. A tab is checked by its first
            // title and by a subject id found only in that slice.
            screen = Do("select myPivot 1");
            Assert.Contains("toplistBox2: 25 items", screen);
            Assert.Contains("0: title=夜风星;", screen);
            Assert.Contains("subject/1300050/", screen);
            Assert.Contains("subject/1300250/", Do("select myPivot 9"));

            // Place 22 of tab 0 opens that film's detail. Signed out, the page offers the want
            // button.
            screen = Do("select myPivot 0", "select toplistBox1 22");
            Assert.Contains(Detail + "1296141&collectionID=", screen);
            Assert.Contains("theMovie: 控方证人", screen);
            Assert.Contains("wantButton: (想看)", screen);
        }

        [Fact]
        public void NewFilmsChartAndRankedListsOpenTheirFilms()
        {
            // The chart page fills the ten-entry list and the ranked blocks together. Each title
            // and each figure sits in its own numbered control.
            string screen = Do("tap newButton");
            Assert.Contains("newlistBox1: 10 items", screen);
            Assert.Contains("textBlock1: 一周口碑榜", screen);
            Assert.Contains("hyperlinkButton4: (肖申克的救赎)", screen);
            Assert.Contains("hyperlinkButton20: (浮城谜事)", screen);
            Assert.Contains("textBlock31: $300万", screen);

            // Every later check starts with back, so each tap starts from the chart page.
            Assert.Contains(Detail + "1400003&", Do("select newlistBox1 2"));
            Assert.Contains(Detail + "1292052&", Do("back", "tap hyperlinkButton4"));
            Assert.Contains("theMovie: 浮城谜事", Do("back", "tap hyperlinkButton20"));
        }

        [Fact]
        public void FilmSearchPagesBy20AndANewSearchStartsOver()
        {
            Do("tap searchButton");
            // An empty query gives a toast asking for input.
            Assert.Contains("toast: 请输入搜索内容", Do("tap searchButton2"));

            // Search pages by 20. With 41 results the counts go 20, 40, 41, and the next bottom
            // hit says there are no more.
            Assert.Contains("watchedListbox: 20 items", Do("type searchMovieTextbox Star", "tap searchButton2"));
            Assert.Contains("watchedListbox: 40 items", Do("scroll watchedListbox"));
            Assert.Contains("watchedListbox: 41 items", Do("scroll watchedListbox"));
            Assert.Contains("toast: 没有更多结果了", Do("scroll watchedListbox"));

            // 42 results: the bottom after the page from 41 shows the end at once.
            Assert.Contains("watchedListbox: 42 items", Do("type searchMovieTextbox 梦", "tap searchButton2", "scroll watchedListbox", "scroll watchedListbox"));
            // This hit past the end must show the toast and leave no busy bar behind.
            string screen = Do("scroll watchedListbox");
            Assert.Contains("toast: 没有更多结果了", screen);
            Assert.DoesNotContain("progressBar4", screen);

            // A new query replaces the list instead of adding to it. The count falls back to 20
            // and item 0 is the new query's first hit.
            screen = Do("type searchMovieTextbox 星", "tap searchButton2");
            Assert.Contains("watchedListbox: 20 items", screen);
            Assert.Contains("0: id=http://api.douban.com/movie/subject/1300026;", screen);
            Assert.Contains(Detail + "1300026&collectionID=", Do("select watchedListbox 0"));
        }

        [Fact]
        public void PeopleSearchPagesAndOpensAProfile()
        {
            // People search sits on pivot 1 of the search page, with its own input box.
            string screen = Do("tap searchButton", "select Pivot 1", "type input 影迷", "tap searchButton");
            Assert.Contains("findPeopleListbox: 20 items", screen);
            Assert.Contains("40 items", Do("scroll findPeopleListbox"));
            // Item 39 comes from the second page, so it checks that appended entries open the
            // right profile.
            Assert.Contains("== UserDetail /WinDou/UserDetail.xaml?userid=1000140", Do("select findPeopleListbox 39"));
        }

        [Fact]
        public void PeopleSearchLoadsEachPageOnceAndSaysWhereItEnds()
        {
            // Query a gives 43 people: two full pages and one short page.
            Do("tap searchButton", "select Pivot 1", "type input a", "tap searchButton");
            // One drag to the end: the bar's value changes again while the next page is loading.
            Assert.Contains("findPeopleListbox: 40 items", Do("scroll findPeopleListbox"));
            Assert.Contains("findPeopleListbox: 43 items", Do("scroll findPeopleListbox"));
            string screen = Do("scroll findPeopleListbox");
            Assert.Contains("toast: 没有更多结果了", screen);
            Assert.DoesNotContain("progressBar2", screen);
            // coming back, the same drag raises the same toasts: the handler is attached once
            int toasts = Regex.Matches(screen, "toast:").Count;
            Assert.Equal(toasts, Regex.Matches(Do("select findPeopleListbox 0", "back", "scroll findPeopleListbox"), "toast:").Count);
        }

        [Fact]
        public void DetailShowsCreditsMyMarkAndPagedReviews()
        {
            // Signed in, the search result carries collection 7001, and the detail shows my
            // rating, tags and comment instead of the want button.
            SignIn();
            string screen = Do("tap searchButton", "type searchMovieTextbox 肖申克", "tap searchButton2", "select watchedListbox 0");
            Assert.Contains(Detail + "1292052&collectionID=7001", screen);
            Assert.Contains("rateTextBlock: 9.6", screen);
            Assert.Contains("dirTextBlock: 导演：弗兰克·德拉邦特/", screen);
            Assert.Contains("ifMark: 我看过这部电影", screen);
            Assert.Contains("rating: ★★★★★", screen);
            Assert.Contains("tags:  经典 美国", screen);
            Assert.Contains("summary1: 经典就是经典。", screen);
            Assert.DoesNotContain("wantButton", screen);

            // Reviews load 12 at a time. The scroll adds the last 2 of 14, and only later bottom
            // hits raise the toast.
            Assert.Contains("reviewsListBox: 12 items", Do("select Pivot 1"));
            screen = Do("scroll reviewsListBox");
            Assert.Contains("reviewsListBox: 14 items", screen);
            Assert.DoesNotContain("toast", screen); // the drag's second value waits for the page
            Assert.Contains("toast: 没有更多影评了", Do("scroll reviewsListBox", "scroll reviewsListBox"));
        }

        [Fact]
        public void DetailFromTheRankingFindsMyMarkThroughTheFilm()
        {
            SignIn();
            string screen = Do("tap topButton", "select toplistBox1 0");
            Assert.Contains(Detail + "1292052&collectionID=", screen);
            Assert.Contains("ifMark: 我看过这部电影", screen);
            Assert.DoesNotContain("wantButton", screen);

            screen = Do("back", "select toplistBox1 22");
            Assert.Contains("watchedButton: (看过)", screen);
            Assert.DoesNotContain("这部电影", screen);
        }

        [Fact]
        public void AReviewShowsItsTextAndComments()
        {
            string screen = Do("tap topButton", "select toplistBox1 0", "select Pivot 1", "select reviewsListBox 0");
            // Uri.EscapeDataString builds the title exactly as the query must carry it.
            Assert.Contains("== reviewsPage /WinDou/reviewsPage.xaml?&reviewID=5001&title=" + Uri.EscapeDataString("希望是美好的事物"), screen);
            Assert.Contains("reviewsContext: 希望是美好的事物", screen);
            Assert.Contains("reviewsTextBlock: 希望是美好的事物，也许是人间至善", screen);
            Assert.Contains("reviewsReviews: 4 items", screen);
            Assert.Contains("saying=蓝溪：说得太好了，希望永不消逝。", screen);

            // Opening the page directly puts the author and score in the query. The time and the
            // text come from the page's own load.
            screen = Do("open /WinDou/reviews.xaml?reviewID=5001&iconURL=http://img3.douban.com/icon/u51440071-1.jpg&rate=★★★★☆&author=达罗&title=希望是美好的事物");
            Assert.Contains("image1: http://img3.douban.com/icon/ul51440071-1.jpg", screen);
            Assert.Contains("time: 2012-04-28 20:10", screen);
            Assert.Contains("author: 达罗", screen);
            Assert.Contains("summary: 希望是美好的事物，也许是人间至善", screen);
        }

        [Fact]
        public void AMissingFilmOrReviewHidesTheProgress()
        {
            // Id 1 matches no film and no review, so both pages must drop their progress, and the
            // review page must show no error.
            string screen = Do("open /WinDou/MovieDetail.xaml?movieID=1&collectionID=");
            Assert.DoesNotContain("(progress shown)", screen);
            screen = Do("open /WinDou/reviewsPage.xaml?reviewID=1&title=无");
            Assert.DoesNotContain("(progress shown)", screen);
            Assert.DoesNotContain("error:", screen);
        }
    }
}
