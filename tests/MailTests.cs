/*
 * Checks a signed-in member's mail: both boxes with paging, reading, replying, deleting, sending
 * from a profile and the back stack after a send. OpenMail signs in and goes through my page to
 * the mail page, so each test starts with the inbox's first page loaded. Deletions and sends stay
 * in effect for the rest of a test, so the counts seen later follow from them.
 */
using Xunit;

namespace WinDou.Tests
{
    public class MailTests : AppTest
    {
        string OpenMail()
        {
            SignIn();
            return Do("tap myDoubanButton", "tap mailButton");
        }

        [Fact]
        public void InboxAndOutboxListWithPaging()
        {
            string screen = OpenMail();
            Assert.Contains("inBox: 20 items", screen);
            Assert.Contains("0: title=周末一起看电影吗; author=达罗; published=2012-04-28 08:00; unread=>; id=http://api.douban.com/doumail/8001", screen);
            // The inbox holds 23 mails, paged by 20, so one scroll adds the last 3. The outbox
            // holds only 5.
            Assert.Contains("inBox: 23 items", Do("scroll inBox"));
            screen = Do("select Pivot 1");
            Assert.Contains("outBox: 5 items", screen);
            Assert.Contains("0: title=回复：周末一起看电影吗; author=达罗; published=2012-04-27 21:00; id=http://api.douban.com/doumail/8024", screen);
        }

        /// <summary>Each box pages by its own offset, and a scroll past its last page leaves no busy bar and no empty-box text.</summary>
        [Fact]
        public void EachBoxPagesOnItsOwnToItsEnd()
        {
            OpenMail();
            string screen = Do("select Pivot 1", "scroll outBox");
            Assert.Contains("outBox: 5 items", screen);
            Assert.DoesNotContain("progressBar4", screen);
            Assert.DoesNotContain("watchedText1", screen);
            // The inbox keeps its own offset after the outbox scroll, so its single scroll still
            // reaches 23.
            Assert.Contains("inBox: 23 items", Do("select Pivot 0", "scroll inBox"));
            screen = Do("scroll inBox");
            Assert.DoesNotContain("progressBar2", screen);
            Assert.DoesNotContain("watchedText", screen);
        }

        /// <summary>Back on the lists the same mail opens again; an arrival after sending drops its back entries and toasts once.</summary>
        [Fact]
        public void ComingBackToTheMailPage()
        {
            OpenMail();
            // Each mail is opened twice, with back in between, so the list must stay selectable
            // after a return.
            Assert.Contains("== doumailIn /WinDou/doumailIn.xaml?doumailID=8001", Do("select inBox 0", "back", "select inBox 0"));
            Assert.Contains("== doumailOut /WinDou/doumailOut.xaml?doumailID=8024", Do("back", "select Pivot 1", "select outBox 0", "back", "select outBox 0"));
            // Opening the mail page with add=1 is what raises the sent toast.
            Assert.Contains("toast: 发送成功", Do("back", "open /WinDou/douMail.xaml?add=1"));
            // Leaving a mail and coming back must not toast again, and one further back reaches
            // the main page.
            string screen = Do("select inBox 0", "back");
            Assert.Contains("== douMail", screen);
            Assert.DoesNotContain("toast", screen);
            Assert.DoesNotContain("error", screen);
            Assert.Contains("== MainPage", Do("back"));
        }

        [Fact]
        public void ReadingAMailAndItsReplyPage()
        {
            OpenMail();
            string screen = Do("select inBox 0");
            Assert.Contains("== doumailIn /WinDou/doumailIn.xaml?doumailID=8001", screen);
            Assert.Contains("image1: http://img3.douban.com/icon/ul51440071-1.jpg", screen);
            Assert.Contains("name: 达罗", screen);
            Assert.Contains("title: 周末一起看电影吗", screen);
            Assert.Contains("time: 2012-04-28 08:00", screen);
            // The expected content holds a literal backslash and n where the mail breaks its line.
            Assert.Contains("content: 你好，这周末有空吗？\\n有空回我。", screen);
            // button1 on a received mail opens the reply page addressed to its sender.
            screen = Do("tap button1");
            Assert.Contains("== doumailSend", screen);
            Assert.Contains("person: 达罗", screen);

            screen = Do("back", "back", "select Pivot 1", "select outBox 0");
            Assert.Contains("== doumailOut /WinDou/doumailOut.xaml?doumailID=8024", screen);
            Assert.Contains("name: 达罗", screen);
            Assert.Contains("title: 回复：周末一起看电影吗", screen);
        }

        [Fact]
        public void DeletingMailFromInboxAndOutbox()
        {
            OpenMail();
            // Deleting from a mail returns to the list with a success toast.
            string screen = Do("select inBox 0", "tap button2");
            Assert.Contains("== douMail", screen);
            Assert.Contains("toast: 删除成功", screen);
            screen = Do("select Pivot 1", "select outBox 0", "tap button2");
            Assert.Contains("== douMail", screen);
            Assert.Contains("toast: 删除成功", screen);

            // Reopening the mail page reloads both boxes with item 0 gone: the inbox ends at 22
            // and the outbox at 4.
            screen = Do("back", "tap mailButton");
            Assert.Contains("0: title=推荐一部片; author=嘉沃", screen);
            Assert.Contains("inBox: 22 items", Do("scroll inBox"));
            Assert.Contains("outBox: 4 items", Do("select Pivot 1"));
        }

        /// <summary>A mail that does not exist: its page stops the spinner, and deleting it says so.</summary>
        [Fact]
        public void AMailThatIsGone()
        {
            OpenMail();
            // The same checks run on the received page and on the sent page for a missing id.
            foreach (string page in new[] { "doumailIn", "doumailOut" })
            {
                Assert.DoesNotContain("(progress shown)", Do("open /WinDou/" + page + ".xaml?doumailID=99999"));
                string screen = Do("tap button2");
                Assert.Contains("== douMail", screen);
                Assert.Contains("toast: 删除失败", screen);
            }
        }

        /// <summary>From a member's profile, 发豆邮 to myself: the mail is in my inbox and my outbox.</summary>
        [Fact]
        public void SentMailReachesInboxAndOutbox()
        {
            SignIn();
            // From my first contact's profile, the path opens that member's contacts and then the
            // first one's profile. button1 there starts a mail to that profile.
            string screen = Do("tap myDoubanButton", "select Pivot 1", "select watchListbox 0", "select userDetail 1", "select watchListbox 0", "tap button1");
            Assert.Contains("person: 蓝溪", screen);
            // The body holds angle brackets and an ampersand. It is read back from the outbox at
            // the end to show they come through unchanged.
            Assert.Contains("toast: 发送成功", Do("type textBox 周六见 <资料馆> & 带票", "tap button1"));

            screen = Do("back", "back", "back", "select Pivot 0", "tap mailButton");
            // The new mail leads the inbox as id 8030, with the sender's name as its title.
            Assert.Contains("0: title=蓝溪; author=蓝溪; published=", screen);
            Assert.Contains("id=http://api.douban.com/doumail/8030", screen);
            Assert.Contains("0: title=蓝溪; author=蓝溪;", Do("select Pivot 1"));
            Assert.Contains("content: 周六见 <资料馆> & 带票", Do("select outBox 0"));
        }

        /// <summary>A receiver who is no member: the site refuses the mail and the toast says so.</summary>
        [Fact]
        public void SendingToSomeoneWhoIsNoMemberFails()
        {
            SignIn();
            // The send page is opened directly with a receiver id that no member has.
            string screen = Do("open /WinDou/doumailSend.xaml?uri=http://api.douban.com/people/99999&name=无名&icon=http://img3.douban.com/icon/u99999-1.jpg",
                "type textBox 你好", "tap button1");
            Assert.Contains("toast: 发送失败", screen);
        }
    }
}
