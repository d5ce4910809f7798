/*
 * Checks that the app starts on a signed-out main page and that back asks before quitting: cancel
 * keeps the phone open, ok closes it.
 */
using Xunit;

namespace WinDou.Tests
{
    public class StartTests : AppTest
    {
        [Fact]
        public void StartsOnMainPageAndBackAsksBeforeQuitting()
        {
            string screen = Do("show");
            Assert.Contains("== MainPage /MainPage.xaml", screen);
            Assert.Contains("loginButton: (登录)", screen);
            Assert.DoesNotContain("myDoubanButton", screen);

            Assert.Contains("message box: 提示: 确定退出douying？", Do("back"));
            Do("cancel");
            Assert.False(phone.Closed);
            Assert.Contains("== MainPage", Do("show"));

            // Do runs several commands in order, here back followed by confirming the dialog.
            Do("back", "ok");
            Assert.True(phone.Closed);
        }
    }
}
