/*
 * Keeps a StackPanel as wide as the screen in its current orientation: the constructor binds
 * ScreenOrientation to the root frame's Orientation, and each change resizes the panel from the
 * frame's actual size.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.Phone.Controls;

namespace TELDERIA.UI
{
	public class PopupStackPanel : StackPanel
    {
		public PopupStackPanel()
		{
			PhoneApplicationFrame frame = ((PhoneApplicationFrame)(Application.Current.RootVisual));
			SetBinding(ScreenOrientationProperty, new Binding()
			{
				Source = frame,
				Path = new PropertyPath("Orientation"),
			});
		}

		public static readonly DependencyProperty ScreenOrientationProperty =
			DependencyProperty.Register(
				"ScreenOrientation",
				typeof(PageOrientation),
				typeof(PopupStackPanel),
				new PropertyMetadata(
					new PropertyChangedCallback((s, e) =>
					{
						var panel = s as PopupStackPanel;
						if (panel == null) return;
						var orientation = (PageOrientation)(e.NewValue);

						PhoneApplicationFrame frame = ((PhoneApplicationFrame)(Application.Current.RootVisual));

						// With a frame measuring 480 by 800, landscape gives a Width of 800 and
						// portrait gives 480; a value with neither flag set leaves Width
						// unchanged.
						if ((orientation & PageOrientation.Landscape) == PageOrientation.Landscape)
						{
							panel.Width = System.Math.Max(frame.ActualHeight, frame.ActualWidth);
						}
						else if ((orientation & PageOrientation.Portrait) == PageOrientation.Portrait)
						{
							panel.Width = System.Math.Min(frame.ActualHeight, frame.ActualWidth);
						}
					})));
	}
}
