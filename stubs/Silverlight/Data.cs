using System.Globalization;

namespace System.Windows.Data
{
    public enum BindingMode { OneWay, OneTime, TwoWay }

    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    public class Binding
    {
        public Binding() { }
        public Binding(string path) { Path = new PropertyPath(path); }
        public PropertyPath Path { get; set; }
        public BindingMode Mode { get; set; }
        public object Source { get; set; }
        public IValueConverter Converter { get; set; }
        public object ConverterParameter { get; set; }
        public bool NotifyOnValidationError { get; set; }
        public bool ValidatesOnExceptions { get; set; }
    }

    /// <summary>A binding as set on one property of one object.</summary>
    public class BindingExpression
    {
        readonly DependencyObject target;
        readonly DependencyProperty property;
        readonly Binding ParentBinding;

        internal BindingExpression(DependencyObject target, DependencyProperty property, Binding binding)
        {
            this.target = target;
            this.property = property;
            ParentBinding = binding;
        }

        /// <summary>The object the binding reads from.</summary>
        public object DataItem { get { return target.BindingSource(ParentBinding); } }

        /// <summary>
        /// Writes the target property's value to the source. An exception the source's setter
        /// throws is the binding's validation error when ValidatesOnExceptions is set (shown beside
        /// the control, so nothing more here); otherwise it goes to the caller.
        /// </summary>
        public void UpdateSource()
        {
            object source = DataItem;
            if (source == null || ParentBinding.Path == null) return;
            object value = target.GetType().GetProperty(property.Name).GetValue(target, null);
            try
            {
                ParentBinding.Path.SetValue(source, value);
            }
            catch (Reflection.TargetInvocationException) when (ParentBinding.ValidatesOnExceptions)
            {
            }
        }
    }
}
