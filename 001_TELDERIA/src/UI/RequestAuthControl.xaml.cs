/*
 * Sends an authorization request, with text the user types, to the contact in the DataContext.
 * Accept goes through the contact's profile only while it is online, shows a confirmation, and
 * hides. When offline it shows a notice and stays open. The focus handlers switch the text box to
 * a new theme and back.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using TELDERIA.Server;
using TELDERIA.Localization;

namespace TELDERIA.UI
{
    public partial class RequestAuthControl : PopupControlBase
    {
        public RequestAuthControl()
        {
            this.InitializeComponent();
        }

        private void AcceptResendAuthRequest_Click(object sender, RoutedEventArgs e)
        {
            ContactBase contact = this.DataContext as ContactBase;
            // When the DataContext is not a contact, nothing is sent and the popup simply hides.
            if (contact != null)
            {
                ContactBase conn = (ContactBase)this.DataContext;
                if (conn.Profile.State == ClientState.Online)
                {
                    conn.Profile.AuthRequest(conn, this.textRequestText.Text);
                }
                else
                {
                    MessageBox.Show(string.Format(Localization.UI.NotEnableIfOffline, Localization.UI.ClientState_Offline));
                    return;
                }

                // Shown as soon as AuthRequest returns, before Hide.
                MessageBox.Show(Localization.UI.Msg_AuthRequestSent);
            }

            this.Hide();
        }

        private void CancelResendAuthRequest_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
        }

        private void textbox_GotFocus(object sender, RoutedEventArgs e)
        {
            Control textbox = sender as Control;
            Helper.RefreshControlToNewTheme(textbox);
        }

        private void textbox_LostFocus(object sender, RoutedEventArgs e)
        {
            Control textbox = sender as Control;
            Helper.RefreshControlToOldTheme(textbox);
        }
    }
}
