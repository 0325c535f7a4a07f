/*
 * Asks whether to save on exit and reports the choice through OnComplete when the popup hides.
 * BeforeShow resets the result to Cancel, and the Save and Don't Save buttons set Yes or No before
 * hiding. Any other way of closing therefore reports Cancel.
 */
using System;
using System.Windows;

namespace TELDERIA.UI
{
    public partial class SaveOnExitPopup : PopupControlBase
    {
        public Action<MessageBoxResult> OnComplete;
        private MessageBoxResult resultMessage;

        public SaveOnExitPopup()
        {
            this.InitializeComponent();
        }

        public override void BeforeShow()
        {
            resultMessage = MessageBoxResult.Cancel;

            base.BeforeShow();
        }

        public override void BeforeHide()
        {
            // The callback gets this showing's result before base.BeforeHide runs.
            var handler = OnComplete;
            if (handler != null)
            {
                OnComplete(resultMessage);
            }

            base.BeforeHide();
        }

        private void SaveButton_Click(object sender, RoutedEventArgs e)
        {
            resultMessage = MessageBoxResult.Yes;

            this.Hide();
        }

        private void DontSaveButton_Click(object sender, RoutedEventArgs e)
        {
            resultMessage = MessageBoxResult.No;

            this.Hide();
        }
    }
}
