/*
 * A user control whose list picker, when tapped in normal mode, opens itself through a call to
 * Open().
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

namespace TELDERIA.UI
{
    public partial class WimAddressEditor : UserControl
    {
        public WimAddressEditor()
        {
            InitializeComponent();
        }

        private void listPicker1_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            var listPicker = (ListPicker)sender;

            // Open() is called only in normal mode; a tap in any other mode is left unhandled
            // here.
            if(listPicker.ListPickerMode == ListPickerMode.Normal)
                listPicker.Open();
        }
    }
}
