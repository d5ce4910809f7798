/*
 * Checks member profiles and my own page: profile fields, the contacts list paged by 12, opening a
 * contact, mailing a member, a member's films, and posting a saying. Profiles are reached from the
 * main page through button1 and dalrorixButton, or by opening UserDetail with a userid. My page
 * shows what SignIn stored. One test swaps the stored id to check how my contacts are requested.
 * Another reads the site's feed directly to see what a post stored.
 */
using System.IO.IsolatedStorage;
using System.Net.Http;
using Xunit;

namespace WinDou.Tests
{
    public class MemberTests : AppTest
    {
        [Fact]
        public void MemberProfileListsContactsByPagesAndOpensOne()
        {
            string screen = Do("tap button1", "tap dalrorixButton");
            Assert.Contains("name11: 达罗", screen);
            Assert.Contains("image1: http://img3.douban.com/icon/ul51440071-1.jpg", screen);
            Assert.Contains("contentTextBlock: 写手机应用的人，也是影迷。", screen);
            Assert.Contains("locationTextBlock: 上海", screen);
            // Signed out, the mail button on a profile asks for sign-in instead of opening the
            // send page.
            Assert.Contains("toast: 请先登录", Do("tap button1"));

            // Contacts load on pivot 1 of the profile, 12 at a time. This member has 14, so one
            // scroll adds the last 2.
            Assert.Contains("watchListbox: 12 items", Do("select userDetail 1"));
            screen = Do("scroll watchListbox");
            Assert.Contains("watchListbox: 14 items", screen);
            Assert.Contains("13: Icon=http://img3.douban.com/icon/u1000125-1.jpg; ID=http://api.douban.com/people/1000125; Title=影迷25", screen);
            Assert.DoesNotContain("toast", screen); // the drag's second value waits for the page
            // the next bottom hit says there are no more
            Assert.Contains("toast: 没有更多关注的人了", Do("scroll watchListbox"));
            // An appended contact opens its own profile, checked by its uid.
            Assert.Contains("uidTextBlock: fan25", Do("select watchListbox 13"));
        }

        [Fact]
        public void MemberOfNoSuchIdHidesTheProgress()
        {
            // No member has id 99999, so both the profile and its contacts tab must clear their
            // busy states.
            string screen = Do("open /WinDou/UserDetail.xaml?userid=99999", "select userDetail 1");
            Assert.DoesNotContain("(progress shown)", screen);
            Assert.DoesNotContain("(busy)", screen);
        }

        [Fact]
        public void MemberWatchedButtonOpensTheirFilms()
        {
            SignIn();
            Do("tap button1", "tap dalrorixButton");
            string screen = Do("tap button1");
            Assert.Contains("== doumailSend /WinDou/doumailSend.xaml?uri=http://api.douban.com/people/51440071&name=", screen);
            Assert.Contains("person: 达罗", screen);
            // coming back does not load the contacts again
            Assert.Contains("watchListbox: 12 items", Do("back", "select userDetail 1"));
            // The watched button on pivot 0 opens that member's films with othersmovie=1. The
            // films are listed by their collection ids.
            screen = Do("select userDetail 0", "tap watchedButton");
            Assert.Contains("== MoviePage /WinDou/MoviePage.xaml?userID=51440071&pivotID=0&othersmovie=1", screen);
            Assert.Contains("watchedListbox: 12 items", screen);
            Assert.Contains("collectionID=http://api.douban.com/collection/7024;", screen);
        }

        [Fact]
        public void MyPageShowsStoredProfileAndMyContacts()
        {
            SignIn();
            // My page shows the profile that SignIn stored. My contacts are 15 in all, so they
            // show as 12 and then 15.
            string screen = Do("tap myDoubanButton");
            Assert.Contains("pivotPost: 蓝溪", screen);
            Assert.Contains("uidTextBlock: lanxi", screen);
            Assert.Contains("locationTextBlock: 北京", screen);
            Assert.Contains("isayButton: (写广播)", screen);
            screen = Do("select Pivot 1");
            Assert.Contains("watchListbox: 12 items", screen);
            Assert.Contains("0: Icon=http://img3.douban.com/icon/u51440071-1.jpg; ID=http://api.douban.com/people/51440071; Title=达罗", screen);
            Assert.Contains("watchListbox: 15 items", Do("scroll watchListbox"));
            Assert.Contains("name11: 嘉沃", Do("select watchListbox 1"));
            // The same contact opens again after back.
            Assert.Contains("name11: 嘉沃", Do("back", "select watchListbox 1"));
        }

        [Fact]
        public void MyContactsAreAskedForSigned()
        {
            SignIn();
            // @me is the signed-in member only with the access token (else 401)
            IsolatedStorageSettings.ApplicationSettings["id"] = "@me";
            Assert.Contains("watchListbox: 12 items", Do("tap myDoubanButton", "select Pivot 1"));
            // With an id that has no member, the contacts request fails and no busy state may
            // remain.
            IsolatedStorageSettings.ApplicationSettings["id"] = "99999";
            string screen = Do("back", "tap myDoubanButton", "select Pivot 1");
            Assert.DoesNotContain("(busy)", screen);
        }

        [Fact]
        public void PostedSayingReachesTheSite()
        {
            SignIn();
            Do("tap myDoubanButton", "tap isayButton", "type textBox 今晚看<肖申克> & 喝茶");
            string screen = Do("tap sendButton");
            Assert.Contains("toast: 发送成功", screen);
            Assert.Contains("== myDouban", screen);
            // The posted text must come back XML-escaped in the feed, so the brackets and the
            // ampersand were sent as text.
            string sayings = new HttpClient().GetStringAsync("http://api.douban.com/people/2310457/miniblog").Result;
            Assert.Contains("<title>今晚看&lt;肖申克&gt; &amp; 喝茶</title>", sayings);
        }
    }
}
