// Stand-in of the Silverlight/Windows Phone 7 platform: data binding in its plainest working form.
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows.Markup;

namespace System.Windows.Data
{
    public enum BindingMode { OneWay = 1, OneTime = 2, TwoWay = 3 }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public abstract class BindingBase
    {
        public object FallbackValue { get; set; }
    }

    public class Binding : BindingBase
    {
        public Binding() { Mode = BindingMode.OneWay; }
        public Binding(string path) : this() { Path = new PropertyPath(path); }
        public PropertyPath Path { get; set; }
        public BindingMode Mode { get; set; }
        public object Source { get; set; }
        public string ElementName { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
    }

    public abstract class BindingExpressionBase
    {
    }

    /// <summary>Keeps a target property in step with a source path (source, element or DataContext); TwoWay writes back.</summary>
    public sealed class BindingExpression : BindingExpressionBase
    {
        readonly DependencyObject target;
        readonly DependencyProperty dp;
        readonly PropertyInfo clrTarget;
        readonly List<Action> unhook = new List<Action>();
        object leaf;
        PropertyInfo leafProperty;
        bool updating;

        internal BindingExpression(DependencyObject target, DependencyProperty dp, PropertyInfo clrTarget, Binding binding)
        {
            this.target = target; this.dp = dp; this.clrTarget = clrTarget; ParentBinding = binding;
        }

        public Binding ParentBinding { get; private set; }
        public object DataItem { get; private set; }

        Type TargetType { get { return dp != null ? dp.PropertyType : clrTarget.PropertyType; } }
        string[] Steps { get { string p = ParentBinding.Path == null ? null : ParentBinding.Path.Path; return string.IsNullOrEmpty(p) || p == "." ? new string[0] : p.Split('.'); } }

        object FindSource()
        {
            if (ParentBinding.Source != null) return ParentBinding.Source;
            FrameworkElement fe = target as FrameworkElement;
            if (fe == null) return null;
            if (ParentBinding.ElementName != null) return fe.FindName(ParentBinding.ElementName);
            if (dp == FrameworkElement.DataContextProperty) { FrameworkElement p = fe.Parent as FrameworkElement; return p == null ? null : p.DataContext; }
            return fe.DataContext;
        }

        internal void DataContextChanged() { if (ParentBinding.Source == null) Refresh(); }

        /// <summary>Reads the source path (watching each step for changes) and sets the target.</summary>
        internal void Refresh()
        {
            foreach (Action a in unhook) a();
            unhook.Clear();
            object v = DataItem = FindSource();
            leaf = null; leafProperty = null;
            string[] steps = Steps;
            bool resolved = v != null;
            for (int i = 0; i < steps.Length && v != null; i++)
            {
                Watch(v, steps[i]);
                leaf = v;
                leafProperty = Property(v.GetType(), steps[i]);
                resolved = leafProperty != null && i == steps.Length - 1;
                v = leafProperty == null ? null : leafProperty.GetValue(v);
            }
            if (!resolved) v = ParentBinding.FallbackValue;
            else if (ParentBinding.Converter != null) v = ParentBinding.Converter.Convert(v, TargetType, ParentBinding.ConverterParameter, CultureInfo.CurrentCulture);
            v = Fit(v, TargetType);
            // An unresolved path (or null for a value type) leaves the property's default, as the platform does.
            if (v == null && dp != null && (!resolved || dp.PropertyType.IsValueType)) v = dp.DefaultValue;
            SetTarget(v);
        }

        void Watch(object o, string name)
        {
            if (ParentBinding.Mode == BindingMode.OneTime) return;
            INotifyPropertyChanged npc = o as INotifyPropertyChanged;
            if (npc != null)
            {
                PropertyChangedEventHandler h = (s, e) => { if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == name) Refresh(); };
                npc.PropertyChanged += h;
                unhook.Add(() => npc.PropertyChanged -= h);
            }
            DependencyObject d = o as DependencyObject;
            if (d != null)
            {
                Action<DependencyObject, DependencyProperty> h = (s, p) => { if (p.Name == name) Refresh(); };
                d.ValueChanged += h;
                unhook.Add(() => d.ValueChanged -= h);
            }
        }

        void SetTarget(object v)
        {
            updating = true;
            try
            {
                if (dp != null) target.SetValue(dp, v);
                else clrTarget.SetValue(target, v);
            }
            finally { updating = false; }
        }

        internal void TargetChanged() { if (!updating && ParentBinding.Mode == BindingMode.TwoWay) UpdateSource(); }

        /// <summary>Writes the target's value to the source property.</summary>
        public void UpdateSource()
        {
            if (leaf == null || leafProperty == null || !leafProperty.CanWrite) return;
            object v = dp != null ? target.GetValue(dp) : clrTarget.GetValue(target);
            if (ParentBinding.Converter != null) v = ParentBinding.Converter.ConvertBack(v, leafProperty.PropertyType, ParentBinding.ConverterParameter, CultureInfo.CurrentCulture);
            updating = true;
            try { leafProperty.SetValue(leaf, Fit(v, leafProperty.PropertyType)); }
            finally { updating = false; }
        }

        static PropertyInfo Property(Type t, string name)
        {
            for (; t != null; t = t.BaseType)
            {
                PropertyInfo p = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (p != null && p.GetIndexParameters().Length == 0) return p;
            }
            return null;
        }

        static object Fit(object v, Type t)
        {
            if (v == null || t.IsInstanceOfType(v)) return v;
            if (t == typeof(string)) return v.ToString();
            try { return XamlLoader.ConvertValue(v is string ? v : Convert.ToString(v, CultureInfo.InvariantCulture), t, null); }
            catch (Exception) { return null; }
        }

        /// <summary>Value of a dotted property path on an object (null where a step is missing).</summary>
        internal static object Evaluate(object o, string path)
        {
            foreach (string step in string.IsNullOrEmpty(path) ? new string[0] : path.Split('.'))
            {
                PropertyInfo p = o == null ? null : Property(o.GetType(), step);
                o = p == null ? null : p.GetValue(o);
            }
            return o;
        }
    }

    public static class BindingOperations
    {
        public static BindingExpressionBase SetBinding(DependencyObject target, DependencyProperty dp, BindingBase binding)
        {
            return Attach(target, dp, null, (Binding)binding);
        }

        /// <summary>Binds a plain (non-dependency) property; used by the XAML reader.</summary>
        internal static BindingExpression SetBinding(DependencyObject target, PropertyInfo property, Binding binding)
        {
            return Attach(target, null, property, binding);
        }

        static BindingExpression Attach(DependencyObject target, DependencyProperty dp, PropertyInfo p, Binding binding)
        {
            BindingExpression b = new BindingExpression(target, dp, p, binding);
            if (target.Bindings == null) target.Bindings = new Dictionary<object, BindingExpression>();
            target.Bindings[(object)dp ?? p] = b;
            b.Refresh();
            return b;
        }
    }
}
