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
        bool? isChecked = false;

        public bool? IsChecked
        {
            get { return isChecked; }
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                RoutedEventArgs e = new RoutedEventArgs { OriginalSource = this };
                if (value == true) OnChecked(e);
                else if (value == false) OnUnchecked(e);
            }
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
