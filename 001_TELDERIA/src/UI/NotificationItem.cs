/*
 * Builds a notification banner in code: a 48×48 icon beside a stack of header text over one line
 * of message. Icon and HeaderText are dependency properties whose change callbacks copy each new
 * value into the child controls.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TELDERIA.UI
{
    /// <summary>
    /// Баннер одного уведомления: иконка, заголовок и текст сообщения.
    /// </summary>
    public class NotificationItem : UserControl
    {
        /// <summary>
        /// The callback assigns e.NewValue directly, so setting null clears the image.
        /// </summary>
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(ImageSource), typeof(NotificationItem),
                new PropertyMetadata((d, e) => ((NotificationItem)d).icon.Source = (ImageSource)e.NewValue));

        public static readonly DependencyProperty HeaderTextProperty =
            DependencyProperty.Register("HeaderText", typeof(string), typeof(NotificationItem),
                new PropertyMetadata((d, e) => ((NotificationItem)d).header.Text = (string)e.NewValue));

        private readonly Image icon = new Image { Width = 48, Height = 48 };
        private readonly TextBlock header = new TextBlock();
        /// <summary>
        /// NoWrap keeps the message to a single line.
        /// </summary>
        private readonly TextBlock message = new TextBlock { TextWrapping = TextWrapping.NoWrap };

        public NotificationItem()
        {
            var text = new StackPanel { Margin = new Thickness(12, 0, 0, 0) };
            text.Children.Add(header);
            text.Children.Add(message);
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(icon);
            panel.Children.Add(text);
            Content = panel;
        }

        public ImageSource Icon
        {
            get { return (ImageSource)GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public string HeaderText
        {
            get { return (string)GetValue(HeaderTextProperty); }
            set { SetValue(HeaderTextProperty, value); }
        }

        /// <summary>
        /// A plain property that writes straight to the text block, so unlike the two above it
        /// can't be a binding target.
        /// </summary>
        public string MessageText
        {
            get { return message.Text; }
            set { message.Text = value; }
        }
    }
}
