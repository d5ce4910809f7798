/*
 * Drives the app through AppTest's Do commands (taps, back) and checks both the rendered screen
 * text and the application settings. The first test walks the sign-in flow: loginButton opens the
 * browser at the authorize URL, finishButton shows a prompt, and confirming it returns to the main
 * page with the my-page button and the token, secret, id and icon stored. The second signs in,
 * opens the settings page, checks each button's toast, task or page, then logs out.
 */
using System.IO.IsolatedStorage;
using Xunit;

namespace WinDou.Tests
{
    public class SignInTests : AppTest
    {
        /// <summary>
        /// Static because the settings store is shared application-wide, so every test reads and
        /// writes the same keys.
        /// </summary>
        static IsolatedStorageSettings Settings => IsolatedStorageSettings.ApplicationSettings;

        [Fact]
        public void SignInStoresTheTokenAndProfileAndShowsMyPageButton()
        {
            Assert.Contains("webBrowser1: http://www.douban.com/service/auth/authorize?oauth_token=", Do("tap loginButton"));
            Assert.Contains("prompt: 您已完成豆瓣授权，点击确定返回首页。 [确定]", Do("tap finishButton"));
            string screen = Do("tap 确定");
            Assert.Contains("== MainPage", screen);
            Assert.Contains("myDoubanButton: (我的豆瓣)", screen);
            Assert.DoesNotContain("loginButton", screen);
            Assert.NotEmpty(Settings["accessToken"] as string);
            Assert.NotEmpty(Settings["accessTokenSecret"] as string);
            Assert.Equal("2310457", Settings["id"]);
            Assert.Equal("http://img3.douban.com/icon/ul2310457-1.jpg", Settings["UserIcon"]);
        }

        [Fact]
        public void SettingsPageOpensItsTasksAndSignsOut()
        {
            SignIn();
            // button1 is the main-page button that leads to the settings page exercised below.
            Do("tap button1");
            Assert.Contains("toast: 缓存已清除", Do("tap clearButton"));
            Assert.Contains("task: marketplace review", Do("tap rateButton"));
            Assert.Contains("task: email to feedback@app.example", Do("tap mailButton"));
            Assert.Contains("uidTextBlock: dalrorix", Do("tap dalrorixButton"));
            // Going back returns to the settings page so the next button can be tapped there.
            Do("back");
            Assert.Contains("uidTextBlock: jalvovex", Do("tap jalvovexButton"));
            Do("back");

            Assert.Contains("prompt: 注销成功。 [确定]", Do("tap logoutButton"));
            // Logout removes the keys outright rather than leaving empty values, so Contains is
            // false.
            Assert.False(Settings.Contains("accessToken"));
            Assert.False(Settings.Contains("id"));
            string screen = Do("tap 确定");
            Assert.Contains("== MainPage", screen);
            Assert.Contains("loginButton: (登录)", screen);
            Assert.DoesNotContain("myDoubanButton", screen);
        }
    }
}
