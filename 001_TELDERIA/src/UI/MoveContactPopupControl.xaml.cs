using System.Linq;
using System.Windows;
using TELDERIA.Server;

namespace TELDERIA.UI
{
    /// <summary>
    /// Moves the contact (DataContext) to a group of its profile picked from the list.
    /// </summary>
    public partial class MoveContactPopupControl : PopupControlBase
    {
        public MoveContactPopupControl()
        {
            this.InitializeComponent();

            this.textBlock1.Text = Localization.UI.MenuItem_Move;
            this.AcceptMove.Content = Localization.UI.BAR_MoveToGroup;
            this.CancelMove.Content = Localization.UI.BAR_Cancel;
        }

        /// <summary>
        /// Lists the profile's real groups (virtual ones are left out) with the current one selected.
        /// </summary>
        public override void BeforeShow()
        {
            ContactBase contact = this.DataContext as ContactBase;
            if (contact == null || contact.Profile == null)
                return;
            this.GroupsList.ItemsSource = contact.Profile.Groups.Where(a => !a.IsVirtual).ToArray();
            this.GroupsList.SelectedItem = contact.GetGroup(false);
        }

        private void AcceptMove_Click(object sender, RoutedEventArgs e)
        {
            ContactBase contact = this.DataContext as ContactBase;
            GroupBase group = this.GroupsList.SelectedItem as GroupBase;
            // No choice or the same group: nothing is sent to the server.
            if (contact != null && group != null && contact.GetGroup(false) != group)
            {
                if (contact.Profile.State != ClientState.Online)
                {
                    MessageBox.Show(string.Format(Localization.UI.NotEnableIfOffline, Localization.UI.ClientState_Offline));
                    // The popup stays open with the chosen group.
                    return;
                }
                contact.Profile.MoveToGroup(contact, group);
            }

            this.Hide();
        }

        private void CancelMove_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
        }
    }
}
