using System;
using System.IO.IsolatedStorage;
using Server;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WinDou.Tests
{
    /// <summary>
    /// Starts the app on the device, fresh: the site's data as in its file and no stored settings.
    /// The site's stand-in runs once for all tests and the app reaches it through http_proxy and https_proxy.
    /// </summary>
    public abstract class AppTest
    {
        static readonly Lazy<SiteServer> site = new Lazy<SiteServer>(() =>
        {
            var server = SiteServer.Start();
            Environment.SetEnvironmentVariable("http_proxy", server.ProxyUrl);
            Environment.SetEnvironmentVariable("https_proxy", server.TlsProxyUrl);
            return server;
        });

        protected readonly Device.Device phone;

        protected AppTest()
        {
            site.Value.Reset();
            IsolatedStorageSettings.ApplicationSettings.Clear();
            phone = new Device.Device { QuietMilliseconds = 300 };
            phone.Screen();
        }

        /// <summary>Does the gestures, one a line, and returns the last screen.</summary>
        protected string Do(params string[] gestures)
        {
            string screen = null;
            foreach (string gesture in gestures) screen = phone.Do(gesture);
            return screen;
        }

        /// <summary>Signs in from MainPage as the user does and comes back to MainPage.</summary>
        protected string SignIn()
        {
            return Do("tap loginButton", "tap finishButton", "tap 确定");
        }
    }
}
