/*
 * Lets a string be bound onto a Run through an attached property: each change of BindableText
 * copies the new value into the Run's Text, and null becomes an empty string.
 */
using System.Windows;
using System.Windows.Documents;

namespace TELDERIA.UI
{
	public static class RunBindHelper
	{
		public static readonly DependencyProperty BindableTextProperty =
			DependencyProperty.RegisterAttached("BindableText", typeof(string), typeof(RunBindHelper),
				new PropertyMetadata(null, delegate(DependencyObject obj, DependencyPropertyChangedEventArgs args)
				{
					// Any other DependencyObject stores the value, but nothing is shown.
					var run = obj as Run;
					if (run != null)
					{
						run.Text = args.NewValue != null ? args.NewValue.ToString() : "";
					}
				})
			);

		public static string GetBindableText(DependencyObject obj)
		{
			return (string)obj.GetValue(BindableTextProperty);
		}

		public static void SetBindableText(DependencyObject obj, string value)
		{
			obj.SetValue(BindableTextProperty, value);
		}
	}
}
