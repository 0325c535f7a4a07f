/*
 * Page showing the image held in the static Image field, refreshed on each navigation.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;

namespace TELDERIA.Debug
{
	public partial class PushStatPage : PhoneApplicationPage
	{
		public PushStatPage()
		{
			InitializeComponent();
		}
		public static ImageSource Image;
		protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
		{
			base.OnNavigatedTo(e);
			Update();
		}
		public void Update()
		{
			// Clearing first makes the image reload even when Image is the same object as before.
			image1.Source = null;
			image1.Source = Image;
		}
	}
}
