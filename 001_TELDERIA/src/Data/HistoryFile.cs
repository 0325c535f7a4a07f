// Message history of a contact, kept in its profiles/{profile}/history/{contactId}.hist file.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text;
using TELDERIA.Server;

namespace TELDERIA.Data
{
    /// <summary>
    /// The file is written by AppDataWriter: its version byte, the message count, then for each message
    /// the flags, the time (DateTime.ToBinary) and the text.
    /// </summary>
    internal static class HistoryFile
    {
        /// <summary>
        /// Replaces the contact's history file with the messages of its History, oldest first.
        /// Nothing is written while the SaveHistory setting is off.
        /// </summary>
        public static void Save(ContactBase contact)
        {
            var settings = AppData.Instance.Settings;
            if (settings != null && !settings.SaveHistory)
                return;
            var list = contact.History.SelectMany(g => g).ToList();
            using (var storage = IsolatedStorageFile.GetUserStoreForApplication())
            using (var writer = new AppDataWriter(storage, FileSystem.GetHystoryFileName(contact, storage)))
            {
                writer.Write(list.Count);
                foreach (var im in list)
                {
                    writer.Write((int)im.Flags);
                    writer.Write(im.DateTime.ToBinary());
                    writer.Write(im.Text);
                }
            }
        }

        /// <summary>
        /// Adds the saved messages to the contact's History in saved order; nothing when there is no
        /// file. Incoming messages come from the contact, the others from its profile. A file that
        /// can't be read throws HistoryCorruptedException and adds nothing.
        /// </summary>
        public static void Load(ContactBase contact)
        {
            var messages = new List<InstantMessage>();
            using (var storage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                var file = FileSystem.GetHystoryFileName(contact, storage);
                // A save cut short between AppDataWriter's delete and move leaves only the ".new" copy.
                if (!storage.FileExists(file) && storage.FileExists(file + ".new"))
                    storage.MoveFile(file + ".new", file);
                if (!storage.FileExists(file))
                    return;
                using (var reader = new BinaryReader(storage.OpenFile(file, FileMode.Open, FileAccess.Read), Encoding.UTF8))
                {
                    try
                    {
                        if (reader.ReadByte() != AppDataWriter.VERSION)
                            throw new HistoryCorruptedException();
                        int count = reader.ReadInt32();
                        if (count < 0)
                            throw new HistoryCorruptedException();
                        while (messages.Count < count)
                        {
                            var flags = (InstantMessageFlags)reader.ReadInt32();
                            var time = DateTime.FromBinary(reader.ReadInt64());
                            var text = reader.ReadBoolean() ? reader.ReadString() : null;
                            IContactCommonInfo sender = (flags & InstantMessageFlags.Incoming) == InstantMessageFlags.Incoming
                                ? (IContactCommonInfo)contact : contact.Profile as IContactCommonInfo;
                            messages.Add(new InstantMessage(contact, sender, time, text, flags) { Index = (uint)messages.Count });
                        }
                    }
                    catch (HistoryCorruptedException)
                    {
                        throw;
                    }
                    catch (Exception)
                    {
                        throw new HistoryCorruptedException();
                    }
                }
            }
            foreach (var im in messages)
                contact.History.Add(im);
        }
    }
}
