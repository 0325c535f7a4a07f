/*
 * Shows a caller-supplied collection in a list box and hands the first item the user selects to a
 * callback. Callers set Items, ItemTemplate and OnAccept before the popup is shown. BeforeShow
 * binds the collection and template to the list box, and each selection calls OnAccept and then
 * hides the popup.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Threading;

namespace TELDERIA.UI
{
    public partial class SelectSinglePopup : PopupControlBase
    {
        public SelectSinglePopup()
        {
            InitializeComponent();
        }

        #region PopupControlBase Members

        public System.Windows.DataTemplate ItemTemplate = null;
        public System.Collections.IEnumerable Items = null;
        public Action<object> OnAccept = null;
        public override void BeforeShow()
        {
            // Binding happens here, so changes to Items or ItemTemplate after showing do not reach
            // the list box.
            ListBoxContainer.ItemsSource = Items;
            ListBoxContainer.ItemTemplate = ItemTemplate;



            base.BeforeShow();
        }
        #endregion

        private void ListBoxContainer_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (null != e.AddedItems)
                if (e.AddedItems.Count > 0)
                {

                    // Only the first newly added item is reported, even if one change selects
                    // several items.
                    OnAccept(e.AddedItems[0]);

                    Hide(null);
                }
        }
    }
}
