/*
 * Builds the isolated-storage paths for each profile's contact list and each contact's history,
 * under a folder named by profile type and escaped login, and moves older layouts into that
 * folder. UpdateFs makes two passes: it renames profiles/<escaped login> folders to the typed
 * name, then moves Contacts.dat from a root-level <escaped login> folder into the typed folder.
 * The history path helper also creates its folder, so callers can open the file at once.
 */
namespace TELDERIA.Data
{
    using TELDERIA.Server;
    using System;
    using System.IO;
    using System.IO.IsolatedStorage;
    using System.Linq;

    public class FileSystem
    {
        private static readonly string ProfilesFile;
        private static readonly string SettingsFile;
        private static readonly string StatisticsFile;
        private static readonly string OpenChatsFile;
        private static readonly string NotificationsFile;

        static FileSystem()
        {
            ProfilesFile = "Profiles.dat";
            SettingsFile = "Settings.dat";
            StatisticsFile = "Statistics.dat";
            OpenChatsFile = "OpenChats.dat";
            NotificationsFile = "Notifications.dat";
        }

        private static string GetProfileFolder(ProfileBase profile)
        {
            // For example, an TORVONO profile with login "a b" maps to "profiles/MRA-a%20b", and an
            // unknown profile type maps to "UNK".
            return string.Format("profiles/{0}-{1}", (!(profile is TELDERIA.Server.Torvono.TorvonoProfile)) ? (!(profile is TELDERIA.Server.Wim.WimProfile) ? "UNK" : "WIM") : "MRA", Uri.EscapeDataString(profile.Login));
        }

        public static string GetContactListFileName(TELDERIA.Server.ProfileBase profile)
        {
            return FileSystem.GetProfileFolder(profile) + "/Contacts.dat";
        }

        /// <summary>
        /// Returns the profile folder plus /history/&lt;escaped contact id&gt;.hist, creating the
        /// history folder first if it is missing. An id of "x/y" becomes "x%2Fy.hist", so the slash
        /// cannot open a subfolder.
        /// </summary>
        public static string GetHystoryFileName(TELDERIA.Server.ContactBase contact, IsolatedStorageFile storage)
        {
            TELDERIA.Server.ProfileBase hostProfile = contact.Profile;
            string contactPath = GetProfileFolder(hostProfile) + "/history";
            if (!storage.DirectoryExists(contactPath))
            {
                storage.CreateDirectory(contactPath);
            }
            string path = string.Format("{0}/{1}.hist", contactPath, Uri.EscapeDataString(contact.Id));
            return path;
        }

        public static void UpdateFs(IsolatedStorageFile storage)
        {
            try
            {
                string str;
                // Only the names of the folders under profiles are returned, not full paths, so
                // "profiles/" is put back in front before the move.
                string[] dirs = storage.GetDirectoryNames("profiles/*");
                string[] profileDirs = dirs;
                for (int index = 0; index < profileDirs.Length; index++)
                {
                    str = profileDirs[index];
                    string value = str;
                    // A folder matches a profile when its name equals the escaped login, ignoring
                    // case. An already typed folder such as "MRA-a%20b" does not match the login
                    // "a b" and is left alone.
                    TELDERIA.Server.ProfileBase profile = AppData.Instance.Profiles.FirstOrDefault<TELDERIA.Server.ProfileBase>((TELDERIA.Server.ProfileBase a) => string.Equals(Uri.EscapeDataString(a.Login), value, StringComparison.InvariantCultureIgnoreCase));
                    if (profile != null)
                    {
                        storage.MoveDirectory("profiles/" + value, FileSystem.GetProfileFolder(profile));
                    }
                }
            }
            catch
            {
            }
            try
            {
                string str2;
                // The same login match now runs against the folders at the storage root.
                string[] rootDirs = storage.GetDirectoryNames();
                for (int index = 0; index < rootDirs.Length; index++)
                {
                    str2 = rootDirs[index];
                    string path = str2;
                    TELDERIA.Server.ProfileBase profile2 = AppData.Instance.Profiles.FirstOrDefault<TELDERIA.Server.ProfileBase>((TELDERIA.Server.ProfileBase a) => string.Equals(Uri.EscapeDataString(a.Login), path, StringComparison.InvariantCultureIgnoreCase));
                    // A folder without Contacts.dat has nothing to move and is passed over, so it
                    // does not stop the folders after it.
                    if (profile2 != null && storage.FileExists(path + "/Contacts.dat"))
                    {
                        // This runs after the folder moves so the target profile folder may
                        // already exist; if it does not, it is created first.
                        if (!storage.DirectoryExists(FileSystem.GetProfileFolder(profile2)))
                        {
                            storage.CreateDirectory(FileSystem.GetProfileFolder(profile2));
                        }
                        storage.MoveFile(path + "/Contacts.dat", FileSystem.GetProfileFolder(profile2) + "/Contacts.dat");
                    }
                }
            }
            catch
            {
            }
            // Each pass stops at its first exception, which its empty catch swallows, and this
            // flag is set either way.
            AppData.Instance.Settings.FsUpdated = true;
        }
    }
}
