/*
 * Loads the own WIM directory entry into the page's boxes and editors, then on Save sends an
 * edited copy of it. OnNavigatedTo subscribes to the static ContactFullInfoReceived and the
 * profile's ProfileDataUpdated before it asks for the info, and OnNavigatedFrom unsubscribes both.
 * OnInfo keeps the received entry in saved, and Save_Click does nothing until it is set. Text and
 * List keep boxes left empty over null fields, and blank editors over empty lists, from counting
 * as changes. OnSaved hides the busy indicator and closes the page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using TELDERIA.Data;
using TELDERIA.Server.Wim;

namespace TELDERIA.UI
{
    /// <summary>
    /// The own WIM profile: its directory entry is read (GetUserInfo with the own login), edited here
    /// and in the address, job and study editors (their first entries), the languages and the phones
    /// popups, and what changed is saved with UpdateProfile. Query: profile (login), page (pivot item to show).
    /// </summary>
    public partial class MyProfilePage : PhoneApplicationPage
    {
        /// <summary>
        /// Found in OnNavigatedTo by the "profile" login; when no WIM profile has that login, the
        /// page goes back.
        /// </summary>
        WimProfile profile;
        /// <summary>
        /// The entry last received for this page. It is null until OnInfo runs, and it is the base
        /// that Save_Click clones and compares with.
        /// </summary>
        MemberDirProfile saved;
        /// <summary>
        /// Starts empty so ShowLanguagesAndPhones and Save_Click work before any reply;
        /// Languages_Click keeps at most three.
        /// </summary>
        Localization.Language[] languages = new Localization.Language[0];
        /// <summary>
        /// Numbers in the order shown; on save, the number at index i keeps the type of the saved
        /// entry's i-th phone.
        /// </summary>
        List<string> phones = new List<string>();

        public MyProfilePage()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            string login, page;
            NavigationContext.QueryString.TryGetValue("profile", out login);
            // A missing "profile" key leaves login null, which matches no profile, so the page
            // goes back.
            profile = AppData.Instance.Profiles.OfType<WimProfile>().FirstOrDefault(p => p.Login == login);
            if (profile == null)
            {
                NavigationService.GoBack();
                return;
            }
            int index;
            // A page value that is not a number, or is not below the pivot item count, leaves the
            // selection as it is.
            if (NavigationContext.QueryString.TryGetValue("page", out page) && int.TryParse(page, out index) && index < PivotContainer.Items.Count)
                PivotContainer.SelectedIndex = index;
            // Handlers are attached before the request is made. The event is static, so OnInfo
            // hears replies for every WimProfile and has to filter them.
            WimProfile.ContactFullInfoReceived += OnInfo;
            profile.ProfileDataUpdated += OnSaved;
            // The page itself is the tag, so OnInfo can tell its own reply from others raised
            // through the static event.
            profile.GetUserInfo(profile.Login, this);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            // A static event keeps a reference to its handler, so without this the page would stay
            // alive and OnInfo would keep running after it leaves.
            WimProfile.ContactFullInfoReceived -= OnInfo;
            if (profile != null)
                profile.ProfileDataUpdated -= OnSaved;
            base.OnNavigatedFrom(e);
        }

        void OnInfo(object sender, DataEventArgs<GetMemberDirResponse> e)
        {
            // Only a reply from this profile, tagged with this page and holding at least one
            // entry, is used.
            if (sender != profile || e.Data.Tag != this || e.Data.data == null || e.Data.data.infoArray == null || e.Data.data.infoArray.Length == 0)
                return;
            MemberDirProfile info = e.Data.data.infoArray[0].Profile;
            // The controls are set inside Dispatcher.BeginInvoke, so this handler may be raised
            // off the UI thread.
            Dispatcher.BeginInvoke(() =>
            {
                // saved is set in the same UI-thread callback that fills the boxes, so Save_Click
                // never sees a saved entry before its boxes are filled.
                saved = info;
                FirstName.Text = info.FirstName;
                LastName.Text = info.LastName;
                FriendlyName.Text = info.FriendlyName;
                AboutMe.Text = info.AboutMe;
                Website.Text = info.Website1;
                // Each of Lang1 to Lang3 is matched to a known language by Id. Empty or unknown
                // ids drop out: with ids "en", "" and "xx", and only "en" known, one language
                // remains.
                languages = new[] { info.Lang1, info.Lang2, info.Lang3 }.Select(id => Localization.Language.Languages.FirstOrDefault(l => l.Id == id && id != "")).Where(l => l != null).ToArray();
                phones = info.Phones.Select(p => p.PhoneNumber).ToList();
                ShowLanguagesAndPhones();

                // Only the first home address is shown; when there is none, a new Address fills
                // the editor.
                Address address = info.HomeAddress.FirstOrDefault() ?? new Address();
                AddressEditor.listPicker1.ItemsSource = Localization.Country.Countries;
                AddressEditor.listPicker1.SelectedItem = Localization.Country.Countries.FirstOrDefault(c => c.Id == address.Country);
                AddressEditor.textBox1.Text = address.City;
                AddressEditor.textBox2.Text = address.State;
                AddressEditor.textBox3.Text = address.Street;
                AddressEditor.textBox4.Text = address.Zip;

                Job job = info.Jobs.FirstOrDefault() ?? new Job();
                JobEditor.textBox1.Text = job.Title;
                JobEditor.textBox2.Text = job.Company;
                JobEditor.textBox3.Text = job.Website;
                JobEditor.textBox4.Text = job.Department;
                JobEditor.listPicker2.ItemsSource = Enum.GetValues(typeof(IndustryCode));
                JobEditor.listPicker2.SelectedItem = job.Industry;
                JobEditor.listPicker3.ItemsSource = Enum.GetValues(typeof(SubIndustryCode));
                JobEditor.listPicker3.SelectedItem = job.SubIndustry;
                // The dates are held in seconds and the converter reads milliseconds; e.g. 86400
                // becomes 86400000. The long literal keeps the product from overflowing int, and
                // zero shows as no date.
                JobEditor.datePicker1.Value = job.StartDate == 0 ? (DateTime?)null : UnixDateConverter.ReadMillisecondsUnixDate(job.StartDate * 1000L);
                JobEditor.datePicker2.Value = job.EndDate == 0 ? (DateTime?)null : UnixDateConverter.ReadMillisecondsUnixDate(job.EndDate * 1000L);
                JobEditor.listPicker1.ItemsSource = Localization.Country.Countries;
                JobEditor.listPicker1.SelectedItem = Localization.Country.Countries.FirstOrDefault(c => c.Id == job.Country);
                JobEditor.textBox5.Text = job.Street;
                JobEditor.textBox6.Text = job.City;
                JobEditor.textBox7.Text = job.State;
                JobEditor.textBox8.Text = job.Zip;

                Study study = info.Studies.FirstOrDefault() ?? new Study();
                StudyEditor.listPicker1.ItemsSource = Enum.GetValues(typeof(InstituteCode));
                StudyEditor.listPicker1.SelectedItem = study.InstituteType;
                // A year of zero shows as an empty box; Save_Click turns an empty or unreadable
                // box back into zero.
                StudyEditor.textBox1.Text = study.StudiesYear == 0 ? "" : study.StudiesYear.ToString();
                StudyEditor.textBox2.Text = study.InstituteName;
                StudyEditor.textBox3.Text = study.Degree;
                StudyEditor.textBox4.Text = study.Major;
            });
        }

        void ShowLanguagesAndPhones()
        {
            Languages.Content = languages.Length == 0 ? Localization.UI.SelectLanguage : string.Join(", ", languages.Select(l => l.Name));
            Phones.Content = phones.Count == 0 ? Localization.UI.Wim_Profile_NoPhones : string.Join(", ", phones);
        }

        private void Languages_Click(object sender, RoutedEventArgs e)
        {
            Helper.PopupManager.SelectLanguages(languages, selected =>
            {
                // The directory holds three languages.
                languages = selected.Take(3).ToArray();
                // Only the label changes here; nothing is sent until Save.
                ShowLanguagesAndPhones();
            });
        }

        private void Phones_Click(object sender, RoutedEventArgs e)
        {
            // Up to three numbers are offered, and ElementAtOrDefault passes null for the missing
            // ones; e.g. with two phones, the third slot is null.
            Helper.PopupManager.EditThreePhones(profile.DisplayName.ToUpper(), Localization.UI.Wim_Profile_EditPhones, null,
                phones.ElementAtOrDefault(0), phones.ElementAtOrDefault(1), phones.ElementAtOrDefault(2), 3, numbers =>
                {
                    // Blank slots are dropped, so when a middle number is cleared, the later one
                    // moves up and takes the middle one's saved type on save.
                    phones = numbers.Where(n => !string.IsNullOrEmpty(n)).ToList();
                    ShowLanguagesAndPhones();
                });
        }

        void OnSaved(object sender, DataEventArgs<UpdateMemberDirResponseData> e)
        {
            Dispatcher.BeginInvoke(() =>
            {
                Saving.Visibility = Visibility.Collapsed;
                // An empty friendly name leaves the display name as it was.
                if (!string.IsNullOrEmpty(FriendlyName.Text))
                    profile.DisplayName = FriendlyName.Text;
                if (NavigationService.CanGoBack)
                    NavigationService.GoBack();
            });
        }

        private void ReplaceAccount_Click(object sender, EventArgs e)
        {
            Helper.Navigate.ShowReplaceAccount(this, profile);
        }

        private void Save_Click(object sender, EventArgs e)
        {
            // Until an entry has arrived there is nothing to compare with, so the click does
            // nothing.
            if (saved == null)
                return;
            // The clone keeps the fields this page does not edit; the lines below overwrite only
            // the edited ones.
            MemberDirProfile edited = saved.Clone();
            edited.FirstName = Text(FirstName.Text, saved.FirstName);
            edited.LastName = Text(LastName.Text, saved.LastName);
            edited.FriendlyName = Text(FriendlyName.Text, saved.FriendlyName);
            edited.AboutMe = Text(AboutMe.Text, saved.AboutMe);
            edited.Website1 = Text(Website.Text, saved.Website1);
            // Missing languages become null; e.g. one selected language sends Lang2 and Lang3 as
            // null.
            edited.Lang1 = languages.Length > 0 ? languages[0].Id : null;
            edited.Lang2 = languages.Length > 1 ? languages[1].Id : null;
            edited.Lang3 = languages.Length > 2 ? languages[2].Id : null;
            // The clone shares the lists with the saved entry: the edited ones are new lists.
            edited.Phones = phones.Select((n, i) => new Phone { PhoneNumber = n, Type = i < saved.Phones.Count ? saved.Phones[i].Type : PhoneType.Mobile }).ToList();
            // The first saved address supplies the old values for Text, so an empty box over a
            // null field stays null.
            Address address = saved.HomeAddress.FirstOrDefault() ?? new Address();
            // CountryId gives "" when no country is picked, and Text turns that into null when the
            // saved country was null.
            edited.HomeAddress = List(saved.HomeAddress, new Address { Country = Text(CountryId(AddressEditor.listPicker1), address.Country), City = Text(AddressEditor.textBox1.Text, address.City),
                State = Text(AddressEditor.textBox2.Text, address.State), Street = Text(AddressEditor.textBox3.Text, address.Street), Zip = Text(AddressEditor.textBox4.Text, address.Zip) });
            Job job = saved.Jobs.FirstOrDefault() ?? new Job();
            // A picker with nothing selected gives the enum's default value.
            edited.Jobs = List(saved.Jobs, new Job { Title = Text(JobEditor.textBox1.Text, job.Title), Company = Text(JobEditor.textBox2.Text, job.Company), Website = Text(JobEditor.textBox3.Text, job.Website),
                Department = Text(JobEditor.textBox4.Text, job.Department), Industry = (IndustryCode)(JobEditor.listPicker2.SelectedItem ?? default(IndustryCode)),
                SubIndustry = (SubIndustryCode)(JobEditor.listPicker3.SelectedItem ?? default(SubIndustryCode)),
                StartDate = JobEditor.datePicker1.Value.HasValue ? UnixDateConverter.ToUnixDate(JobEditor.datePicker1.Value.Value) : 0,
                EndDate = JobEditor.datePicker2.Value.HasValue ? UnixDateConverter.ToUnixDate(JobEditor.datePicker2.Value.Value) : 0,
                Country = Text(CountryId(JobEditor.listPicker1), job.Country), Street = Text(JobEditor.textBox5.Text, job.Street), City = Text(JobEditor.textBox6.Text, job.City),
                State = Text(JobEditor.textBox7.Text, job.State), Zip = Text(JobEditor.textBox8.Text, job.Zip) });
            int year;
            // A box that is empty or not a number leaves year at zero, which is how an unset year
            // is shown.
            int.TryParse(StudyEditor.textBox1.Text, out year);
            Study study = saved.Studies.FirstOrDefault() ?? new Study();
            edited.Studies = List(saved.Studies, new Study { InstituteType = (InstituteCode)(StudyEditor.listPicker1.SelectedItem ?? default(InstituteCode)),
                StudiesYear = year, InstituteName = Text(StudyEditor.textBox2.Text, study.InstituteName), Degree = Text(StudyEditor.textBox3.Text, study.Degree), Major = Text(StudyEditor.textBox4.Text, study.Major) });

            // Nothing changed: nothing is sent, and the page closes.
            if (!profile.UpdateProfile(saved, edited))
            {
                NavigationService.GoBack();
                return;
            }
            // The indicator stays until ProfileDataUpdated reaches OnSaved.
            Saving.Visibility = Visibility.Visible;
        }

        // An empty box over a field the server left null is no change.
        static string Text(string box, string was)
        {
            // "" over null gives null. "" over "Oslo" gives "", so clearing a filled field is sent
            // as a change.
            return box == "" && was == null ? null : box;
        }

        // The editor's entry replaces the first of the list; a blank one where the list was empty is no change.
        static List<T> List<T>(List<T> was, T entry) where T : new()
        {
            // With no saved jobs and every job box empty, the entry serialises like new Job(), so
            // the empty list is kept. With saved jobs, the list becomes only the edited entry, and
            // later saved entries are not kept.
            return was.Count == 0 && Json(entry) == Json(new T()) ? was : new List<T> { entry };
        }

        static string Json(object item)
        {
            var stream = new System.IO.MemoryStream();
            // Comparing the JSON compares every data member by value, so no Equals override is
            // needed.
            new System.Runtime.Serialization.Json.DataContractJsonSerializer(item.GetType()).WriteObject(stream, item);
            return System.Text.Encoding.UTF8.GetString(stream.ToArray());
        }

        static string CountryId(Microsoft.Phone.Controls.ListPicker picker)
        {
            var country = picker.SelectedItem as Localization.Country;
            // No selection gives "", which Text turns into null when the saved value was null.
            return country == null ? "" : country.Id;
        }
    }
}
