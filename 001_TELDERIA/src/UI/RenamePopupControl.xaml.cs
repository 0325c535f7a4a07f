/*
 * Renames a contact or a group, depending on the DataContext. AfterShow loads the current name and
 * selects it. TextChanged trims the entry to MaxBytes of UTF-8. AcceptRename sends the rename only
 * while the relevant profile is online. Contacts use their own Profile, while groups use this
 * control's Profile property, which the caller sets along with MaxBytes before showing.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using TELDERIA.Server;
using TELDERIA.Localization;

namespace TELDERIA.UI
{
    public partial class RenamePopupControl : PopupControlBase
    {
        /// <summary>
        /// Read only for group renames; contact renames take the profile from the contact itself.
        /// </summary>
        public ProfileBase Profile { get; set; }

        /// <summary>
        /// Limit counted in UTF-8 bytes, not characters. If it is left at 0, the text-changed
        /// handler trims every character away.
        /// </summary>
        public int MaxBytes { get; set; }

        public RenamePopupControl()
        {
            this.InitializeComponent();
        }

        public override void AfterShow()
        {
            ContactBase contact = this.DataContext as ContactBase;
            if (contact != null)
            {
                this.RenameText.Text = (this.DataContext as ContactBase).DisplayName;
            }
            else
            {
                GroupBase group = this.DataContext as GroupBase;
                if (group != null)
                {
                    this.RenameText.Text = (this.DataContext as GroupBase).Name;
                }
            }

            // Focusing and then selecting all lets the first keystroke replace the old name.
            this.RenameText.Focus();
            this.RenameText.SelectAll();
        }

        private void AcceptRename_Click(object sender, RoutedEventArgs e)
        {
            ContactBase contactIfExist = this.DataContext as ContactBase;
            if (contactIfExist != null)
            {
                ContactBase contact = (ContactBase)this.DataContext;

                ProfileBase cprofile = contact.Profile;
                // When offline, the method returns before Hide, so the popup stays open with the
                // typed name.
                if (cprofile.State == ClientState.Online)
                {
                    cprofile.Rename(contact, this.RenameText.Text);
                }
                else
                {
                    MessageBox.Show(string.Format(Localization.UI.NotEnableIfOffline, Localization.UI.ClientState_Offline));
                    return;
                }
            }
            else
            {
                // If the DataContext is neither a contact nor a group, nothing is renamed and the
                // popup just hides.
                if (this.DataContext is GroupBase)
                {
                    // A missing Profile skips the state read; the null check below then skips the
                    // rename.
                    if (this.Profile == null || this.Profile.State == ClientState.Online)
                    {
                        GroupBase group = (GroupBase)this.DataContext;
                        if (this.Profile != null)
                        {
                            this.Profile.RenameGroup(group, this.RenameText.Text);
                        }
                    }
                    else
                    {
                        MessageBox.Show(string.Format(Localization.UI.NotEnableIfOffline, Localization.UI.ClientState_Offline));
                        return;
                    }
                }
            }

            this.Hide();
        }

        private void CancelRename_Click(object sender, RoutedEventArgs e)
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

        private void RenameText_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            string text = this.RenameText.Text;
            // Drops one character from the end until the byte count fits. For example, with
            // MaxBytes 4, "aé€" is 1+2+3 = 6 bytes; dropping "€" leaves 3 bytes, which fits.
            while (Encoding.UTF8.GetByteCount(text) > this.MaxBytes)
            {
                text = text.Substring(0, text.Length - 1);
            }

            // Text is only reassigned when trimming happened. Setting Text raises TextChanged
            // again, and that second pass finds the text already fits and changes nothing.
            if (this.RenameText.Text != text)
            {
                int start = this.RenameText.SelectionStart;
                int rl = this.RenameText.SelectionLength;
                this.RenameText.Text = text;
                // Clamps the old selection to the shorter text. For example, a caret at 7 in text
                // trimmed to 5 characters becomes start 5 and length min(0+5,5)-5 = 0.
                start = System.Math.Min(start, this.RenameText.Text.Length);
                this.RenameText.SelectionStart = start;
                this.RenameText.SelectionLength = System.Math.Min(rl + start, this.RenameText.Text.Length) - start;
            }
        }
    }
}
