/*
 * Mirrors a WimSearchCriteria through WPF dependency properties so that bindings can edit it. Each
 * UiX property has a change callback that writes the new value into the matching member of
 * Instance. Data flows one way, from the dependency properties into Instance. The getters read the
 * dependency-property store, not Instance, so changes made directly to Instance are not reflected
 * back.
 */
using System.Windows;
using TELDERIA.Server.Wim;

namespace TELDERIA.UI
{
	public class SearchCriteriaEditor : DependencyObject
	{
		/// <summary>
		/// Each editor creates it once, and this class never replaces it. Its starting values are
		/// not copied into the UiX properties.
		/// </summary>
		public WimSearchCriteria Instance = new WimSearchCriteria();
		/// <summary>
		/// Callbacks run only when the value actually changes. A property left at its registered
		/// default (null for the strings, false for the bools, 0 for the ints, the zero value for
		/// Gender) never writes into Instance.
		/// </summary>
		public static readonly DependencyProperty UiKeywordProperty =
			DependencyProperty.Register("UiKeyword", typeof(string), typeof(SearchCriteriaEditor),
			new PropertyMetadata((d, e) => ((SearchCriteriaEditor)d).Instance.Keyword = (string)e.NewValue));

		public static readonly DependencyProperty UiAuthRequiredProperty =
			DependencyProperty.Register("UiAuthRequired", typeof(bool), typeof(SearchCriteriaEditor),
			new PropertyMetadata((d, e) => ((SearchCriteriaEditor)d).Instance.AuthRequired = (bool)e.NewValue));

		public static readonly DependencyProperty UiLanguageProperty =
			DependencyProperty.Register("UiLanguage", typeof(string), typeof(SearchCriteriaEditor),
			new PropertyMetadata((d, e) => ((SearchCriteriaEditor)d).Instance.Language = (string)e.NewValue));

		public static readonly DependencyProperty UiOnlineProperty =
			DependencyProperty.Register("UiOnline", typeof(bool), typeof(SearchCriteriaEditor),
			new PropertyMetadata((d, e) => ((SearchCriteriaEditor)d).Instance.Online = (bool)e.NewValue));

		public static readonly DependencyProperty UiPhotoProperty =
			DependencyProperty.Register("UiPhoto", typeof(bool), typeof(SearchCriteriaEditor),
			new PropertyMetadata((d, e) => ((SearchCriteriaEditor)d).Instance.Photo = (bool)e.NewValue));

		/// <summary>
		/// For example, setting UiAgeMin to 18 runs the callback with NewValue 18, which is unboxed
		/// as int and assigned to Instance.AgeMin.
		/// </summary>
		public static readonly DependencyProperty UiAgeMinProperty =
			DependencyProperty.Register("UiAgeMin", typeof(int), typeof(SearchCriteriaEditor),
			new PropertyMetadata((d, e) => ((SearchCriteriaEditor)d).Instance.AgeMin = (int)e.NewValue));

		public static readonly DependencyProperty UiAgeMaxProperty =
			DependencyProperty.Register("UiAgeMax", typeof(int), typeof(SearchCriteriaEditor),
			new PropertyMetadata((d, e) => ((SearchCriteriaEditor)d).Instance.AgeMax = (int)e.NewValue));

		public static readonly DependencyProperty UiGenderProperty =
			DependencyProperty.Register("UiGender", typeof(Gender), typeof(SearchCriteriaEditor),
			new PropertyMetadata((d, e) => ((SearchCriteriaEditor)d).Instance.Gender = (Gender)e.NewValue));

		/// <summary>
		/// These wrappers call GetValue and SetValue, so setting UiKeyword from code runs the same
		/// callback that a binding would.
		/// </summary>
		public string UiKeyword 
		{ 
			get { return (string)GetValue(UiKeywordProperty); } 
			set { SetValue(UiKeywordProperty, value); } 
		}

		public bool UiAuthRequired 
		{ 
			get { return (bool)GetValue(UiAuthRequiredProperty); } 
			set { SetValue(UiAuthRequiredProperty, value); } 
		}

		public string UiLanguage 
		{ 
			get { return (string)GetValue(UiLanguageProperty); } 
			set { SetValue(UiLanguageProperty, value); } 
		}

		public bool UiOnline 
		{ 
			get { return (bool)GetValue(UiOnlineProperty); } 
			set { SetValue(UiOnlineProperty, value); } 
		}

		public bool UiPhoto 
		{ 
			get { return (bool)GetValue(UiPhotoProperty); } 
			set { SetValue(UiPhotoProperty, value); } 
		}

		public int UiAgeMin 
		{ 
			get { return (int)GetValue(UiAgeMinProperty); } 
			set { SetValue(UiAgeMinProperty, value); } 
		}

		public int UiAgeMax 
		{ 
			get { return (int)GetValue(UiAgeMaxProperty); } 
			set { SetValue(UiAgeMaxProperty, value); } 
		}

		public Gender UiGender 
		{ 
			get { return (Gender)GetValue(UiGenderProperty); } 
			set { SetValue(UiGenderProperty, value); } 
		}
	}
}
