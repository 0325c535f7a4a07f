/*
 * Lists the stored profiles for management. LaodProfilesList builds ProfileItem rows and binds
 * them to the list box each time the page is shown: first an "add" row whose Profile is null, then
 * one row per entry in AppData.Instance.Profiles. Tapping a row reads the profile from the panel's
 * Tag. A null Tag opens the add-profile flow, an online profile opens its profile page, and any
 * other state shows a message. The context-menu delete resets the profile, removes it from the
 * shared list, saves the profiles and rebuilds the rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Windows.Input;
using Microsoft.Phone.Controls;

using TELDERIA.Server.Aspects;
using TELDERIA.Data;
using TELDERIA.Server;
using TELDERIA.Server.ICQ;
using TELDERIA.Server.Torvono;
using TELDERIA.Server.Torvono.Packets;
using TELDERIA.Logger;

namespace TELDERIA.UI.Settings
{
    public partial class SettingsProfilesPage : PhoneApplicationPage
    {
        private enum ic
        {
            AddNewProfile = 0,
            Agent = 1,
            Icq = 2,
            Delete = 3
        }

        public SettingsProfilesPage()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            Visibility lightThemeVisibility = (Visibility)this.Resources["PhoneLightThemeVisibility"];

            // The list is rebuilt on every arrival, so a profile created on the add page appears
            // when the user returns here.
            LaodProfilesList();
            base.OnNavigatedTo(e);
        }

        private void LaodProfilesList()
        {
            List<ProfileItem> list = new List<ProfileItem>();
            // The leading add row is the only row with a null Profile, which is what
            // StackPanel_Tap checks to start adding. It is also the only row with HasMenu false.
            list.Add(new ProfileItem()
            {
                Login = TELDERIA.Localization.UI.UI_Settings_Profiles_Add,
                Icon = AppResources.UiScheme.LogoSet.ThemedAddButton,
                DisplayName = TELDERIA.Localization.UI.UI_Settings_Profiles_Add_Sub,
                Profile = null,
                HasMenu = false
            });

            foreach (var profile in AppData.Instance.Profiles)
            {
                list.Add(new ProfileItem()
                {
                    Login = profile.Login,
                    DisplayName = profile.DisplayName,
                    Profile = profile,
                    Icon = profile is TorvonoProfile ? AppResources.UiScheme.LogoSet.ThemedAgentButton : AppResources.UiScheme.LogoSet.ThemedIcqButton,
                    HasMenu = true
                });
            }
            this.listBoxProfiles.ItemsSource = list;
        }


        private void StackPanel_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // This is a hard cast, so the Tag must hold a ProfileBase or null.
            ProfileBase profile = (ProfileBase)((sender as StackPanel).Tag);
            if (profile == null)
            {
                Helper.Navigate.AddProfile(this, false);
            }
            else
            {
                // Only a profile in the Online state opens its page. In any other state the
                // message is formatted with the offline state text, and the method returns.
                if (profile.State != ClientState.Online)
                {
                    MessageBox.Show(String.Format(TELDERIA.Localization.UI.NotEnableIfOffline, TELDERIA.Localization.UI.ClientState_Offline));
                    return;
                }
                Helper.Navigate.Profile(this, profile, profile.Login, true);
            }
        }

        private void menuitemDeleteProfile_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menu = sender as MenuItem;
            if (menu == null)
                return;
            ProfileItem ctx = menu.DataContext as ProfileItem;

            if (ctx != null)
            {
                /// 1. Удаление из страницы настроек
                if (MessageBox.Show(TELDERIA.Localization.UI.MSGBOX_DeleteProfile, ctx.Login, MessageBoxButton.OKCancel) == MessageBoxResult.OK)
                {

                    /// 2. Закрыть все сокеты
                    ctx.Profile.Reset();
                    /// 3. Удаление из реестра
                    try
                    {
                        // If the profile is already absent, nothing is removed, but the profiles
                        // are still saved and the list is still rebuilt.
                        if (AppData.Instance.Profiles.Contains(ctx.Profile))
                        {
                            AppData.Instance.Profiles.Remove(ctx.Profile);
                        }
                        AppData.SaveAppState(AppDataElement.Profiles);
                        LaodProfilesList();
                    }
                    catch (ArgumentOutOfRangeException ex)
                    {
                    }

                }
            }
        }

        private void MouseDownDefaultAnimation(object sender, MouseButtonEventArgs e)
        {
            Helper.PlayTilePressStoryboard(sender as FrameworkElement);
        }

        private void MouseUpDefaultAnimation(object sender, MouseButtonEventArgs e)
        {
            Helper.PlayTileReleaseStoryboard(sender as FrameworkElement);
        }

        private void MouseLeaveDefaultAnimation(object sender, MouseEventArgs e)
        {
            Helper.PlayTileReleaseStoryboard(sender as FrameworkElement);
        }

        /// <summary>
        /// One bound row in the profiles list, pairing display text and an icon with the profile it
        /// stands for.
        /// </summary>
        public class ProfileItem
        {
            public string Login { get; set; }
            public BitmapImage Icon { get; set; }
            public string DisplayName { get; set; }
            public ProfileBase Profile { get; set; }
            public bool HasMenu { get; set; }
        }

    }
}
