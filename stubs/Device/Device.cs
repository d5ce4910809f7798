// Stand-in for the phone itself: starts the app as the phone does (App, then the manifest's first
// page on the UI thread), takes the user's gestures and prints the screen as text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using Coding4Fun.Phone.Controls;
using Microsoft.Phone.Controls;

namespace Device
{
    public class Device
    {
        readonly UiThread ui = new UiThread();
        readonly List<string> events = new List<string>();
        static int requests;
        static readonly ActivityListener http = new ActivityListener
        {
            ShouldListenTo = source => source.Name == "System.Net.Http",
            Sample = (ref ActivityCreationOptions<ActivityContext> options) => ActivitySamplingResult.AllData,
            ActivityStarted = a => Interlocked.Increment(ref requests),
            ActivityStopped = a => Interlocked.Decrement(ref requests),
        };

        PhoneApplicationFrame frame;

        /// <summary>
        /// Each request of the app holds a pool thread while it waits; on a machine of few cores
        /// the pool grows by one thread about every half second, longer than the idle wait. The
        /// phone trusts the site's certificate, here the site stand-in's own.
        /// </summary>
        static Device()
        {
            ActivitySource.AddActivityListener(http);
            ThreadPool.SetMinThreads(32, 32);
            ServicePointManager.ServerCertificateValidationCallback = (s, cert, chain, errors) => errors == SslPolicyErrors.None || Server.SiteServer.Certificate.Equals(cert);
        }

        /// <summary>Starts the app: App on the UI thread, then the first page the manifest names.</summary>
        public Device()
        {
            StandIn.Notices.Take();
            MessagePrompt.Shown?.Hide();
            lock (Popup.Open) Popup.Open.Clear();
            ui.Failed += ex => Note("error: " + ex.GetBaseException().GetType().Name + ": " + ex.GetBaseException().Message);
            ui.Send(_ =>
            {
                var app = new WinDou.App();
                frame = app.RootFrame;
                frame.Navigated += (s, e) => Note("navigated: " + e.Uri.OriginalString);
                frame.Closed += (s, e) => { Closed = true; Note("closed"); };
                string manifest;
                using (var stream = typeof(WinDou.App).Assembly.GetManifestResourceStream("Properties/WMAppManifest.xml"))
                    manifest = new System.IO.StreamReader(stream).ReadToEnd();
                string first = XDocument.Parse(manifest).Descendants("DefaultTask").First().Attribute("NavigationPage").Value;
                frame.Navigate(new Uri("/" + first, UriKind.Relative));
            }, null);
        }

        /// <summary>True once the back key has left the first page.</summary>
        public bool Closed { get; private set; }

        /// <summary>How long the screen must stay the same before the app counts as idle.</summary>
        public int QuietMilliseconds { get; set; } = 500;

        void Note(string line) { lock (events) events.Add(line); }

        /// <summary>Does one gesture (a line as typed), waits until the app is idle and returns the screen.</summary>
        public string Do(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            string verb = words.Length == 0 ? "show" : words[0];
            if (MessageBox.Asking != null && verb != "ok" && verb != "cancel" && verb != "show" && verb != "quit")
                Note("answer the message box with ok or cancel");
            else if (verb == "ok" || verb == "cancel")
            {
                if (MessageBox.Asking == null) Note("no message box is asking");
                else MessageBox.Answer(verb == "ok");
            }
            else if (verb != "show" && verb != "quit")
                ui.Post(() => Gesture(verb, words));
            return Screen();
        }

        void Gesture(string verb, string[] words)
        {
            string name = words.Length > 1 ? words[1] : "";
            switch (verb)
            {
                case "tap":
                    var prompt = MessagePrompt.Shown;
                    var button = prompt?.ActionPopUpButtons.FirstOrDefault(b => (b.Content as string) == name);
                    if (button != null) { prompt.Hide(); button.RaiseClick(); }
                    else Find<ButtonBase>(name).RaiseClick();
                    break;
                case "type":
                    // The text is set in one step without key presses, so the box raises no key
                    // events and any key handlers of the page do not run, unlike typing on the
                    // phone.
                    Find<TextBox>(name).Text = string.Join(" ", words.Skip(2));
                    break;
                case "select":
                    Find<Selector>(name).SelectedIndex = int.Parse(words[2]);
                    break;
                case "scroll":
                    // The user drags the list from its top to its end; near the end the bar's value
                    // changes more than once, as a finger's drag moves it.
                    var list = Find<ListBox>(name);
                    foreach (var bar in VisualChildren(list).OfType<ScrollBar>())
                    {
                        bar.SetValue(RangeBase.ValueProperty, 0.0);
                        bar.Maximum = Math.Max(1, list.Items.Count);
                        bar.Value = bar.Maximum - 0.5;
                        bar.Value = bar.Maximum;
                    }
                    break;
                case "hold":
                    var box = Find<ListBox>(name);
                    var item = box.Items[int.Parse(words[2])];
                    string header = string.Join(" ", words.Skip(3));
                    var menu = ContextMenuService.GetContextMenu(box);
                    var entry = menu?.Items.OfType<MenuItem>().FirstOrDefault(m => (m.Header as string) == header);
                    if (entry == null) throw new InvalidOperationException(name + " has no long-press menu item " + header);
                    entry.DataContext = item;
                    entry.RaiseClick();
                    break;
                case "back":
                    frame.PressBackKey();
                    break;
                case "open":
                    frame.Navigate(new Uri(name, UriKind.Relative));
                    break;
                default:
                    throw new InvalidOperationException("unknown gesture " + verb);
            }
        }

        /// <summary>A visible element of the shown page by its name, or an unnamed one by its type's name.</summary>
        T Find<T>(string name) where T : class
        {
            var found = Visible(frame.Content as DependencyObject).OfType<T>()
                .FirstOrDefault(e => (e as FrameworkElement).Name == name || ((e as FrameworkElement).Name == null && e.GetType().Name == name));
            if (found == null) throw new InvalidOperationException("no visible " + typeof(T).Name + " " + name);
            return found;
        }

        static IList<DependencyObject> VisualChildren(DependencyObject element)
        {
            var children = new List<DependencyObject>();
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(element); i++) children.Add(VisualTreeHelper.GetChild(element, i));
            return children;
        }

        /// <summary>The elements the user sees: collapsed ones are left out, and of a pivot only its selected item.</summary>
        static IEnumerable<DependencyObject> Visible(DependencyObject element)
        {
            var ui = element as UIElement;
            if (element == null || (ui != null && ui.Visibility == Visibility.Collapsed)) yield break;
            yield return element;
            var children = VisualChildren(element);
            if (element is Pivot)
            {
                int selected = ((Pivot)element).SelectedIndex;
                children = selected >= 0 && selected < children.Count ? new[] { children[selected] } : new DependencyObject[0];
            }
            if (element is ListBox) children = children.Where(c => c is FrameworkElement && ((FrameworkElement)c).Name != null).ToList();
            foreach (var child in children)
                foreach (var inner in Visible(child)) yield return inner;
        }

        /// <summary>Waits until the app is idle (the screen unchanged for a while, ten seconds at most) and prints it.</summary>
        public string Screen()
        {
            var watch = Stopwatch.StartNew();
            string last = Print();
            var sameSince = watch.ElapsedMilliseconds;
            while (watch.ElapsedMilliseconds < 10000)
            {
                Thread.Sleep(50);
                string now = Print();
                if (now != last || (ui.Busy && MessageBox.Asking == null) || Volatile.Read(ref requests) > 0 || ThreadPool.PendingWorkItemCount > 0) { last = now; sameSince = watch.ElapsedMilliseconds; }
                else if (watch.ElapsedMilliseconds - sameSince >= QuietMilliseconds) break;
            }
            var text = new StringBuilder(last);
            foreach (string notice in StandIn.Notices.Take()) Note(notice);
            lock (events) { foreach (string e in events) text.AppendLine(e); events.Clear(); }
            if (MessageBox.Asking != null) text.AppendLine("message box: " + MessageBox.Asking);
            var prompt = MessagePrompt.Shown;
            if (prompt != null) text.AppendLine("prompt: " + prompt.Message + " [" + string.Join("] [", prompt.ActionPopUpButtons.Select(b => b.Content)) + "]");
            return text.ToString();
        }

        /// <summary>The page and each visible named element with its text; lists with their items.</summary>
        string Print()
        {
            for (int tries = 0; ; tries++)
            {
                try
                {
                    var text = new StringBuilder();
                    var page = frame.Content;
                    if (Closed) return "(the app is closed)\n";
                    text.AppendLine("== " + (page == null ? "(no page)" : page.GetType().Name + " " + frame.CurrentSource.OriginalString));
                    foreach (var element in Visible(page as DependencyObject).OfType<FrameworkElement>())
                        Describe(element, text);
                    lock (Popup.Open) if (Popup.Open.Count > 0) text.AppendLine("(progress shown)");
                    return text.ToString();
                }
                catch (Exception) when (tries < 20) { Thread.Sleep(10); } // changed by another thread meanwhile
            }
        }

        static void Describe(FrameworkElement element, StringBuilder text)
        {
            string name = element.Name;
            if (element is Pivot && name == null) name = element.GetType().Name;
            if (name == null) return;
            string value = null;
            if (element is TextBlock) value = ((TextBlock)element).Text;
            else if (element is TextBox) value = "[" + ((TextBox)element).Text + "]";
            else if (element is Phone.Controls.ScrollableTextBlock) value = ((Phone.Controls.ScrollableTextBlock)element).Text;
            else if (element is ButtonBase) value = "(" + ((ButtonBase)element).Content + ")";
            else if (element is Image) value = "" + ((Image)element).Source;
            else if (element is WebBrowser) value = "" + ((WebBrowser)element).Source;
            else if (element is ProgressBar) value = "(busy)";
            else if (element is PivotItem) value = "" + ((PivotItem)element).Header;
            else if (element is Pivot)
            {
                var pivot = (Pivot)element;
                value = string.Join(" | ", pivot.Items.OfType<PivotItem>().Select((p, i) => (i == pivot.SelectedIndex ? "*" : "") + p.Header));
            }
            else if (element is ListBox)
            {
                var items = ((ListBox)element).Items.Cast<object>().ToList();
                text.AppendLine(name + ": " + items.Count + " items");
                for (int i = 0; i < items.Count; i++)
                    if (!(items[i] is UIElement)) text.AppendLine("  " + i + ": " + Fields(items[i]));
                return;
            }
            if (value != null) text.AppendLine(name + ": " + value.Replace("\n", "\\n"));
        }

        static string Fields(object item)
        {
            return string.Join("; ", item.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Select(p => new { p.Name, Value = p.GetValue(item) })
                .Where(p => p.Value != null && p.Value.ToString() != "")
                .Select(p => p.Name + "=" + p.Value.ToString().Replace("\n", "\\n")));
        }
    }
}
