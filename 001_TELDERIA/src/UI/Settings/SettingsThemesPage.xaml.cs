/*
 * Lets the user pick a colour scheme from a fixed static array of ThemeDercriptor tiles. On
 * arrival the list is bound to that array, and the entry whose Id matches the saved ColorScheme is
 * selected. SelectionChanged flips IsSelected on the removed and added items, which raises change
 * notices for BorderThickness and TileMargin so each bound tile restyles. On leaving, the selected
 * index is mapped back to a scheme Id, which is saved only if it differs from the stored one.
 * Tapping the grid goes back, which runs that save.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Microsoft.Phone.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Navigation;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using TELDERIA.Data;
using TELDERIA.Localization;
using TELDERIA.Logger;


namespace TELDERIA.UI.Settings
{
    public partial class SettingsThemesPage : PhoneApplicationPage
    {
        public class ThemeDercriptor: INotifyPropertyChanged
        {
            /// <summary>
            /// This array is static, so it is built once when the type is first used. The same
            /// descriptor objects, including their IsSelected state, are reused on every visit. The
            /// System brush is read from PhoneAccentBrush at that moment. Only Default and System
            /// get a logo Uri as Content; the other four leave Content null.
            /// </summary>
            public static readonly ThemeDercriptor[] Themes = new[]
                    {
                        new ThemeDercriptor(AppScheme.Schemes.Default, Localization.UI.UI_Settings_ColorScheme_Default, new ImageBrush(){ ImageSource=new BitmapImage(new Uri("/Images/Skins/Default/bg.png", UriKind.Relative))}, new Uri("/Images/Logos/White/agent.png", UriKind.Relative)),
                        new ThemeDercriptor(AppScheme.Schemes.System, Localization.UI.UI_Settings_ColorScheme_System, (Brush)Application.Current.Resources["PhoneAccentBrush"], new Uri("/Images/Logos/wp7_logo.png", UriKind.Relative)),
                        new ThemeDercriptor(AppScheme.Schemes.Pink, Localization.UI.UI_Settings_ColorScheme_Pink, new ImageBrush(){  ImageSource=new BitmapImage(new Uri("/Images/Skins/Pink/bg.jpg", UriKind.Relative)), Stretch=Stretch.None}),
                        new ThemeDercriptor(AppScheme.Schemes.Dark, Localization.UI.UI_Settings_ColorScheme_Dark, new ImageBrush(){ ImageSource=new BitmapImage(new Uri("/Images/Skins/Dark/bg.jpg", UriKind.Relative)), Stretch=Stretch.None}),
                        new ThemeDercriptor(AppScheme.Schemes.Wood, Localization.UI.UI_Settings_ColorScheme_Wood, new  ImageBrush(){ ImageSource=new BitmapImage(new Uri("/Images/Skins/Wood/bg.jpg", UriKind.Relative)), Stretch=Stretch.None}),
                        new ThemeDercriptor(AppScheme.Schemes.Leather, Localization.UI.UI_Settings_ColorScheme_Leather, new ImageBrush(){ ImageSource=new BitmapImage(new Uri("/Images/Skins/Leather/bg.jpg", UriKind.Relative)), Stretch=Stretch.None})
                    };

            public ThemeDercriptor(AppScheme.Schemes id, string name, Brush background)
            {
                Name = name;
                Background = background;
                Id = id;
                IsSelected = false;
            }

            /// <summary>
            /// Chains to the three-argument constructor for the shared fields, then adds the
            /// Content value.
            /// </summary>
            public ThemeDercriptor(AppScheme.Schemes id, string name, Brush background, object content) : this(id, name, background)
            {
                Content = content;
            }

            public AppScheme.Schemes Id { get; private set; }
            public string Name { get; private set; }
            public Brush Background { get; private set; }
            public object Content { get; private set; }

            private bool _isSelected;
            /// <summary>
            /// The setter raises notices only for the two derived properties, not for IsSelected
            /// itself. It raises them even when the value does not change.
            /// </summary>
            public bool IsSelected
            {
                get { return _isSelected; }
                set
                {
                    _isSelected = value;
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs("BorderThickness"));
                        PropertyChanged(this, new PropertyChangedEventArgs("TileMargin"));
                    }
                }
            }
            private static Thickness SelectedThickness = new Thickness(1);
            private static Thickness NotSelecteThickness = new Thickness(4);
            /// <summary>
            /// An unselected tile gets a border of 1, and a selected tile gets a border of 4.
            /// </summary>
            public Thickness BorderThickness
            {
                get
                {
                    if (!_isSelected)
                        return SelectedThickness;
                    return NotSelecteThickness;
                }
            }

            private static Thickness NotSelectedMargins = new Thickness(-1, -1, -1, -1);
            private static Thickness SelectedMargins = new Thickness(-4, -4, -4, -4);

            /// <summary>
            /// In each state the negative margin equals the border width: -1 with a border of 1,
            /// and -4 with a border of 4.
            /// </summary>
            public Thickness TileMargin
            {
                get
                {
                    if (!_isSelected)
                        return NotSelectedMargins;
                    return SelectedMargins;
                }
            }

            #region INotifyPropertyChanged Members

            public event PropertyChangedEventHandler PropertyChanged;

            #endregion
        }

        public SettingsThemesPage()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            this.ThemesList.ItemsSource = ThemeDercriptor.Themes;
            // If no descriptor's Id matches the saved scheme, FirstOrDefault gives null and no
            // tile starts selected.
            this.ThemesList.SelectedItem = ThemeDercriptor.Themes.FirstOrDefault(a => a.Id == AppData.Instance.Settings.ColorScheme);
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            if ((ThemesList.SelectedItem as ThemeDercriptor) != null)
            {
                // SelectedIndex can index Themes directly because ThemesList's ItemsSource is that
                // same array. For example, index 2 maps to Pink.
                var newScheme = ThemeDercriptor.Themes[ThemesList.SelectedIndex].Id;
                // Settings are written only when the scheme actually changed, so leaving without a
                // new choice saves nothing.
                if (newScheme != AppData.Instance.Settings.ColorScheme)
                {
                    AppData.Instance.Settings.ColorScheme = newScheme;
                    AppData.SaveAppState(AppDataElement.Settings);
                }
            }
        }

        /// <summary>
        /// Removed items are cleared before added items are marked. With a single selection, the
        /// old tile loses its highlight and the new tile gains it.
        /// </summary>
        private void ThemesList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // все тумбы не выбраны
            if (e.RemovedItems != null)
                foreach (ThemeDercriptor el in e.RemovedItems)
                    el.IsSelected = false;
            // выбраная тумба
            if (e.AddedItems != null)
                foreach (ThemeDercriptor el in e.AddedItems)
                    el.IsSelected = true;
        }


        private void MouseDownDefaultAnimation(object sender, MouseButtonEventArgs e)
        {
            Helper.PlayTilePressStoryboard(sender as FrameworkElement);
        }

        private void MouseUpDefaultAnimation(object sender, MouseButtonEventArgs e)
        {
            Helper.PlayTileReleaseStoryboard(sender as FrameworkElement);
        }

        private void MouseLeaveDefaultAnimation(object sender, MouseEventArgs e)
        {
            Helper.PlayTileReleaseStoryboard(sender as FrameworkElement);
        }

        private void Grid_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Going back fires OnNavigatedFrom, which is where the chosen scheme is stored.
            NavigationService.GoBack();
        }
    }
}
