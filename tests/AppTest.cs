using System;
using System.IO.IsolatedStorage;
using Server;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WinDou.Tests
{
    /// <summary>
    /// Starts the app on the device, fresh: the site's data as in its file and no stored settings.
    /// The site's stand-in runs once for all tests and the app reaches it through http_proxy.
    /// </summary>
    public abstract class AppTest
    {
        static readonly Lazy<SiteServer> site = new Lazy<SiteServer>(() =>
        {
            var server = SiteServer.Start();
            Environment.SetEnvironmentVariable("http_proxy", server.ProxyUrl);
            // The run's first sign-in compiles the app's request paths, longer than a test's quiet time.
            var cold = new Device.Device { QuietMilliseconds = 1000 };
            foreach (string gesture in new[] { "tap loginButton", "tap finishButton", "tap 确定" }) cold.Do(gesture);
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

        /// <summary>
        /// Signs in from MainPage as the user does and comes back to MainPage. The first sign-in of
        /// a run may pause past the quiet time before its prompt shows, so the prompt is awaited.
        /// </summary>
        protected string SignIn()
        {
            string screen = Do("tap loginButton", "tap finishButton");
            for (int i = 0; i < 20 && !screen.Contains("prompt: "); i++) screen = Do("show");
            return Do("tap 确定");
        }
    }
}
