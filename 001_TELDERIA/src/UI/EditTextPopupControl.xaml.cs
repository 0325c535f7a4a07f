/*
 * Popup for editing one text value under a header, optionally capped at a number of UTF-8 bytes.
 * Accept closes the popup with the current text, Cancel closes it with null, and showing it
 * focuses the box and selects the whole text for overwriting.
 */
using System;
using System.Text;
using System.Windows.Controls;
using System.Windows.Input;


namespace TELDERIA.UI
{
    public partial class EditTextPopupControl : PopupControlBase
    {
        /// <summary>
        /// Limit in UTF-8 bytes rather than characters; 0 or less means no limit.
        /// </summary>
        private int maxLength = 0;

        public EditTextPopupControl()
        {
            InitializeComponent();
        }


        public string Key
        {
            get { return HeaderText.Text; }
            set { HeaderText.Text = value; }
        }

        public string Value
        {
            get { return ValueText.Text; }
            set { ValueText.Text = value; }
        }

        public int MaxLength
        {
            get { return maxLength; }
            set { maxLength = value; }
        }

        public override void AfterShow()
        {
            ValueText.Focus();
            ValueText.SelectAll();
        }

        public override void BeforeHide()
        {
            base.BeforeHide();
        }

        private void AcceptRename_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Hide(Value);
        }

        private void CancelRename_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Hide(null);
        }

        private void textbox_GotFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            var eControl = sender as Control;

            Helper.RefreshControlToNewTheme(eControl);
        }

        private void textbox_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            var eControl = sender as Control;

            Helper.RefreshControlToOldTheme(eControl);
        }

        private void ValueText_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (maxLength > 0)
            {
                int num = ValueText.SelectionStart;
                int length = ValueText.SelectionLength;
                // Removes one character at a time from the end until the UTF-8 size fits; with a
                // limit of 5, "абв" is 6 bytes and becomes "аб" at 4 bytes. Setting Text here
                // raises TextChanged again, which then finds the text already within the limit.
                while (Encoding.UTF8.GetByteCount(ValueText.Text) > maxLength && ValueText.Text.Length > 0)
                {
                    ValueText.Text = ValueText.Text.Substring(0, ValueText.Text.Length - 1);
                }
                // The saved caret and selection are clamped to the shortened text so they never
                // point past its end.
                ValueText.SelectionStart = Math.Min(num, ValueText.Text.Length);
                ValueText.SelectionLength = Math.Min(length, ValueText.Text.Length - ValueText.SelectionStart);
            }

        }
    }
}
