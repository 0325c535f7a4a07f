// Stand-in of the Silverlight/Windows Phone 7 platform: buttons, check boxes and radio buttons.
using System.Windows.Controls.Primitives;

namespace System.Windows.Controls
{
    public class Button : ButtonBase
    {
    }

    public class HyperlinkButton : ButtonBase
    {
    }

    public class CheckBox : ToggleButton
    {
    }

    public class RadioButton : ToggleButton
    {
        public string GroupName { get; set; }

        protected override void OnToggle() { IsChecked = true; }

        // Unchecks the other radio buttons of the group (same GroupName under the same root, or same parent without a name).
        protected override void OnChecked(RoutedEventArgs e)
        {
            UIElement scope = VisualParent;
            if (GroupName != null) while (scope != null && scope.VisualParent != null) scope = scope.VisualParent;
            if (scope != null) Uncheck(scope);
            base.OnChecked(e);
        }

        void Uncheck(UIElement e)
        {
            foreach (UIElement c in e.VisualChildren)
            {
                RadioButton r = c as RadioButton;
                if (r != null && r != this && r.GroupName == GroupName) r.IsChecked = false;
                if (GroupName != null) Uncheck(c);
            }
        }
    }
}
