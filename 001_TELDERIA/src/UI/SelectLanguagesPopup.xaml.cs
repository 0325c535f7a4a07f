/*
 * A popup for picking languages by checkbox. BeforeShow fills the list from Language.Languages,
 * pre-ticking any entry found in SelectedItems. BeforeHide passes the ticked languages to
 * OnAccept. Set SelectedItems and OnAccept before the popup is shown. Tapping a row toggles its
 * checkbox.
 */
using System.Windows.Controls;
using System.Collections.Generic;
using TELDERIA.Localization;
using System.Windows.Input;
using System.Windows;
using TELDERIA.UI;
using System.Linq;

namespace TELDERIA.UI
{
    public partial class SelectLanguagesPopup : PopupControlBase
    {
        public SelectLanguagesPopup()
        {
            InitializeComponent();
        }

        public class SelectLanguagesPopupItem
        {
            public Language Value { get; set; }
            public bool Selected { get; set; }
        }

        public DataTemplate ItemTemplate;
        public System.Collections.IEnumerable Items;
        public System.Action<Language[]> OnAccept;
        public Language[] SelectedItems;

        public override void BeforeShow()
        {
            // Entries with a null or empty Id are left out. If SelectedItems is null, no entry
            // starts ticked. The result must stay an array, because BeforeHide casts ItemsSource
            // back to SelectLanguagesPopupItem[].
            ListBoxContainer.ItemsSource = Language.Languages.Where(a => !string.IsNullOrEmpty(a.Id)).Select(a => new SelectLanguagesPopupItem { Value = a, Selected = SelectedItems != null && SelectedItems.Contains(a) }).ToArray();
            base.BeforeShow();
        }

        public override void BeforeHide()
        {
            if (OnAccept != null)
            {
                // This runs on every hide. If nothing is ticked, OnAccept gets an empty array.
                OnAccept(((SelectLanguagesPopupItem[]) ListBoxContainer.ItemsSource).Where(a => a.Selected).Select(a => a.Value).ToArray());
            }
            base.BeforeHide();
        }

        private void Grid_Tap(object sender, GestureEventArgs e)
        {
            // Finds the first CheckBox inside the tapped row.
            var src = Helper.Descendants(sender as FrameworkElement, a => a is CheckBox).OfType<CheckBox>().FirstOrDefault();
            if (src == null) return;
            // A tap that lands on the checkbox already toggles it, so toggling here as well would
            // undo that change.
            if (Helper.Descendants(src, a => a.Equals(e.OriginalSource)).FirstOrDefault() != null) return;
            src.IsChecked = !src.IsChecked;
        }

        private void CheckBox_Loaded(object sender, RoutedEventArgs e)
        {
            Helper.RefreshUIComponentsStyle(sender, e);
        }
    }

    partial class SelectLanguagesPopup : PopupControlBase
    {
        /// <summary>
        /// LayoutRoot
        /// </summary>
        internal Grid LayoutRoot;

        /// <summary>
        /// gridMain
        /// </summary>
        internal Grid gridMain;

        /// <summary>
        /// textBlock1
        /// </summary>
        internal TextBlock textBlock1;

        /// <summary>
        /// ListBoxContainer
        /// </summary>
        internal ListBox ListBoxContainer;

        /// <summary>
        /// Makes InitializeComponent load the XAML only once.
        /// </summary>
        private bool _contentLoaded;

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent()
        {
            if (_contentLoaded) return;
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/Core;component/UI/Popups/SelectLanguagesPopup.xaml", System.UriKind.Relative));
            LayoutRoot = (Grid)FindName("LayoutRoot");
            gridMain = (Grid)FindName("gridMain");
            textBlock1 = (TextBlock)FindName("textBlock1");
            ListBoxContainer = (ListBox)FindName("ListBoxContainer");
        }
    }
}
