/*
 * Checks my notes: the list paged by 12, a note's detail with its private and reply flags,
 * deleting from the detail and from the long-press menu, and writing a new note. OpenNotes signs
 * in and goes through my page to the list. Deletions stay in effect for the rest of a test, so
 * later counts and failures follow from them.
 */
using System.IO.IsolatedStorage;
using Xunit;

namespace WinDou.Tests
{
    public class NoteTests : AppTest
    {
        string OpenNotes()
        {
            SignIn();
            return Do("tap myDoubanButton", "tap myNoteButton");
        }

        [Fact]
        public void ListPagesBy12ThenSaysThereAreNoMore()
        {
            string screen = OpenNotes();
            Assert.Contains("diaryListbox: 12 items", screen);
            Assert.Contains("0: title=重看肖申克; time=2012-04-28 20:05", screen);
            // The list holds 14 notes, so one scroll adds the last 2 and the next bottom hit
            // toasts.
            screen = Do("scroll diaryListbox");
            Assert.Contains("diaryListbox: 14 items", screen);
            Assert.Contains("13: title=第一篇日记", screen);
            Assert.DoesNotContain("toast", screen); // the drag's second value waits for the page
            Assert.Contains("toast: 没有更多日记了", Do("scroll diaryListbox"));
        }

        [Fact]
        public void FailedNoteRepliesHideTheProgress()
        {
            SignIn();
            // With an id that has no member, the list request fails and must leave no busy state.
            // A missing note must also stop its progress and fail to delete.
            IsolatedStorageSettings.ApplicationSettings["id"] = "99999";
            string screen = Do("tap myDoubanButton", "tap myNoteButton");
            Assert.Contains("== diaryPage", screen);
            Assert.DoesNotContain("(busy)", screen);
            screen = Do("open /WinDou/diaryDetail.xaml?noteID=99999");
            Assert.DoesNotContain("(progress shown)", screen);
            Assert.Contains("toast: 删除失败", Do("tap button2"));
        }

        [Fact]
        public void NoteShowsTitleTimeContentAndItsFlags()
        {
            OpenNotes();
            string screen = Do("select diaryListbox 3");
            Assert.Contains("== diaryDetail /WinDou/diaryDetail.xaml?noteID=6004", screen);
            Assert.Contains("title: 关于宫崎骏", screen);
            Assert.Contains("time: 2012-04-13 23:35", screen);
            Assert.Contains("content: 今天想起了很多画面。\\n记下几句感受，留给以后的自己。\\n第11篇。", screen);
            // Note 6004 is private and allows replies, so both flag lines show. Item 2 has neither
            // flag, so both lines are absent.
            Assert.Contains("textBlock1: 私密", screen);
            Assert.Contains("textBlock2: 允许回复", screen);

            screen = Do("back", "select diaryListbox 2");
            Assert.Contains("title: 资料馆观影记", screen);
            Assert.DoesNotContain("textBlock1", screen);
            Assert.DoesNotContain("textBlock2", screen);
            Assert.Contains("title: 资料馆观影记", Do("back", "select diaryListbox 2"));
        }

        [Fact]
        public void DeletesFromTheDetailAndFromTheLongPressMenu()
        {
            OpenNotes();
            string screen = Do("select diaryListbox 3", "tap button2");
            Assert.Contains("== diaryPage /WinDou/diaryPage.xaml", screen);
            Assert.Contains("toast: 删除成功", screen);
            // The hold step picks the menu entry by its text, and the deleted note drops out of
            // the list.
            screen = Do("hold diaryListbox 0 删除");
            Assert.Contains("toast: 删除成功", screen);
            Assert.DoesNotContain("note/6001", screen);
            // note 6004, deleted from its detail, is still listed: deleting it again fails
            Assert.Contains("toast: 删除失败", Do("hold diaryListbox 2 删除"));

            // Reopening the list reloads it. With two notes gone, one scroll reaches the 12 that
            // remain.
            screen = Do("back", "tap myNoteButton", "scroll diaryListbox");
            Assert.Contains("diaryListbox: 12 items", screen);
            Assert.DoesNotContain("note/6001", screen);
            Assert.DoesNotContain("note/6004", screen);
        }

        [Fact]
        public void WrittenNoteLeadsTheListAndBackSkipsTheComposePages()
        {
            OpenNotes();
            // The title holds brackets and an ampersand to show that they reach the list
            // unchanged.
            Do("tap button1", "type titleTextBox 新片 <&> 观后", "type contentTextBox 很好看");
            string screen = Do("tap sendButton");
            // Sending returns to the list with add=1, which raises the toast and puts the new note
            // first.
            Assert.Contains("== diaryPage /WinDou/diaryPage.xaml?add=1", screen);
            Assert.Contains("toast: 发布成功", screen);
            Assert.Contains("0: title=新片 <&> 观后;", screen);
            Assert.Contains("summary=很好看; id=http://api.douban.com/note/6017", screen);
            // Coming back from the note must not toast again, and one back reaches my page,
            // skipping the compose page.
            Assert.DoesNotContain("发布成功", Do("select diaryListbox 0", "back"));
            Assert.Contains("== myDouban", Do("back"));
        }
    }
}
