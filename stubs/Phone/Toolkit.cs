// Stand-in for the phone's add-on controls: the Coding4Fun prompts, the toolkit's ContextMenu,
// and Phone.Controls.ScrollableTextBlock. Prompts show themselves to the device's user.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace StandIn
{
    /// <summary>What the app showed the user since the device last looked: toasts, prompts, tasks.</summary>
    public static class Notices
    {
        static readonly List<string> shown = new List<string>();

        public static void Add(string notice) { lock (shown) shown.Add(notice); }

        public static List<string> Take()
        {
            lock (shown) { var all = new List<string>(shown); shown.Clear(); return all; }
        }
    }
}

namespace Coding4Fun.Phone.Controls
{
    public class ToastPrompt : Control
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public void Show() { StandIn.Notices.Add("toast: " + Message); }
    }

    public class MessagePrompt : Control
    {
        public MessagePrompt() { ActionPopUpButtons = new List<Button>(); }

        public string Title { get; set; }
        public string Message { get; set; }
        public List<Button> ActionPopUpButtons { get; private set; }

        /// <summary>The prompt shown now, whose buttons the device's user can tap.</summary>
        public static MessagePrompt Shown { get; private set; }

        public void Show() { Shown = this; }

        public void Hide() { if (Shown == this) Shown = null; }
    }
}

namespace Microsoft.Phone.Controls
{
    public class MenuItem : ButtonBase
    {
        public object Header { get; set; }
    }

    public class ContextMenu : ItemsControl { }

    public static class ContextMenuService
    {
        static readonly DependencyProperty ContextMenuProperty = new DependencyProperty("ContextMenu");
        public static ContextMenu GetContextMenu(DependencyObject element) { return (ContextMenu)element.GetValue(ContextMenuProperty); }
        public static void SetContextMenu(DependencyObject element, ContextMenu value) { element.SetValue(ContextMenuProperty, value); }
    }
}

namespace Phone.Controls
{
    public class ScrollableTextBlock : Control
    {
        public string Text { get; set; } = "";
    }
}
