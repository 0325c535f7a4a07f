// The reader interface of the data files, and the version-1 and XML readers joined to it.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using TELDERIA.Server.FilesTeldeRia;

namespace TELDERIA.Data
{
    /// <summary>
    /// What Storage.CreateExtBinaryReader hands back, whatever the file's format: Storage (version 2),
    /// StateReader (version 1) or PersistanceV2iso (XML).
    /// </summary>
    internal interface IStorage : IDisposable
    {
        /// <summary>
        /// Each reader returns one kind of object, and AppStorage.Readers picks the one to call
        /// from the data file's name; for example, Settings.dat calls ReadSettings.
        /// </summary>
        AppSettings ReadSettings();
        AppStatistics ReadStatistics();
        Server.ProfilesCollection ReadProfiles();
        /// <summary>
        /// Called for OpenChats.dat. Notifications.dat uses ReadMessages, PushKnownUrls.dat uses
        /// ReadRemappableUris and table.xml uses ReadTorvonoGroups.
        /// </summary>
        List<string> ReadStringList();
        UI.Notification[] ReadMessages();
        Server.GroupsCollection ReadGroups();
        ObservableCollection<Uri> ReadRemappableUris();
        Dictionary<int, string> ReadTorvonoGroups();
        List<FileUpload> ReadUploads();
    }
}

namespace TELDERIA
{
    partial class PersistanceV2iso
    {
        Data.AppSettings Data.IStorage.ReadSettings() { return GetSettings(); }
        Data.AppStatistics Data.IStorage.ReadStatistics() { return GetStatistics(); }
        Server.ProfilesCollection Data.IStorage.ReadProfiles() { return GetProfiles(); }
        /// <summary>
        /// The XML reader answers the string-list read with its GetSearchHistory list. Its other
        /// reads forward one by one to its Get methods.
        /// </summary>
        List<string> Data.IStorage.ReadStringList() { return GetSearchHistory(); }
        UI.Notification[] Data.IStorage.ReadMessages() { return GetNotifications(); }
        Server.GroupsCollection Data.IStorage.ReadGroups() { return GetGroups(); }
        ObservableCollection<Uri> Data.IStorage.ReadRemappableUris() { return GetTilesIconsHistory(); }
        Dictionary<int, string> Data.IStorage.ReadTorvonoGroups() { return GetPreferedStreamsQuality(); }

        /// <summary>
        /// Unlike the other XML reads, this one swallows failures: any exception while
        /// deserializing gives an empty list, so a bad uploads file loads as no uploads.
        /// </summary>
        List<FileUpload> Data.IStorage.ReadUploads()
        {
            try
            {
                // Reads the remaining stream as one object through the class's serializer. A root
                // of another type throws on the cast and lands in the catch.
                return (List<FileUpload>)serializer.ReadObject(stream);
            }
            catch { return new List<FileUpload>(); }
        }
    }
}

internal interface ix
{
}

partial class StateReader : TELDERIA.Data.IStorage
{
    /// <summary>
    /// The version-1 reader answers each IStorage read by forwarding it to one of its own read
    /// methods, one per kind of data.
    /// </summary>
    TELDERIA.Data.AppSettings TELDERIA.Data.IStorage.ReadSettings() { return __n17ee6ac16a512c9cb63df51d(); }
    TELDERIA.Data.AppStatistics TELDERIA.Data.IStorage.ReadStatistics() { return __n7251274eafa01bbf49e54d46(); }
    TELDERIA.Server.ProfilesCollection TELDERIA.Data.IStorage.ReadProfiles() { return __n689eb917eb0b146d1063f216(); }
    List<string> TELDERIA.Data.IStorage.ReadStringList() { return __nff8c0dca41cfb35f2bafe21d(); }
    TELDERIA.UI.Notification[] TELDERIA.Data.IStorage.ReadMessages() { return __n77e3f65c8beb6a0d577f0884(); }
    TELDERIA.Server.GroupsCollection TELDERIA.Data.IStorage.ReadGroups() { return __n0c9f7be7687e1dd140a43c90(); }
    ObservableCollection<Uri> TELDERIA.Data.IStorage.ReadRemappableUris() { return __ne2e31b1d987f9a3de785b7c9(); }
    Dictionary<int, string> TELDERIA.Data.IStorage.ReadTorvonoGroups() { return __n1f773efd55f4a7c6092e8291(); }
    List<FileUpload> TELDERIA.Data.IStorage.ReadUploads() { return __nb29a9fc739a4e8993db3a3bd(); }
}
