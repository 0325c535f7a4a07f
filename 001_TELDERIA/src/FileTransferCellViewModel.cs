/*
 * Keeps one table of file-transfer entries for the whole process, keyed by an integer identifier,
 * saves it to isolated storage and drives the downloads of its entries. Entries come in through
 * Receive, which already has the file links, or Send, which first asks a FileDownloadRequest for
 * them. Each new entry then posts a chat message that carries its identifier. The static
 * ProcessDownload starts at most one new job per call: first a missing preview, then, if the
 * auto-download setting allows, a full image. It runs again after most state changes.
 * HttpWebRequest callbacks stream previews and full files into randomly named files under
 * "ImagesCache", and the entry's progress is kept as bits of Flags.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Net.NetworkInformation;
using TELDERIA.Data;
using TELDERIA.Server;
using TELDERIA.Server.FilesTeldeRia;
using TELDERIA.Server.Torvono;
using TELDERIA.Server.Wim;

namespace TELDERIA
{
    internal class FileTransferCellViewModel
    {
        /// <summary>
        /// Name of the isolated-storage file that the static constructor reads the table from and
        /// that WriteFileTransferInfo overwrites.
        /// </summary>
        private const String SaveFileName = "FileDownload.dat";

        /// <summary>
        /// Assigned once, inside the static constructor, while DictioanryLock is held.
        /// </summary>
        public static object SyncRoot;
        /// <summary>
        /// Held while entries are added to or removed from Dictionary, and also used as the key
        /// under which the delayed save is queued and unqueued.
        /// </summary>
        private static readonly object DictioanryLock = new object();

        /// <summary>
        /// Thumbnail returns NoPreviewImage until the file info is settled or when there is none,
        /// and NoImageImage while the preview is still missing.
        /// </summary>
        private static readonly BitmapImage NoPreviewImage;
        private static readonly BitmapImage NoImageImage;
        /// <summary>
        /// Never null after the static constructor. The Any and Where reads in this class walk it
        /// without taking DictioanryLock.
        /// </summary>
        private static Dictionary<Int32, FileTransferCellViewModel> Dictionary;

        /// <summary>
        /// Key of the entry in Dictionary, and the text of the chat message that
        /// OnLocalProfilesRemoved posts.
        /// </summary>
        public Int32 Identifier;
        public ProfileTypes ProfileType;
        public String Login;
        /// <summary>
        /// ContactId is the contact the conversation belongs to, while Contact holds the sender's
        /// id. OnConvertationWasDeleted matches on Contact.
        /// </summary>
        public String ContactId;
        public String Contact;
        /// <summary>
        /// Isolated-storage path of the shrunken preview, valid only while PreviewLoaded is set.
        /// </summary>
        public String PreviewAbsolutePath;
        /// <summary>
        /// Url is the thumbnail link fetched by ScheduleDownloadPreview, and FileUrl is the full
        /// file fetched by RequestDownload.
        /// </summary>
        public String Url;
        public String FileUrl;
        public String FileName;
        public String ImageAbsolutePath;
        /// <summary>
        /// Divisor of the download progress ratio in ReadImage, and the starting capacity of the
        /// preview buffer in ReadPreview.
        /// </summary>
        public Int32 FileSize;
        /// <summary>
        /// Message text for received files, or the shared URL for sent ones. FindItemsByUrl
        /// compares against this field.
        /// </summary>
        public String Text;
        public UiFlags Flags;
        /// <summary>
        /// CreateDateTime is stamped when a preview request starts, and ConstructDateTime when a
        /// full download starts.
        /// </summary>
        public DateTime CreateDateTime;
        public DateTime ConstructDateTime;
        /// <summary>
        /// True from RequestDownload until ReadImage finishes or Cancel clears it. The read loop
        /// checks it after every chunk, so clearing it stops the transfer.
        /// </summary>
        public Boolean CreateStarted;
        public Boolean DownloadRequested;
        /// <summary>
        /// Copy of the forceDownload argument of the last RequestDownload: false when
        /// ProcessDownload started it automatically.
        /// </summary>
        public Boolean IsManual;
        public Boolean AnalyticsSent;

        /// <summary>
        /// Backing delegates for the custom event accessors below. The code invokes them directly,
        /// from whatever thread the web callbacks run on.
        /// </summary>
        EventHandler<EventArgs> onImageChanged;
        EventHandler<EventArgs> onIconChanged;
        EventHandler<DataEventArgs<Double>> onImageProgress;
        EventHandler<EventArgs> onError;
        EventHandler<EventArgs> onTextChanged;

        /// <summary>
        /// Full-file request of the current download, kept so that Cancel can abort it. Preview
        /// requests do not use this field.
        /// </summary>
        private HttpWebRequest createRequest;

        #region Static logic

        /// <summary>
        /// Runs once, before any static member is first used. It builds the placeholder images,
        /// loads the saved table and hooks profile removal. BitmapCreateOptions.None turns off the
        /// default delayed creation, so the images load right away.
        /// </summary>
        static FileTransferCellViewModel()
        {
            NoImageImage = new BitmapImage(new Uri("/Images/FT-NoThumb.png", UriKind.Relative))
            {
                CreateOptions = BitmapCreateOptions.None
            };
            NoPreviewImage = new BitmapImage(new Uri("/Images/FT-Not-Image.png", UriKind.Relative))
            {
                CreateOptions = BitmapCreateOptions.None
            };

            lock (DictioanryLock)
            {
                SyncRoot = new object();

                using (IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // Reads the saved table. The result is checked for null just below.
                    using (IStorage appData = Storage.CreateExtBinaryReader(iso, SaveFileName, null))
                    {
                        Dictionary = appData.ReadFileTransferInfo();
                    }
                }

                // A null read falls back to an empty table, so later lookups and enumerations need
                // no null checks.
                if (Dictionary == null)
                {
                    Dictionary = new Dictionary<Int32, FileTransferCellViewModel>();
                }

                // Lets entries that belong to a removed profile be purged from the table, together
                // with their preview files.
                AppData.Instance.Profiles.CollectionChanged += OnProfileCollectionChanged;
            }
        }

        /// <summary>
        /// Leaves every field at its default and, unlike the private constructor, starts no
        /// download work.
        /// </summary>
        internal FileTransferCellViewModel()
        {
        }

        /// <summary>
        /// The flags are cleared through their setters, so PreviewLoaded raises TextChanged, but no
        /// handler can be attached yet. Any profile that is not a WimProfile is recorded as
        /// Torvono.
        /// </summary>
        private FileTransferCellViewModel(Int32 identifier, ProfileBase profile, ContactBase contact, ContactBase sender, String text)
        {
            PreviewLoaded = false;
            FileLoaded = false;
            CreateStarted = false;

            this.Identifier = identifier;
            Login = profile.Login;
            ContactId = contact.Id;
            Contact = sender.Id;
            this.Text = text;
            ProfileType = profile is WimProfile ? ProfileTypes.Wim : ProfileTypes.Torvono;

            // Runs before the caller adds this entry to Dictionary, so it can only start work for
            // entries that are already in the table.
            ProcessDownload();
        }

        /// <summary>
        /// Always gives true. OnlyWiFi gives true only while the current connection is 802.11. Any
        /// other setting gives false.
        /// </summary>
        public static Boolean AutoDownloadEnabled
        {
            get
            {
                switch (AppData.Instance.Settings.AutoDownloadFiles)
                {
                    case AutoDownloadFilesSettings.Always:
                        return true;
                    case AutoDownloadFilesSettings.OnlyWiFi:
                        return NetworkInterface.NetworkInterfaceType == NetworkInterfaceType.Wireless80211;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// ProcessDownload refuses to start new work while any entry has DownloadRequested set, or,
        /// on the next line, CreateStarted set.
        /// </summary>
        public static Boolean IsAnyDownloadActive { get { return Dictionary.Values.Any(x => x.DownloadRequested); } }
        public static Boolean IsAnyDownloadRunning { get { return Dictionary.Values.Any(x => x.CreateStarted); } }

        /// <summary>
        /// Gives null for an identifier that is not in the list.
        /// </summary>
        internal static FileTransferCellViewModel FindTransferItem(Int32 hashCode)
        {
            return Dictionary.TryGetValue(hashCode, out var model) ? model : null;
        }

        /// <summary>
        /// Matches on Text, not FileUrl. The query is lazy, so it walks the live Dictionary when
        /// enumerated, and a change to the table meanwhile makes the enumerator throw.
        /// </summary>
        internal static IEnumerable<FileTransferCellViewModel> FindItemsByUrl(String fileUrl)
        {
            return Dictionary.Values.Where(x => x.Text == fileUrl);
        }

        /// <summary>
        /// Previews come before full files. Example: entry A has a preview but no file, and entry B
        /// has no preview and a non-blank Url. A call schedules B's preview and returns, so A waits
        /// for a later call. Only the first entry without a preview is considered. If its Url is
        /// blank, the method moves on to auto-download.
        /// </summary>
        static void ProcessDownload()
        {
            if (IsAnyDownloadRunning) return;

            if (IsAnyDownloadActive) return;

            var pendingPreview = Dictionary.Values.FirstOrDefault(x => !x.DownloadRequested && !x.PreviewLoaded);

            if (pendingPreview != null && !String.IsNullOrWhiteSpace(pendingPreview.Url))
            {
                pendingPreview.ScheduleDownloadPreview();
                return;
            }

            if (!AutoDownloadEnabled) return;

            // The candidate must not be downloading, must have no file yet, must have file info,
            // and must not be flagged IsNotImage. Otherwise RequestDownload would return without
            // doing anything.
            var currentAutoDownload = Dictionary.Values.FirstOrDefault(x => !x.CreateStarted && !x.FileLoaded && x.HasFileInfo && !x.IsNotImage);

            if (currentAutoDownload != null)
            {
                currentAutoDownload.RequestDownload(false);
            }
        }

        /// <summary>
        /// Schedules a preview for every entry that has file info but no preview, then lets
        /// ProcessDownload pick further work.
        /// </summary>
        public static void ResetDownload()
        {
            var item = Dictionary.Values.Where(x => !x.PreviewLoaded && x.HasFileInfo);

            foreach (var transferItem in item)
            {
                transferItem.ScheduleDownloadPreview();
            }

            ProcessDownload();
        }

        /// <summary>
        /// Drops every entry of the same profile kind and login whose sender id matches the
        /// contact, ignoring case, together with any preview or full file it has on disk.
        /// </summary>
        public static void OnConvertationWasDeleted(ContactBase contactBase)
        {
            var profile = contactBase.Profile;
            var contact = contactBase;

            IEnumerable<FileTransferCellViewModel> items = Dictionary.Values;

            if (profile is WimProfile)
            {
                items = items.Where(x => x.ProfileType == ProfileTypes.Wim);
            }
            else
            {
                items = items.Where(x => x.ProfileType == ProfileTypes.Torvono);
            }

            // Contact holds the sender id that was passed to the constructor, so entries are
            // matched by sender and not by ContactId.
            items = items
                .Where(x =>
                (string.Equals(x.Login, profile.Login, StringComparison.InvariantCultureIgnoreCase)) &&
               (string.Equals(x.Contact, contact.Id, StringComparison.InvariantCultureIgnoreCase)));

            using (IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // ToArray takes a snapshot first, because removing from Dictionary while the lazy
                // query is still walking it would throw.
                foreach (FileTransferCellViewModel model in items.ToArray())
                {
                    lock (DictioanryLock)
                    {
                        Dictionary.Remove(model.Identifier);

                        if (model.PreviewLoaded)
                        {
                            iso.DeleteFile(model.PreviewAbsolutePath);
                        }

                        if (model.FileLoaded)
                        {
                            iso.DeleteFile(model.ImageAbsolutePath);
                        }
                    }
                }
            }

            SaveFileTransferInfo();
        }

        /// <summary>
        /// Called on the UI dispatcher after a new entry is created. It finds the owning profile by
        /// kind and case-insensitive login, then posts an incoming, unread file-transfer message
        /// from the sender to the contact. It plays the message sound and saves the profiles.
        /// </summary>
        private void OnLocalProfilesRemoved()
        {
            IEnumerable<ProfileBase> profiles = AppData.Instance.Profiles;
            IEnumerable<ProfileBase> enumerable;

            switch (ProfileType)
            {
                case ProfileTypes.Torvono:
                    enumerable = profiles.Where(x => x is TorvonoProfile);
                    break;
                case ProfileTypes.Wim:
                    enumerable = profiles.Where(x => x is WimProfile);
                    break;
                default:
                    enumerable = profiles;
                    break;
            }

            var profile = enumerable.FirstOrDefault(x => String.Equals(x.Login, this.Login, StringComparison.InvariantCultureIgnoreCase));

            var contact = profile.GetContactById(this.ContactId, true);
            var sender = profile.GetContactById(this.Contact, true);

            // The message text is the entry's Identifier in decimal, which ties the chat message
            // to this table entry.
            sender.ReceiveMessage(new InstantMessage(sender, contact, DateTime.Now, this.Identifier.ToString(), InstantMessageFlags.Incoming | InstantMessageFlags.Unread | InstantMessageFlags.FileTransfer));
            SoundPlayer.PlayIM();

            AppData.SaveProfiles();

            ProcessDownload();
        }

        /// <summary>
        /// Removes any write still queued under the DictioanryLock key, then queues
        /// WriteFileTransferInfo again with a zero delay. Every save also calls ProcessDownload.
        /// </summary>
        private static void SaveFileTransferInfo()
        {
            Scheduler.Instance.Unschedule(DictioanryLock);
            Scheduler.Instance.Schedule(0, WriteFileTransferInfo, DictioanryLock);

            ProcessDownload();
        }

        /// <summary>
        /// Writes the whole table without taking DictioanryLock. It runs whenever the scheduler
        /// fires the queued job.
        /// </summary>
        private static void WriteFileTransferInfo()
        {
            using (IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForApplication())
            {
                using (AppDataWriter appData = new AppDataWriter(iso, SaveFileName))
                {
                    appData.WriteFileTransferInfo(Dictionary);
                }
            }
        }

        /// <summary>
        /// Handles only Remove actions. For each removed profile it gathers the entries of the same
        /// kind and login, ignoring case, then drops them and deletes their preview files. Full
        /// downloaded files are left on disk.
        /// </summary>
        private static void OnProfileCollectionChanged(Object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Remove)
            {
                if (e.OldItems != null && Dictionary != null)
                {
                    var list = new List<FileTransferCellViewModel>();

                    foreach (ProfileBase x in e.OldItems)
                    {
                        IEnumerable<FileTransferCellViewModel> items = Dictionary.Values;

                        if (x is WimProfile)
                        {
                            items = items.Where(z => z.ProfileType == ProfileTypes.Wim);
                        }
                        else
                        {
                            items = items.Where(z => z.ProfileType == ProfileTypes.Torvono);
                        }

                        list.AddRange(items.Where(z => String.Equals(z.Login, x.Login, StringComparison.InvariantCultureIgnoreCase)));
                    }

                    using (IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForApplication())
                    {
                        lock (DictioanryLock)
                        {
                            foreach (var model in list)
                            {
                                Dictionary.Remove(model.Identifier);
                                if (model.PreviewLoaded)
                                {
                                    iso.DeleteFile(model.PreviewAbsolutePath);
                                }
                            }
                        }
                    }

                    // SaveFileTransferInfo already calls ProcessDownload, so the next line runs it
                    // a second time.
                    SaveFileTransferInfo();
                    ProcessDownload();
                }
            }
        }

        #endregion

        /// <summary>
        /// Each flag property reads or sets one bit of Flags. Only PreviewLoaded, HasFileInfo and
        /// IsInfoReady raise TextChanged when set.
        /// </summary>
        public Boolean PreviewLoaded
        {
            get { return (Flags & UiFlags.PreviewDownloaded) == UiFlags.PreviewDownloaded; }
            set
            {
                if (value)
                    Flags |= UiFlags.PreviewDownloaded;
                else
                    Flags &= ~UiFlags.PreviewDownloaded;

                OnChanged(onTextChanged, EventArgs.Empty);
            }
        }

        public Boolean FileLoaded
        {
            get { return (Flags & UiFlags.FileDownloaded) == UiFlags.FileDownloaded; }
            set
            {
                if (value)
                    Flags |= UiFlags.FileDownloaded;
                else
                    Flags &= ~UiFlags.FileDownloaded;
            }
        }

        public Boolean HasError
        {
            get { return (Flags & UiFlags.Error) == UiFlags.Error; }
            set
            {
                if (value)
                    Flags |= UiFlags.Error;
                else
                    Flags &= ~UiFlags.Error;
            }
        }

        public Boolean DownloadError
        {
            get { return (Flags & UiFlags.DownloadError) == UiFlags.DownloadError; }
            set
            {
                if (value)
                    Flags |= UiFlags.DownloadError;
                else
                    Flags &= ~UiFlags.DownloadError;
            }
        }

        public Boolean DownloadPending
        {
            get { return (Flags & UiFlags.DownloadPending) == UiFlags.DownloadPending; }
            set
            {
                if (value)
                    Flags |= UiFlags.DownloadPending;
                else
                    Flags &= ~UiFlags.DownloadPending;
            }
        }

        public Boolean HasFileInfo
        {
            get { return (Flags & UiFlags.FileInfoReceived) == UiFlags.FileInfoReceived; }
            set
            {
                if (value)
                    Flags |= UiFlags.FileInfoReceived;
                else
                    Flags &= ~UiFlags.FileInfoReceived;

                OnChanged(onTextChanged, EventArgs.Empty);
            }
        }

        public Boolean IsInfoReady
        {
            get { return (Flags & UiFlags.InfoReady) == UiFlags.InfoReady; }
            set
            {
                if (value)
                    Flags |= UiFlags.InfoReady;
                else
                    Flags &= ~UiFlags.InfoReady;

                OnChanged(onTextChanged, EventArgs.Empty);
            }
        }

        public Boolean IsNotImage
        {
            get { return (Flags & UiFlags.NotImage) == UiFlags.NotImage; }
            set
            {
                if (value)
                    Flags |= UiFlags.NotImage;
                else
                    Flags &= ~UiFlags.NotImage;
            }
        }

        /// <summary>
        /// True once the lookup has settled without file details, for example after OnImageError or
        /// OnUploadFileFailed.
        /// </summary>
        public Boolean IsLinkOnly { get { return IsInfoReady && !HasFileInfo; } }

        /// <summary>
        /// The checks run in order: no settled info or no file info gives NoPreviewImage, and a
        /// missing preview gives NoImageImage. Otherwise every read decodes a new BitmapImage from
        /// the preview file.
        /// </summary>
        public BitmapImage Thumbnail
        {
            get
            {
                if (!IsInfoReady)
                    return NoPreviewImage;
                else if (!HasFileInfo)
                    return NoPreviewImage;
                else if (!PreviewLoaded)
                    return NoImageImage;

                using (IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    using (var s = iso.OpenFile(PreviewAbsolutePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.Read))
                    {
                        var thumbnail = new BitmapImage
                        {
                            CreateOptions = BitmapCreateOptions.None
                        };

                        thumbnail.SetSource(s);

                        return thumbnail;
                    }
                }
            }
        }

        /// <summary>
        /// Synchronized makes each add and remove lock on this instance, so concurrent
        /// subscriptions do not lose delegates.
        /// </summary>
        public event EventHandler<EventArgs> ImageChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { onImageChanged = (EventHandler<EventArgs>)Delegate.Combine(onImageChanged, value); }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { onImageChanged = (EventHandler<EventArgs>)Delegate.Remove(onImageChanged, value); }
        }
        public event EventHandler<EventArgs> IconChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { onIconChanged = (EventHandler<EventArgs>)Delegate.Combine(onIconChanged, value); }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { onIconChanged = (EventHandler<EventArgs>)Delegate.Remove(onIconChanged, value); }
        }
        public event EventHandler<DataEventArgs<Double>> ImageProgress
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { onImageProgress = (EventHandler<DataEventArgs<Double>>)Delegate.Combine(onImageProgress, value); }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { onImageProgress = (EventHandler<DataEventArgs<Double>>)Delegate.Remove(onImageProgress, value); }
        }
        public event EventHandler<EventArgs> ImageError
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { onError = (EventHandler<EventArgs>)Delegate.Combine(onError, value); }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { onError = (EventHandler<EventArgs>)Delegate.Remove(onError, value); }
        }

        public event EventHandler<EventArgs> TextChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { onTextChanged = (EventHandler<EventArgs>)Delegate.Combine(onTextChanged, value); }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { onTextChanged = (EventHandler<EventArgs>)Delegate.Remove(onTextChanged, value); }
        }

        /// <summary>
        /// Invokes the delegate it was given, which the caller read from the field, after checking
        /// it for null.
        /// </summary>
        private void OnChanged<T>(EventHandler<T> onChanged, T e) where T : EventArgs
        {
            if (onChanged != null)
            {
                onChanged(this, e);
            }
        }

        /// <summary>
        /// Dictionary.Add throws if UniqueIdentifier returns a key already in the table. The mime
        /// type decides IsNotImage, so non-images get a preview but never a full auto-download.
        /// </summary>
        internal static void Receive(ProfileBase profile, ContactBase contact, ContactBase sender, String previewThumbnailLink, String fileLink, String fileName, Int32 fileSize, String text, String mimeType)
        {
            var identifier = AppData.Instance.Settings.UniqueIdentifier;
            var model = new FileTransferCellViewModel(identifier, profile, contact, sender, text);

            lock (DictioanryLock)
            {
                Dictionary.Add(identifier, model);
            }

            model.SetFileInfo(previewThumbnailLink, fileLink, fileName, fileSize, !HopefullyAnImage(mimeType));

            SaveFileTransferInfo();
            Deployment.Current.Dispatcher.BeginInvoke(model.OnLocalProfilesRemoved);

            model.ScheduleDownloadPreview();
            ProcessDownload();
        }

        /// <summary>
        /// Stores the URL as Text and asks a FileDownloadRequest for the file details, passing the
        /// entry as state for the callbacks below.
        /// </summary>
        internal static void Send(ProfileBase profile, ContactBase contact, ContactBase sender, String url)
        {
            var identifier = AppData.Instance.Settings.UniqueIdentifier;
            var model = new FileTransferCellViewModel(identifier, profile, contact, sender, url);

            lock (DictioanryLock)
            {
                Dictionary.Add(identifier, model);
            }

            SaveFileTransferInfo();
            Deployment.Current.Dispatcher.BeginInvoke(model.OnLocalProfilesRemoved);

            var request = new FileDownloadRequest(url, model);

            request.Finished += OnUploadFileCompleteDownloadPreview;
            request.Failed += OnUploadFileFailed;
            request.DoRequest();
        }

        /// <summary>
        /// Exact, case-sensitive match on four image types. A null or any other value falls to the
        /// default and gives false.
        /// </summary>
        private static Boolean HopefullyAnImage(String mimeType)
        {
            var mime = mimeType;

            switch (mime)
            {
                default: return false;
                case "image/jpg":
                case "image/bmp":
                case "image/jpeg":
                case "image/png":
                    return true;
            }
        }

        /// <summary>
        /// Takes the details only when the response lists exactly one file and that file can be
        /// previewed. Otherwise the entry is marked as settled without info. A preview is scheduled
        /// only if file info was set.
        /// </summary>
        static void OnUploadFileCompleteDownloadPreview(Object sender, DataEventArgs<FileDownloadJsonResponse> e)
        {
            FileTransferCellViewModel self = (FileTransferCellViewModel)(sender as FileDownloadRequest).mStateObj;

            var count = e.Data.FileList.Count();

            if (count == 1 && e.Data.FileList.First().IsPreviewable)
            {
                var fileItem = e.Data.FileList.First();
                self.SetFileInfo(fileItem.FixedThumbUrl, fileItem.DownloadLink, fileItem.FileName, fileItem.FileSize, !HopefullyAnImage(e.Data.FileList[0].Mime));
            }
            else
            {
                self.OnImageError();
            }

            SaveFileTransferInfo();

            if (self.HasFileInfo)
            {
                self.ScheduleDownloadPreview();
                ProcessDownload();
            }
        }
        /// <summary>
        /// Clears the file info and marks the entry settled, so IsLinkOnly becomes true and
        /// Thumbnail shows NoPreviewImage.
        /// </summary>
        static void OnUploadFileFailed(Object sender, EventArgs e)
        {
            FileTransferCellViewModel self = (FileTransferCellViewModel)(sender as FileDownloadRequest).mStateObj;
            self.HasFileInfo = false;
            self.OnImageError();

            SaveFileTransferInfo();
        }

        /// <summary>
        /// TextChanged fires three times here: from the HasFileInfo setter, from the IsInfoReady
        /// setter and from the explicit call. Setting isNotImage to true makes later
        /// RequestDownload calls return without effect.
        /// </summary>
        private void SetFileInfo(String imageThumbnail, String fileLink, String fileName, Int32 fileSize, Boolean isNotImage)
        {
            Url = imageThumbnail;
            FileUrl = fileLink;
            FileName = fileName;
            FileSize = fileSize;
            HasFileInfo = true;
            IsInfoReady = true;
            IsNotImage = isNotImage;
            OnChanged(onTextChanged, EventArgs.Empty);

            ProcessDownload();
        }

        /// <summary>
        /// Marks the info settled but leaves HasFileInfo unchanged.
        /// </summary>
        private void OnImageError()
        {
            IsInfoReady = true;
            OnChanged(onTextChanged, EventArgs.Empty);

            ProcessDownload();
        }

        /// <summary>
        /// Does nothing without file info or for a non-image. Reports 0.2 progress right away, and
        /// ReadImage then maps the bytes received onto the range from 0.2 to 1.0.
        /// </summary>
        public void RequestDownload(Boolean forceDownload)
        {
            if (!HasFileInfo)
            {
                return;
            }

            if (IsNotImage)
            {
                return;
            }

            ConstructDateTime = DateTime.Now;
            IsManual = forceDownload;
            HasError = false;
            createRequest = HttpWebRequest.CreateHttp(FileUrl);
            // With buffering off, the response stream can be read chunk by chunk as it arrives,
            // which the progress reporting relies on.
            createRequest.AllowReadStreamBuffering = false;
            CreateStarted = true;
            createRequest.BeginGetResponse(ReadImage, createRequest);
            var _onProgress = onImageProgress;
            if (_onProgress != null) _onProgress(this, new DataEventArgs<Double>(0.2));
        }

        /// <summary>
        /// Clears CreateStarted before aborting, so ReadImage returns at its next check without
        /// recording a file. It then raises ImageChanged and looks for the next job.
        /// </summary>
        public void Cancel()
        {
            CreateStarted = false;

            if (createRequest != null) createRequest.Abort();

            if (onImageChanged != null) onImageChanged(this, EventArgs.Empty);

            ProcessDownload();
        }

        /// <summary>
        /// Uses a local request that is not stored in createRequest, so Cancel does not affect
        /// preview downloads.
        /// </summary>
        private void ScheduleDownloadPreview()
        {
            this.CreateDateTime = DateTime.Now;

            var createRequest = HttpWebRequest.CreateHttp(Url);
            createRequest.BeginGetResponse(ReadPreview, createRequest);
        }

        /// <summary>
        /// Response callback for RequestDownload. It returns at once if Cancel ran before the
        /// response arrived.
        /// </summary>
        private void ReadImage(IAsyncResult result)
        {
            if (CreateStarted == false)
            {
                return;
            }
            HasError = false;

            var request = (HttpWebRequest)result.AsyncState;

            try
            {
                // Builds a unique file name from a GUID with its dashes removed, under the
                // "ImagesCache" folder.
                string path = String.Format("{0}/{1}", "ImagesCache", Guid.NewGuid().ToString().Replace("-", string.Empty));

                using (HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(result))
                {
                    using (Stream src = response.GetResponseStream())
                    {
                        using (IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForApplication())
                        {
                            // ImageCache makes the folder when it first keeps an avatar; a file can come first.
                            iso.CreateDirectory(ImageCache.PATH);
                            using (var dest = iso.CreateFile(path))
                            {
                                Int32 r = 0;
                                Int32 t = 0;
                                Byte[] bytes = new Byte[4096];

                                while ((r = src.Read(bytes, 0, bytes.Length)) != 0)
                                {
                                    // A cancel in the middle of the transfer returns from inside
                                    // the using blocks, so the path is never recorded and
                                    // ProcessDownload at the end is skipped.
                                    if (CreateStarted == false)
                                    {
                                        return;
                                    }
                                    t += r;
                                    dest.Write(bytes, 0, r);

                                    // Example: with FileSize 10000 and 5000 bytes written, the
                                    // ratio is 0.5 and the reported progress is 0.5 * 0.8 + 0.2 =
                                    // 0.6.
                                    Double progress = ((Double)t / (Double)FileSize);

                                    // Pauses the callback thread for about a millisecond after
                                    // each chunk of up to 4096 bytes.
                                    Thread.Sleep(1);

                                    var _onProgress = onImageProgress;
                                    if (_onProgress != null) _onProgress(this, new DataEventArgs<Double>(progress * 0.8 + 0.2));
                                }
                            }
                        }
                    }
                }
                // The path is stored and FileLoaded set only after the whole stream has been
                // copied and the file closed.
                ImageAbsolutePath = path;
                FileLoaded = true;

                CreateStarted = false;

                SaveFileTransferInfo();

                if (onIconChanged != null) onIconChanged(this, EventArgs.Empty);

                Data.AppStatistics.Flurry.FileTransferDownloadSucceeded(this);
            }
            catch (WebException ex)
            {
                // A cancelled request starts the download again, passing the current DownloadError
                // bit as forceDownload. Other web errors set HasError and raise ImageError.
                if (ex.Status == WebExceptionStatus.RequestCanceled)
                {
                    RequestDownload(DownloadError);
                }
                else
                {
                    HasError = true;

                    if (onError != null) onError(this, EventArgs.Empty);
                }
            }
            catch
            {
                HasError = true;

                if (onError != null) onError(this, EventArgs.Empty);
            }

            // Reached after success or a handled failure, but not after the early returns on
            // cancel.
            ProcessDownload();
        }
        /// <summary>
        /// Response callback for previews. It copies the whole body into memory, then decodes and
        /// shrinks it on the UI dispatcher. The callback thread waits on the event until the
        /// thumbnail has been written to the open file.
        /// </summary>
        private void ReadPreview(IAsyncResult result)
        {
            var request = (HttpWebRequest)result.AsyncState;

            try
            {
                string path = String.Format("{0}/{1}", "ImagesCache", Guid.NewGuid().ToString().Replace("-", string.Empty));

                using (HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(result))
                {
                    using (Stream src = response.GetResponseStream())
                    {
                        using (IsolatedStorageFile iso = IsolatedStorageFile.GetUserStoreForApplication())
                        {
                            // ImageCache makes the folder when it first keeps an avatar; a file can come first.
                            iso.CreateDirectory(ImageCache.PATH);
                            using (var dest = iso.CreateFile(path))
                            {
                                var done = new ManualResetEvent(false);
                                // FileSize is only the starting capacity; the MemoryStream grows
                                // if the body is larger.
                                var buffer = new MemoryStream(FileSize);

                                src.CopyTo(buffer);
                                buffer.Position = 0;

                                // BitmapImage is built on the UI thread because it is a UI object.
                                // The dest stream stays open until done is signalled.
                                Deployment.Current.Dispatcher.BeginInvoke(() =>
                                {
                                    var image = new BitmapImage()
                                    {
                                        CreateOptions = BitmapCreateOptions.None
                                    };

                                    image.SetSource(buffer);

                                    ImageProcessor.CreateThumb(image, dest);

                                    done.Set();
                                });

                                done.WaitOne();
                            }
                        }
                    }
                }
                // The path and PreviewLoaded are set only after the thumbnail has been written,
                // and then the table is saved.
                PreviewAbsolutePath = path;
                PreviewLoaded = true;

                SaveFileTransferInfo();
                Data.AppStatistics.Flurry.FileTransferThumbObtained(this);
            }
            catch (WebException ex)
            {
                // A cancelled preview request is retried. All other failures are swallowed, so the
                // preview stays missing until ResetDownload or ProcessDownload schedules it again.
                if (ex.Status == WebExceptionStatus.RequestCanceled)
                {
                    ScheduleDownloadPreview();
                }
            }
            catch
            {
            }
        }
    }
}
