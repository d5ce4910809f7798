// Stand-in for the Windows Phone 7 framework's System.Windows.Controls (and its Primitives and
// Shapes): plain controls that hold their values and raise their events. No layout, no drawing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        public Brush Background { get; set; }
        public Brush Foreground { get; set; }
        public double FontSize { get; set; }
    }

    public class ContentControl : Control
    {
        public object Content { get; set; }

        internal override IList<DependencyObject> VisualChildren
        {
            get { var c = Content as DependencyObject; return c == null ? new DependencyObject[0] : new[] { c }; }
        }
    }

    public class UserControl : ContentControl { }

    public class ButtonBase : ContentControl
    {
        public event RoutedEventHandler Click;

        /// <summary>The device's user taps it.</summary>
        public void RaiseClick() { Click?.Invoke(this, new RoutedEventArgs()); }
    }

    public class Button : ButtonBase { }

    public class HyperlinkButton : ButtonBase { }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; } = "";
    }

    public class TextBox : Control
    {
        public string Text { get; set; } = "";
    }

    public class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
    }

    public class Panel : FrameworkElement
    {
        public Panel() { Children = new UIElementCollection(); }
        public UIElementCollection Children { get; private set; }
        public Brush Background { get; set; }
        internal override IList<DependencyObject> VisualChildren { get { lock (Children) return Children.ToArray<DependencyObject>(); } }
    }

    public class UIElementCollection : List<UIElement> { }

    public class Grid : Panel { }

    public class StackPanel : Panel { }

    public class ScrollViewer : ContentControl { }

    public class ProgressBar : RangeBase
    {
        public bool IsIndeterminate { get; set; }
    }

    public delegate void SelectionChangedEventHandler(object sender, SelectionChangedEventArgs e);

    public class SelectionChangedEventArgs : RoutedEventArgs
    {
        public SelectionChangedEventArgs(IList removedItems, IList addedItems) { RemovedItems = removedItems; AddedItems = addedItems; }
        public IList AddedItems { get; private set; }
        public IList RemovedItems { get; private set; }
    }

    /// <summary>The items of an ItemsControl: those added in XAML, or else its ItemsSource.</summary>
    public class ItemCollection : IEnumerable
    {
        readonly ItemsControl owner;
        internal readonly List<object> Own = new List<object>();
        internal ItemCollection(ItemsControl owner) { this.owner = owner; }

        internal object[] Snapshot()
        {
            var source = owner.ItemsSource;
            if (source == null) lock (Own) return Own.ToArray();
            for (int tries = 0; ; tries++)
            {
                try { return source.Cast<object>().ToArray(); }
                catch (InvalidOperationException) when (tries < 20) { } // changed by another thread meanwhile
                catch (ArgumentException) when (tries < 20) { }
            }
        }

        public int Count { get { return Snapshot().Length; } }
        public object this[int index] { get { return Snapshot()[index]; } }
        /// <summary>
        /// While ItemsSource is set, an added item only goes into Own, which Snapshot then ignores;
        /// the platform's ItemCollection throws an InvalidOperationException instead.
        /// </summary>
        public void Add(object item) { lock (Own) Own.Add(item); }
        public void Clear() { lock (Own) Own.Clear(); }
        public IEnumerator GetEnumerator() { return Snapshot().GetEnumerator(); }
    }

    public class ItemsControl : Control
    {
        public ItemsControl() { Items = new ItemCollection(this); }
        public ItemCollection Items { get; private set; }
        public IEnumerable ItemsSource { get; set; }
        internal override IList<DependencyObject> VisualChildren { get { return Items.Snapshot().OfType<DependencyObject>().ToList(); } }
    }

    public class Selector : ItemsControl
    {
        int selectedIndex = -1;
        public event SelectionChangedEventHandler SelectionChanged;

        public int SelectedIndex
        {
            get { return selectedIndex; }
            set
            {
                if (value == selectedIndex) return;
                object old = SelectedItem;
                selectedIndex = value;
                object now = SelectedItem;
                SelectionChanged?.Invoke(this, new SelectionChangedEventArgs(old == null ? new object[0] : new[] { old }, now == null ? new object[0] : new[] { now }));
            }
        }

        public object SelectedItem
        {
            get { var items = Items.Snapshot(); return selectedIndex >= 0 && selectedIndex < items.Length ? items[selectedIndex] : null; }
            set { SelectedIndex = Array.IndexOf(Items.Snapshot(), value); }
        }
    }

    public class ListBox : Selector
    {
        readonly ScrollBar verticalScrollBar = new ScrollBar();

        public ListBox() { ItemContainerGenerator = new ItemContainerGenerator(); }

        public ItemContainerGenerator ItemContainerGenerator { get; private set; }

        /// <summary>As its template does, the list holds a vertical ScrollBar beside its items.</summary>
        internal override IList<DependencyObject> VisualChildren
        {
            get { var list = base.VisualChildren; list.Insert(0, verticalScrollBar); return list; }
        }
    }

    public class ListBoxItem : ContentControl { }

    public class ItemContainerGenerator
    {
        /// <summary>
        /// Each call builds a new ListBoxItem for any non-null item, unlike the platform, which
        /// returns the container already generated for that item, or null when none exists.
        /// </summary>
        public DependencyObject ContainerFromItem(object item)
        {
            return item == null ? null : new ListBoxItem { Content = item, DataContext = item };
        }
    }
}

namespace System.Windows.Controls.Primitives
{
    public class RangeBase : Control
    {
        public static readonly DependencyProperty ValueProperty = new DependencyProperty("Value");
        public static readonly DependencyProperty MaximumProperty = new DependencyProperty("Maximum");
        public static readonly DependencyProperty MinimumProperty = new DependencyProperty("Minimum");

        public RangeBase() { Maximum = 1; }

        public event RoutedPropertyChangedEventHandler<double> ValueChanged;

        public double Value
        {
            get { return (double)(GetValue(ValueProperty) ?? 0.0); }
            // The value is stored as given, with no coercion into the Minimum to Maximum range as
            // the platform's RangeBase applies.
            set
            {
                double old = Value;
                SetValue(ValueProperty, value);
                if (old != value) ValueChanged?.Invoke(this, new RoutedPropertyChangedEventArgs<double>(old, value));
            }
        }

        public double Maximum
        {
            get { return (double)(GetValue(MaximumProperty) ?? 0.0); }
            set { SetValue(MaximumProperty, value); }
        }

        public double Minimum
        {
            get { return (double)(GetValue(MinimumProperty) ?? 0.0); }
            set { SetValue(MinimumProperty, value); }
        }
    }

    public class ScrollBar : RangeBase { }

    /// <summary>Shows its child over the page while open.</summary>
    public class Popup : FrameworkElement
    {
        public UIElement Child { get; set; }
        public double VerticalOffset { get; set; }
        public double HorizontalOffset { get; set; }

        public bool IsOpen
        {
            get { lock (Open) return Open.Contains(this); }
            set { lock (Open) { Open.Remove(this); if (value) Open.Add(this); } }
        }

        /// <summary>The popups open now, for the device's screen.</summary>
        public static readonly List<Popup> Open = new List<Popup>();
    }
}

namespace System.Windows.Shapes
{
    public class Rectangle : FrameworkElement
    {
        public Brush Fill { get; set; }
    }
}
