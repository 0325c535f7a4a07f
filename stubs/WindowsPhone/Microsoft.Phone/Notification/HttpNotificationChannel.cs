// Stand-in of the Windows Phone 7 platform: the push notification channel (opens with a channel URI on this machine).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Microsoft.Phone.Notification
{
    /// <summary>
    /// Open channels are kept by name in a static map that lasts only as long as the process, so
    /// Find gives null after a restart, whereas the phone keeps channels across runs. The URI
    /// points at the local machine.
    /// </summary>
    public class NotificationChannelUriEventArgs : EventArgs
    {
        public NotificationChannelUriEventArgs(Uri channelUri) { ChannelUri = channelUri; }
        public Uri ChannelUri { get; private set; }
    }

    public class NotificationChannelErrorEventArgs : EventArgs
    {
        public NotificationChannelErrorEventArgs(string message) { Message = message; }
        public string Message { get; private set; }
    }

    public class HttpNotificationChannel
    {
        static readonly Dictionary<string, HttpNotificationChannel> open = new Dictionary<string, HttpNotificationChannel>();

        public HttpNotificationChannel(string channelName) { ChannelName = channelName; }

        public string ChannelName { get; private set; }
        public Uri ChannelUri { get; private set; }
        public bool IsShellToastBound { get; private set; }
        public bool IsShellTileBound { get; private set; }

        public event EventHandler<NotificationChannelUriEventArgs> ChannelUriUpdated;
        public event EventHandler<NotificationChannelErrorEventArgs> ErrorOccurred;

        public static HttpNotificationChannel Find(string channelName)
        {
            lock (open)
            {
                HttpNotificationChannel c;
                return open.TryGetValue(channelName, out c) ? c : null;
            }
        }

        /// <summary>Gets a channel URI on this machine; ChannelUriUpdated follows on a pool thread, as on the phone.</summary>
        public void Open()
        {
            lock (open)
            {
                if (open.ContainsKey(ChannelName)) throw new InvalidOperationException("The channel is already open.");
                open[ChannelName] = this;
            }
            ChannelUri = new Uri("http://127.0.0.1/push/" + Guid.NewGuid().ToString("N"));
            Task.Run(() => { EventHandler<NotificationChannelUriEventArgs> h = ChannelUriUpdated; if (h != null) h(this, new NotificationChannelUriEventArgs(ChannelUri)); });
        }

        public void Close()
        {
            lock (open) if (Find(ChannelName) == this) open.Remove(ChannelName);
            ChannelUri = null;
            IsShellToastBound = IsShellTileBound = false;
        }

        public void BindToShellToast() { IsShellToastBound = true; }
        public void UnbindToShellToast() { IsShellToastBound = false; }
        public void BindToShellTile(Collection<Uri> baseUri) { IsShellTileBound = true; }
        public void UnbindToShellTile() { IsShellTileBound = false; }
    }
}
