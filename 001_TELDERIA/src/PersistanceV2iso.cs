/*
 * Reads saved app data back from a single stream with a DataContractSerializer supplied by the
 * caller. Each Get method deserializes the object at the stream's current position and casts it to
 * the type it returns, so the caller must call the method that matches what the stream holds. Most
 * readers fall back to a new empty object when reading or casting throws.
 * GetPreferedStreamsQuality returns null instead, and GetTransferDownloadInfo returns null without
 * reading. Dispose closes the stream.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Runtime.Serialization;
using TELDERIA.Server.FilesTeldeRia;

namespace TELDERIA
{
    partial class PersistanceV2iso:IDisposable, Data.IStorage
    {
        DataContractSerializer serializer;
        Stream stream;
        /// <summary>
        /// Neither argument is checked or repositioned, so reading starts wherever the given stream
        /// currently stands.
        /// </summary>
        public PersistanceV2iso(Stream s, DataContractSerializer d)
        {
            serializer = d;
            stream = s;
        }

        #region IPersists Members

        public Data.AppSettings GetSettings()
        {
            try
            {
                var settings = (Data.AppSettings)serializer.ReadObject(stream);
                // The stored identifier is raised by 300 on every successful load: a stored 5
                // comes back as 305. The fallback settings in the catch are not adjusted.
                settings.UniqueIdentifier += 300;
                return settings;
            }
            catch { return new Data.AppSettings(); }
        }

        public Data.AppStatistics GetStatistics()
        {
            try
            {
                var stat = (Data.AppStatistics)serializer.ReadObject(stream);
                
                return stat;
            }
            catch { return new Data.AppStatistics(); }
        }

        public Server.ProfilesCollection GetProfiles()
        {
            try
            {
                var obj = (Server.ProfilesCollection)serializer.ReadObject(stream);

                return obj;
            }
            catch { return new Server.ProfilesCollection(); }
        }

        public List<string> GetSearchHistory()
        {
            try
            {
                var obj = (List<string>)serializer.ReadObject(stream);
                return obj;
            }
            catch { return new List<string>(); }

        }

        #endregion



        #region IPersists Members

        public UI.Notification[] GetNotifications()
        {
            try
            {
                // The notifications are stored as a List and handed out as an array. Failure gives
                // an empty array, not null.
                var obj = (List<TELDERIA.UI.Notification>)serializer.ReadObject(stream);
                return obj.ToArray();
            }
            catch { return new TELDERIA.UI.Notification[0]; }
        }

        #endregion

        #region IPersists Members

        public Server.GroupsCollection GetGroups()
        {
            try
            {
                return (Server.GroupsCollection)serializer.ReadObject(stream);
            }
            catch { return new Server.GroupsCollection(); }
        }

        public System.Collections.ObjectModel.ObservableCollection<Uri> GetTilesIconsHistory()
        {
            try
            {
                return (System.Collections.ObjectModel.ObservableCollection<Uri>)serializer.ReadObject(stream);
            }
            catch { return new System.Collections.ObjectModel.ObservableCollection<Uri>(); }
        }

        public Dictionary<int, string> GetPreferedStreamsQuality()
        {
            try
            {
                // Unlike the other readers, failure yields null, so callers must check for it
                // before using the dictionary.
                return (Dictionary<int, string>)serializer.ReadObject(stream);
            }
            catch { return null; }
        }

        public Dictionary<int, TELDERIA.Server.VideoTeldeRia.VideoBase.VideoInProjectExtInfo> GetTransferDownloadInfo()
        {
            return null;
        }

        #endregion

        public void Dispose()
        {
            // Closing here releases the stream passed to the constructor, so no reader may run
            // after disposal.
            stream.Close();
        }
    }
}
