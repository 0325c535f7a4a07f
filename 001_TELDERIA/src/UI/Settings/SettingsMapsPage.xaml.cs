#if DEBUG
#endif
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using TELDERIA.Data;
using TELDERIA.Localization;
using TELDERIA.Server;
using TELDERIA.UI.Controls;


namespace TELDERIA.UI.Settings
{
    public partial class SettingsMapsPage : PhoneApplicationPage
    {
        public SettingsMapsPage()
        {
            InitializeComponent();
        }
    }
}
