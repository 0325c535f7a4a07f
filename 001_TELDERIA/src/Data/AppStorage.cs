// Isolated-storage entry points of the data layer: start-up check of the store and the reader extension.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization;

namespace TELDERIA.Data
{
    internal static class AppStorage
    {
        /// <summary>
        /// Each data file holds one kind of object, written by AppDataWriter; the file's name says which
        /// IStorage reader reads it back.
        /// </summary>
        static readonly Dictionary<string, Func<IStorage, object>> Readers = new Dictionary<string, Func<IStorage, object>>
        {
            { "Settings.dat", s => s.ReadSettings() },
            { "Statistics.dat", s => s.ReadStatistics() },
            { "Profiles.dat", s => s.ReadProfiles() },
            { "OpenChats.dat", s => s.ReadStringList() },
            { "Notifications.dat", s => s.ReadMessages() },
            { "Contacts.dat", s => s.ReadGroups() },
            { "table.xml", s => s.ReadTorvonoGroups() },
            { "PushKnownUrls.dat", s => s.ReadRemappableUris() },
            { "UploadsList.dat", s => s.ReadUploads() },
        };

        /// <summary>
        /// Settles saves that were cut short before anything is read: AppDataWriter writes "file.new" and
        /// then swaps it in, so a ".new" next to its file is a half-written copy and is dropped, and a
        /// ".new" alone is the last save and takes the file's place.
        /// </summary>
        public static void Initialize()
        {
            using (var storage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                foreach (var name in storage.GetFileNames("*.new"))
                {
                    var file = name.Substring(0, name.Length - 4);
                    if (storage.FileExists(file))
                        storage.DeleteFile(name);
                    else
                        storage.MoveFile(name, file);
                }
            }
        }

        /// <summary>
        /// Opens a data file in whatever format it was saved (see Storage.CreateExtBinaryReader); the
        /// serializer is used only for the XML format.
        /// </summary>
        public static Reader SerializedReader(this IsolatedStorageFile storage, string file, DataContractSerializer serializer)
        {
            var read = Readers[Path.GetFileName(file)];
            return new Reader(Storage.CreateExtBinaryReader(storage, file, serializer), read);
        }

        internal sealed class Reader : IDisposable
        {
            readonly IStorage storage;
            readonly Func<IStorage, object> read;

            internal Reader(IStorage storage, Func<IStorage, object> read)
            {
                this.storage = storage;
                this.read = read;
            }

            public object Read()
            {
                return read(storage);
            }

            public void Dispose()
            {
                storage.Dispose();
            }
        }
    }
}
