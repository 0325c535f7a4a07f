// Stand-in of the Silverlight/Windows Phone 7 platform: dependency object and property system.
using System.Collections.Generic;
using System.Windows.Data;
using System.Windows.Threading;

namespace System.Windows
{
    public delegate void DependencyPropertyChangedEventHandler(object sender, DependencyPropertyChangedEventArgs e);

    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue) { DefaultValue = defaultValue; }
        public PropertyMetadata(PropertyChangedCallback propertyChangedCallback) { PropertyChangedCallback = propertyChangedCallback; }
        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback) { DefaultValue = defaultValue; PropertyChangedCallback = propertyChangedCallback; }
        public object DefaultValue { get; set; }
        public PropertyChangedCallback PropertyChangedCallback { get; set; }
    }

    public sealed class DependencyPropertyChangedEventArgs
    {
        public DependencyPropertyChangedEventArgs(DependencyProperty property, object oldValue, object newValue) { Property = property; OldValue = oldValue; NewValue = newValue; }
        public DependencyProperty Property { get; private set; }
        public object OldValue { get; private set; }
        public object NewValue { get; private set; }
    }

    public class DependencyProperty
    {
        public static readonly object UnsetValue = new object();
        static readonly List<DependencyProperty> all = new List<DependencyProperty>();

        public string Name { get; private set; }
        public Type PropertyType { get; private set; }
        public Type OwnerType { get; private set; }
        public bool IsAttached { get; private set; }
        internal PropertyMetadata Metadata;

        DependencyProperty(string name, Type propertyType, Type ownerType, PropertyMetadata metadata, bool attached)
        {
            Name = name; PropertyType = propertyType; OwnerType = ownerType; Metadata = metadata; IsAttached = attached;
            lock (all) all.Add(this);
        }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            return new DependencyProperty(name, propertyType, ownerType, typeMetadata, false);
        }

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            return new DependencyProperty(name, propertyType, ownerType, defaultMetadata, true);
        }

        internal object DefaultValue
        {
            get
            {
                if (Metadata != null && Metadata.DefaultValue != null) return Metadata.DefaultValue;
                return PropertyType.IsValueType ? Activator.CreateInstance(PropertyType) : null;
            }
        }

        /// <summary>Finds a property registered on the type (or its bases) under the name.</summary>
        internal static DependencyProperty Find(Type owner, string name)
        {
            // Registration runs in the owner's static constructor.
            for (Type t = owner; t != null; t = t.BaseType) Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
            lock (all)
            {
                for (Type t = owner; t != null; t = t.BaseType)
                    foreach (DependencyProperty p in all)
                        if (p.OwnerType == t && p.Name == name) return p;
            }
            return null;
        }

        public override string ToString() { return OwnerType.Name + "." + Name; }
    }

    public abstract class DependencyObject
    {
        readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();
        Dictionary<DependencyProperty, object> styleValues;
        internal Dictionary<object, BindingExpression> Bindings;

        /// <summary>Raised after any property's effective value changes (bindings watch sources through it).</summary>
        internal event Action<DependencyObject, DependencyProperty> ValueChanged;

        public Dispatcher Dispatcher { get { return Dispatcher.Main; } }

        public bool CheckAccess() { return Dispatcher.CheckAccess(); }

        public object GetValue(DependencyProperty dp)
        {
            object v;
            if (values.TryGetValue(dp, out v)) return v;
            if (styleValues != null && styleValues.TryGetValue(dp, out v)) return v;
            return dp.DefaultValue;
        }

        public object ReadLocalValue(DependencyProperty dp)
        {
            object v;
            return values.TryGetValue(dp, out v) ? v : DependencyProperty.UnsetValue;
        }

        /// <summary>
        /// Neither this nor GetValue checks the calling thread in this stub; on the platform both
        /// throw UnauthorizedAccessException when called off the UI thread.
        /// </summary>
        public void SetValue(DependencyProperty dp, object value)
        {
            object old = GetValue(dp);
            values[dp] = value;
            Changed(dp, old, value);
        }

        public void ClearValue(DependencyProperty dp)
        {
            object old = GetValue(dp);
            values.Remove(dp);
            Changed(dp, old, GetValue(dp));
        }

        /// <summary>A value from a Style: below local values.</summary>
        internal void SetStyleValue(DependencyProperty dp, object value)
        {
            object old = GetValue(dp);
            if (styleValues == null) styleValues = new Dictionary<DependencyProperty, object>();
            styleValues[dp] = value;
            Changed(dp, old, GetValue(dp));
        }

        void Changed(DependencyProperty dp, object old, object now)
        {
            if (Equals(old, now)) return;
            if (dp.Metadata != null && dp.Metadata.PropertyChangedCallback != null)
                dp.Metadata.PropertyChangedCallback(this, new DependencyPropertyChangedEventArgs(dp, old, now));
            OnPropertyChanged(dp, old, now);
            BindingExpression b;
            if (Bindings != null && Bindings.TryGetValue(dp, out b)) b.TargetChanged();
            if (ValueChanged != null) ValueChanged(this, dp);
        }

        /// <summary>Hook for the stand-in's own types when a value changes.</summary>
        internal virtual void OnPropertyChanged(DependencyProperty dp, object oldValue, object newValue) { }
    }
}
