// Stand-in of the Silverlight/Windows Phone 7 platform: styles, setters, templates and property paths.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows.Markup;

namespace System.Windows
{
    public sealed class PropertyPath
    {
        public PropertyPath(string path, params object[] pathParameters) { Path = path; PathParameters = pathParameters; }
        public PropertyPath(object parameter) { Path = parameter as string ?? (parameter is DependencyProperty ? ((DependencyProperty)parameter).Name : null); }
        public string Path { get; private set; }
        internal object[] PathParameters;
    }

    public abstract class SetterBase : DependencyObject
    {
        public bool IsSealed { get; internal set; }
    }

    public sealed class SetterBaseCollection : Collection<SetterBase>
    {
    }

    public sealed class Setter : SetterBase
    {
        public Setter() { }
        public Setter(DependencyProperty property, object value) { Property = property; Value = value; }
        public DependencyProperty Property { get; set; }
        public object Value { get; set; }

        /// <summary>Set by the XAML reader when the name has no registered property (a plain property is set instead).</summary>
        internal string PropertyName;

        internal void ApplyTo(FrameworkElement target)
        {
            if (Property != null)
            {
                target.SetStyleValue(Property, Value);
                return;
            }
            PropertyInfo p = PropertyName == null ? null : target.GetType().GetProperty(PropertyName);
            if (p != null && p.CanWrite) p.SetValue(target, XamlLoader.ConvertValue(Value, p.PropertyType, null));
        }
    }

    [ContentProperty("Setters")]
    public sealed class Style : DependencyObject
    {
        public Style() { Setters = new SetterBaseCollection(); }
        public Style(Type targetType) : this() { TargetType = targetType; }
        public Type TargetType { get; set; }
        public Style BasedOn { get; set; }
        public SetterBaseCollection Setters { get; private set; }
        public bool IsSealed { get; private set; }
        /// <summary>
        /// In this stub this only raises the flag, so the style can still be changed afterwards,
        /// unlike the platform, which refuses changes to a sealed style.
        /// </summary>
        public void Seal() { IsSealed = true; }
    }

    /// <summary>Keeps its XAML; LoadContent builds a fresh copy, wiring events to the object whose XAML held it.</summary>
    public abstract class FrameworkTemplate : DependencyObject
    {
        internal XamlLoader.TemplateSource Source;

        internal DependencyObject Build(object templatedParent)
        {
            return Source == null ? null : Source.Build(templatedParent);
        }
    }

    [ContentProperty("VisualTree")]
    public class DataTemplate : FrameworkTemplate
    {
        public DependencyObject LoadContent() { return Build(null); }
    }
}
