/*
 * Code-behind for a user control: the constructor loads its XAML, and a tap handler opens a
 * ListPicker when it is tapped in Normal mode.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

namespace TELDERIA.UI
{
    public partial class WimJobEditor : UserControl
    {
        public WimJobEditor()
        {
            InitializeComponent();
        }

        private void ListPicker_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            ListPicker picker = (ListPicker)sender;
            // Only Normal mode calls Open; in any other mode the tap is ignored. The cast above
            // throws if the sender is not a ListPicker.
            if (picker.ListPickerMode == ListPickerMode.Normal)
            {
                picker.Open();
            }
        }
    }
}
