// Stand-in for the phone's device information, push notification channels, and Silverlight's HttpUtility
// and IsolatedStorageSettings (kept in .NET's own isolated storage).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Text.Json;

namespace Microsoft.Phone.Info
{
    /// <summary>
    /// Every value here is fixed. On the phone these report the device's maker and name and the
    /// live memory figures of the device and the app.
    /// </summary>
    public static class DeviceStatus
    {
        public static string DeviceManufacturer { get { return "StandIn"; } }
        public static string DeviceName { get { return "StandInPhone"; } }
        public static long DeviceTotalMemory { get { return 512L << 20; } }
        public static long ApplicationCurrentMemoryUsage { get { return 40L << 20; } }
        public static long ApplicationPeakMemoryUsage { get { return 50L << 20; } }
    }

    public static class DeviceExtendedProperties
    {
        /// <summary>
        /// DeviceUniqueId gives these same bytes on every run and every machine. On the phone it
        /// identifies the device it runs on.
        /// </summary>
        static readonly byte[] uniqueId = { 0x53, 0x74, 0x61, 0x6e, 0x64, 0x49, 0x6e, 0x50, 0x68, 0x6f, 0x6e, 0x65, 0x30, 0x30, 0x30, 0x31, 0x32, 0x33, 0x34, 0x35 };

        public static bool TryGetValue(string propertyName, out object propertyValue)
        {
            propertyValue = null;
            switch (propertyName)
            {
                case "DeviceUniqueId": propertyValue = uniqueId; break;
                case "DeviceManufacturer": propertyValue = DeviceStatus.DeviceManufacturer; break;
                case "DeviceName": propertyValue = DeviceStatus.DeviceName; break;
                case "ApplicationCurrentMemoryUsage": propertyValue = DeviceStatus.ApplicationCurrentMemoryUsage; break;
                case "ApplicationPeakMemoryUsage": propertyValue = DeviceStatus.ApplicationPeakMemoryUsage; break;
                case "DeviceTotalMemory": propertyValue = DeviceStatus.DeviceTotalMemory; break;
            }
            return propertyValue != null;
        }
    }
}

namespace Microsoft.Phone.Notification
{
    public class HttpNotification
    {
        public Stream Body { get; set; }
    }

    public class HttpNotificationEventArgs : EventArgs { public HttpNotification Notification { get; set; } }
    public class NotificationChannelUriEventArgs : EventArgs { public Uri ChannelUri { get; set; } }

    /// <summary>A push channel: opened, it gets an address on this machine (no push service is reached from here), and
    /// the host's push command hands it raw notifications, as the push service would.</summary>
    public class HttpNotificationChannel
    {
        static readonly Dictionary<string, HttpNotificationChannel> channels = new Dictionary<string, HttpNotificationChannel>();

        public HttpNotificationChannel(string channelName) { ChannelName = channelName; }

        public string ChannelName { get; }
        public Uri ChannelUri { get; private set; }
        public bool IsShellTileBound { get; private set; }
        public bool IsShellToastBound { get; private set; }

        public event EventHandler<NotificationChannelUriEventArgs> ChannelUriUpdated;
        public event EventHandler<HttpNotificationEventArgs> HttpNotificationReceived;

        public static HttpNotificationChannel Find(string channelName)
        {
            lock (channels) return channels.TryGetValue(channelName, out var c) ? c : null;
        }

        /// <summary>The channel open now (the app opens one), or null: for the host's push command.</summary>
        public static HttpNotificationChannel Opened { get { lock (channels) return channels.Values.FirstOrDefault(); } }

        /// <summary>A phone where the app was never run: no channel.</summary>
        public static void Reset() { lock (channels) channels.Clear(); }

        public void Open()
        {
            lock (channels) channels[ChannelName] = this;
            ChannelUri = new Uri("http://localhost/push/" + Uri.EscapeDataString(ChannelName));
            // Raised at once inside Open, with a local address. On the phone Open returns first,
            // and ChannelUriUpdated comes later, once the push service has given the channel its
            // address.
            ChannelUriUpdated?.Invoke(this, new NotificationChannelUriEventArgs { ChannelUri = ChannelUri });
        }

        public void Close() { lock (channels) channels.Remove(ChannelName); }

        /// <summary>The push service's part: the text reaches the app as a raw notification.</summary>
        public void RaiseRawNotification(string text)
        {
            var body = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(text));
            HttpNotificationReceived?.Invoke(this, new HttpNotificationEventArgs { Notification = new HttpNotification { Body = body } });
        }

        public void BindToShellTile() { IsShellTileBound = true; }
        public void BindToShellToast() { IsShellToastBound = true; }
        public void UnbindToShellToast() { IsShellToastBound = false; }
    }
}

namespace System.Net
{
    /// <summary>Silverlight's System.Net.HttpUtility.</summary>
    public static class HttpUtility
    {
        public static string UrlEncode(string url) { return WebUtility.UrlEncode(url); }
        public static string UrlDecode(string url) { return WebUtility.UrlDecode(url); }
        public static string HtmlDecode(string html) { return WebUtility.HtmlDecode(html); }
    }
}

namespace System.IO.IsolatedStorage
{
    /// <summary>The app's settings, kept as JSON in .NET's own isolated storage.</summary>
    public sealed class IsolatedStorageSettings : IEnumerable<KeyValuePair<string, object>>
    {
        const string FileName = "__ApplicationSettings";
        static IsolatedStorageSettings settings;
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static IsolatedStorageSettings ApplicationSettings
        {
            get { return settings ?? (settings = Load()); }
        }

        /// <summary>Forgets the settings read so far (a new start of the app reads them again).</summary>
        public static void Reset() { settings = null; }

        static IsolatedStorageSettings Load()
        {
            var s = new IsolatedStorageSettings();
            var store = IsolatedStorageFile.GetUserStoreForApplication();
            if (!store.FileExists(FileName)) return s;
            using (var f = store.OpenFile(FileName, FileMode.Open))
            {
                var entries = JsonSerializer.Deserialize<Dictionary<string, Entry>>(f);
                foreach (var e in entries)
                {
                    var type = Type.GetType(e.Value.Type);
                    if (type != null) s.values[e.Key] = JsonSerializer.Deserialize(e.Value.Json, type);
                }
            }
            return s;
        }

        class Entry { public string Type { get; set; } public string Json { get; set; } }

        public object this[string key] { get { return values[key]; } set { values[key] = value; } }
        public void Add(string key, object value) { values.Add(key, value); }
        public bool Contains(string key) { return values.ContainsKey(key); }

        /// <summary>
        /// Only an explicit Save writes the file in this stub. On the phone the settings are also
        /// saved when the app closes.
        /// </summary>
        public void Save()
        {
            var entries = new Dictionary<string, Entry>();
            foreach (var kv in values)
                if (kv.Value != null)
                    entries[kv.Key] = new Entry { Type = kv.Value.GetType().AssemblyQualifiedName, Json = JsonSerializer.Serialize(kv.Value, kv.Value.GetType()) };
            var store = IsolatedStorageFile.GetUserStoreForApplication();
            using (var f = store.CreateFile(FileName))
                JsonSerializer.Serialize(f, entries);
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() { return values.GetEnumerator(); }
        Collections.IEnumerator Collections.IEnumerable.GetEnumerator() { return values.GetEnumerator(); }
    }
}
