/*
 * Keeps one named push notification channel, binds it to toast and tile updates, and exposes its
 * URI as Token. GetToken must run first; until it sets CurrentChannel, Token returns null. Toast
 * binding follows the PushNotificationsOn setting through a PropertyChanged subscription. Tile
 * binding uses KnownTileUrls, which is loaded lazily from isolated storage and rebinds the tile
 * whenever the list changes. URI updates and channel errors both raise TokenChanged without a
 * value, so listeners re-read Token.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Runtime.Serialization;
using Microsoft.Phone.Notification;
using Microsoft.Phone.Shell;
using TELDERIA.Data;

namespace TELDERIA.Server {
    public class PushService {

        /// <summary>
        /// Isolated storage file that holds the serialized list of hosts allowed to update the
        /// tile.
        /// </summary>
        private const String PushServiceKnownHostsFile = "PushKnownUrls.dat";
        private const String NotificationChannelName = "telderia.push.channel";

        /// <summary>
        /// Shared by every read of the known-hosts file, so the serializer is built only once.
        /// </summary>
        private static readonly DataContractSerializer KnownHostSerializer = new DataContractSerializer(typeof(ObservableCollection<Uri>));
        /// <summary>
        /// Stays null until GetToken finds or creates the channel; every binding and handler method
        /// reads it.
        /// </summary>
        private static HttpNotificationChannel CurrentChannel;
        /// <summary>
        /// Cache behind KnownTileUrls; null means the list has not been loaded or assigned yet.
        /// </summary>
        private static ObservableCollection<Uri> knownUrls;
                
        /// <summary>
        /// Runs once, before PushService is first used. It closes any channel registered as
        /// "PushChannel", a name other than NotificationChannelName, so that channel is left
        /// unused.
        /// </summary>
        static PushService() {
            var oldChannel = HttpNotificationChannel.Find("PushChannel");
            if (oldChannel != null) {
                oldChannel.Close();
            }
        }

        /// <summary> Returns the push notification channel token </summary>
        public static String Token {
            get {
                // ChannelUri can still be null right after Open, before the service assigns a URI,
                // so callers get null until ChannelUriUpdated fires.
                if ((CurrentChannel != null) && (CurrentChannel.ChannelUri != null)) {
                    return CurrentChannel.ChannelUri.ToString();
                }
                return null;
            }
        }

        /// <summary> Cleans the application main tile </summary>
        public static void CleanTile() {
            ShellTile tile = ShellTile.ActiveTiles.First(); // Get the first ShellTile; assume that's the application tile
            if (tile != null) {
                // Overwrites every tile field: the front gets the app name, /Background.png and
                // count 0, and the back fields are emptied.
                tile.Update(new StandardTileData() {
                    Title = AppData.AppName, 
                    BackgroundImage = new Uri("/Background.png", UriKind.Relative), 
                    Count = 0, 
                    BackTitle = "", 
                    BackBackgroundImage = new Uri("", UriKind.Relative), 
                    BackContent = ""
                });
            }
        }

        /// <summary> Gets or sets the list of hosts, updates allowed to be bound to the application main tile </summary>
        public static ObservableCollection<Uri> KnownTileUrls {
            get {
                // The list is loaded on the first read only; later reads return the cached
                // instance.
                if (knownUrls == null) {
                    using (var storage = IsolatedStorageFile.GetUserStoreForApplication()) {
                        using (var reader = storage.SerializedReader(PushServiceKnownHostsFile, KnownHostSerializer)) {
                            knownUrls = (ObservableCollection<Uri>)reader.Read();
                        }
                    }
                    // Nothing usable was read, so the list starts empty.
                    if (knownUrls == null) {
                        knownUrls = new ObservableCollection<Uri>();
                    }
                    // From now on, any edit to the list rebinds the tile and saves app state
                    // through urls_CollectionChanged.
                    knownUrls.CollectionChanged += urls_CollectionChanged;
                }
                return knownUrls;
            }
            set {
                // Detaches the old list so its later edits no longer trigger tile rebinding.
                if (knownUrls != null) {
                    knownUrls.CollectionChanged -= urls_CollectionChanged;
                }
                knownUrls = value;
                if (knownUrls != null) {
                    knownUrls.CollectionChanged += urls_CollectionChanged;
                }
                using (var storage = IsolatedStorageFile.GetUserStoreForApplication()) {
                    using (var writer = new AppDataWriter(storage, PushServiceKnownHostsFile)) {
                        // Writes through the getter. For a non-null value this is the new list.
                        // For null, the getter first reloads the list from storage, or creates an
                        // empty one, and that list is written.
                        writer.Write(KnownTileUrls);
                    }
                }
            }
        }

        /// <summary> Tells application about push notification channel token updates </summary>
        public static event EventHandler TokenChanged;

        /// <summary> Raises token changed event </summary>
        private static void OnTokenChanged() {
            // Copies the delegate so an unsubscribe between the null check and the call cannot
            // leave it null.
            var handler = TokenChanged;
            if (handler != null) {
                handler(null, EventArgs.Empty);
            }
        }

        /// <summary> Fetches push notification channel token </summary>
        public static void GetToken() {
            try {
                // Only the first successful pass does any work; once CurrentChannel is set, later
                // calls return at once.
                if (CurrentChannel == null) {
                    // A channel with this name can persist from an earlier run, so an existing one
                    // is reused before a new one is created.
                    CurrentChannel = HttpNotificationChannel.Find(NotificationChannelName);
                    if (CurrentChannel == null) {
                        CurrentChannel = new HttpNotificationChannel(NotificationChannelName);
                        // Handlers are attached before Open so the ChannelUriUpdated that follows
                        // opening is not missed; TokenChanged then comes from that handler.
                        CurrentChannel_AttachEvents();
                        CurrentChannel.Open();
                        CurrentChannel_EnableShellAndTile();
                    } else {
                        CurrentChannel_AttachEvents();
                        CurrentChannel_EnableShellAndTile();
                        // A found channel already has its URI, so listeners are told straight
                        // away.
                        OnTokenChanged();
                    }

                    // Sits inside the null check, so the settings handler is subscribed only once.
                    AppData.Instance.Settings.PropertyChanged += Settings_PropertyChanged;
                }
            } catch {
                // Any failure is swallowed; listeners are still notified and will read whatever
                // Token returns, possibly null.
                OnTokenChanged();
            }
        }

        /// <summary> Enables or disables toast notifications when user changes app settings </summary>
        private static void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            // Only this setting affects the channel; other property changes are ignored.
            if (e.PropertyName == "PushNotificationsOn") {
                CurrentChannel_ChangeToastOption();
            }
        }

        /// <summary> Binds events of the current channel object </summary>
        private static void CurrentChannel_AttachEvents() {
            CurrentChannel.ChannelUriUpdated += new EventHandler<NotificationChannelUriEventArgs>(CurrentChannel_ChannelUriUpdated);
            CurrentChannel.ErrorOccurred += new EventHandler<NotificationChannelErrorEventArgs>(CurrentChannel_ErrorOccurred);
        }

        /// <summary> Enables toast & tile notifications using current channel object </summary>
        private static void CurrentChannel_EnableShellAndTile() {
            CurrentChannel_ChangeToastOption();
            CurrentChannel_ChangeTileOption();
        }

        /// <summary> Enables or disables toast notifications using current channel object </summary>
        private static void CurrentChannel_ChangeToastOption() {
            if(AppData.Instance.Settings.PushNotificationsOn) {
                // Bind and unbind are called only when the current state differs from the setting.
                if(!CurrentChannel.IsShellToastBound) { 
                    CurrentChannel.BindToShellToast();
                }
            } else {
                if(CurrentChannel.IsShellToastBound) {
                    CurrentChannel.UnbindToShellToast();
                }
            }
        }

        /// <summary> Enables tile notifications using current channel object </summary>
        private static void CurrentChannel_ChangeTileOption() {
            if (!CurrentChannel.IsShellTileBound) {
                // KnownTileUrls is passed as the list of hosts whose images tile updates may use.
                CurrentChannel.BindToShellTile(KnownTileUrls);
            }
        }

        /// <summary> Handles knowntiles changes </summary>
        private static void urls_CollectionChanged(Object sender, NotifyCollectionChangedEventArgs e) {
            // Unbinds first because CurrentChannel_ChangeTileOption skips binding when already
            // bound, so the new host list would otherwise never take effect.
            if (CurrentChannel.IsShellTileBound) {
                CurrentChannel.UnbindToShellTile();
            }
            CurrentChannel_ChangeTileOption();
            // Asks AppData to save the PushKnownUrls element after each list change.
            AppData.SaveAppState(AppDataElement.PushKnownUrls, null);
        }

        /// <summary> Handles push notification channel token updates </summary>
        private static void CurrentChannel_ChannelUriUpdated(object sender, NotificationChannelUriEventArgs e) {
            // No URI is passed on; listeners read Token to get the new value.
            OnTokenChanged();
        }

        /// <summary> Handles errors concerning push notification channel </summary>
        private static void CurrentChannel_ErrorOccurred(object sender, NotificationChannelErrorEventArgs e) {
            // Errors are reported through the same event, so listeners re-read Token, which may be
            // unchanged or null.
            OnTokenChanged();
        }
        
    }
}
