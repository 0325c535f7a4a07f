/*
 * Checks that AppData writes settings, profiles with their contact lists, and chat history to
 * isolated storage, and that each can be read back. SaveAppState takes AppDataElement flags that
 * say which parts to write, and ReadFile reads back the one object a named file holds. The tests
 * change AppData.Instance, which they share.
 */
using System;
using System.IO.IsolatedStorage;
using System.Linq;
using TELDERIA.Data;
using TELDERIA.Server;
using TELDERIA.Server.Wim;
using Xunit;

namespace Tests
{
    public class DataTest
    {
        /// <summary>
        /// Opens the application's user store and returns the first object that SerializedReader
        /// reads from the named file.
        /// </summary>
        static object ReadFile(string file)
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            using (var reader = store.SerializedReader(file, null))
                return reader.Read();
        }

        /// <summary>
        /// Builds an unsaved profile with a single group, Friends, holding the single contact Bob,
        /// who is also returned through out.
        /// </summary>
        static WimProfile ProfileWithAContact(string login, out WimContact contact)
        {
            var profile = new WimProfile { Login = login, Password = "secret" };
            var group = new WimGroup { Name = "Friends" };
            contact = new WimContact(profile) { Id = "bob@mail.test", DisplayName = "Bob" };
            group.Contacts.Add(contact);
            profile.Groups.Add(group);
            return profile;
        }

        [Fact]
        public void SettingsAreSavedAndReadBack()
        {
            AppData.Instance.Settings.SoundOn = false;
            AppData.Instance.Settings.Language = "de-DE";
            AppData.Instance.Settings.AllowAuthRequest = AppSettings.AuthRequestType.Nobody;
            AppData.Instance.Settings.AntispamQestion = "two and two?";
            AppData.SaveAppState(AppDataElement.Settings);

            var read = (AppSettings)ReadFile("Settings.dat");
            Assert.False(read.SoundOn);
            Assert.Equal("de-DE", read.Language);
            Assert.Equal(AppSettings.AuthRequestType.Nobody, read.AllowAuthRequest);
            Assert.Equal("two and two?", read.AntispamQestion);
        }

        [Fact]
        public void ProfileWithGroupsAndContactsIsWrittenAndReadBack()
        {
            WimContact contact;
            WimProfile profile = ProfileWithAContact("dora@mail.test", out contact);
            AppData.Instance.Profiles.Add(profile);
            try
            {
                // Combining the flags writes both the profiles file and this profile's contact
                // list file in one call.
                AppData.SaveAppState(AppDataElement.Profiles | AppDataElement.ContactList);

                var profiles = (ProfilesCollection)ReadFile("Profiles.dat");
                var readProfile = Assert.IsType<WimProfile>(profiles.Single(p => p.Login == "dora@mail.test"));
                var groups = (GroupsCollection)ReadFile(FileSystem.GetContactListFileName(profile));
                GroupBase group = Assert.Single(groups);
                Assert.Equal("Friends", group.Name);
                ContactBase readContact = Assert.Single(group.Contacts);
                Assert.Equal("bob@mail.test", readContact.Id);
                Assert.Equal("Bob", readContact.DisplayName);
            }
            finally
            {
                // Runs even when an assertion fails, so the shared profile list does not carry
                // this profile into other tests.
                AppData.Instance.Profiles.Remove(profile);
            }
        }

        [Fact]
        public void ContactHistoryIsWrittenAndRestored()
        {
            WimContact contact;
            WimProfile profile = ProfileWithAContact("erin@mail.test", out contact);
            profile.OnIncomingMessage(new InstantMessage(contact, contact, DateTime.Now, "first", InstantMessageFlags.Incoming));
            profile.OnIncomingMessage(new InstantMessage(contact, contact, DateTime.Now, "second", InstantMessageFlags.Incoming));
            profile.OnAppDeactivated();

            WimContact again;
            // This is a separate profile with the same login and contact id, so its history can
            // only come from storage. The history groups are flattened in order.
            ProfileWithAContact("erin@mail.test", out again);
            Assert.Equal(new[] { "first", "second" }, again.History.SelectMany(g => g).Select(m => m.Text).ToArray());
        }
    }
}
