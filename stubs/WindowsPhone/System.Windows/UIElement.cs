// Stand-in of the Silverlight/Windows Phone 7 platform: the element tree base classes.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace System.Windows
{
    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedEventArgs : EventArgs
    {
        public object OriginalSource { get; set; }
    }

    public class ExceptionRoutedEventArgs : RoutedEventArgs
    {
        public ExceptionRoutedEventArgs(Exception errorException) { ErrorException = errorException; }
        public Exception ErrorException { get; private set; }
    }

    public abstract class UIElement : DependencyObject
    {
        public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register("Visibility", typeof(Visibility), typeof(UIElement), new PropertyMetadata(Visibility.Visible));
        public static readonly DependencyProperty OpacityProperty = DependencyProperty.Register("Opacity", typeof(double), typeof(UIElement), new PropertyMetadata(1.0));
        public static readonly DependencyProperty RenderTransformProperty = DependencyProperty.Register("RenderTransform", typeof(Transform), typeof(UIElement), null);
        public static readonly DependencyProperty ProjectionProperty = DependencyProperty.Register("Projection", typeof(Projection), typeof(UIElement), null);

        public Visibility Visibility { get { return (Visibility)GetValue(VisibilityProperty); } set { SetValue(VisibilityProperty, value); } }
        public double Opacity { get { return (double)GetValue(OpacityProperty); } set { SetValue(OpacityProperty, value); } }
        public Transform RenderTransform { get { return (Transform)GetValue(RenderTransformProperty); } set { SetValue(RenderTransformProperty, value); } }
        public Projection Projection { get { return (Projection)GetValue(ProjectionProperty); } set { SetValue(ProjectionProperty, value); } }
        public Point RenderTransformOrigin { get; set; }
        public bool IsHitTestVisible { get; set; } = true;

        public event EventHandler<GestureEventArgs> Tap;
        public event EventHandler<GestureEventArgs> DoubleTap;
        public event EventHandler<GestureEventArgs> Hold;
        public event MouseButtonEventHandler MouseLeftButtonDown;
        public event MouseButtonEventHandler MouseLeftButtonUp;
        public event MouseEventHandler MouseEnter;
        public event MouseEventHandler MouseLeave;
        public event MouseEventHandler MouseMove;
        public event KeyEventHandler KeyDown;
        public event KeyEventHandler KeyUp;
        public event RoutedEventHandler GotFocus;
        public event RoutedEventHandler LostFocus;

        internal bool HasTap { get { return Tap != null; } }

        /// <summary>Device stand-in input: a tap here raises MouseLeftButtonDown, MouseLeftButtonUp and Tap, each bubbling up the tree until handled.</summary>
        public void RaiseTap()
        {
            MouseButtonEventArgs down = new MouseButtonEventArgs { OriginalSource = this }, up = new MouseButtonEventArgs { OriginalSource = this };
            GestureEventArgs tap = new GestureEventArgs { OriginalSource = this };
            for (UIElement e = this; e != null && !down.Handled; e = e.VisualParent) if (e.MouseLeftButtonDown != null) e.MouseLeftButtonDown(e, down);
            for (UIElement e = this; e != null && !up.Handled; e = e.VisualParent) if (e.MouseLeftButtonUp != null) e.MouseLeftButtonUp(e, up);
            for (UIElement e = this; e != null && !tap.Handled; e = e.VisualParent)
            {
                if (e.Tap != null) e.Tap(e, tap);
                Controls.Control c = e as Controls.Control;
                if (c != null && !tap.Handled) c.RaiseOnTap(tap);
            }
        }

        /// <summary>Device stand-in input: a key pressed (down) or released here, bubbling up the tree until handled.</summary>
        public void RaiseKey(bool down, KeyEventArgs args)
        {
            if (args.OriginalSource == null) args.OriginalSource = this;
            for (UIElement e = this; e != null && !args.Handled; e = e.VisualParent)
            {
                KeyEventHandler h = down ? e.KeyDown : e.KeyUp;
                if (h != null) h(e, args);
            }
        }

        internal void RaiseFocus(bool got)
        {
            RoutedEventHandler h = got ? GotFocus : LostFocus;
            if (h != null) h(this, new RoutedEventArgs { OriginalSource = this });
        }

        // ---- visual tree (no rendering) ----
        UIElement visualParent;
        bool liveRoot, live;

        /// <summary>The element that holds this one (panel, content control, popup, ...); set by the holder.</summary>
        internal UIElement VisualParent
        {
            get { return visualParent; }
            set
            {
                if (visualParent == value) return;
                visualParent = value;
                OnVisualParentChanged();
                UpdateLive();
            }
        }

        /// <summary>The elements this one holds in the visual tree.</summary>
        internal virtual IEnumerable<UIElement> VisualChildren { get { yield break; } }

        internal virtual void OnVisualParentChanged() { }

        /// <summary>True while the element is in a shown tree (under the RootVisual or an open popup).</summary>
        internal bool IsLive { get { return live; } }

        /// <summary>Marks a tree root as shown (RootVisual, an open popup): its elements get Loaded / Unloaded.</summary>
        internal void SetLiveRoot(bool on) { liveRoot = on; UpdateLive(); }

        internal void UpdateLive()
        {
            bool now = liveRoot || (visualParent != null && visualParent.live);
            if (now == live) return;
            live = now;
            if (now) OnGoingLive();
            FrameworkElement fe = this as FrameworkElement;
            if (fe != null) Dispatcher.BeginInvoke(new Action(fe.RaiseLoadedOrUnloaded));
            foreach (UIElement c in VisualChildren.ToList()) c.UpdateLive();
        }

        internal virtual void OnGoingLive() { }

        // ---- layout: measure / arrange call the overrides, no real layout pass ----
        public Size DesiredSize { get; private set; }
        public Size RenderSize { get; internal set; }

        public void Measure(Size availableSize) { DesiredSize = Visibility == Visibility.Collapsed ? new Size() : MeasureCore(availableSize); }
        public void Arrange(Rect finalRect) { RenderSize = Visibility == Visibility.Collapsed ? new Size() : ArrangeCore(new Size(finalRect.Width, finalRect.Height)); }
        internal virtual Size MeasureCore(Size availableSize) { return new Size(); }
        internal virtual Size ArrangeCore(Size finalSize) { return finalSize; }
        /// <summary>
        /// These three do nothing in this stub, so no layout pass ever runs on its own and Measure
        /// and Arrange must be called directly; on the platform these calls queue or run a layout
        /// pass.
        /// </summary>
        public void InvalidateMeasure() { }
        public void InvalidateArrange() { }
        public void UpdateLayout() { }
    }

    public class FrameworkElement : UIElement
    {
        public static readonly DependencyProperty DataContextProperty = DependencyProperty.Register("DataContext", typeof(object), typeof(FrameworkElement), null);
        public static readonly DependencyProperty StyleProperty = DependencyProperty.Register("Style", typeof(Style), typeof(FrameworkElement), new PropertyMetadata(null, (d, e) => ((FrameworkElement)d).ApplyStyle((Style)e.NewValue)));
        public static readonly DependencyProperty MarginProperty = DependencyProperty.Register("Margin", typeof(Thickness), typeof(FrameworkElement), null);
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.NaN));
        public static readonly DependencyProperty MinWidthProperty = DependencyProperty.Register("MinWidth", typeof(double), typeof(FrameworkElement), null);
        public static readonly DependencyProperty MinHeightProperty = DependencyProperty.Register("MinHeight", typeof(double), typeof(FrameworkElement), null);
        public static readonly DependencyProperty MaxWidthProperty = DependencyProperty.Register("MaxWidth", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.PositiveInfinity));
        public static readonly DependencyProperty MaxHeightProperty = DependencyProperty.Register("MaxHeight", typeof(double), typeof(FrameworkElement), new PropertyMetadata(double.PositiveInfinity));
        public static readonly DependencyProperty HorizontalAlignmentProperty = DependencyProperty.Register("HorizontalAlignment", typeof(HorizontalAlignment), typeof(FrameworkElement), new PropertyMetadata(HorizontalAlignment.Stretch));
        public static readonly DependencyProperty VerticalAlignmentProperty = DependencyProperty.Register("VerticalAlignment", typeof(VerticalAlignment), typeof(FrameworkElement), new PropertyMetadata(VerticalAlignment.Stretch));
        public static readonly DependencyProperty TagProperty = DependencyProperty.Register("Tag", typeof(object), typeof(FrameworkElement), null);
        public static readonly DependencyProperty NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(FrameworkElement), new PropertyMetadata(""));

        public string Name { get { return (string)GetValue(NameProperty); } set { SetValue(NameProperty, value); } }
        public object Tag { get { return GetValue(TagProperty); } set { SetValue(TagProperty, value); } }
        public Style Style { get { return (Style)GetValue(StyleProperty); } set { SetValue(StyleProperty, value); } }
        public Thickness Margin { get { return (Thickness)GetValue(MarginProperty); } set { SetValue(MarginProperty, value); } }
        public double Width { get { return (double)GetValue(WidthProperty); } set { SetValue(WidthProperty, value); } }
        public double Height { get { return (double)GetValue(HeightProperty); } set { SetValue(HeightProperty, value); } }
        public double MinWidth { get { return (double)GetValue(MinWidthProperty); } set { SetValue(MinWidthProperty, value); } }
        public double MinHeight { get { return (double)GetValue(MinHeightProperty); } set { SetValue(MinHeightProperty, value); } }
        public double MaxWidth { get { return (double)GetValue(MaxWidthProperty); } set { SetValue(MaxWidthProperty, value); } }
        public double MaxHeight { get { return (double)GetValue(MaxHeightProperty); } set { SetValue(MaxHeightProperty, value); } }
        public HorizontalAlignment HorizontalAlignment { get { return (HorizontalAlignment)GetValue(HorizontalAlignmentProperty); } set { SetValue(HorizontalAlignmentProperty, value); } }
        public VerticalAlignment VerticalAlignment { get { return (VerticalAlignment)GetValue(VerticalAlignmentProperty); } set { SetValue(VerticalAlignmentProperty, value); } }
        public FlowDirection FlowDirection { get; set; }
        /// <summary>
        /// This returns the visual holder, while the platform's Parent is the logical parent, which
        /// need not be the element's visual holder.
        /// </summary>
        public DependencyObject Parent { get { return VisualParent; } }

        ResourceDictionary resources;
        public ResourceDictionary Resources { get { return resources ?? (resources = new ResourceDictionary()); } set { resources = value; } }

        /// <summary>Own value, else the parent's (inherited as on the platform).</summary>
        public object DataContext
        {
            get
            {
                for (FrameworkElement e = this; e != null; e = e.VisualParent as FrameworkElement)
                {
                    object v = e.ReadLocalValue(DataContextProperty);
                    if (v != DependencyProperty.UnsetValue) return v;
                }
                return null;
            }
            set { SetValue(DataContextProperty, value); }
        }

        internal override void OnPropertyChanged(DependencyProperty dp, object oldValue, object newValue)
        {
            if (dp == DataContextProperty) DataContextChanged();
        }

        internal override void OnVisualParentChanged()
        {
            if (ReadLocalValue(DataContextProperty) == DependencyProperty.UnsetValue) DataContextChanged();
        }

        /// <summary>Refreshes bindings on DataContext here and below, down to elements with their own DataContext.</summary>
        void DataContextChanged()
        {
            if (Bindings != null) foreach (BindingExpression b in Bindings.Values.ToList()) b.DataContextChanged();
            foreach (UIElement c in VisualChildren.ToList())
            {
                FrameworkElement f = c as FrameworkElement;
                if (f != null && f.ReadLocalValue(DataContextProperty) == DependencyProperty.UnsetValue) f.DataContextChanged();
            }
        }

        void ApplyStyle(Style style)
        {
            for (Style s = style; s != null; s = s.BasedOn)
                foreach (SetterBase sb in s.Setters)
                {
                    Setter setter = sb as Setter;
                    if (setter != null) setter.ApplyTo(this);
                }
        }

        // ---- events ----
        public event RoutedEventHandler Loaded;
        public event RoutedEventHandler Unloaded;
        public event EventHandler LayoutUpdated;
        public event SizeChangedEventHandler SizeChanged;
        bool loaded;

        internal void RaiseLoadedOrUnloaded()
        {
            if (IsLive == loaded) return;
            loaded = IsLive;
            if (loaded)
            {
                Controls.Control c = this as Controls.Control;
                if (c != null) c.ApplyTemplate();
                if (Loaded != null) Loaded(this, new RoutedEventArgs { OriginalSource = this });
                // In this stub LayoutUpdated is raised only once per load, while the platform
                // raises it after every layout pass.
                if (LayoutUpdated != null) LayoutUpdated(this, EventArgs.Empty);
            }
            else if (Unloaded != null) Unloaded(this, new RoutedEventArgs { OriginalSource = this });
        }

        // ---- names and bindings ----
        /// <summary>Names registered by the XAML that this element is the root of.</summary>
        internal Dictionary<string, object> NameScope;

        public object FindName(string name)
        {
            for (UIElement e = this; e != null; e = e.VisualParent)
            {
                FrameworkElement f = e as FrameworkElement;
                object o;
                if (f != null && f.NameScope != null && f.NameScope.TryGetValue(name, out o)) return o;
            }
            // The platform finds only names registered in a namescope, but this stub falls back to
            // searching descendants by their Name, so elements added from code are found too.
            return FindInTree(this, name);
        }

        static object FindInTree(UIElement e, string name)
        {
            foreach (UIElement c in e.VisualChildren)
            {
                FrameworkElement f = c as FrameworkElement;
                if (f != null && f.Name == name) return f;
                object o = FindInTree(c, name);
                if (o != null) return o;
            }
            return null;
        }

        public BindingExpressionBase SetBinding(DependencyProperty dp, Binding binding)
        {
            return BindingOperations.SetBinding(this, dp, binding);
        }

        public BindingExpression GetBindingExpression(DependencyProperty dp)
        {
            BindingExpression b;
            return Bindings != null && Bindings.TryGetValue(dp, out b) ? b : null;
        }

        // ---- layout ----
        double arrangedWidth = double.NaN, arrangedHeight = double.NaN;

        /// <summary>
        /// This gives a size even before any layout, while on the platform ActualWidth and
        /// ActualHeight stay 0 until the element is arranged. For example, a root with no Width and
        /// a Margin of 10 on each side reports 480 - 20 = 460 here.
        /// </summary>
        public double ActualWidth { get { return Actual(arrangedWidth, Width, p => p.ActualWidth, 480, Margin.Left + Margin.Right); } }
        public double ActualHeight { get { return Actual(arrangedHeight, Height, p => p.ActualHeight, 800, Margin.Top + Margin.Bottom); } }

        /// <summary>Arranged size, else the set size, else the parent's less the margins (the screen at the root).</summary>
        double Actual(double arranged, double set, Func<FrameworkElement, double> parent, double screen, double margins)
        {
            if (Visibility == Visibility.Collapsed) return 0;
            if (!double.IsNaN(arranged)) return arranged;
            if (!double.IsNaN(set)) return set;
            FrameworkElement p = VisualParent as FrameworkElement;
            return Math.Max(0, (p != null ? parent(p) : screen) - margins);
        }

        protected virtual Size MeasureOverride(Size availableSize)
        {
            Size s = new Size();
            foreach (UIElement c in VisualChildren)
            {
                c.Measure(availableSize);
                s = new Size(Math.Max(s.Width, c.DesiredSize.Width), Math.Max(s.Height, c.DesiredSize.Height));
            }
            return s;
        }

        protected virtual Size ArrangeOverride(Size finalSize)
        {
            foreach (UIElement c in VisualChildren) c.Arrange(new Rect(new Point(), finalSize));
            return finalSize;
        }

        internal override Size MeasureCore(Size availableSize)
        {
            Thickness m = Margin;
            // MinWidth, MaxWidth, MinHeight and MaxHeight are not applied here, while the platform
            // clamps to them. For example, with Width unset, 480 available and a Margin of 10 left
            // and right, the inner width is 460, and the result adds the 20 back.
            Size inner = new Size(Math.Max(0, Pick(Width, availableSize.Width - m.Left - m.Right)), Math.Max(0, Pick(Height, availableSize.Height - m.Top - m.Bottom)));
            Size d = MeasureOverride(inner);
            return new Size(Pick(Width, d.Width) + m.Left + m.Right, Pick(Height, d.Height) + m.Top + m.Bottom);
        }

        internal override Size ArrangeCore(Size finalSize)
        {
            Thickness m = Margin;
            Size inner = new Size(Math.Max(0, Pick(Width, finalSize.Width - m.Left - m.Right)), Math.Max(0, Pick(Height, finalSize.Height - m.Top - m.Bottom)));
            // The old size comes from the ActualWidth fallback, so the first arrange of an element
            // without Width compares against its parent's or the screen's size less margins, and
            // it skips SizeChanged when they match; the platform's first SizeChanged starts from
            // 0,0.
            Size old = new Size(ActualWidth, ActualHeight);
            Size r = ArrangeOverride(inner);
            arrangedWidth = r.Width;
            arrangedHeight = r.Height;
            if ((old.Width != r.Width || old.Height != r.Height) && SizeChanged != null) SizeChanged(this, new SizeChangedEventArgs(old, r));
            return r;
        }

        static double Pick(double set, double other) { return double.IsNaN(set) ? other : set; }
    }

    public delegate void SizeChangedEventHandler(object sender, SizeChangedEventArgs e);

    public class SizeChangedEventArgs : RoutedEventArgs
    {
        internal SizeChangedEventArgs(Size previousSize, Size newSize) { PreviousSize = previousSize; NewSize = newSize; }
        public Size PreviousSize { get; private set; }
        public Size NewSize { get; private set; }
    }

    public class ResourceDictionary : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get
            {
                object v;
                if (TryGetValue(key, out v)) return v;
                // Theme keys resolve everywhere, as the platform's theme dictionary does.
                return this != Theme.Resources && Theme.Resources.TryGetValue(key, out v) ? v : null;
            }
            set { base[key] = value; }
        }

        public bool Contains(object key) { return ContainsKey(key); }
    }
}
