/*
 * A popup whose close button hides the popup and then navigates back to the previous page.
 */
using System.Windows;
using System.Windows.Controls;
using static TELDERIA.UI.Helper;
using Microsoft.Phone.Controls;

namespace TELDERIA.UI
{
    public partial class ExitWithPushPopup : PopupControlBase
    {
        public ExitWithPushPopup()
        {
            InitializeComponent();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // The popup is hidden before navigating back, so it is dismissed before the page
            // changes.
            this.Hide(null);
            Navigate.GoBack();
        }
    }
}
