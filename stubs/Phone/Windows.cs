// Stand-in for the Windows Phone 7 framework's System.Windows: the element base classes, routed
// events, Application and MessageBox. Plain objects that hold their values; no layout, no drawing.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Media;

namespace System.Windows
{
    public enum Visibility { Visible, Collapsed }

    public class DependencyProperty
    {
        internal readonly string Name;
        internal DependencyProperty(string name) { Name = name; }
    }

    public class DependencyObject
    {
        readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();

        public virtual object GetValue(DependencyProperty dp)
        {
            lock (values) { object v; return values.TryGetValue(dp, out v) ? v : null; }
        }

        public virtual void SetValue(DependencyProperty dp, object value)
        {
            lock (values) { values[dp] = value; }
        }

        /// <summary>The elements under this one, as VisualTreeHelper walks them.</summary>
        internal virtual IList<DependencyObject> VisualChildren { get { return new DependencyObject[0]; } }
    }

    public class RoutedEventArgs : EventArgs { }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedPropertyChangedEventArgs<T> : RoutedEventArgs
    {
        public RoutedPropertyChangedEventArgs(T oldValue, T newValue) { OldValue = oldValue; NewValue = newValue; }
        public T OldValue { get; private set; }
        public T NewValue { get; private set; }
    }

    public delegate void RoutedPropertyChangedEventHandler<T>(object sender, RoutedPropertyChangedEventArgs<T> e);

    public class UIElement : DependencyObject
    {
        public Visibility Visibility { get; set; }
        public double Opacity { get; set; } = 1;
    }

    public class FrameworkElement : UIElement
    {
        public string Name { get; set; }
        public object DataContext { get; set; }
        public double Height { get; set; }
        public double Width { get; set; }
        public event RoutedEventHandler Loaded;

        /// <summary>Finds a named element in this element's tree, list items included.</summary>
        public object FindName(string name)
        {
            if (Name == name) return this;
            foreach (DependencyObject child in VisualChildren)
            {
                var found = (child as FrameworkElement)?.FindName(name);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>Raises Loaded here and on every element below, as the phone does when a page is shown.</summary>
        internal void RaiseLoaded()
        {
            Loaded?.Invoke(this, new RoutedEventArgs());
            foreach (DependencyObject child in VisualChildren)
                (child as FrameworkElement)?.RaiseLoaded();
        }
    }

    public class Application
    {
        public static Application Current { get; private set; }

        public Application() { Current = this; }

        /// <summary>Builds the component's elements from its embedded XAML, as the phone does.</summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            Xaml.Load(component, resourceLocator);
        }
    }

    public enum MessageBoxButton { OK, OKCancel }

    public enum MessageBoxResult { None, OK, Cancel }

    /// <summary>Shows its question to the device's user and waits for ok or cancel.</summary>
    public static class MessageBox
    {
        static readonly SemaphoreSlim answered = new SemaphoreSlim(0);
        static bool ok;

        /// <summary>The question waiting for an answer, or null.</summary>
        public static string Asking { get; private set; }

        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Asking = caption + ": " + messageBoxText + (button == MessageBoxButton.OKCancel ? " [ok/cancel]" : " [ok]");
            answered.Wait();
            Asking = null;
            return ok ? MessageBoxResult.OK : MessageBoxResult.Cancel;
        }

        public static MessageBoxResult Show(string messageBoxText)
        {
            return Show(messageBoxText, "", MessageBoxButton.OK);
        }

        /// <summary>The device's user answers the waiting question.</summary>
        public static void Answer(bool isOk)
        {
            ok = isOk;
            answered.Release();
        }
    }
}

// Namespaces that the pages only name in using lines.
namespace System.Windows.Ink { class Stroke { } }
namespace System.Windows.Media.Animation { class Storyboard { } }
namespace System.Windows.Documents { class Run { } }
namespace System.Windows.Automation { class AutomationProperties { } }
namespace System.Windows.Automation.Peers { class AutomationPeer { } }
namespace System.Windows.Resources { class StreamResourceInfo { } }
namespace System.Windows.Threading { class Dispatcher { } }
