using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Interop;
using System.Windows.Media;

namespace System.Windows
{
    public enum Visibility { Visible, Collapsed }
    public enum HorizontalAlignment { Left, Center, Right, Stretch }
    public enum VerticalAlignment { Top, Center, Bottom, Stretch }
    public enum TextWrapping { NoWrap, Wrap }
    public enum MessageBoxButton { OK, OKCancel }
    public enum MessageBoxResult { None, OK, Cancel }

    public struct Thickness
    {
        public double Left, Top, Right, Bottom;
        public Thickness(double uniform) : this(uniform, uniform, uniform, uniform) { }
        public Thickness(double left, double top, double right, double bottom) { Left = left; Top = top; Right = right; Bottom = bottom; }
    }

    public struct CornerRadius
    {
        public double Radius;
        public CornerRadius(double uniformRadius) { Radius = uniformRadius; }
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public class RoutedEventArgs : EventArgs
    {
        public object OriginalSource { get; set; }
    }

    /// <summary>Identifies a bindable property by its CLR name on the owner type.</summary>
    public class DependencyProperty
    {
        public string Name { get; private set; }
        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, object metadata)
        {
            return new DependencyProperty { Name = name };
        }
    }

    /// <summary>A dotted property path, read and written by reflection.</summary>
    public class PropertyPath
    {
        public string Path { get; private set; }
        public PropertyPath(string path) { Path = path; }

        internal object GetValue(object source)
        {
            foreach (string part in Path.Split('.'))
            {
                if (source == null) return null;
                source = source.GetType().GetProperty(part).GetValue(source, null);
            }
            return source;
        }

        PropertyInfo Last(ref object source)
        {
            string[] parts = Path.Split('.');
            for (int i = 0; i < parts.Length - 1; i++) source = source.GetType().GetProperty(parts[i]).GetValue(source, null);
            return source.GetType().GetProperty(parts[parts.Length - 1]);
        }

        internal Type GetPropertyType(object source) { return Last(ref source).PropertyType; }

        /// <summary>A value that cannot be held (null for a value type) leaves the source as it is,
        /// as the binding engine does.</summary>
        internal void SetValue(object source, object value)
        {
            PropertyInfo p = Last(ref source);
            if (value == null && p.PropertyType.IsValueType) return;
            if (value != null && !p.PropertyType.IsInstanceOfType(value))
                value = p.PropertyType.IsEnum ? Enum.Parse(p.PropertyType, value.ToString()) : Convert.ChangeType(value, p.PropertyType);
            p.SetValue(source, value, null);
        }
    }

    public class DependencyObject
    {
        readonly List<KeyValuePair<DependencyProperty, Binding>> bindings = new List<KeyValuePair<DependencyProperty, Binding>>();
        readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();

        /// <summary>The value set for a property that has no CLR property of its own (attached
        /// and registered properties); null until one is set.</summary>
        public object GetValue(DependencyProperty dp)
        {
            object value;
            return values.TryGetValue(dp, out value) ? value : null;
        }

        public void SetValue(DependencyProperty dp, object value) { values[dp] = value; }

        public System.Windows.Threading.Dispatcher Dispatcher { get { return System.Windows.Threading.Dispatcher.Current; } }

        /// <summary>The binding set on a property, or null.</summary>
        public BindingExpression GetBindingExpression(DependencyProperty dp)
        {
            foreach (var b in bindings)
                if (b.Key.Name == dp.Name) return new BindingExpression(this, b.Key, b.Value);
            return null;
        }

        /// <summary>Binds a property of this object to a path on the binding's source or data context.</summary>
        public void SetBinding(DependencyProperty dp, Binding binding)
        {
            bindings.RemoveAll(b => b.Key.Name == dp.Name);
            bindings.Add(new KeyValuePair<DependencyProperty, Binding>(dp, binding));
            UpdateTarget(dp, binding);
        }

        internal object BindingSource(Binding b)
        {
            return b.Source ?? (this is FrameworkElement ? ((FrameworkElement)this).DataContext : null);
        }

        /// <summary>Copies each bound source value into its target property.</summary>
        internal void RefreshBindings()
        {
            foreach (var b in bindings.ToArray()) UpdateTarget(b.Key, b.Value);
        }

        void UpdateTarget(DependencyProperty dp, Binding b)
        {
            object source = BindingSource(b);
            if (source == null) return;
            PropertyInfo target = GetType().GetProperty(dp.Name);
            object value = b.Path == null ? source : b.Path.GetValue(source);
            if (b.Converter != null) value = b.Converter.Convert(value, target.PropertyType, b.ConverterParameter, null);
            target.SetValue(this, value, null);
        }

        /// <summary>Writes a changed target property back to its source, for two-way bindings.</summary>
        protected void UpdateSource(string propertyName, object value)
        {
            foreach (var b in bindings)
            {
                if (b.Key.Name != propertyName || b.Value.Mode != BindingMode.TwoWay || b.Value.Path == null) continue;
                object source = BindingSource(b.Value);
                if (source == null) continue;
                object sourceValue = b.Value.Converter == null ? value : b.Value.Converter.ConvertBack(value, b.Value.Path.GetPropertyType(source), b.Value.ConverterParameter, null);
                b.Value.Path.SetValue(source, sourceValue);
            }
        }
    }

    public class UIElement : DependencyObject
    {
        readonly List<KeyValuePair<RoutedEvent, Delegate>> handlers = new List<KeyValuePair<RoutedEvent, Delegate>>();

        public Visibility Visibility { get; set; }
        public event Input.KeyEventHandler KeyUp;
        public event Input.MouseButtonEventHandler MouseRightButtonDown;

        /// <summary>Adds a handler of a routed event (also one raised by a child, or already
        /// handled when handledEventsToo is set); only pointer input raises the ones added here.</summary>
        public void AddHandler(RoutedEvent routedEvent, Delegate handler, bool handledEventsToo)
        {
            handlers.Add(new KeyValuePair<RoutedEvent, Delegate>(routedEvent, handler));
        }
    }

    /// <summary>A routed event, by name and owner.</summary>
    public sealed class RoutedEvent
    {
        public RoutedEvent(string name, Type ownerType) { Name = name; OwnerType = ownerType; }
        public string Name { get; private set; }
        public Type OwnerType { get; private set; }
    }

    public class RoutedPropertyChangedEventArgs<T> : RoutedEventArgs
    {
        public RoutedPropertyChangedEventArgs(T oldValue, T newValue) { OldValue = oldValue; NewValue = newValue; }
        public T OldValue { get; private set; }
        public T NewValue { get; private set; }
    }

    public delegate void RoutedPropertyChangedEventHandler<T>(object sender, RoutedPropertyChangedEventArgs<T> e);

    public struct Point
    {
        public double X, Y;
        public Point(double x, double y) { X = x; Y = y; }
    }

    /// <summary>A named style from the resources; nothing is drawn, so its setters are not kept.</summary>
    public class Style : DependencyObject { }

    public class VisualState : DependencyObject { }

    public class VisualStateGroup : DependencyObject { }

    /// <summary>The clipboard of this process: it holds the text last set on it.</summary>
    public static class Clipboard
    {
        static string text = "";
        public static void SetText(string value) { text = value ?? ""; }
    }

    /// <summary>The running application package; its dispatcher is that of the UI thread.</summary>
    public class Deployment : DependencyObject
    {
        public static Deployment Current { get; } = new Deployment();
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled) { ExceptionObject = ex; Handled = handled; }
        public Exception ExceptionObject { get; private set; }
        public bool Handled { get; set; }
    }

    /// <summary>
    /// An element of the tree: it knows its parent and children, so FindName looks through the
    /// name scope of the XAML it was loaded from (the nearest ancestor that was loaded as a page or
    /// user control), as Silverlight does.
    /// </summary>
    public class FrameworkElement : UIElement
    {
        object dataContext;
        bool dataContextSet;

        public static readonly DependencyProperty TagProperty = DependencyProperty.Register("Tag", typeof(object), typeof(FrameworkElement), null);

        public string Name { get; set; }
        public object Tag { get; set; }
        public Style Style { get; set; }
        public event RoutedEventHandler Loaded;

        /// <summary>Nothing is laid out here, so there is nothing to update.</summary>
        public void UpdateLayout() { }
        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;
        public double ActualWidth { get { return double.IsNaN(Width) ? 0 : Width; } }
        public Thickness Margin { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
        public ResourceDictionary Resources { get; } = new ResourceDictionary();
        public DependencyObject Parent { get; internal set; }
        internal bool IsNameScope { get; set; }

        /// <summary>Inherited from the parent unless set on this element.</summary>
        public object DataContext
        {
            get { return dataContextSet ? dataContext : (Parent as FrameworkElement)?.DataContext; }
            set
            {
                dataContext = value;
                dataContextSet = true;
                foreach (FrameworkElement e in Descendants(this)) e.RefreshBindings();
            }
        }

        public event RoutedEventHandler LostFocus;

        public object FindName(string name)
        {
            FrameworkElement scope = this;
            while (!scope.IsNameScope && scope.Parent is FrameworkElement) scope = (FrameworkElement)scope.Parent;
            if (scope.Name == name) return scope;
            return Find(scope, name);
        }

        static FrameworkElement Find(FrameworkElement scope, string name)
        {
            foreach (object child in scope.LogicalChildren)
            {
                FrameworkElement e = child as FrameworkElement;
                if (e == null) continue;
                if (e.Name == name) return e;
                if (e.IsNameScope) continue;
                FrameworkElement found = Find(e, name);
                if (found != null) return found;
            }
            return null;
        }

        static IEnumerable<FrameworkElement> Descendants(FrameworkElement root)
        {
            yield return root;
            foreach (object child in root.LogicalChildren)
                if (child is FrameworkElement)
                    foreach (FrameworkElement e in Descendants((FrameworkElement)child)) yield return e;
        }

        /// <summary>The elements this one holds (panel children, content, items).</summary>
        protected internal virtual IEnumerable LogicalChildren { get { return new object[0]; } }

        /// <summary>Makes this element the parent of a child it now holds.</summary>
        protected internal void Adopt(object child)
        {
            FrameworkElement e = child as FrameworkElement;
            if (e != null)
            {
                e.Parent = this;
                e.RefreshBindings();
            }
        }

        internal static void Orphan(object child)
        {
            FrameworkElement e = child as FrameworkElement;
            if (e != null) e.Parent = null;
        }

        /// <summary>Loaded unless it is on a page that is still being navigated to.</summary>
        internal bool IsLoaded
        {
            get
            {
                for (FrameworkElement e = this; e != null; e = e.Parent as FrameworkElement)
                    if (e is Page && ((Page)e).Loading) return false;
                return true;
            }
        }

        /// <summary>Runs an action later from the dispatcher: the synchronization context of the
        /// calling thread (the UI thread's), or at once where there is none.</summary>
        protected internal static void Dispatch(Action action)
        {
            SynchronizationContext context = SynchronizationContext.Current;
            if (context == null) action();
            else context.Post(state => action(), null);
        }

        protected internal void RaiseLostFocus() { LostFocus?.Invoke(this, new RoutedEventArgs { OriginalSource = this }); }
    }

    public class ResourceDictionary : Dictionary<object, object>
    {
    }

    /// <summary>
    /// The running application. The host (the browser plug-in in Silverlight, here whoever starts
    /// the application) sets the address the application package was loaded from.
    /// </summary>
    public class Application
    {
        public static Application Current { get; private set; }

        public Application()
        {
            Current = this;
            Host = new SilverlightHost();
        }

        public SilverlightHost Host { get; private set; }
        public UIElement RootVisual { get; set; }
        public ResourceDictionary Resources { get; } = new ResourceDictionary();
        public event EventHandler<StartupEventArgs> Startup;
        public event EventHandler Exit;
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        /// <summary>A file of an assembly of the application, "/Assembly;component/path" (a resource
        /// embedded under its path), or null when there is none.</summary>
        public static Resources.StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            string path = uriResource.OriginalString.TrimStart('/');
            int split = path.IndexOf(";component/", StringComparison.Ordinal);
            if (split < 0) return null;
            Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == path.Substring(0, split));
            IO.Stream stream = assembly == null ? null : assembly.GetManifestResourceStream(path.Substring(split + ";component/".Length));
            return stream == null ? null : new Resources.StreamResourceInfo(stream);
        }

        /// <summary>Starts the application as the plug-in does once the package is loaded.</summary>
        public void Start(Uri source)
        {
            Host.Source = source;
            Startup?.Invoke(this, new StartupEventArgs());
        }

        /// <summary>Builds the element tree of a page or control from its XAML, a resource named by
        /// "/Assembly;component/path".</summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            string path = resourceLocator.OriginalString.TrimStart('/');
            int split = path.IndexOf(";component/", StringComparison.Ordinal);
            string name = path.Substring(0, split);
            Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().First(a => a.GetName().Name == name);
            XamlReader.Load(assembly, path.Substring(split + ";component/".Length), component);
        }
    }

    public class StartupEventArgs : EventArgs
    {
    }

    /// <summary>A message box with no one to answer it: it reports the default button, OK.</summary>
    public static class MessageBox
    {
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            return MessageBoxResult.OK;
        }
    }
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        /// <summary>The address of the application package (.xap).</summary>
        public Uri Source { get; internal set; }
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        public StreamResourceInfo(IO.Stream stream) { Stream = stream; }
        public IO.Stream Stream { get; private set; }
    }
}

namespace System.Windows.Threading
{
    /// <summary>
    /// The UI thread's dispatcher. No message loop runs here: the caller's thread is the UI
    /// thread, and work handed to BeginInvoke runs at once.
    /// </summary>
    public class Dispatcher
    {
        internal static readonly Dispatcher Current = new Dispatcher();

        public bool CheckAccess() { return true; }

        public void BeginInvoke(Action a) { a(); }
    }
}

namespace System.ComponentModel
{
    /// <summary>No design tool hosts the application here.</summary>
    public static class DesignerProperties
    {
        public static bool IsInDesignTool { get { return false; } }
    }
}
