/*
 * Abstract base for profile entries shown in the UI: subclasses supply an icon and an invoke
 * action, and the enabled flag picks the text brush.
 */
using TELDERIA.Data;
using System.Windows.Media;

namespace TELDERIA.UI
{
	public abstract class ProfileItemEx : ProfileItem
	{
		public abstract ImageSource Icon { get; }
		internal abstract void Invoke();

		public ProfileItemEx()
		{
		}

		public ProfileItemEx(string key, string value)
			: base(key, value)
		{
		}
		/// <summary>
		/// Always true unless a subclass overrides it, which switches Foreground to the header
		/// brush.
		/// </summary>
		public virtual bool Enable
		{
			get { return true; }
		}

		public System.Windows.Media.Brush Foreground
		{
			get
			{
				if (!Enable)
				{
					return AppResources.UiScheme.HeaderForeground;
				}
				else
				{
					return AppResources.UiScheme.ActiveTextForeground;
				}
			}
		}
	}
}
