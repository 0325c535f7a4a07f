// Stand-in of the Windows Phone toolkit primitives: the toggle switch button and the looping selector's data source.
using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Microsoft.Phone.Controls.Primitives
{
    public class ToggleSwitchButton : ToggleButton
    {
    }

    public interface ILoopingSelectorDataSource
    {
        object GetNext(object relativeTo);
        object GetPrevious(object relativeTo);
        object SelectedItem { get; set; }
        event EventHandler<SelectionChangedEventArgs> SelectionChanged;
    }
}
