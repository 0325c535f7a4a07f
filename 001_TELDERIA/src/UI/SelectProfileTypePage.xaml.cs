/*
 * Lists the protocols a new profile can be created for and starts authentication for the chosen
 * one. RefreshLocalization fills the protocols list with localized names and scheme icons; it runs
 * in the constructor and again when the app resources report a "Scheme" change. Tapping a row maps
 * its Type to a new TorvonoProfile or WimProfile and hands it to Helper.Navigate.Auth. When no
 * profiles exist yet, the back stack is emptied on arrival.
 */
using Microsoft.Phone.Controls;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Navigation = System.Windows.Navigation;
using System.Windows.Threading;
using System.ComponentModel;
using System;
using TELDERIA.Server;
using TELDERIA.Server.Torvono;
using TELDERIA.Server.Wim;
using TELDERIA.Data;
using GestureEventArgs = System.Windows.Input.GestureEventArgs;

namespace TELDERIA.UI
{
    public partial class SelectProfileTypePage : PhoneApplicationPage
    {
        #region ProtocolItem
        /// <summary>
        /// Name is the displayed label; Type is the fixed key ListBoxItem_OnTap switches on.
        /// </summary>
        public class ProtocolItem
        {
            System.Windows.Media.Imaging.BitmapImage icon;
            string name;
            string type;
            public System.Windows.Media.Imaging.BitmapImage Icon { get { return icon; } set { icon = value; } }
            public string Name { get { return name; } set { name = value; } }
            public string Type { get { return type; } set { type = value; } }
        }

        #endregion

        /// <summary>
        /// When set, Auth receives false instead of true for its second and third arguments.
        /// </summary>
        internal static bool isDebugModeEnabled;
        public SelectProfileTypePage()
        {
            InitializeComponent();
            RefreshLocalization();
            AppData.Instance.Resources.PropertyChanged += resources_PropertyChanged;
            ProtocolsListBox.ItemsSource = protocols;
        }

        void RefreshLocalization()
        {
            // Cleared first so a rerun after a scheme change does not duplicate rows.
            protocols.Clear();
            PageTitle.Text = TELDERIA.Localization.UI.UI_Settings_Profiles_Add;
            PageDescription.Text = TELDERIA.Localization.UI.AddProfileInfoAgent;
            protocols.Add(new ProtocolItem() { Icon = TELDERIA.Data.AppResources.UiScheme.LogoSet.AgentButton, Name = TELDERIA.Localization.UI.ProfileType_AGENT, Type = "AGENT" });
            protocols.Add(new ProtocolItem() { Icon = TELDERIA.Data.AppResources.UiScheme.LogoSet.IcqButton, Name = TELDERIA.Localization.UI.ProfileType_ICQ, Type = "ICQ" });
        }

        protected override void OnNavigatedTo(Navigation.NavigationEventArgs e)
        {
            // With no profiles, every back entry is removed, so the back key cannot return to
            // earlier pages.
            if (AppData.Instance.Profiles.Count == 0)
            {
                while (NavigationService.CanGoBack)
                {
                    var r = NavigationService.RemoveBackEntry();
                }
            }
            base.OnNavigatedTo(e);
        }

        List<ProtocolItem> protocols = new List<ProtocolItem>();

        bool click = false;

        /// <summary>
        /// click is set once under clickObj and not reset here, so only the first tick unhooks and
        /// stops its timer; later ticks return early.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            lock (clickObj)
            {
                if (click)
                    return;
                click = true;
            }
            var timer = sender as DispatcherTimer;
            timer.Tick -= timer_Tick;
            timer.Stop();
        }
        object clickObj = new object();
        

        private void ListBoxItem_OnTap(object sender, GestureEventArgs e)
        {
            var item = (sender as FrameworkElement);
            if (item == null)
                return;
            var d = item.DataContext as ProtocolItem;
            if (d == null)
                return;
            ProfileBase profile = null;
            // A Type other than "AGENT" or "ICQ" returns without navigating.
            switch (d.Type)
            {
                case ("AGENT"):
                    profile = new TorvonoProfile();
                    break;
                case ("ICQ"):
                    profile = new WimProfile();
                    break;
                default:
                    return;
            }
            Helper.Navigate.Auth(this, profile, !isDebugModeEnabled, !isDebugModeEnabled, false, false);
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
        /// Only a "Scheme" change rebuilds the list; other property names are ignored.
        /// </summary>
        void resources_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Scheme")
            {

                RefreshLocalization();
            }
        }
    }
}
