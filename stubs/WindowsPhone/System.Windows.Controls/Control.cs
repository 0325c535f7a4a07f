// Stand-in of the Silverlight/Windows Phone 7 platform: control base classes.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

namespace System.Windows.Controls
{
    public sealed class ControlTemplate : FrameworkTemplate
    {
        public Type TargetType { get; set; }
    }

    public class Control : FrameworkElement
    {
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register("IsEnabled", typeof(bool), typeof(Control), new PropertyMetadata(true, (d, e) => ((Control)d).RaiseIsEnabledChanged(e)));
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(Control), null);
        public static readonly DependencyProperty ForegroundProperty = DependencyProperty.Register("Foreground", typeof(Brush), typeof(Control), null);
        public static readonly DependencyProperty BorderBrushProperty = DependencyProperty.Register("BorderBrush", typeof(Brush), typeof(Control), null);
        public static readonly DependencyProperty BorderThicknessProperty = DependencyProperty.Register("BorderThickness", typeof(Thickness), typeof(Control), null);
        public static readonly DependencyProperty PaddingProperty = DependencyProperty.Register("Padding", typeof(Thickness), typeof(Control), null);
        public static readonly DependencyProperty FontSizeProperty = DependencyProperty.Register("FontSize", typeof(double), typeof(Control), new PropertyMetadata(20.0));
        public static readonly DependencyProperty FontFamilyProperty = DependencyProperty.Register("FontFamily", typeof(FontFamily), typeof(Control), null);
        public static readonly DependencyProperty FontWeightProperty = DependencyProperty.Register("FontWeight", typeof(FontWeight), typeof(Control), null);
        public static readonly DependencyProperty TemplateProperty = DependencyProperty.Register("Template", typeof(ControlTemplate), typeof(Control), null);

        public bool IsEnabled { get { return (bool)GetValue(IsEnabledProperty); } set { SetValue(IsEnabledProperty, value); } }
        public Brush Background { get { return (Brush)GetValue(BackgroundProperty); } set { SetValue(BackgroundProperty, value); } }
        public Brush Foreground { get { return (Brush)GetValue(ForegroundProperty); } set { SetValue(ForegroundProperty, value); } }
        public Brush BorderBrush { get { return (Brush)GetValue(BorderBrushProperty); } set { SetValue(BorderBrushProperty, value); } }
        public Thickness BorderThickness { get { return (Thickness)GetValue(BorderThicknessProperty); } set { SetValue(BorderThicknessProperty, value); } }
        public Thickness Padding { get { return (Thickness)GetValue(PaddingProperty); } set { SetValue(PaddingProperty, value); } }
        public double FontSize { get { return (double)GetValue(FontSizeProperty); } set { SetValue(FontSizeProperty, value); } }
        public FontFamily FontFamily { get { return (FontFamily)GetValue(FontFamilyProperty); } set { SetValue(FontFamilyProperty, value); } }
        public FontWeight FontWeight { get { return (FontWeight)GetValue(FontWeightProperty); } set { SetValue(FontWeightProperty, value); } }
        public ControlTemplate Template { get { return (ControlTemplate)GetValue(TemplateProperty); } set { SetValue(TemplateProperty, value); } }
        public HorizontalAlignment HorizontalContentAlignment { get; set; }
        public VerticalAlignment VerticalContentAlignment { get; set; }
        public bool IsTabStop { get; set; } = true;
        public int TabIndex { get; set; }

        public event DependencyPropertyChangedEventHandler IsEnabledChanged;

        void RaiseIsEnabledChanged(DependencyPropertyChangedEventArgs e) { if (IsEnabledChanged != null) IsEnabledChanged(this, e); }

        /// <summary>The control that has the focus (the stand-in keeps one).</summary>
        internal static Control Focused;

        /// <summary>
        /// This always takes the focus and returns true, even for a disabled, hidden or unparented
        /// control or one whose IsTabStop is false, while Silverlight returns false in those cases.
        /// The old control hears it lost the focus before this one hears it got it.
        /// </summary>
        public bool Focus()
        {
            if (Focused == this) return true;
            Control old = Focused;
            Focused = this;
            if (old != null) old.RaiseFocus(false);
            RaiseFocus(true);
            return true;
        }

        /// <summary>The built template (for controls without content); a derived control may set its own parts here.</summary>
        internal UIElement TemplateRoot;
        bool templateApplied;

        /// <summary>
        /// The template is built once, and only for controls that are neither content nor items
        /// controls, which show their content directly here; Silverlight applies a template to
        /// those too. A second call returns false and skips OnApplyTemplate.
        /// </summary>
        public bool ApplyTemplate()
        {
            if (templateApplied) return false;
            templateApplied = true;
            if (TemplateRoot == null && Template != null && !(this is ContentControl) && !(this is ItemsControl))
            {
                TemplateRoot = Template.Build(this) as UIElement;
                if (TemplateRoot != null) TemplateRoot.VisualParent = this;
            }
            OnApplyTemplate();
            return true;
        }

        public virtual void OnApplyTemplate() { }

        internal void RaiseOnTap(GestureEventArgs e) { OnTap(e); }
        protected virtual void OnTap(GestureEventArgs e) { }
        protected virtual void OnDoubleTap(GestureEventArgs e) { }
        protected virtual void OnHold(GestureEventArgs e) { }

        protected DependencyObject GetTemplateChild(string childName)
        {
            FrameworkElement root = TemplateRoot as FrameworkElement;
            return root == null ? null : root.FindName(childName) as DependencyObject;
        }

        internal override IEnumerable<UIElement> VisualChildren { get { if (TemplateRoot != null) yield return TemplateRoot; } }
    }

    [ContentProperty("Content")]
    public class ContentControl : Control
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(ContentControl), new PropertyMetadata(null, (d, e) => ((ContentControl)d).OnContentChanged(e.OldValue, e.NewValue)));
        public static readonly DependencyProperty ContentTemplateProperty = DependencyProperty.Register("ContentTemplate", typeof(DataTemplate), typeof(ContentControl), new PropertyMetadata(null, (d, e) => ((ContentControl)d).Present()));

        public object Content { get { return GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }
        public DataTemplate ContentTemplate { get { return (DataTemplate)GetValue(ContentTemplateProperty); } set { SetValue(ContentTemplateProperty, value); } }

        protected virtual void OnContentChanged(object oldContent, object newContent) { Present(); }

        /// <summary>What is shown: the content element, or the content template built for a data item.</summary>
        UIElement shown;

        void Present()
        {
            if (shown != null && shown.VisualParent == this) shown.VisualParent = null;
            object c = Content;
            shown = c as UIElement;
            // Content that is not an element and has no ContentTemplate shows no element here,
            // where Silverlight would show it as text.
            if (shown == null && c != null && ContentTemplate != null)
            {
                FrameworkElement f = ContentTemplate.LoadContent() as FrameworkElement;
                if (f != null) f.DataContext = c;
                shown = f;
            }
            if (shown != null) shown.VisualParent = this;
        }

        internal override IEnumerable<UIElement> VisualChildren { get { if (shown != null) yield return shown; } }
    }

    [ContentProperty("Content")]
    public class UserControl : Control
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(UIElement), typeof(UserControl), new PropertyMetadata(null, (d, e) =>
        {
            UIElement old = e.OldValue as UIElement, now = e.NewValue as UIElement;
            if (old != null && old.VisualParent == d) old.VisualParent = null;
            if (now != null) now.VisualParent = (UIElement)d;
        }));

        public UIElement Content { get { return (UIElement)GetValue(ContentProperty); } set { SetValue(ContentProperty, value); } }

        internal override IEnumerable<UIElement> VisualChildren { get { UIElement c = Content; if (c != null) yield return c; } }
    }
}
