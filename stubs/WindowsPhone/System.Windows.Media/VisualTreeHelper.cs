// Stand-in of the Silverlight/Windows Phone 7 platform: walks the stand-in's element tree.
using System.Collections.Generic;
using System.Linq;

namespace System.Windows.Media
{
    /// <summary>
    /// Only parent and child lookups exist; the platform's FindElementsInHostCoordinates hit
    /// testing is absent here.
    /// </summary>
    public static class VisualTreeHelper
    {
        public static DependencyObject GetParent(DependencyObject reference)
        {
            UIElement e = reference as UIElement;
            return e != null ? e.VisualParent : null;
        }

        public static int GetChildrenCount(DependencyObject reference)
        {
            UIElement e = reference as UIElement;
            return e != null ? e.VisualChildren.Count() : 0;
        }

        public static DependencyObject GetChild(DependencyObject reference, int childIndex)
        {
            UIElement e = reference as UIElement;
            if (e == null) throw new ArgumentOutOfRangeException("childIndex");
            return e.VisualChildren.ElementAt(childIndex);
        }
    }
}
