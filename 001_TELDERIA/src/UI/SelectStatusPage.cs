/*
 * Lets the user choose a presence status for one profile or for all profiles at once. Callers set
 * the static Profile field before navigating here, and it decides which pivot entry is selected
 * when the page opens. The pivot is bound to the lazily built Items array, which has one entry per
 * profile, plus a leading combined entry when more than one profile exists. Tapping a status
 * element reads the status from that element's Tag and applies it to the selected entry's profile,
 * or to every profile for the combined entry, then navigates back. While the device has no
 * network, statuses whose numeric value is above 2 are refused with a message.
 */
namespace TELDERIA.UI
{
    using TELDERIA;
    using TELDERIA.Data;
    using TELDERIA.Localization;
    using TELDERIA.Server;
    using Microsoft.Phone.Controls;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media.Imaging;
    using System.Windows.Navigation;
    using GestureEventArgs = System.Windows.Input.GestureEventArgs;

    public class SelectStatusPage : PhoneApplicationPage
    {
        /// <summary>
        /// Set by the caller before navigating to this page. When it is null, OnNavigatedTo
        /// navigates away; otherwise the pivot entry whose Profile compares equal to it is
        /// preselected.
        /// </summary>
        public static TELDERIA.Server.ProfileBase Profile;
        /// <summary>
        /// Cache behind Items, filled on first read and never rebuilt for this page instance, so
        /// later profile changes are not shown. StackPanel_Tap indexes this field directly and
        /// relies on OnNavigatedTo having read Items first.
        /// </summary>
        public SelectStatusPage.ProfileItem[] m_Items;
        internal PhoneApplicationPage PageObject;
        internal Grid LayoutRoot;
        internal Pivot Pivot;
        internal PerformanceProgressBar performanceProgressBar;
        private bool _contentLoaded;

        public SelectStatusPage()
        {
            this.InitializeComponent();
        }

        public SelectStatusPage.ProfileItem[] Items
        {
            get
            {
                if (this.m_Items == null)
                {
                    this.m_Items = this.GetItems();
                }
                return this.m_Items;
            }
        }

        /// <summary>
        /// Example: with three profiles the result has four entries. Index 0 is the combined entry
        /// with a null Profile, and indexes 1 to 3 follow the order of AppData.Instance.Profiles.
        /// With one profile there is only that profile's entry.
        /// </summary>
        private SelectStatusPage.ProfileItem[] GetItems()
        {
            List<SelectStatusPage.ProfileItem> list = new List<SelectStatusPage.ProfileItem>();
            // The combined entry's statuses come from the UI scheme's agent set: the first six
            // form the common group and the rest form the extended group. Because its
            // AcceptableStatuses is a StatusesGroup array, its IsFlatList is false.
            if (AppData.Instance.Profiles.Count > 1)
            {
                list.Add(new SelectStatusPage.ProfileItem {
                    DisplayName = UI.AllProfiles,
                    Profile = null,
                    AcceptableStatuses = new StatusesGroup[] { 
                        new StatusesGroup(UI.Statuses_Group_Common, AppResources.UiScheme.StatusesSet.AgentProfile.Take<Status>(6)), new StatusesGroup(UI.Statuses_Group_Extended, AppResources.UiScheme.StatusesSet.AgentProfile.Skip<Status>(6))
                     }
                });
            }
            // Icon, name, login and statuses are copied when the list is built. ProfileItem raises
            // no change notifications, so later changes to a profile do not reach the pivot.
            foreach (TELDERIA.Server.ProfileBase base2 in AppData.Instance.Profiles)
            {
                list.Add(new SelectStatusPage.ProfileItem {
                    StateIcon = base2.StateIcon,
                    DisplayName = base2.DisplayName,
                    Login = base2.Login,
                    AcceptableStatuses = base2.AcceptableStatuses,
                    Profile = base2
                });
            }
            return list.ToArray();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            // With no target profile there is nothing to preselect, so the page goes back when it
            // can, or otherwise opens the main page.
            if (Profile == null)
            {
                if (base.NavigationService.CanGoBack)
                {
                    base.NavigationService.GoBack();
                }
                else
                {
                    Helper.Navigate.MainPage(this);
                }
            }
            this.Pivot.ItemsSource = this.Items;
            // FirstOrDefault yields null when no entry matches, and null is then assigned as the
            // selection.
            this.Pivot.SelectedItem = this.Items.FirstOrDefault<SelectStatusPage.ProfileItem>(a => a.Profile == SelectStatusPage.Profile);
            base.OnNavigatedTo(e);
        }

        private void StackPanel_Tap(object sender, GestureEventArgs e)
        {
            // SelectedIndex indexes the cached array and lines up with Items because the pivot is
            // bound to that same array.
            SelectStatusPage.ProfileItem item = this.m_Items[this.Pivot.SelectedIndex];
            if (item != null)
            {
                // The tapped element's Tag holds a ClientStatusGeneral. The cast to int compares
                // its numeric value, so values 0 to 2 stay selectable offline and any higher value
                // shows the message instead.
                if (!Microsoft.Phone.Net.NetworkInformation.DeviceNetworkInformation.IsNetworkAvailable && ((int) ((Statuses.ClientStatusGeneral) (sender as FrameworkElement).Tag) > 2))
                {
                    MessageBox.Show(string.Format(UI.NotEnableIfOffline, UI.ClientState_Offline));
                }
                else
                {
                    // A null Profile marks the combined entry, which pushes the same status to
                    // every profile.
                    if (item.Profile != null)
                    {
                        item.Profile.Status = (Statuses.ClientStatusGeneral) (sender as FrameworkElement).Tag;
                    }
                    else
                    {
                        foreach (TELDERIA.Server.ProfileBase base2 in AppData.Instance.Profiles)
                        {
                            base2.Status = (Statuses.ClientStatusGeneral) (sender as FrameworkElement).Tag;
                        }
                    }
                    // GoBack throws InvalidOperationException when there is no back entry. The
                    // exception is swallowed, so the status change stands and the page stays open.
                    try
                    {
                        base.NavigationService.GoBack();
                    }
                    catch (InvalidOperationException)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Plays the press animation on mouse down. The release animation runs on both mouse up and
        /// mouse leave, so a pointer that slides off the tile still resets it.
        /// </summary>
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
        /// Loads the XAML only once, guarded by _contentLoaded, then looks up each named element.
        /// These fields stay null until this has run, and the constructor calls it first.
        /// </summary>
        [DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (!this._contentLoaded)
            {
                this._contentLoaded = true;
                Application.LoadComponent(this, new Uri("/Core;component/UI/SelectStatusPage.xaml", UriKind.Relative));
                this.PageObject = (PhoneApplicationPage) base.FindName("PageObject");
                this.LayoutRoot = (Grid) base.FindName("LayoutRoot");
                this.Pivot = (Pivot) base.FindName("Pivot");
                this.performanceProgressBar = (PerformanceProgressBar) base.FindName("performanceProgressBar");
            }
        }

        /// <summary>
        /// Data holder that the pivot templates bind to. It has no change notification, so values
        /// set after binding do not refresh the display.
        /// </summary>
        public class ProfileItem
        {
            private System.Collections.IEnumerable acceptableStatuses;
            private BitmapImage stateIcon;
            private string displayName;
            private string login;
            private TELDERIA.Server.ProfileBase profile;

            public ProfileItem()
            {
            }

            public System.Collections.IEnumerable AcceptableStatuses
            {
                get
                {
                    return this.acceptableStatuses;
                }
                set
                {
                    this.acceptableStatuses = value;
                }
            }

            public string DisplayName
            {
                get
                {
                    return this.displayName;
                }
                set
                {
                    this.displayName = value;
                }
            }

            /// <summary>
            /// True when the statuses are a plain Status array and false for grouped statuses, such
            /// as the combined entry's StatusesGroup array. For per-profile entries the result
            /// depends on the runtime type of each profile's AcceptableStatuses.
            /// </summary>
            public bool IsFlatList
            {
                get
                {
                    return (this.AcceptableStatuses is Status[]);
                }
            }

            public string Login
            {
                get
                {
                    return this.login;
                }
                set
                {
                    this.login = value;
                }
            }

            public TELDERIA.Server.ProfileBase Profile
            {
                get
                {
                    return this.profile;
                }
                set
                {
                    this.profile = value;
                }
            }

            public BitmapImage StateIcon
            {
                get
                {
                    return this.stateIcon;
                }
                set
                {
                    this.stateIcon = value;
                }
            }
        }
    }
}
