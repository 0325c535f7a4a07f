// Stand-in of the Silverlight/Windows Phone 7 platform: image element (nothing is drawn).
using System.Windows.Media;

namespace System.Windows.Controls
{
    public sealed class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
        public Stretch Stretch { get; set; } = Stretch.Uniform;
    }
}
