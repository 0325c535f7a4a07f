/*
 * Tracks one file being sent from isolated storage to a contact. It holds the link, the sender and
 * recipient identifiers, and a per-chunk sent flag that drives progress. The file stream, sender
 * profile and recipient contact are each resolved on first read and cached in private fields.
 * Dispose releases the stream and storage and stops the stream from being reopened. TrySendMessage
 * probes the download link with CheckContentReady, reschedules itself until the probe passes or
 * the retry limit is reached, and then sends the message through the sender profile.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Threading;
using System.Xml.Serialization;
using TELDERIA.Data;
using TELDERIA.Serialization;
using TELDERIA.Server.Torvono;
using TELDERIA.Server.Wim;
using TELDERIA.UI;
using System.IO;
using Microsoft.Phone.Shell;
using System.Net.Browser;

namespace TELDERIA.Server.FilesTeldeRia
{
    public class FileUpload : IDisposable
    {
        /// <summary>
        /// After this many HEAD probes, CheckContentReady stops checking and reports the content as
        /// ready.
        /// </summary>
        private const int CONTENT_CHECK_RETRY_LIMIT = 3;

        /// <summary>
        /// A new upload starts in storage selection, with no chunks and an ID of -1.
        /// </summary>
        public FileUpload()
        {
            Chunks = new List<Chunk>();
            State = FileUploadState.StorageSelect;
            ID = -1;
        }

        public int ID { get; set; }
        public string LinkID { get; set; }
        public string ULinkID { get; set; }
        /// <summary>
        /// Built only when both ULinkID and FriendlyName are non-blank; otherwise null. The name is
        /// percent-escaped so that spaces or slashes stay inside the last path segment.
        /// </summary>
        public string FriendlyLink
        {
            get
            {
                if (String.IsNullOrWhiteSpace(ULinkID))
                    return null;

                if (String.IsNullOrWhiteSpace(FriendlyName))
                    return null;

                return String.Format("http://{0}/get/{1}/{2}", "files.telderia", ULinkID, Uri.EscapeDataString(FriendlyName));
            }
        }        
        public FileUploadAccountType AccountType { get; set; }        
        public string FromContact { get; set; }
        public string ToContact { get; set; }        
        public string Location { get; set; }
        public string ThumbLocation { get; set; }
        public string FriendlyName { get; set; }
        public FileUploadState State { get; set; }
        public string UploaderUrl { get; set; }
        public string MPopCookie { get; set; }

        /// <summary>
        ///  дата и время начала загрузки
        /// </summary>
        public DateTime UploadStarted { get; set; }

        /// <summary>
        ///  дата и время окончания загрузки
        /// </summary>
        public DateTime UploadCompleted { get; set; }
        public bool Resumed { get; set; }
        public event EventHandler<EventArgs> ThumbCreated;
        public event EventHandler<UploadProgressChangedEventArgs> ProgressChanged;
        public event EventHandler<EventArgs> FileSent;
        public event EventHandler<EventArgs> Cancelled;
        public event EventHandler<EventArgs> MessageSent;
        public event EventHandler<UploadFailedEventArgs> Failed;
        /// <summary>
        /// The Uploaded state returns 1. Otherwise this is the bytes of sent chunks divided by
        /// Size, and the Max with double.Epsilon avoids dividing by zero. Example: chunks of 51200,
        /// 51200 and 10000 bytes with the first two sent give 102400/112400 ≈ 0.91.
        /// </summary>
        public double Progress
        {
            get
            {
                if (State == FileUploadState.Uploaded)
                    return 1;

                return Chunks.Where(a => a.Sent).Sum(a => (double)a.Size) / Math.Max(Size, double.Epsilon);
            }
        }
        /// <summary>
        /// Shows only the time when completion fell on today's local date; otherwise the time
        /// followed by the short date.
        /// </summary>
        public string UploadCompletedFriendly 
        {
            get
            {
                var today = DateTime.Now;
                if (today.Date != UploadCompleted.Date)
                    return String.Format("{0} {1}", UploadCompleted.ToShortTimeString(), UploadCompleted.ToShortDateString());

                return UploadCompleted.ToShortTimeString();
            }
        }        
        /// <summary>
        /// Counts the HEAD probes made so far, and also scales the reschedule delay in
        /// TrySendMessage.
        /// </summary>
        public int ContentCheckRetry { get; set; }
        /// <summary>
        /// -1 means unknown. The getter fills the value once from the stream length, and it stays
        /// -1 if the upload is disposed or the file can't be opened. The loop body runs at most
        /// once.
        /// </summary>
        public long Size
        {
            get
            {
                while (_size == -1)
                {
                    if (!Disposed && FileStream != null)
                        _size = FileStream.Length;

                    break;
                }

                return _size;
            }
            set
            {
                _size = value;
            }
        }
        long _size = -1;

        [XmlIgnore]
        public Cookie FlmsrurCookie { get; set; }        
        public bool Disposed { get; set; }

        /// <summary>
        /// Opens Location read-only from the application store on first access and caches the
        /// stream. Returns null after Dispose or when the file is missing, and a missing file is
        /// looked up again on the next read.
        /// </summary>
        [XmlIgnore]
        public IsolatedStorageFileStream FileStream
        {
            get
            {
                while (_filestream == null)
                {
                    if (Disposed)
                    {
                        break;
                    }
                    else
                    {
                        _filestorage = IsolatedStorageFile.GetUserStoreForApplication();

                        if (_filestorage.FileExists(Location))
                            _filestream = _filestorage.OpenFile(Location, FileMode.Open, FileAccess.Read);

                        break;
                    }
                }

                return _filestream;
            }
        }

        public List<Chunk> Chunks { get; set; }
        
        /// <summary>
        /// Picks the first profile whose Login equals FromContact and whose type matches
        /// AccountType: a Torvono profile for Torvono, and a Wim profile for any other account
        /// type. A null result is searched again on the next read.
        /// </summary>
        public ProfileBase SenderProfile
        {
            get
            {
                while (_profile == null)
                {
                    IEnumerable<ProfileBase> profiles = AppData.Instance.Profiles.Where(a => a.Login == FromContact);
                    if (AccountType == FileUploadAccountType.Torvono)
                        profiles = profiles.Where(a => a is TorvonoProfile);
                    else
                        profiles = profiles.Where(a => a is WimProfile);

                    _profile = profiles.FirstOrDefault();
                    
                    break;
                }

                return _profile;
            }
        }
        ProfileBase _profile = null;
        /// <summary>
        /// Searches every group of the sender profile for a contact whose Id equals ToContact.
        /// Returns null when there is no sender profile.
        /// </summary>
        public ContactBase RecipientContact
        {
            get
            {
                while (_contact == null)
                {
                    if (SenderProfile == null)
                        return null;

                    _contact = SenderProfile.Groups.SelectMany(a => a.Contacts).Where(a => a.Id == ToContact).FirstOrDefault();

                    break;
                }

                return _contact;
            }
        }
        ContactBase _contact = null;
        private IsolatedStorageFileStream _filestream;
        private IsolatedStorageFile _filestorage;

        /// <summary>
        /// After a failed probe, retries after 10 s times the retry count, so the waits are 10 s,
        /// 20 s and 30 s before the limit forces readiness. Once ready, the message is sent only if
        /// sender and recipient resolve, State is Uploaded and the sender is Online. If any of
        /// those checks fails, no retry is scheduled.
        /// </summary>
        public void TrySendMessage(Action<FileUpload> onSuccess)
        {
            if (CheckContentReady())
            {
                if (SenderProfile != null && RecipientContact != null)
                {
                    if (State == FileUploadState.Uploaded)
                    {
                        if (SenderProfile.State == ClientState.Online)
                        {
                            // Uses the _contact field that the RecipientContact check above has
                            // just filled.
                            SenderProfile.SendMessage(_contact, this);
                            onSuccess(this);
                        }
                    }
                }
            }
            else
            {
                Scheduler.Instance.Schedule(10 * 1000 * ContentCheckRetry, () => TrySendMessage(onSuccess), this);
            }
        }

        public void RaiseFailed(Exception e)
        {
            RaiseEvent(Failed, new UploadFailedEventArgs(e));
        }

        public void RaiseFileSent()
        {
            RaiseEvent(FileSent, EventArgs.Empty);
        }

        public void RaiseProgressChanged()
        {
            RaiseEvent(ProgressChanged, new UploadProgressChangedEventArgs(Progress));
        }

        public void RaiseCancelled()
        {
            RaiseEvent(Cancelled, EventArgs.Empty);
        }

        public void RaiseMessageSent()
        {
            RaiseEvent(MessageSent, EventArgs.Empty);
        }

        public void RaiseThumbCreated()
        {
            RaiseEvent(ThumbCreated, EventArgs.Empty);
        }

        /// <summary>
        /// Runs the handlers synchronously on the caller's thread, with this upload as the sender.
        /// A null handler means there are no subscribers.
        /// </summary>
        private void RaiseEvent<T>(EventHandler<T> handler, T args) where T : EventArgs
        {
            if (handler != null)
                handler(this, args);
        }

        /// <summary>
        /// Closes the stream before the store and clears both fields, so a repeated Dispose does
        /// nothing more. Setting Disposed stops FileStream and Size from reopening the file.
        /// </summary>
        public void Dispose()
        {
            while (_filestream != null)
            {
                _filestream.Close();
                _filestream.Dispose();
                _filestream = null;
                break;
            }

            while (_filestorage != null)
            {
                _filestorage.Dispose();
                _filestorage = null;
                break;
            }

            Disposed = true;
        }

        /// <summary>
        /// Once the retry count reaches the limit, returns true with no request. Otherwise counts
        /// the attempt, sends a HEAD request and blocks the thread for up to 10 s, returning true
        /// only for a 200 status.
        /// </summary>
        public bool CheckContentReady()
        {
            while (ContentCheckRetry == CONTENT_CHECK_RETRY_LIMIT)
            {
                return true;
            }

            ContentCheckRetry++;            

            var uri = String.Format("http://{0}/get/{1}/{2}", "files.telderia", ULinkID, Uri.EscapeDataString(FriendlyName));
            var request = WebRequest.CreateHttp(uri);
            request.Method = "HEAD";

            // The response callback sets this so the waiting thread can continue before the
            // timeout.
            var flag = new AutoResetEvent(false);
            var result = false;

            try
            {
                request.BeginGetResponse(new AsyncCallback(a =>
                    {
                        try
                        {
                            var response = request.EndGetResponse(a);
                            result = (int)(response as HttpWebResponse).StatusCode == 200;
                            flag.Set();
                        }
                        catch
                        {
                            result = false;
                        }
                    }), request);

                flag.WaitOne(10000);
            }
            catch
            {
                return false;
            }

            return result;
        }

        /// <summary>
        /// Rounds up so that a partial tail gets its own chunk. Example: 112400 bytes gives 3
        /// chunks of 51200, 51200 and 10000 bytes. This replaces the old list, so all Sent flags
        /// are reset, and an empty file yields no chunks.
        /// </summary>
        public void CreateChunks()
        {
            var chunksNum = (int)Math.Ceiling(FileStream.Length / (double)Chunk.ChunkSize);
            Chunks = new List<Chunk>(chunksNum);
            for (int i = 0; i < chunksNum; i++)
                Chunks.Add(new Chunk { Number = i, Sent = false, Size = (i == chunksNum - 1) ? (int)(FileStream.Length - (chunksNum - 1) * Chunk.ChunkSize) : Chunk.ChunkSize });
        }

        public class Chunk
        {
            public const int ChunkSize = 51200; //50K

            public int Number { get; set; }
            public bool Sent { get; set; }
            public int Size { get; set; }

            /// <summary>
            /// Seeks to Number times ChunkSize and reads Size bytes into a new buffer, moving the
            /// caller's stream position. Example: chunk 2 reads from offset 102400.
            /// </summary>
            public byte[] GetData(IsolatedStorageFileStream fileStream)
            {
                byte[] data;
                data = new byte[Size];

                fileStream.Seek(ChunkSize * Number, SeekOrigin.Begin);
                fileStream.Read(data, 0, data.Length);

                return data;
            }
        }
    }
}
