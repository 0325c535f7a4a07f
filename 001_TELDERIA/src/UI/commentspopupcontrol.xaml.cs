/*
 * Edits one phone string in a popup: AfterShow loads Phone into the text box and focuses it,
 * accept closes with the edited text, and cancel closes with null. The focus handlers swap the
 * box's theme in and out.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace TELDERIA.UI
{
    public partial class EditPhonePopupControl : PopupControlBase
    {
        public string Phone;
        public int MaxPhones;

        public EditPhonePopupControl()
        {
            InitializeComponent();
        }

        public override void AfterShow()
        {
            // A null Phone shows as an empty box, so the Length read below always has text.
            EditText.Text = this.Phone ?? "";
            EditText.Focus();
            // Puts the caret after the last character instead of at the start.
            EditText.SelectionStart = EditText.Text.Length;
        }

        void AcceptRename_Click(object sender, RoutedEventArgs e)
        {
            Hide(EditText.Text);
        }

        void CancelRename_Click(object sender, RoutedEventArgs e)
        {
            // Null marks a cancel; an accepted empty box passes an empty string instead.
            Hide(null);
        }

        private void textbox_GotFocus(object sender, RoutedEventArgs e)
        {
            var textBox = sender as Control;
            Helper.RefreshControlToNewTheme(textBox);
        }

        private void textbox_LostFocus(object sender, RoutedEventArgs e)
        {
            var textBox = sender as Control;
            Helper.RefreshControlToOldTheme(textBox);
        }
    }
}
