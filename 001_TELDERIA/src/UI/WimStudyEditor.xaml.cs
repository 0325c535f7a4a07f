/*
 * Code-behind for a user control: the constructor loads its XAML, and the listPicker1 tap handler
 * opens the tapped ListPicker only while it is in Normal mode.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

namespace TELDERIA.UI
{
    public partial class WimStudyEditor : UserControl
    {
        public WimStudyEditor()
        {
            InitializeComponent();
        }

        private void listPicker1_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            ListPicker picker = (ListPicker)sender;
            // In any other mode the handler does nothing. The cast above throws if the handler is
            // attached to a non-ListPicker.
            if (picker.ListPickerMode == ListPickerMode.Normal)
            {
                picker.Open();
            }
        }
    }
}
