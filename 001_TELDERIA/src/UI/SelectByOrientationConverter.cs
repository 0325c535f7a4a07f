/*
 * Returns one of seven configurable objects depending on a page orientation value, so a binding
 * can pick a different value per orientation. Convert unboxes the bound value and switches on it
 * to choose a property. Unset properties return null. ConvertBack always returns Landscape,
 * whatever it is given.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Microsoft.Phone.Controls;

namespace TELDERIA.UI
{
	public class SelectByOrientationConverter : IValueConverter
	{
		private object noneValue;
		private object portraitValue;
		private object landscapeValue;
		private object portraitUpValue;
		private object portraitDownValue;
		private object landscapeLeftValue;
		private object landscapeRightValue;
		
		public object NoneValue
		{
			get { return noneValue; }
			set { noneValue = value; }
		}
		
		public object PortraitValue
		{
			get { return portraitValue; }
			set { portraitValue = value; }
		}

		public object LandscapeValue
		{
			get { return landscapeValue; }
			set { landscapeValue = value; }
		}

		public object PortraitUpValue
		{
			get { return portraitUpValue; }
			set { portraitUpValue = value; }
		}

		public object PortraitDownValue
		{
			get { return portraitDownValue; }
			set { portraitDownValue = value; }
		}

		public object LandscapeLeftValue
		{
			get { return landscapeLeftValue; }
			set { landscapeLeftValue = value; }
		}

		public object LandscapeRightValue
		{
			get { return landscapeRightValue; }
			set { landscapeRightValue = value; }
		}

		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			PageOrientation orientation;
			try
			{
				// A null or non-orientation value makes this unboxing throw, and the catch treats
				// it as Portrait, so PortraitValue is returned.
				orientation = (PageOrientation)value;
			}
			catch
			{
				orientation = PageOrientation.Portrait;
			}

			// Only exact matches pick a value: PortraitUp returns PortraitUpValue, not
			// PortraitValue. Any other value, such as None, falls to NoneValue.
			switch (orientation)
			{
				case PageOrientation.Portrait: return PortraitValue;
				case PageOrientation.Landscape: return LandscapeValue;

				case PageOrientation.PortraitUp: return PortraitUpValue;
				case PageOrientation.PortraitDown: return PortraitDownValue;

				case PageOrientation.LandscapeLeft: return LandscapeLeftValue;
				case PageOrientation.LandscapeRight: return LandscapeRightValue;

				default: return NoneValue;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return PageOrientation.Landscape;
		}

		#endregion
	}
}
