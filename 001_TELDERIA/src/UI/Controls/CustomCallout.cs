// Replacement of the missing callout control: a plain content control that its page shows or hides.
using System.Windows.Controls;

namespace TELDERIA.UI.Controls
{
    public class CustomCallout : ContentControl
    {
    }
}
