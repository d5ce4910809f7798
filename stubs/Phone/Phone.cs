// Stand-in for the Windows Phone 7 framework's Microsoft.Phone assemblies: the page, the frame
// with its navigation and back stack, Pivot/Panorama, WebBrowser, the system tray and the tasks.
// Plain objects; navigation runs on the UI thread's dispatcher as on the phone.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace System.Windows.Navigation
{
    /// <summary>
    /// Only New and Back exist here, while the phone's enum also has Forward and Refresh; this
    /// frame never produces those.
    /// </summary>
    public enum NavigationMode { New, Back }

    public class NavigationEventArgs : EventArgs
    {
        public NavigationEventArgs(object content, Uri uri, NavigationMode mode = NavigationMode.New) { Content = content; Uri = uri; NavigationMode = mode; }
        public object Content { get; private set; }
        public Uri Uri { get; private set; }
        public NavigationMode NavigationMode { get; private set; }
    }

    public class JournalEntry
    {
        internal JournalEntry(Microsoft.Phone.Controls.PhoneApplicationPage page, Uri source) { Page = page; Source = source; }
        internal readonly Microsoft.Phone.Controls.PhoneApplicationPage Page;
        public Uri Source { get; private set; }
    }

    public class NavigationContext
    {
        public NavigationContext(IDictionary<string, string> queryString) { QueryString = queryString; }
        public IDictionary<string, string> QueryString { get; private set; }
    }

    public class NavigationService
    {
        readonly Microsoft.Phone.Controls.PhoneApplicationFrame frame;
        internal NavigationService(Microsoft.Phone.Controls.PhoneApplicationFrame frame) { this.frame = frame; }

        public bool Navigate(Uri source) { return frame.Navigate(source); }
        public void GoBack() { frame.GoBack(); }
        public JournalEntry RemoveBackEntry() { return frame.RemoveBackEntry(); }
        public IEnumerable<JournalEntry> BackStack { get { return frame.BackStack; } }
    }
}

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationPage : UserControl
    {
        public NavigationService NavigationService { get; internal set; }
        public NavigationContext NavigationContext { get; internal set; }
        public event EventHandler<CancelEventArgs> BackKeyPress;

        protected virtual void OnNavigatedTo(NavigationEventArgs e) { }

        protected virtual void OnBackKeyPress(CancelEventArgs e) { }

        internal void NavigatedTo(NavigationEventArgs e) { OnNavigatedTo(e); }

        /// <summary>The back key: OnBackKeyPress, then BackKeyPress; true when one cancelled it.</summary>
        internal bool BackKey()
        {
            var e = new CancelEventArgs();
            OnBackKeyPress(e);
            BackKeyPress?.Invoke(this, e);
            return e.Cancel;
        }
    }

    /// <summary>
    /// Creates the page a URI names from its embedded XAML's x:Class, keeps the pages gone from
    /// on a back stack, and runs each navigation on the UI thread after the current handler.
    /// </summary>
    public class PhoneApplicationFrame : ContentControl
    {
        readonly List<JournalEntry> backStack = new List<JournalEntry>();
        readonly SynchronizationContext ui = SynchronizationContext.Current;
        readonly Assembly app = Application.Current.GetType().Assembly;

        public Uri CurrentSource { get; private set; }
        public bool CanGoBack { get { lock (backStack) return backStack.Count > 0; } }
        public IEnumerable<JournalEntry> BackStack { get { lock (backStack) return backStack.AsEnumerable().Reverse().ToList(); } }

        /// <summary>Raised when the back key is pressed on the first page: the app closes.</summary>
        public event EventHandler Closed;

        /// <summary>Each navigation done, for the device's screen.</summary>
        public event EventHandler<NavigationEventArgs> Navigated;

        public bool Navigate(Uri source)
        {
            Post(() => Show(Create(source), source, true));
            return true;
        }

        public void GoBack()
        {
            Post(() =>
            {
                JournalEntry entry;
                lock (backStack)
                {
                    if (backStack.Count == 0) return;
                    entry = backStack[backStack.Count - 1];
                    backStack.RemoveAt(backStack.Count - 1);
                }
                Show(entry.Page, entry.Source, false);
            });
        }

        public JournalEntry RemoveBackEntry()
        {
            lock (backStack)
            {
                if (backStack.Count == 0) throw new InvalidOperationException("The back stack is empty.");
                var entry = backStack[backStack.Count - 1];
                backStack.RemoveAt(backStack.Count - 1);
                return entry;
            }
        }

        /// <summary>The back key: the page may cancel it; else back, or from the first page the app closes.</summary>
        public void PressBackKey()
        {
            Post(() =>
            {
                var page = Content as PhoneApplicationPage;
                if (page != null && page.BackKey()) return;
                if (CanGoBack) GoBack();
                else Closed?.Invoke(this, EventArgs.Empty);
            });
        }

        void Post(Action action)
        {
            if (ui == null) action();
            else ui.Post(_ => action(), null);
        }

        PhoneApplicationPage Create(Uri source)
        {
            string path = source.OriginalString.Split('?')[0].TrimStart('/');
            string xaml;
            using (var stream = app.GetManifestResourceStream(path))
            {
                if (stream == null) throw new InvalidOperationException("No page at " + source.OriginalString);
                xaml = new StreamReader(stream).ReadToEnd();
            }
            string typeName = Xaml.ClassOf(xaml);
            return (PhoneApplicationPage)Activator.CreateInstance(app.GetType(typeName, true));
        }

        /// <summary>
        /// The page being left gets no OnNavigatedFrom call here, unlike on the phone, where it is
        /// told before the new page's OnNavigatedTo runs.
        /// </summary>
        void Show(PhoneApplicationPage page, Uri source, bool isNew)
        {
            var current = Content as PhoneApplicationPage;
            if (isNew && current != null)
                lock (backStack) backStack.Add(new JournalEntry(current, CurrentSource));
            var query = new Dictionary<string, string>();
            int mark = source.OriginalString.IndexOf('?');
            if (mark >= 0)
                foreach (string piece in source.OriginalString.Substring(mark + 1).Split('&'))
                {
                    if (piece.Length == 0) continue;
                    int eq = piece.IndexOf('=');
                    string key = Uri.UnescapeDataString(eq < 0 ? piece : piece.Substring(0, eq));
                    query[key] = eq < 0 ? "" : Uri.UnescapeDataString(piece.Substring(eq + 1));
                }
            page.NavigationService = new NavigationService(this);
            page.NavigationContext = new NavigationContext(query);
            Content = page;
            CurrentSource = source;
            var e = new NavigationEventArgs(page, source, isNew ? NavigationMode.New : NavigationMode.Back);
            page.NavigatedTo(e);
            page.RaiseLoaded();
            Navigated?.Invoke(this, e);
        }
    }

    public class Pivot : Selector
    {
        public string Title { get; set; }

        /// <summary>When the page is shown, the first item is selected, which raises SelectionChanged.</summary>
        public Pivot()
        {
            Loaded += (s, e) => { if (SelectedIndex == -1 && Items.Count > 0) SelectedIndex = 0; };
        }
    }

    public class PivotItem : ContentControl
    {
        public object Header { get; set; }
    }

    public class Panorama : Pivot { }

    public class PanoramaItem : PivotItem { }

    public class NavigatingEventArgs : EventArgs
    {
        public NavigatingEventArgs(Uri uri) { Uri = uri; }
        public Uri Uri { get; private set; }
    }

    /// <summary>Loads the page it is sent to (a GET through the same network), raising Navigating and Navigated.</summary>
    public class WebBrowser : Control
    {
        static readonly HttpClient http = new HttpClient();

        public Uri Source { get; private set; }
        public event EventHandler<NavigatingEventArgs> Navigating;
        public event EventHandler<NavigationEventArgs> Navigated;

        public void Navigate(Uri uri)
        {
            // Navigating here cannot stop the load, unlike the phone's browser, whose event
            // arguments carry Cancel.
            Navigating?.Invoke(this, new NavigatingEventArgs(uri));
            Source = uri;
            // The GET blocks the caller's thread and its body is dropped. A failed load still
            // raises Navigated, unlike the phone's browser, which loads asynchronously, renders
            // the page and raises NavigationFailed on failure.
            try { http.GetStringAsync(uri).Wait(); }
            catch (AggregateException) { } // a page that fails to load leaves the browser as it is
            Navigated?.Invoke(this, new NavigationEventArgs(null, uri));
        }
    }
}

namespace Microsoft.Phone.Shell
{
    public static class SystemTray
    {
        public static bool IsVisible { get; set; }
    }
}

namespace Microsoft.Phone.Tasks
{
    /// <summary>Shows itself to the device's user.</summary>
    public class EmailComposeTask
    {
        public string To { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        /// <summary>
        /// Only a notice naming the recipient is recorded, Subject and Body are ignored and no mail
        /// composer opens, as one would on the phone.
        /// </summary>
        public void Show() { StandIn.Notices.Add("task: email to " + To); }
    }

    public class MarketplaceReviewTask
    {
        /// <summary>
        /// No Marketplace review page opens here as on the phone; only a notice is recorded.
        /// </summary>
        public void Show() { StandIn.Notices.Add("task: marketplace review"); }
    }
}
