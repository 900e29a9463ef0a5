using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace System.Windows
{
    /// <summary>
    /// Builds objects from XAML held as a resource of an assembly (named by its path inside the
    /// application, e.g. "UI/iOs/VPN.xaml"): elements become objects of the types their namespaces
    /// name (Telerik's XAML namespace names Telerik.Windows.Controls), attributes set properties or
    /// attach handlers of the root object, child elements fill
    /// the parent's children, items or content. Attributes without a matching writable property
    /// (layout and typography) are left out, since nothing is drawn.
    /// </summary>
    internal static class XamlReader
    {
        static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        static readonly string[] PresentationNamespaces = { "System.Windows.Controls", "System.Windows.Controls.Primitives", "System.Windows", "System.Windows.Media" };
        const string TelerikNamespace = "http://schemas.telerik.com/2008/xaml/presentation";

        static XElement Read(Assembly assembly, string path)
        {
            Stream s = assembly.GetManifestResourceStream(path);
            if (s == null) throw new IOException("No XAML resource " + path + " in " + assembly.GetName().Name);
            using (s) return XDocument.Load(s).Root;
        }

        /// <summary>Creates the page whose XAML is at path; its constructor loads the XAML.</summary>
        public static object CreatePage(Assembly assembly, string path)
        {
            string className = (string)Read(assembly, path).Attribute(X + "Class");
            return Activator.CreateInstance(assembly.GetType(className, true));
        }

        /// <summary>Loads the XAML at path into root, the object of its x:Class.</summary>
        public static void Load(Assembly assembly, string path, object root)
        {
            FrameworkElement scope = root as FrameworkElement;
            if (scope != null) scope.IsNameScope = true;
            Apply(Read(assembly, path), root, root);
        }

        static void Apply(XElement element, object target, object root)
        {
            foreach (XAttribute a in element.Attributes())
            {
                if (a.IsNamespaceDeclaration || a.Name == X + "Class" || a.Name == X + "Key") continue;
                string name = a.Name == X + "Name" ? "Name" : a.Name.LocalName;
                if (name.Contains(".")) continue;
                EventInfo e = target.GetType().GetEvent(name);
                if (e != null)
                {
                    MethodInfo handler = root.GetType().GetMethod(a.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                    e.AddEventHandler(target, Delegate.CreateDelegate(e.EventHandlerType, root, handler));
                    continue;
                }
                SetProperty(target, name, a.Value, root);
            }

            foreach (XNode node in element.Nodes())
            {
                XText text = node as XText;
                if (text != null && !string.IsNullOrWhiteSpace(text.Value))
                {
                    SetProperty(target, target.GetType().GetProperty("Text") != null ? "Text" : "Content", text.Value.Trim(), root);
                    continue;
                }
                XElement child = node as XElement;
                if (child == null) continue;
                if (child.Name.LocalName.Contains("."))
                {
                    FillProperty(target, child.Name.LocalName.Substring(child.Name.LocalName.IndexOf('.') + 1), child, root);
                    continue;
                }
                AddChild(target, Create(child, root));
            }
        }

        static object Create(XElement element, object root)
        {
            object o = Activator.CreateInstance(ResolveType(element.Name));
            Apply(element, o, root);
            return o;
        }

        static void FillProperty(object target, string property, XElement element, object root)
        {
            object value = target.GetType().GetProperty(property).GetValue(target, null);
            foreach (XElement child in element.Elements())
            {
                object o = Create(child, root);
                if (value is IDictionary) ((IDictionary)value)[(string)child.Attribute(X + "Key")] = o;
                else if (value is IList) ((IList)value).Add(o);
                else target.GetType().GetProperty(property).SetValue(target, o, null);
            }
        }

        static void AddChild(object parent, object child)
        {
            foreach (string property in new[] { "Children", "Items" })
            {
                PropertyInfo p = parent.GetType().GetProperty(property);
                if (p != null && p.GetValue(parent, null) is IList)
                {
                    ((IList)p.GetValue(parent, null)).Add(child);
                    return;
                }
            }
            PropertyInfo single = parent.GetType().GetProperty("Child") ?? parent.GetType().GetProperty("Content");
            single.SetValue(parent, child, null);
        }

        static Type ResolveType(XName name)
        {
            string ns = name.NamespaceName;
            IEnumerable<string> candidates = ns.StartsWith("clr-namespace:", StringComparison.Ordinal)
                ? new[] { ns.Substring("clr-namespace:".Length).Split(';')[0] }
                : ns == TelerikNamespace ? new[] { "Telerik.Windows.Controls" } : PresentationNamespaces;
            foreach (string clrNamespace in candidates)
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type t = assembly.GetType(clrNamespace + "." + name.LocalName);
                    if (t != null) return t;
                }
            throw new TypeLoadException("XAML element " + name + " names no known type");
        }

        static void SetProperty(object target, string name, string value, object root)
        {
            PropertyInfo p = target.GetType().GetProperty(name);
            if (p == null) return;
            if (value.StartsWith("{Binding", StringComparison.Ordinal))
            {
                Binding binding = ParseBinding(value, root);
                if (p.PropertyType == typeof(Binding)) p.SetValue(target, binding, null);
                else ((DependencyObject)target).SetBinding(DependencyProperty.Register(name, p.PropertyType, target.GetType(), null), binding);
                return;
            }
            if (!p.CanWrite) return;
            object converted;
            if (value.StartsWith("{StaticResource", StringComparison.Ordinal)) converted = Resource(value, root);
            else if (!TryConvert(value, p.PropertyType, out converted)) return;
            p.SetValue(target, converted, null);
        }

        static bool TryConvert(string value, Type type, out object result)
        {
            Type t = Nullable.GetUnderlyingType(type) ?? type;
            result = null;
            if (t == typeof(string) || t == typeof(object)) result = value;
            else if (t.IsEnum) result = Enum.Parse(t, value);
            else if (t == typeof(bool) || t == typeof(int)) result = Convert.ChangeType(value, t);
            else if (t == typeof(double)) result = value == "Auto" ? double.NaN : double.Parse(value, Globalization.CultureInfo.InvariantCulture);
            else if (t == typeof(Uri)) result = new Uri(value, UriKind.RelativeOrAbsolute);
            else if (t.IsAssignableFrom(typeof(BitmapImage))) result = new BitmapImage(new Uri(value, UriKind.RelativeOrAbsolute));
            else if (t == typeof(Thickness))
            {
                double[] v = value.Split(',').Select(s => double.Parse(s, Globalization.CultureInfo.InvariantCulture)).ToArray();
                result = v.Length == 1 ? new Thickness(v[0]) : v.Length == 2 ? new Thickness(v[0], v[1], v[0], v[1]) : new Thickness(v[0], v[1], v[2], v[3]);
            }
            return result != null;
        }

        static object Resource(string markup, object root)
        {
            string key = markup.Trim('{', '}').Substring("StaticResource".Length).Trim();
            FrameworkElement scope = root as FrameworkElement;
            if (scope != null && scope.Resources.ContainsKey(key)) return scope.Resources[key];
            return Application.Current.Resources[key];
        }

        /// <summary>Reads {Binding Path, Mode=..., Converter={StaticResource ...}}.</summary>
        static Binding ParseBinding(string markup, object root)
        {
            Binding b = new Binding();
            string body = markup.Substring(1, markup.Length - 2).Substring("Binding".Length);
            List<string> parts = new List<string>();
            int depth = 0, start = 0;
            for (int i = 0; i <= body.Length; i++)
            {
                if (i == body.Length || (body[i] == ',' && depth == 0)) { parts.Add(body.Substring(start, i - start).Trim()); start = i + 1; }
                else if (body[i] == '{') depth++;
                else if (body[i] == '}') depth--;
            }
            foreach (string part in parts.Where(s => s.Length > 0))
            {
                int eq = part.IndexOf('=');
                string key = eq < 0 ? "Path" : part.Substring(0, eq).Trim(), val = eq < 0 ? part : part.Substring(eq + 1).Trim();
                if (key == "Path") b.Path = new PropertyPath(val);
                else if (key == "Mode") b.Mode = (BindingMode)Enum.Parse(typeof(BindingMode), val);
                else if (key == "Converter") b.Converter = (IValueConverter)Resource(val, root);
            }
            return b;
        }
    }
}
