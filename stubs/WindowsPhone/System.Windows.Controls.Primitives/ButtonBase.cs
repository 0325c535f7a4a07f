// Stand-in of the Silverlight/Windows Phone 7 platform: button and toggle button bases.
namespace System.Windows.Controls.Primitives
{
    public abstract class ButtonBase : ContentControl
    {
        protected ButtonBase()
        {
            MouseLeftButtonDown += (s, e) => { e.Handled = true; };
            MouseLeftButtonUp += (s, e) =>
            {
                e.Handled = true;
                if (IsEnabled) OnClick();
            };
        }

        public event RoutedEventHandler Click;

        protected virtual void OnClick()
        {
            if (Click != null) Click(this, new RoutedEventArgs { OriginalSource = this });
        }

        // Clicks the button as a touch on it would (used by the device stand-in).
        internal void RaiseClick() { if (IsEnabled) OnClick(); }
    }

    public class ToggleButton : ButtonBase
    {
        // A dependency property, so that a binding (TwoWay too) reaches it.
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool?), typeof(ToggleButton),
            new PropertyMetadata(false, (d, e) => ((ToggleButton)d).OnIsCheckedChanged((bool?)e.NewValue)));

        // The face a touch lands on (the check mark and content of the control's template), so that a tap's OriginalSource lies inside the control.
        internal readonly Border Face;

        public ToggleButton() { Face = new Border { VisualParent = this }; }

        internal override System.Collections.Generic.IEnumerable<UIElement> VisualChildren
        {
            get
            {
                foreach (UIElement c in base.VisualChildren) yield return c;
                yield return Face;
            }
        }

        public bool? IsChecked
        {
            get { return (bool?)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }

        void OnIsCheckedChanged(bool? value)
        {
            RoutedEventArgs e = new RoutedEventArgs { OriginalSource = this };
            if (value == true) OnChecked(e);
            else if (value == false) OnUnchecked(e);
        }

        public event RoutedEventHandler Checked;
        public event RoutedEventHandler Unchecked;

        protected virtual void OnChecked(RoutedEventArgs e) { if (Checked != null) Checked(this, e); }
        protected virtual void OnUnchecked(RoutedEventArgs e) { if (Unchecked != null) Unchecked(this, e); }

        protected virtual void OnToggle()
        {
            IsChecked = IsChecked != true;
        }

        protected override void OnClick()
        {
            OnToggle();
            base.OnClick();
        }
    }
}
