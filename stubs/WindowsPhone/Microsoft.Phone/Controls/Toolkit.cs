// Stand-in of the Windows Phone toolkit controls: ListPicker, ContextMenu, progress bar, date picker, wrap panel, gestures.
using System;
using System.Windows;
using System.Windows.Controls;

namespace Microsoft.Phone.Controls
{
    /// <summary>
    /// Nothing here is drawn. ListPicker only tracks its mode and its selection, ContextMenu keeps
    /// an open flag and takes its owner from the attached property, and DatePicker and
    /// PerformanceProgressBar only hold values.
    /// </summary>
    public enum ListPickerMode { Normal, Expanded, Full }

    public enum ExpansionMode { ExpansionAllowed, FullScreenOnly }

    public class ListPickerItem : ContentControl
    {
    }

    /// <summary>Open() expands it (Full for FullScreenOnly or more than ItemCountThreshold items); selecting closes it.</summary>
    public class ListPicker : ItemsControl
    {
        readonly ItemSelection selection;

        public ListPicker() { selection = new ItemSelection(this); }

        public ListPickerMode ListPickerMode { get; private set; }
        public ExpansionMode ExpansionMode { get; set; }
        public int ItemCountThreshold { get; set; } = 5;
        public DataTemplate FullModeItemTemplate { get; set; }
        public int SelectedIndex { get { return selection.Index; } set { Select(value); } }
        public object SelectedItem { get { return selection.Item; } set { Select(selection.Items.IndexOf(value)); } }

        public event SelectionChangedEventHandler SelectionChanged;

        public bool Open()
        {
            if (ListPickerMode != ListPickerMode.Normal) return false;
            // Full mode here only sets the property; the toolkit opens a full-screen picker page
            // for it.
            ListPickerMode = ExpansionMode == ExpansionMode.FullScreenOnly || selection.Items.Count > ItemCountThreshold ? ListPickerMode.Full : ListPickerMode.Expanded;
            return true;
        }

        void Select(int index)
        {
            ListPickerMode = ListPickerMode.Normal;
            SelectionChangedEventArgs e = selection.Select(index);
            if (e != null && SelectionChanged != null) SelectionChanged(this, e);
        }
    }

    public class MenuItem : Control
    {
        public object Header { get; set; }
        public event RoutedEventHandler Click;

        /// <summary>For the host: a tap on the item; the menu closes.</summary>
        public void RaiseClick()
        {
            if (!IsEnabled) return;
            for (UIElement p = VisualParent; p != null; p = p.VisualParent)
                if (p is ContextMenu) { ((ContextMenu)p).IsOpen = false; break; }
            if (Click != null) Click(this, new RoutedEventArgs { OriginalSource = this });
        }
    }

    /// <summary>Held by ContextMenuService on its owner element, whose DataContext it shares.</summary>
    public class ContextMenu : ItemsControl
    {
        bool isOpen;

        public DependencyObject Owner { get; internal set; }
        public bool IsZoomEnabled { get; set; } = true;

        public bool IsOpen
        {
            get { return isOpen; }
            set
            {
                if (isOpen == value) return;
                isOpen = value;
                // As the toolkit's menu does, it opens with its owner's data.
                FrameworkElement owner = Owner as FrameworkElement;
                if (value && owner != null) DataContext = owner.DataContext;
                RoutedEventHandler h = value ? Opened : Closed;
                if (h != null) h(this, new RoutedEventArgs { OriginalSource = this });
            }
        }

        public event RoutedEventHandler Opened;
        public event RoutedEventHandler Closed;
    }

    public static class ContextMenuService
    {
        public static readonly DependencyProperty ContextMenuProperty = DependencyProperty.RegisterAttached("ContextMenu", typeof(ContextMenu), typeof(ContextMenuService), new PropertyMetadata(null, OnContextMenuChanged));

        public static ContextMenu GetContextMenu(DependencyObject element) { return (ContextMenu)element.GetValue(ContextMenuProperty); }
        public static void SetContextMenu(DependencyObject element, ContextMenu value) { element.SetValue(ContextMenuProperty, value); }

        static void OnContextMenuChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ContextMenu old = e.OldValue as ContextMenu;
            if (old != null) { old.Owner = null; old.VisualParent = null; }
            ContextMenu menu = e.NewValue as ContextMenu;
            if (menu != null) { menu.Owner = d; menu.VisualParent = d as UIElement; }
        }
    }

    public class PerformanceProgressBar : Control
    {
        public static readonly DependencyProperty IsIndeterminateProperty = DependencyProperty.Register("IsIndeterminate", typeof(bool), typeof(PerformanceProgressBar), new PropertyMetadata(false));

        public bool IsIndeterminate { get { return (bool)GetValue(IsIndeterminateProperty); } set { SetValue(IsIndeterminateProperty, value); } }
    }

    public class DatePicker : Control
    {
        public DateTime? Value { get; set; } = DateTime.Today;
    }

    public class WrapPanel : Panel
    {
    }

    public class GestureEventArgs : RoutedEventArgs
    {
    }

    public class DragDeltaGestureEventArgs : GestureEventArgs
    {
        public double HorizontalChange { get; internal set; }
        public double VerticalChange { get; internal set; }
    }

    public class DragCompletedGestureEventArgs : GestureEventArgs
    {
        public double HorizontalChange { get; internal set; }
        public double VerticalChange { get; internal set; }
        public double HorizontalVelocity { get; internal set; }
        public double VerticalVelocity { get; internal set; }
    }

    public class MultiTouchGestureEventArgs : GestureEventArgs
    {
        /// <summary>
        /// Always gives (0,0), whatever the element or touch index, whereas the toolkit gives the
        /// position of that touch point.
        /// </summary>
        public Point GetPosition(UIElement relativeTo, int index) { return new Point(); }
    }

    public class PinchStartedGestureEventArgs : MultiTouchGestureEventArgs
    {
    }

    public class PinchGestureEventArgs : MultiTouchGestureEventArgs
    {
        public double DistanceRatio { get; internal set; } = 1.0;
    }

    /// <summary>Touch gestures of an element; this device has no touch, so they are only subscribed to.</summary>
    public class GestureListener : DependencyObject
    {
        public event EventHandler<GestureEventArgs> DoubleTap;
        public event EventHandler<DragDeltaGestureEventArgs> DragDelta;
        public event EventHandler<DragCompletedGestureEventArgs> DragCompleted;
        public event EventHandler<PinchStartedGestureEventArgs> PinchStarted;
        public event EventHandler<PinchGestureEventArgs> PinchDelta;
    }

    public static class GestureService
    {
        public static readonly DependencyProperty GestureListenerProperty = DependencyProperty.RegisterAttached("GestureListener", typeof(GestureListener), typeof(GestureService), null);

        public static GestureListener GetGestureListener(DependencyObject obj)
        {
            GestureListener l = (GestureListener)obj.GetValue(GestureListenerProperty);
            if (l == null) obj.SetValue(GestureListenerProperty, l = new GestureListener());
            return l;
        }

        public static void SetGestureListener(DependencyObject obj, GestureListener value) { obj.SetValue(GestureListenerProperty, value); }
    }
}
