// Stand-in of the Silverlight/Windows Phone 7 platform: text display and text input controls.
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public delegate void TextChangedEventHandler(object sender, TextChangedEventArgs e);

    public class TextChangedEventArgs : RoutedEventArgs
    {
    }

    [ContentProperty("Inlines")]
    public sealed class TextBlock : FrameworkElement
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBlock), new PropertyMetadata(""));

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value ?? ""); } }
        public InlineCollection Inlines { get; private set; } = new InlineCollection();
        public Brush Foreground { get; set; }
        public double FontSize { get; set; } = 20.0;
        public FontFamily FontFamily { get; set; }
        public FontWeight FontWeight { get; set; }
        public TextWrapping TextWrapping { get; set; } = TextWrapping.NoWrap;
        public TextDecorationCollection TextDecorations { get; set; }
        public Thickness Padding { get; set; }
    }

    public class TextBox : Control
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(TextBox), new PropertyMetadata("", (d, e) => ((TextBox)d).OnTextChanged()));

        public string Text { get { return (string)GetValue(TextProperty); } set { SetValue(TextProperty, value ?? ""); } }
        public int SelectionStart { get; set; }
        public int SelectionLength { get; set; }
        public int MaxLength { get; set; }
        public bool AcceptsReturn { get; set; }
        public bool IsReadOnly { get; set; }
        public TextWrapping TextWrapping { get; set; } = TextWrapping.NoWrap;
        public InputScope InputScope { get; set; }
        public Brush CaretBrush { get; set; }

        public event TextChangedEventHandler TextChanged;

        public void Select(int start, int length) { SelectionStart = start; SelectionLength = length; }
        public void SelectAll() { Select(0, Text.Length); }

        void OnTextChanged()
        {
            // As on the platform, a null text (from a binding) reads as empty.
            if (GetValue(TextProperty) == null) { SetValue(TextProperty, ""); return; }
            if (SelectionStart > Text.Length) SelectionStart = Text.Length;
            if (TextChanged != null) TextChanged(this, new TextChangedEventArgs { OriginalSource = this });
        }
    }

    public sealed class PasswordBox : Control
    {
        string password = "";

        public string Password
        {
            get { return password; }
            set
            {
                value = value ?? "";
                if (value == password) return;
                password = value;
                if (PasswordChanged != null) PasswordChanged(this, new RoutedEventArgs { OriginalSource = this });
            }
        }

        public int MaxLength { get; set; }
        public Brush CaretBrush { get; set; }

        public event RoutedEventHandler PasswordChanged;

        public void SelectAll() { }
    }

    [ContentProperty("Blocks")]
    public class RichTextBox : Control
    {
        public BlockCollection Blocks { get; private set; } = new BlockCollection();
        public TextWrapping TextWrapping { get; set; }
        public bool IsReadOnly { get; set; } = true;
    }
}
