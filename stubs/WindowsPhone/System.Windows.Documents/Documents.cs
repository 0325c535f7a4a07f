// Stand-in of the Silverlight/Windows Phone 7 platform: rich text elements.
using System.Collections.Generic;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Documents
{
    public abstract class TextElement : DependencyObject
    {
        public Brush Foreground { get; set; }
    }

    public abstract class Inline : TextElement
    {
    }

    public sealed class InlineCollection : List<Inline>
    {
    }

    public sealed class Run : Inline
    {
        public string Text { get; set; } = "";
    }

    [ContentProperty("Inlines")]
    public sealed class Hyperlink : Inline
    {
        public InlineCollection Inlines { get; private set; } = new InlineCollection();

        public event RoutedEventHandler Click;

        internal void RaiseClick() { if (Click != null) Click(this, new RoutedEventArgs { OriginalSource = this }); }
    }

    public sealed class LineBreak : Inline
    {
    }

    public sealed class InlineUIContainer : Inline
    {
        public UIElement Child { get; set; }
    }

    public abstract class Block : TextElement
    {
    }

    public sealed class BlockCollection : List<Block>
    {
    }

    [ContentProperty("Inlines")]
    public sealed class Paragraph : Block
    {
        public InlineCollection Inlines { get; private set; } = new InlineCollection();
    }
}
