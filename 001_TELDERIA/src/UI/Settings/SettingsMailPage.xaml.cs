#if DEBUG
#endif
using Microsoft.Phone.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using TELDERIA.Data;
using TELDERIA.Localization;
using TELDERIA.Server;

namespace TELDERIA.UI.Settings
{
    public partial class SettingsMailPage : PhoneApplicationPage
    {
        public SettingsMailPage()
        {
            InitializeComponent();
        }
    }
}
