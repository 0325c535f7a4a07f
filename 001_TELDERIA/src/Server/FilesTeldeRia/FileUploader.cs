/*
 * Manages a persistent queue of image uploads to a file-hosting web service and the follow-up
 * message that carries the resulting link. Start registers an upload in a holding list, and Finish
 * compresses the image, writes it and a thumbnail to isolated storage, splits it into chunks and
 * queues it. SelectNextFile then drives one upload at a time through storage selection, optional
 * cookie or URL signing, chunked POSTs and link retrieval. Asynchronous callbacks pass per-request
 * state objects, and ChangeState saves the persisted list on every state change. Resume restarts
 * interrupted work after the list is reloaded by the static constructor.
 */
namespace TELDERIA.Server.FilesTeldeRia
{
    using TELDERIA.Data;
    using static TELDERIA.Data.AppStatistics;
    using TELDERIA.Server;
    using TELDERIA.Server.Helpers;
    using TELDERIA.Server.Torvono;
    using TELDERIA.Server.Wim;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.IsolatedStorage;
    using System.Linq;
    using System.Net;
    using System.Threading;
    using System.Windows;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// All state is static and shared by the public entry points and the asynchronous web
    /// callbacks, which may run on thread-pool or dispatcher threads.
    /// </summary>
    internal static class FileUploader
    {
        public const int MaxConcurrentUploads = 3;
        private const string UploadsListFileName = "UploadsList.dat";
        /// <summary>
        /// Isolated-storage folder that holds both the compressed images and their thumbnails;
        /// Finish creates it on demand.
        /// </summary>
        private const string UploadsFolder = "uploads";
        /// <summary>
        /// Host used as the Referer header, the cookie domain for the storage-selection cookie and
        /// the host of the link lookup request.
        /// </summary>
        public const string WebHost = "files.provider.example";
        public const string Referer = "files.provider.example";
        /// <summary>
        /// The single format argument is the upload size in bytes, inserted into the data
        /// parameter; SelectStorage and the retry in SelectStorageCallback both format it the same
        /// way.
        /// </summary>
        private const string SelectStorageUrl = "http://files.provider.example/cgi-bin/files/fajaxcall?ajax_call=1&func_name=cbChooseStorage&data=%5B%22{0}%22%5D";
        public static object Mutex = new object();
        /// <summary>
        /// Cookies keyed by sender login, needed only for Torvono accounts; kept in memory only,
        /// since Save writes just upList, so they are fetched again after a restart.
        /// </summary>
        private static Dictionary<string, string> Mpops = new Dictionary<string, string>();
        /// <summary>
        /// Taken only around removals in ClearForProfile.
        /// </summary>
        private static object thisLock = new object();
        /// <summary>
        /// Guards Load and Save so the list is not read and written to storage at the same time.
        /// </summary>
        private static object listLock = new object();
        /// <summary>
        /// Uploads that have a stored file and chunks; this is the list that Save persists and the
        /// queue logic scans.
        /// </summary>
        private static List<FileUpload> upList = new List<FileUpload>();
        /// <summary>
        /// Uploads created by Start whose file Finish has not yet stored; never persisted, but
        /// still searched by Find.
        /// </summary>
        private static List<FileUpload> upList2 = new List<FileUpload>();

        /// <summary>
        /// Built on every read from the app version and device properties and sent as the
        /// User-Agent of every request here.
        /// </summary>
        public static string Agent
        {
            get
            {
                string format = "WP7 {0} - {1}; V:{2}; M:{3}; FW:{4}; HW:{5};";
                object[] args = new object[6];
                args[0] = "Agent";
                args[1] = TELDERIA.Data.AppData.AppVersion;
                args[2] = Microsoft.Phone.Info.DeviceStatus.DeviceManufacturer;
                args[3] = Microsoft.Phone.Info.DeviceStatus.DeviceName;
                args[4] = Microsoft.Phone.Info.DeviceStatus.DeviceFirmwareVersion;
                args[5] = Microsoft.Phone.Info.DeviceStatus.DeviceHardwareVersion;
                return string.Format(format, args);
            }
        }

        /// <summary>
        /// True while any upload is selecting storage or sending chunks; SelectNextFile uses it to
        /// keep at most one upload active at a time.
        /// </summary>
        public static bool IsUploading
        {
            get
            {
                return upList.Any(u => u.State == FileUploadState.Uploading || u.State == FileUploadState.StorageSelect);
            }
        }

        public static event EventHandler<DataEventArgs<FileUpload>> ThumbCreated;

        /// <summary>
        /// Removes every persisted upload sent from the contact's profile to that contact,
        /// restricted to the account type implied by the contact's class, deletes their image and
        /// thumbnail files and saves the shortened list.
        /// </summary>
        public static void ClearForProfile(ContactBase profileContact)
        {
            FileUpload[] uploads;
            IEnumerable<FileUpload> query = upList.Where(a => a.ToContact == profileContact.Id && a.FromContact == profileContact.Profile.Login);
            if (profileContact as torvonoContact == null)
            {
                query = query.Where(a => a.AccountType == FileUploadAccountType.Wim);
            }
            else
            {
                query = query.Where(a => a.AccountType == FileUploadAccountType.Torvono);
            }

            // Materialised before the loop because removing from upList while enumerating the lazy
            // query would throw.
            uploads = query.ToArray();
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                foreach (FileUpload upload in uploads)
                {
                    lock (thisLock)
                    {
                        upList.Remove(upload);

                        // File deletion errors are swallowed so one locked or missing file does
                        // not stop the remaining removals.
                        try
                        {
                            if (store.FileExists(upload.Location))
                            {
                                store.DeleteFile(upload.Location);
                            }

                            if (store.FileExists(upload.ThumbLocation))
                            {
                                store.DeleteFile(upload.ThumbLocation);
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }

            Save();
        }

        /// <summary>
        /// Called after the list has been reloaded; the order matters, because uploads still in
        /// Uploading make IsUploading true, so the final SelectNextFile starts nothing new while
        /// one of them is being continued.
        /// </summary>
        public static void Resume()
        {
            var list = from upload in upList
                where upload.State == FileUploadState.StorageSelect || upload.State == FileUploadState.Uploaded || upload.State == FileUploadState.Uploading
                select upload;
            foreach (var upload in list)
            {
                Flurry.FileTransferResumed(upload);
                upload.Resumed = true;
            }

            TELDERIA.Server.FilesTeldeRia.FileUpload[] currentUploads = upList.Where(u => u.State == FileUploadState.Uploading).ToArray();
            foreach (var upload in currentUploads)
            {
                // Fully sent uploads are skipped here; only those with unsent chunks are
                // continued.
                if (!upload.Chunks.All(c => c.Sent))
                {
                    // остался один кусок - запрашиваем ссылки, иначе продолжаем заливку
                    if (upload.Chunks.Count(c => !c.Sent) == 1)
                    {
                        ParseLinks(upload);
                    }
                    else
                    {
                        TrySendRequest(upload);
                    }
                }
            }

            // Uploads caught mid storage selection are put back to Queued so SelectNextFile redoes
            // the selection from the beginning.
            var processingList = upList.Where(u => u.State == FileUploadState.StorageSelect || u.State == FileUploadState.Queued).ToArray();
            foreach (var upload in processingList)
            {
                upload.State = FileUploadState.Queued;
            }

            // Once each profile's login state is refreshed, links for uploads already finished but
            // not yet messaged are sent.
            foreach (var profile in TELDERIA.Data.AppData.Instance.Profiles)
            {
                RefreshLoginState(profile, SendPendingMessages);
            }

            SelectNextFile();
        }

        /// <summary>
        /// Отправить сообщения о залитых файлах профиля
        /// </summary>
        /// <param name="profile">профиль-отправитель</param>
        private static void SendPendingMessages(ProfileBase profile)
        {
            // Filters by account type and sender login so each profile only sends messages for its
            // own uploads.
            var accType = profile is TorvonoProfile ? FileUploadAccountType.Torvono : FileUploadAccountType.Wim;
            var uploads = upList.Where(u => u.State == FileUploadState.Uploaded && u.AccountType == accType && u.FromContact == profile.Login);
            foreach (var upload in uploads)
            {
                if (upload.State != FileUploadState.MessageSent)
                {
                    upload.TrySendMessage(SendLink);
                }
            }
        }

        /// <summary>
        /// Loading in the static constructor guarantees upList is populated before any member of
        /// the class is first used.
        /// </summary>
        static FileUploader()
        {
            Load();
        }

        /// <summary>
        /// Any failure while reading or casting the stored list, including a missing file, leaves
        /// an empty list instead of throwing.
        /// </summary>
        private static void Load()
        {
            lock (listLock)
            {
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    try
                    {
                        using (var dataReader = store.SerializedReader(UploadsListFileName, null))
                        {
                            upList = (List<FileUpload>)dataReader.Read();
                        }
                    }
                    catch (Exception)
                    {
                        upList = new List<FileUpload>();
                    }
                }
            }
        }

        /// <summary>
        /// Overwrites the whole stored list with the current upList contents; called after almost
        /// every state change.
        /// </summary>
        private static void Save()
        {
            lock (listLock)
            {
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    using (var writer = new AppDataWriter(store, UploadsListFileName))
                    {
                        writer.Write(upList);
                    }
                }
            }
        }

        /// <summary>
        /// Searches both the persisted list and the holding list, so uploads between Start and
        /// Finish are found too.
        /// </summary>
        public static FileUpload Find(int id)
        {
            return upList.Union(upList2).FirstOrDefault(a => a.ID == id);
        }

        /// <summary>
        /// Заливка по пути файла или его превьюшки в хранилище
        /// </summary>
        public static FileUpload Find(string location)
        {
            // Matches either the image path or the thumbnail path, so a lookup by thumbnail
            // returns its owning upload.
            return upList.Union(upList2).FirstOrDefault(a => a.Location == location || a.ThumbLocation == location);
        }

        /// <summary>
        /// Запросить мпоп-куку для аккаунта почты, если её ещё нет
        /// </summary>
        /// <param name="upload">файлик</param>
        /// <returns>true если заливка ждёт получения куки</returns>
        private static bool ObtainMpopIfMissing(FileUpload upload)
        {
            if (Mpops.ContainsKey(upload.FromContact))
            {
                return false;
            }

            // мпоп-кука нужна только для почты
            if (upload.AccountType != FileUploadAccountType.Torvono)
            {
                return false;
            }

            ProfileBase profile = upload.SenderProfile;
            if (profile == null)
            {
                upload.State = FileUploadState.Cancelled;
                return true;
            }

            // The provider logs in with the profile's stored credentials; the user state carries
            // the upload back to the handlers.
            MPopCookieProvider provider = new MPopCookieProvider(profile.Login, profile.Password);
            provider.CookieObtained += new EventHandler<ProviderCookieObtainedEventArgs>(popWebClient_CookieObtainedToSelectStorage);
            provider.CookieObtainingFailed += new EventHandler<ProviderCookieObtainingFailedEventArgs>(popWebClient_CookieObtainingFailed);
            provider.ObtainCookie(new ProviderUserState { Profile = profile as TorvonoProfile, Upload = upload });
            return true;
        }

        /// <summary>
        /// Обработчик ошибки получения мпоп-куки перед отправкой куска файла
        /// </summary>
        /// <param name="sender">Отправитель обработчику события</param>
        /// <param name="e">Аргументы события</param>
        private static void popWebClient_CookieObtainingFailed(object sender, ProviderCookieObtainingFailedEventArgs e)
        {
            // Handled on the UI dispatcher; it re-runs the cookie check, which starts another
            // cookie request while the cookie is still missing, and resumes sending only once the
            // check passes.
            System.Windows.Deployment.Current.Dispatcher.BeginInvoke(
                () =>
                {
                    ProviderUserState state = e.UserState as ProviderUserState;
                    if (!ObtainMpopIfMissing(state.Upload))
                    {
                        TrySendRequest(state.Upload);
                    }
                });
        }

        /// <summary>
        /// Подписать адрес заливки перед отправкой последнего куска
        /// </summary>
        /// <param name="upload">файлик</param>
        /// <param name="chunk">отправляемый кусок</param>
        /// <returns>true если отправка отложена до подписи адреса</returns>
        private static bool SignUrlIfRequired(FileUpload upload, FileUpload.Chunk chunk)
        {
            if (upload.AccountType == FileUploadAccountType.Wim && chunk == upload.Chunks.Last() && !upload.UploaderUrl.Contains("sig_sha256"))
            {
                RefreshLoginState(upload.SenderProfile, p =>
                {
                    SignUploaderUrl(upload);
                    TrySendRequest(upload);
                });
                return true;
            }

            return false;
        }

        #region Сетевые запросы к сервису

        /// <summary>
        /// Обработчик получения мпоп-куки перед выбором хранилища
        /// </summary>
        /// <param name="sender">Отправитель обработчику события</param>
        /// <param name="e">Аргументы события</param>
        private static void popWebClient_CookieObtainedToRefresh(object sender, ProviderCookieObtainedEventArgs e)
        {
            ProviderUserState userState = e.UserState as ProviderUserState;
            Mpops.Add(userState.Profile.Login, e.Cookie);

            SelectStorage(userState.Upload);
        }

        /// <summary>
        /// Обработчик получения мпоп-куки перед отправкой куска файла
        /// </summary>
        /// <param name="sender">Отправитель обработчику события</param>
        /// <param name="e">Аргументы события</param>
        private static void popWebClient_CookieObtainedToSelectStorage(object sender, ProviderCookieObtainedEventArgs e)
        {
            ProviderUserState state = e.UserState as ProviderUserState;
            Mpops.Add(state.Profile.Login, e.Cookie);

            TrySendRequest(state.Upload);
        }

        /// <summary>
        /// Отправляем очередной кусок файла на сервис
        /// </summary>
        /// <param name="upload"></param>
        private static void TrySendRequest(FileUpload upload)
        {
            // будем заливать с того участка, где мы остановились
            FileUpload.Chunk chunk = upload.Chunks.FirstOrDefault(c => !c.Sent);

            if (upload.State != FileUploadState.Uploading)
            {
                return;
            }

            if (chunk == null)
            {
                return;
            }

            if (ObtainMpopIfMissing(upload))
            {
                return;
            }

            if (SignUrlIfRequired(upload, chunk))
            {
                return;
            }

            var fileStream = upload.FileStream;
            var data = chunk.GetData(fileStream);

            // смещение куска в файле
            int position = 51200 * chunk.Number;

            HttpWebRequest request = WebRequest.CreateHttp(new Uri(upload.UploaderUrl));
            request.Method = "POST";
            request.CookieContainer = new CookieContainer();
            // The cookie is attached only for Torvono uploads whose sender already has one cached.
            if (upload.AccountType == FileUploadAccountType.Torvono && Mpops.ContainsKey(upload.FromContact))
            {
                request.CookieContainer.Add(new Uri("http://provider.example"), new System.Net.Cookie("Mpop", Mpops[upload.FromContact], "/", "provider.example"));
            }

            // весь этот унылый ад - полное повторение формы загрузки файла
            request.UserAgent = Agent;

            request.Headers = new WebHeaderCollection();
            request.Headers["Referer"] = WebHost;
            // The friendly name is percent-escaped so spaces or non-ASCII characters do not break
            // the header value.
            request.Headers["Content-Disposition"] = string.Format("attachment; filename=\"{0}\"", Uri.EscapeDataString(upload.FriendlyName));
            request.ContentType = "application/octet-stream";
            request.Headers["X-Content-Range"] = string.Format(
                "bytes {0}-{1}/{2}",
                position,
                position + data.Length - 1,
                upload.Size);
            // The upload ID is the session key that ties all chunks together and that ParseLinks
            // sends again to fetch the links.
            request.Headers["Session-ID"] = upload.ID.ToString();

            var state = new RequestUserState
            {
                Request = request,
                Upload = upload,
                Chunk = chunk,
                Data = data
            };
            // The state object travels through RequestCallback and ResponseCallback; the chunk is
            // marked sent only when the response confirms it.
            state.AsyncResult = request.BeginGetRequestStream(RequestCallback, state);
        }

        /// <summary>
        /// Обработчик получения потока запроса: пишем в него кусок файла
        /// </summary>
        /// <param name="ar"></param>
        private static void RequestCallback(object ar)
        {
            RequestUserState requestState = (ar as IAsyncResult).AsyncState as RequestUserState;
            if (requestState.Upload.State != FileUploadState.Uploading)
            {
                return;
            }

            HttpWebRequest request = requestState.Request;
            Stream stream;
            try
            {
                stream = request.EndGetRequestStream(ar as IAsyncResult);
            }
            catch (WebException ex)
            {
                UploadFailed(requestState.Upload, ex);
                return;
            }
            // Disposing the stream completes the request body before the response is requested.
            using (stream)
            {
                // вот тут мы отправляем данные
                stream.Write(requestState.Data, 0, requestState.Data.Length);
                stream.Flush();
            }

            // асинхронно получаем ответ
            requestState.AsyncResult = request.BeginGetResponse(new AsyncCallback(ResponseCallback), requestState);
        }

        /// <summary>
        /// Обработчик ответа сервиса на отправку куска файла
        /// </summary>
        /// <param name="ar"></param>
        private static void ResponseCallback(object ar)
        {
            RequestUserState requestState = (ar as IAsyncResult).AsyncState as RequestUserState;
            if (requestState.Upload.State != FileUploadState.Uploading)
            {
                return;
            }

            try
            {
                var response = (HttpWebResponse)requestState.Request.EndGetResponse(ar as IAsyncResult);
                switch (response.StatusCode)
                {
                    // кусок принят
                    case HttpStatusCode.Created:
                        requestState.Chunk.Sent = true;
                        // The last chunk is detected by its number, e.g. chunk 3 of 4 chunks; the
                        // link request then finishes the upload and saves.
                        if (requestState.Chunk.Number == requestState.Upload.Chunks.Count - 1)
                        {
                            // последний кусок - запрашиваем ссылки на файл
                            ParseLinks(requestState.Upload);
                            return;
                        }

                        NotifyProgress(requestState.Upload);
                        Save();
                        // Queued on the thread pool so the next chunk starts from a fresh call
                        // instead of inside this callback.
                        ThreadPool.QueueUserWorkItem(x => TrySendRequest(requestState.Upload));
                        break;
                    // сервак сообщил нам что он закончил получать файл
                    case HttpStatusCode.OK:
                        using (var reader = new StreamReader(response.GetResponseStream()))
                        {
                            string result = reader.ReadToEnd();
                            // A 200 reply carries an ampersand-separated key=value body holding
                            // the link codes.
                            if (ParseResponse(requestState.Upload, result))
                            {
                                UploadFinished(requestState.Upload);
                            }
                            else
                            {
                                UploadFailed(requestState.Upload, new ArgumentException("response"));
                            }
                        }

                        Save();
                        break;
                    default:
                        UploadFailed(requestState.Upload, new Exception(string.Format("{0} - {1}", response.StatusCode, response.StatusDescription)));
                        Save();
                        break;
                }
            }
            catch (WebException ex)
            {
                // A cancelled request is retried for the same chunk while the upload is still
                // Uploading; every other web error fails the upload.
                if (ex.Status == WebExceptionStatus.RequestCanceled)
                {
                    if (requestState.Upload.State == FileUploadState.Uploading)
                    {
                        // повторяем отправку куска
                        TrySendRequest(requestState.Upload);
                    }
                }
                else
                {
                    UploadFailed(requestState.Upload, ex);
                }
            }
        }

        /// <summary>
        /// Запросить ссылки на залитый файл
        /// </summary>
        /// <param name="upload"></param>
        private static void ParseLinks(FileUpload upload)
        {
            WebClient wc = new WebClient();
            wc.Headers["User-Agent"] = Agent;
            wc.Headers["Session-ID"] = upload.ID.ToString();
            wc.DownloadStringCompleted += ParseLinksCallback;
            wc.DownloadStringAsync(new Uri(string.Format("http://{0}/cgi-bin/files/fsessionid", WebHost)), upload);
        }

        /// <summary>
        /// Обработчик получения ссылок на файл
        /// </summary>
        /// <param name="sender">Отправитель обработчику события</param>
        /// <param name="e">Аргументы события</param>
        private static void ParseLinksCallback(object sender, DownloadStringCompletedEventArgs e)
        {
            FileUpload upload = e.UserState as FileUpload;
            try
            {
                string result = e.Result.Replace("{", String.Empty).Replace("}", String.Empty).Replace("\"", String.Empty);
                var data = result.Split(',').Select(x => x.Split(':'));
                upload.LinkID = data.Where(x => x[0] == "linkcode").Select(x => x[1]).First();
                upload.ULinkID = data.Where(x => x[0] == "ulinkcode").Select(x => x[1]).First();
                NotifyProgress(upload);
                UploadFinished(upload);
                Save();
            }
            catch
            {
                // не удалось получить ссылки - заливаем файл заново
                SelectStorage(upload);
                upload.CreateChunks();
                Save();
                TrySendRequest(upload);
            }
        }

        /// <summary>
        /// Разобрать ответ сервера
        /// </summary>
        /// <param name="upload">файлик</param>
        /// <param name="response">ответ сервера</param>
        /// <returns>true если всё разобрано успешно</returns>
        private static bool ParseResponse(FileUpload upload, string response)
        {
            string[] args = response.Split('&');
            var dict = args.Select(
                    s =>
                    {
                        // A pair without an equals sign has no second element, so indexing it
                        // throws out of this lambda when the query is enumerated.
                        var keyValue = s.Split('=');
                        return new { Key = keyValue[0], Value = keyValue[1] };
                    });
            var link = dict.FirstOrDefault(x => x.Key == "linkcode");
            upload.LinkID = link == null ? null : link.Value;
            var ulink = dict.FirstOrDefault(x => x.Key == "ulinkcode");
            upload.ULinkID = ulink == null ? null : ulink.Value;

            if (string.IsNullOrEmpty(upload.ULinkID))
            {
                UploadFailed(upload, new ArgumentNullException("ULinkID"));
                return false;
            }

            return true;
        }

        #endregion Сетевые запросы к сервису

        #region Публичные методы

        /// <summary>
        /// Начать заливку файла
        /// </summary>
        /// <param name="name">имя файла для заливки</param>
        /// <param name="to">имя контакта-получателя</param>
        /// <param name="from">имя контакта-отправителя</param>
        /// <param name="size">количество байт для заливки</param>
        /// <returns></returns>
        public static FileUpload Start(string name, string to, string from, long size, ProfileBase profile)
        {
            FileUpload upload = new FileUpload
            {
                ToContact = to,
                FriendlyName = name,
                FromContact = from,
                Size = size,
                ID = Guid.NewGuid().GetHashCode() ^ new Random().Next(),
                UploadStarted = DateTime.Now,
                State = FileUploadState.Queued
            };

            if (profile is TorvonoProfile)
            {
                upload.AccountType = FileUploadAccountType.Torvono;
            }
            else if (profile is WimProfile)
            {
                upload.AccountType = FileUploadAccountType.Wim;
            }

            // не создаем чанки, пока файл не сохранён (это делает Finish)
            upList2.Add(upload);
            return upload;
        }

        /// <summary>
        /// Сохранить файл и поставить его в очередь заливки
        /// </summary>
        /// <param name="upload">файлик</param>
        /// <param name="fileStream">файлик</param>
        public static void Finish(FileUpload upload, Stream fileStream)
        {
            Guid storageId = Guid.NewGuid();
            // вот таким образом файл будет лежать в хранилище
            string extension = Path.GetExtension(upload.FriendlyName);
            upload.Location = string.Format("{0}/{1}{2}", UploadsFolder, storageId, extension);
            // и не забывай про превьюшочку
            upload.ThumbLocation = string.Format("{0}/{1}-thumb{2}", UploadsFolder, storageId, extension);
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.DirectoryExists(UploadsFolder))
                {
                    store.CreateDirectory(UploadsFolder);
                }

                // Size is replaced by the value CompressImage returns, so chunk ranges and the
                // storage request use that number rather than the size given to Start.
                upload.Size = ImageProcessor.CompressImage(fileStream, upload.Location, store);
                using (var file = store.CreateFile(upload.ThumbLocation))
                {
                    var bitmap = new BitmapImage { CreateOptions = BitmapCreateOptions.None };
                    // Rewound so the thumbnail is decoded from the start regardless of where
                    // compression left the stream position.
                    fileStream.Seek(0, SeekOrigin.Begin);
                    bitmap.SetSource(fileStream);
                    ImageProcessor.CreateThumb(bitmap, file);
                    file.Close();
                }
            }

            upload.RaiseThumbCreated();
            // Chunks are created only now, after Size has its final value.
            upload.CreateChunks();

            if (upList2.Contains(upload))
            {
                upList2.Remove(upload);
            }

            // Moved from the holding list to the persisted list before saving, so the upload
            // survives a restart from here on.
            upList.Add(upload);
            Save();

            if (ThumbCreated != null)
            {
                ThumbCreated(typeof(FileUploader), new DataEventArgs<FileUpload>(upload));
            }

            // Starts this upload straight away only if nothing else is active; otherwise it waits
            // in the queue.
            SelectNextFile();
        }

        /// <summary>
        /// Выбрать следующий файл к заливке
        /// </summary>
        private static void SelectNextFile()
        {
            if (IsUploading)
            {
                return;
            }

            // пытаемся найти хоть один файл в очереди
            TELDERIA.Server.FilesTeldeRia.FileUpload upload = upList.FirstOrDefault(u => u.State == FileUploadState.Queued);
            if (upload == null)
            {
                return;
            }

            SelectStorage(upload);
        }

        /// <summary>
        /// Отмена заливки
        /// </summary>
        /// <param name="upload">файлик</param>
        public static void Cancel(FileUpload upload)
        {
            UploadCancelled(upload);
        }

        /// <summary>
        /// Отметить, что сообщение с ссылкой отправлено
        /// <param name="upload">отправляемый файл</param>
        /// </summary>
        public static void SendLink(FileUpload upload)
        {
            if (upload.State == FileUploadState.Cancelled || upload.State == FileUploadState.Failed)
            {
                return;
            }

            ChangeState(upload, FileUploadState.MessageSent);
            upload.RaiseMessageSent();
            Flurry.FileTransferUploadSucceded(upload);
        }

        #endregion Публичные методы

        #region Сообщение о появлющихся за жизнь приложения событиях (внутреннее внутренне)

        /// <summary>
        /// Puts a failed or cancelled upload back into the queue with rebuilt chunks, so sending
        /// starts again from the first chunk.
        /// </summary>
        internal static void Retry(FileUpload upload)
        {
            ChangeState(upload, FileUploadState.Queued);
            upload.CreateChunks();

            FileUploader.SelectNextFile();
        }

        #endregion

        #region Сообщение о появлющихся за жизнь приложения событиях

        /// <summary>
        /// Пользователь отменил закачку
        /// </summary>
        /// <param name="upload"></param>
        private static void UploadCancelled(FileUpload upload)
        {
            ChangeState(upload, FileUploadState.Cancelled);
            upload.RaiseCancelled();
            upload.UploadCompleted = DateTime.Now;
        }

        /// <summary>
        /// Отдельный файл завершил закачку
        /// </summary>
        /// <param name="upload"></param>
        private static void UploadFinished(FileUpload upload)
        {
            if (upload.State == FileUploadState.Cancelled || upload.State == FileUploadState.MessageSent)
            {
                return;
            }

            NotifyProgress(upload);
            ChangeState(upload, FileUploadState.Uploaded);
            upload.RaiseFileSent();
            upload.UploadCompleted = DateTime.Now;

            if (upload.State != FileUploadState.MessageSent)
            {
                upload.TrySendMessage(SendLink);
            }
            else
            {
                RefreshLoginState(upload.SenderProfile, SendPendingMessages);
            }

            SelectNextFile();
        }

        /// <summary>
        /// Ошибка заливки 
        /// </summary>
        /// <param name="upload"></param>
        private static void UploadFailed(FileUpload upload, Exception ex)
        {
            ChangeState(upload, FileUploadState.Failed);
            upload.RaiseFailed(ex);
            upload.UploadCompleted = DateTime.Now;
            SelectNextFile();
        }

        /// <summary>
        /// Проинформировать о прогрессе заливки
        /// </summary>
        /// <param name="upload"></param>
        private static void NotifyProgress(FileUpload upload)
        {
            upload.RaiseProgressChanged();
        }

        #endregion

        #region Методы по которым все должно быть понятно из сигнатур

        /// <summary>
        /// Sets StorageSelect directly, which makes IsUploading true, and for a Torvono sender
        /// without a cached cookie first fetches one; GetMpop's handlers call this method again
        /// afterwards.
        /// </summary>
        private static void SelectStorage(FileUpload upload)
        {
            upload.State = FileUploadState.StorageSelect;

            // для почты сначала нужна мпоп-кука
            if (!Mpops.ContainsKey(upload.FromContact) && upload.AccountType == FileUploadAccountType.Torvono)
            {
                GetMpop(upload);
                return;
            }

            // запрашиваем сайт выбора хранилища и получаем ответ от него
            WebClient wc = new WebClient();
            wc.Headers["User-Agent"] = Agent;
            wc.DownloadStringCompleted += SelectStorageCallback;
            Uri url = new Uri(String.Format(FileUploader.SelectStorageUrl, upload.Size), UriKind.RelativeOrAbsolute);
            wc.DownloadStringAsync(url, new StorageUserState { WebClient = wc, Upload = upload });
        }

        /// <summary>
        /// Выбор хранилища
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void SelectStorageCallback(object sender, DownloadStringCompletedEventArgs e)
        {
            StorageUserState userState = e.UserState as StorageUserState;

            // A result arriving after cancellation or failure is dropped so it cannot restart the
            // upload.
            if (userState.Upload.State == FileUploadState.Cancelled || userState.Upload.State == FileUploadState.Failed)
            {
                return;
            }

            Exception ex = e.Error;
            if (ex != null)
            {
                // Assumes the innermost exception is a WebException; a cancelled request is
                // reissued on the same client with the same user state.
                WebException excep = (WebException)e.Error.GetBaseException();
                if (excep.Status == WebExceptionStatus.RequestCanceled)
                {
                    userState.WebClient.DownloadStringAsync(
                        new Uri(string.Format(FileUploader.SelectStorageUrl, userState.Upload.Size), UriKind.RelativeOrAbsolute),
                        userState);
                }
                else
                {
                    UploadFailed(userState.Upload, e.Error);
                }

                return;
            }

            string cookieStr = userState.WebClient.ResponseHeaders["Set-Cookie"];
            string[] cookStr = cookieStr.Split(';')[0].Split('=');
            Cookie flmsUrCookie = new Cookie(cookStr[0], cookStr[1], "/", WebHost);
            userState.Upload.FlmsrurCookie = flmsUrCookie;

            string host = string.Empty;
            string src = string.Empty;
            string[] cruft = new string[] { "\"", "{", "}", "[", "]" };
            string ans = e.Result;
            foreach (string bad in cruft)
            {
                ans = ans.Replace(bad, string.Empty);
            }

            var attrs = ans.Split(
                new char[] { ',' },
                StringSplitOptions.RemoveEmptyEntries);
            foreach (var attr in attrs)
            {
                if (attr.StartsWith("url"))
                {
                    // Only the text after the first colon is taken, so a value that itself
                    // contains colons stays whole.
                    src = attr.Substring(attr.IndexOf(':') + 1);
                }

                if (attr.StartsWith("host"))
                {
                    host = attr.Substring(attr.IndexOf(':') + 1);
                }
            }

            userState.Upload.UploaderUrl = host + src +
                "?upload=1&swf=1&sourcehost=agent.provider.example&upmode=contextflash&fuid=" +
                Convert.ToString(Environment.TickCount, 16);
            // Checked again because the upload may have been cancelled while the reply was being
            // parsed.
            if (userState.Upload.State == FileUploadState.Cancelled)
            {
                return;
            }

            // Entering Uploading also saves the list and creates chunks if they are missing,
            // before the first chunk is sent.
            ChangeState(userState.Upload, FileUploadState.Uploading);
            NotifyProgress(userState.Upload);
            Save();
            TrySendRequest(userState.Upload);
        }

        /// <summary>
        /// Обновить состояние логина профиля
        /// </summary>
        /// <param name="profile">профиль</param>
        /// <param name="callback">вызывается после обновления</param>
        private static void RefreshLoginState(ProfileBase profile, Action<ProfileBase> callback)
        {
            new ContactBaseWaitStatusChange(profile).StatusChanged(callback);
        }

        /// <summary>
        /// Fails the upload when the sender profile is not a Torvono profile; otherwise requests a
        /// cookie whose success and failure handlers both return to SelectStorage.
        /// </summary>
        private static void GetMpop(FileUpload upload)
        {
            TorvonoProfile profile = upload.SenderProfile as TorvonoProfile;
            if (profile == null)
            {
                UploadFailed(upload, new NullReferenceException("profile"));
                return;
            }

            MPopCookieProvider provider = new MPopCookieProvider(profile.Login, profile.Password);
            provider.CookieObtained += new EventHandler<ProviderCookieObtainedEventArgs>(popWebClient_CookieObtainedToRefresh);
            provider.CookieObtainingFailed += new EventHandler<ProviderCookieObtainingFailedEventArgs>(popWebClient_CookieObtainingFailedToRefresh);
            provider.ObtainCookie(new ProviderUserState { Profile = profile, Upload = upload });
        }

        /// <summary>
        /// Обработчик ошибки получения мпоп-куки перед выбором хранилища
        /// </summary>
        /// <param name="sender">Отправитель обработчику события</param>
        /// <param name="e">Аргументы события</param>  
        private static void popWebClient_CookieObtainingFailedToRefresh(object sender, ProviderCookieObtainingFailedEventArgs e)
        {
            // Marshalled to the UI dispatcher; SelectStorage sees the cookie still missing and so
            // requests it again.
            System.Windows.Deployment.Current.Dispatcher.BeginInvoke(
                () => SelectStorage((e.UserState as ProviderUserState).Upload));
        }

        /// <summary>
        /// Подписать адрес заливки данными сессии профиля
        /// </summary>
        /// <param name="upload">файлик</param>
        private static void SignUploaderUrl(FileUpload upload)
        {
            WimProfile profile = TELDERIA.Data.AppData.Instance.Profiles
                .Where(p => p is WimProfile && p.Login == upload.FromContact)
                .FirstOrDefault() as WimProfile;
            if (profile == null)
            {
                return;
            }

            // Phone-registered profiles use their stored session key; others derive it from the
            // password and the login session secret.
            string sessionKey = profile.PhoneRegistrationContext == null
                ? WimProfile.ComputeSignature(profile.Password, profile.LoginState.data.sessionSecret)
                : profile.PhoneRegistrationContext.SessionKey;
            string token = profile.LoginState.data.token.a;
            string timestamp = (UnixDateConverter.ToUnixTime(DateTime.Now) - profile.DateTimeDelta).ToString();
            upload.UploaderUrl += string.Format("&a={0}&k={1}&ts={2}", Uri.EscapeDataString(token), WimProfile.ClientKey, timestamp);

            string[] parts = upload.UploaderUrl.Split('?');
            string query = parts[1];
            query = string.Join("&", query.Split('&').OrderBy(s => s.Split('=')[0]));
            string signature = string.Format("POST&{0}&{1}", Uri.EscapeDataString(parts[0]), Uri.EscapeDataString(query));
            signature = WimProfile.ComputeSignature(sessionKey, signature);
            upload.UploaderUrl = string.Format("{0}?{1}&sig_sha256={2}", parts[0], query, Uri.EscapeDataString(signature));
        }

        /// <summary>
        /// Устанавливаем состояние закачки для файла
        /// </summary>
        /// <param name="upload">файлик</param>
        /// <param name="state">состояние</param>
        private static void ChangeState(FileUpload upload, FileUploadState state)
        {
            // после отправки сообщения состояние больше не меняем
            if (upload.State == FileUploadState.MessageSent && state != FileUploadState.MessageSent)
            {
                return;
            }

            upload.State = state;
            // Guarantees chunks exist for uploads loaded without them before any state that may
            // send data.
            if (upload.Chunks == null)
            {
                upload.CreateChunks();
            }

            Save();
        }

        #endregion

        /// <summary>
        /// Carries the profile and upload through the cookie provider to its success and failure
        /// handlers.
        /// </summary>
        private class ProviderUserState
        {
            public TorvonoProfile Profile;
            public FileUpload Upload;
        }

        /// <summary>
        /// Per-chunk context shared by TrySendRequest, RequestCallback and ResponseCallback; Data
        /// holds the exact bytes described by the range header.
        /// </summary>
        private class RequestUserState
        {
            public HttpWebRequest Request;
            public FileUpload Upload;
            public FileUpload.Chunk Chunk;
            public IAsyncResult AsyncResult;
            public byte[] Data;
        }

        /// <summary>
        /// Keeps the WebClient so a cancelled storage-selection request can be reissued on the same
        /// client and its Set-Cookie header read.
        /// </summary>
        private class StorageUserState
        {
            public WebClient WebClient;
            public FileUpload Upload;
        }
    }
}
