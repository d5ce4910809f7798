// Stand-in for the phone's System.IO.IsolatedStorage.IsolatedStorageSettings and
// System.Net.HttpUtility: the app's settings, kept for the run, and URL encoding.
using System;
using System.Collections.Generic;

namespace System.IO.IsolatedStorage
{
    public sealed class IsolatedStorageSettings
    {
        public static IsolatedStorageSettings ApplicationSettings { get; } = new IsolatedStorageSettings();

        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public bool Contains(string key) { lock (values) return values.ContainsKey(key); }

        public void Add(string key, object value) { lock (values) values.Add(key, value); }

        public void Clear() { lock (values) values.Clear(); }

        public object this[string key]
        {
            get { lock (values) return values[key]; }
            set { lock (values) values[key] = value; }
        }
    }
}

namespace System.Net
{
    public static class HttpUtility
    {
        /// <summary>
        /// Spaces become %20 here, while the platform's HttpUtility.UrlEncode turns them into +.
        /// </summary>
        public static string UrlEncode(string url) { return Uri.EscapeDataString(url); }
    }
}
