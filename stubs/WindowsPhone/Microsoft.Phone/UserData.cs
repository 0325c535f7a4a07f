// Stand-in of the Windows Phone 7 platform: user data, the phone's contact store (its contacts with their names and
// phone numbers), read from the text file named by PHONE_CONTACTS; without one the phone has no contacts.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;

namespace Microsoft.Phone.UserData
{
    public enum PhoneNumberKind { Mobile, Home, Work, Company, Pager, HomeFax, WorkFax }

    public enum FilterKind { None }

    public sealed class ContactPhoneNumber
    {
        public string PhoneNumber { get; internal set; }
        public PhoneNumberKind Kind { get; internal set; }
    }

    public sealed class Contact
    {
        public string DisplayName { get; internal set; }
        public IEnumerable<ContactPhoneNumber> PhoneNumbers { get; internal set; }
    }

    public sealed class ContactsSearchEventArgs : EventArgs
    {
        public IEnumerable<Contact> Results { get; internal set; }
    }

    /// <summary>
    /// The contact store. PHONE_CONTACTS names a file of one contact a line: its name, then each number as
    /// kind:number (a PhoneNumberKind), all separated by ';', e.g. "Bob Lee;Mobile:+15550002222;Work:+15550003333".
    /// </summary>
    public sealed class Contacts
    {
        public event EventHandler<ContactsSearchEventArgs> SearchCompleted;

        /// <summary>FilterKind.None gives every contact; SearchCompleted comes on the UI thread.</summary>
        public void SearchAsync(string filter, FilterKind filterKind, object state)
        {
            string file = Environment.GetEnvironmentVariable("PHONE_CONTACTS");
            var results = new List<Contact>();
            if (!string.IsNullOrEmpty(file) && File.Exists(file))
                foreach (string line in File.ReadAllLines(file).Where(l => l.Trim().Length > 0))
                {
                    string[] parts = line.Split(';');
                    results.Add(new Contact
                    {
                        DisplayName = parts[0].Trim(),
                        PhoneNumbers = parts.Skip(1).Select(p => p.Split(new[] { ':' }, 2)).Select(p => new ContactPhoneNumber
                        {
                            Kind = (PhoneNumberKind)Enum.Parse(typeof(PhoneNumberKind), p[0].Trim(), true),
                            PhoneNumber = p[1].Trim()
                        }).ToArray()
                    });
                }
            Deployment.Current.Dispatcher.BeginInvoke(new Action(() => { if (SearchCompleted != null) SearchCompleted(this, new ContactsSearchEventArgs { Results = results }); }));
        }
    }
}
