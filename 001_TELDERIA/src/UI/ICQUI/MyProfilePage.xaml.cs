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
    /// The own WIM profile: its directory entry is read (GetUserInfo with the own login) and the
    /// edited fields are saved with UpdateProfile. Query: profile (login), page (pivot item to show).
    /// </summary>
    public partial class MyProfilePage : PhoneApplicationPage
    {
        WimProfile profile;

        public MyProfilePage()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            string login, page;
            NavigationContext.QueryString.TryGetValue("profile", out login);
            profile = AppData.Instance.Profiles.OfType<WimProfile>().FirstOrDefault(p => p.Login == login);
            if (profile == null)
            {
                NavigationService.GoBack();
                return;
            }
            int index;
            if (NavigationContext.QueryString.TryGetValue("page", out page) && int.TryParse(page, out index) && index < PivotContainer.Items.Count)
                PivotContainer.SelectedIndex = index;
            WimProfile.ContactFullInfoReceived += OnInfo;
            profile.ProfileDataUpdated += OnSaved;
            profile.GetUserInfo(profile.Login, this);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            WimProfile.ContactFullInfoReceived -= OnInfo;
            if (profile != null)
                profile.ProfileDataUpdated -= OnSaved;
            base.OnNavigatedFrom(e);
        }

        void OnInfo(object sender, DataEventArgs<GetMemberDirResponse> e)
        {
            if (sender != profile || e.Data.Tag != this || e.Data.data == null || e.Data.data.infoArray == null || e.Data.data.infoArray.Length == 0)
                return;
            MemberDirProfile info = e.Data.data.infoArray[0].Profile;
            Dispatcher.BeginInvoke(() =>
            {
                FirstName.Text = info.FirstName;
                LastName.Text = info.LastName;
                FriendlyName.Text = info.FriendlyName;
                AboutMe.Text = info.AboutMe;
                Website.Text = info.Website1;
            });
        }

        void OnSaved(object sender, DataEventArgs<UpdateMemberDirResponseData> e)
        {
            Dispatcher.BeginInvoke(() =>
            {
                Saving.Visibility = Visibility.Collapsed;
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
            Saving.Visibility = Visibility.Visible;
            profile.UpdateProfile(new Dictionary<string, string>
            {
                { "firstName", FirstName.Text }, { "lastName", LastName.Text }, { "friendlyName", FriendlyName.Text },
                { "aboutMe", AboutMe.Text }, { "website1", Website.Text }
            });
        }
    }
}
