/*
 * Base for looping selector data sources. It stores the selected item and raises SelectionChanged,
 * while derived classes supply neighbours through GetNext and GetPrevious.
 */
namespace TELDERIA.UI
{
    using System;
    using System.Windows.Controls;
    using Microsoft.Phone.Controls.Primitives;

    public abstract class LoopingDataSourceBase : ILoopingSelectorDataSource
    {
        private object _selectedItem;

        public object SelectedItem
        {
            get
            {
                return this._selectedItem;
            }
            set
            {
                // An equal value, judged by object.Equals so two nulls count as equal, raises
                // nothing. Otherwise the event carries the old and new items as one-element
                // arrays.
                if (!(object.Equals(this._selectedItem, value)))
                {
                    var oldValue = this._selectedItem;
                    this._selectedItem = value;
                    this.OnSelectionChanged(oldValue, this._selectedItem);
                }
            }
        }

        public abstract object GetNext(object relativeTo);
        public abstract object GetPrevious(object relativeTo);

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        protected virtual void OnSelectionChanged(object oldSelectedItem, object newSelectedItem)
        {
            // Copying the delegate first means an unsubscribe between the check and the call
            // cannot leave a null handler.
            var handler = this.SelectionChanged;
            if (handler != null)
            {
                handler(this, new SelectionChangedEventArgs(new object[] { oldSelectedItem }, new object[] { newSelectedItem }));
            }
        }
    }
}
