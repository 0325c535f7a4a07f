/*
 * Debug helpers: a byte array formatter, and a wrapper that exposes a visual tree one level at a
 * time for inspection.
 */
using System.Diagnostics;
using System.Linq;

namespace TELDERIA.Debug
{
	public static class DebugInfoSerializer
	{
		public static string ToString(byte[] array)
		{
			// Each byte becomes two uppercase hex digits, so {10, 255} gives "0A, FF".
			return string.Join(", ", array.Select(a => a.ToString("X2")));
		}
	}

	public class UITreeViewer
	{
		System.Windows.DependencyObject _root;
		public UITreeViewer(System.Windows.DependencyObject root)
		{
			_root = root;
		}

		public System.Windows.DependencyObject Root
		{
			get { return _root; }
			set { _root = value; }
		}

		public UITreeViewer[] Items
		{
			get
			{
				// A null root yields no children; otherwise every read of Items builds fresh
				// wrappers.
				if (_root == null)
					return new UITreeViewer[] { };

				var i = System.Windows.Media.VisualTreeHelper.GetChildrenCount(_root);
				var result = new UITreeViewer[i];
				if (i > 0)
				{
					for (int j = 0; j < i; j++)
					{
						var child = System.Windows.Media.VisualTreeHelper.GetChild(_root, j);
						result[j] = new UITreeViewer(child);
					}
				}
				return result;
			}
		}

		public override string ToString()
		{
			if (_root != null)
				return _root.ToString();
			return null;
		}
	}
}
