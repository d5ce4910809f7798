// Stand-in for the phone's XAML reader behind Application.LoadComponent: builds a component's
// elements from its embedded XAML. Elements become the stand-in types; plain attributes that name
// a property are set, events are wired to the component's methods; markup extensions, layout and
// property elements are left out, except an item template's long-press menu.
using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Xml.Linq;
using Microsoft.Phone.Controls;

namespace System.Windows
{
    static class Xaml
    {
        const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        static readonly string[] PresentationNamespaces = { "System.Windows.Controls", "System.Windows.Controls.Primitives", "System.Windows.Shapes", "System.Windows" };

        public static string ClassOf(string xaml)
        {
            return (string)XDocument.Parse(xaml).Root.Attribute(X + "Class");
        }

        public static void Load(object component, Uri resourceLocator)
        {
            // "/WinDou;component/WinDou/top250.xaml" names the resource "WinDou/top250.xaml".
            string path = resourceLocator.OriginalString;
            path = path.Substring(path.IndexOf(";component/", StringComparison.Ordinal) + ";component/".Length);
            XElement root;
            using (var stream = component.GetType().Assembly.GetManifestResourceStream(path))
            {
                if (stream == null) throw new InvalidOperationException("No XAML resource " + path);
                root = XDocument.Load(stream).Root;
            }
            Fill(component, root, component);
        }

        static void Fill(object target, XElement element, object component)
        {
            foreach (var attribute in element.Attributes())
                Set(target, attribute, component);
            string text = string.Concat(element.Nodes().OfType<XText>().Select(t => t.Value)).Trim();
            if (text.Length > 0) SetProperty(target, target is ContentControl ? "Content" : "Text", text);
            foreach (var child in element.Elements())
            {
                if (child.Name.LocalName.Contains("."))
                {
                    if (child.Name.LocalName.EndsWith(".ItemTemplate") && target is DependencyObject)
                        foreach (var menu in child.Descendants().Where(d => d.Name.LocalName == "ContextMenu"))
                            ContextMenuService.SetContextMenu((DependencyObject)target, (ContextMenu)Build(menu, component));
                    continue;
                }
                Add(target, Build(child, component));
            }
        }

        static object Build(XElement element, object component)
        {
            var instance = Activator.CreateInstance(TypeOf(element.Name));
            Fill(instance, element, component);
            return instance;
        }

        static Type TypeOf(XName name)
        {
            string ns = name.NamespaceName;
            string[] candidates = ns == Presentation
                ? PresentationNamespaces.Select(n => n + "." + name.LocalName).ToArray()
                : new[] { ns.Substring("clr-namespace:".Length).Split(';')[0] + "." + name.LocalName };
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                foreach (string candidate in candidates)
                {
                    var type = assembly.GetType(candidate);
                    if (type != null) return type;
                }
            throw new InvalidOperationException("No type for XAML element " + name);
        }

        static void Add(object parent, object child)
        {
            if (parent is Panel) ((Panel)parent).Children.Add((UIElement)child);
            else if (parent is ItemsControl) ((ItemsControl)parent).Items.Add(child);
            else if (parent is ContentControl) ((ContentControl)parent).Content = child;
            else if (parent is Controls.Primitives.Popup) ((Controls.Primitives.Popup)parent).Child = (UIElement)child;
        }

        static void Set(object target, XAttribute attribute, object component)
        {
            if (attribute.IsNamespaceDeclaration) return;
            string value = attribute.Value;
            if (attribute.Name == X + "Name") { SetProperty(target, "Name", value); return; }
            if (attribute.Name.Namespace != XNamespace.None || value.StartsWith("{")) return;
            var ev = target.GetType().GetEvent(attribute.Name.LocalName);
            if (ev != null)
            {
                var method = component.GetType().GetMethod(value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (method == null) throw new InvalidOperationException(component.GetType().Name + " has no handler " + value);
                ev.AddEventHandler(target, Delegate.CreateDelegate(ev.EventHandlerType, component, method));
                return;
            }
            SetProperty(target, attribute.Name.LocalName, value);
        }

        static void SetProperty(object target, string name, string value)
        {
            var property = target.GetType().GetProperty(name);
            // An unknown or read-only property is skipped without error here, where the platform's
            // XAML parser throws a XamlParseException; values of a type with no branch below, such
            // as brushes, are dropped rather than converted.
            if (property == null || !property.CanWrite || property.SetMethod.IsPrivate) return;
            var type = property.PropertyType;
            if (type == typeof(string) || type == typeof(object)) property.SetValue(target, value);
            else if (type.IsEnum) property.SetValue(target, Enum.Parse(type, value));
            else if (type == typeof(double)) { double d; if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d)) property.SetValue(target, d); }
            else if (type == typeof(bool)) property.SetValue(target, bool.Parse(value));
        }
    }
}
