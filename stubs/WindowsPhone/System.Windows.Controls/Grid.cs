// Stand-in of the Silverlight/Windows Phone 7 platform: layout panels (children and attached values only, no layout).
using System.Collections.ObjectModel;

namespace System.Windows.Controls
{
    public enum Orientation { Vertical, Horizontal }

    public class RowDefinition : DependencyObject
    {
        public GridLength Height { get; set; } = new GridLength(1, GridUnitType.Star);
        /// <summary>
        /// No layout runs, so this stays 0 unless set elsewhere; Silverlight fills it after a
        /// layout pass.
        /// </summary>
        public double ActualHeight { get; internal set; }
    }

    public class ColumnDefinition : DependencyObject
    {
        public GridLength Width { get; set; } = new GridLength(1, GridUnitType.Star);
        public double ActualWidth { get; internal set; }
    }

    public sealed class RowDefinitionCollection : Collection<RowDefinition>
    {
    }

    public sealed class ColumnDefinitionCollection : Collection<ColumnDefinition>
    {
    }

    public class Grid : Panel
    {
        public static readonly DependencyProperty RowProperty = DependencyProperty.RegisterAttached("Row", typeof(int), typeof(Grid), new PropertyMetadata(0));
        public static readonly DependencyProperty ColumnProperty = DependencyProperty.RegisterAttached("Column", typeof(int), typeof(Grid), new PropertyMetadata(0));
        public static readonly DependencyProperty RowSpanProperty = DependencyProperty.RegisterAttached("RowSpan", typeof(int), typeof(Grid), new PropertyMetadata(1));
        public static readonly DependencyProperty ColumnSpanProperty = DependencyProperty.RegisterAttached("ColumnSpan", typeof(int), typeof(Grid), new PropertyMetadata(1));

        public RowDefinitionCollection RowDefinitions { get; private set; } = new RowDefinitionCollection();
        public ColumnDefinitionCollection ColumnDefinitions { get; private set; } = new ColumnDefinitionCollection();

        public static int GetRow(FrameworkElement element) { return (int)element.GetValue(RowProperty); }
        public static void SetRow(FrameworkElement element, int value) { element.SetValue(RowProperty, value); }
        public static int GetColumn(FrameworkElement element) { return (int)element.GetValue(ColumnProperty); }
        public static void SetColumn(FrameworkElement element, int value) { element.SetValue(ColumnProperty, value); }
        public static int GetRowSpan(FrameworkElement element) { return (int)element.GetValue(RowSpanProperty); }
        public static void SetRowSpan(FrameworkElement element, int value) { element.SetValue(RowSpanProperty, value); }
        public static int GetColumnSpan(FrameworkElement element) { return (int)element.GetValue(ColumnSpanProperty); }
        public static void SetColumnSpan(FrameworkElement element, int value) { element.SetValue(ColumnSpanProperty, value); }
    }

    public class StackPanel : Panel
    {
        /// <summary>
        /// A plain property here, not a dependency property as Silverlight's StackPanel.Orientation
        /// is.
        /// </summary>
        public Orientation Orientation { get; set; }
    }

    public class Canvas : Panel
    {
    }
}
