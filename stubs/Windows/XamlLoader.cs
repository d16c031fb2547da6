// Stand-in for the XAML loader of Silverlight on Windows Phone 7.1 (what
// Application.LoadComponent does): reads an embedded XAML resource into the component.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Media;
using System.Xml.Linq;

namespace System.Windows
{
    /// <summary>
    /// Load splits the locator at ";component/" into an assembly name and a resource path. Fill
    /// then walks the XML: it creates each child tag by reflection through Create and FindType, and
    /// hands each attribute to SetAttribute and Convert. Each FrameworkElement it makes is added,
    /// with its x:Name, to the root component's scope.
    /// </summary>
    internal static class XamlLoader
    {
        private static readonly XNamespace Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        private static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        private static readonly string[] PresentationNamespaces =
            { "System.Windows", "System.Windows.Controls", "System.Windows.Shapes", "System.Windows.Media", "System.Windows.Media.Animation" };
        private static readonly Regex BindingPattern = new Regex(@"^\{Binding\s+(?:Path=)?(\w+)\s*\}$");

        /// <summary>The x:Class of the XAML resource at path in assembly.</summary>
        internal static string ClassOf(Assembly assembly, string path)
        {
            return (string)Read(assembly, path).Attribute(X + "Class");
        }

        /// <summary>Fills component from "/Assembly;component/Path.xaml".</summary>
        internal static void Load(object component, Uri resourceLocator)
        {
            var parts = resourceLocator.OriginalString.TrimStart('/').Split(new[] { ";component/" }, 2, StringSplitOptions.None);
            Fill(component, Read(Assembly.Load(parts[0]), parts[1]), component as FrameworkElement);
        }

        private static XElement Read(Assembly assembly, string path)
        {
            using (var stream = assembly.GetManifestResourceStream(path))
            {
                if (stream == null)
                {
                    throw new IOException("No XAML resource " + path + " in " + assembly.GetName().Name);
                }
                return XDocument.Load(stream).Root;
            }
        }

        private static void Fill(object target, XElement xml, FrameworkElement scope)
        {
            if (target is FrameworkElement element && scope != null)
            {
                scope.Elements.Add(element);
            }

            foreach (var attribute in xml.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                SetAttribute(target, xml, attribute, scope);
            }

            foreach (var child in xml.Elements())
            {
                var name = child.Name.LocalName;
                if (name.Contains('.'))
                {
                    // A property element: lists and dictionaries get the items, other properties
                    // the one child. Those the type has not (layout) are skipped.
                    var property = target.GetType().GetProperty(name.Substring(name.IndexOf('.') + 1));
                    if (property == null)
                    {
                        continue;
                    }

                    var current = property.GetValue(target);
                    if (current is IList || current is IDictionary)
                    {
                        foreach (var item in child.Elements())
                        {
                            Add(current, item, Create(item, scope));
                        }
                    }
                    else
                    {
                        property.SetValue(target, Create(child.Elements().Single(), scope));
                    }
                }
                else
                {
                    var value = Create(child, scope);
                    var children = target.GetType().GetProperty("Children")?.GetValue(target);
                    if (children != null)
                    {
                        Add(children, child, value);
                    }
                    else
                    {
                        target.GetType().GetProperty("Content")?.SetValue(target, value);
                    }
                }
            }
        }

        private static object Create(XElement xml, FrameworkElement scope)
        {
            var type = FindType(xml.Name.Namespace, xml.Name.LocalName);
            if (type == null)
            {
                throw new InvalidOperationException("No type for the XAML tag " + xml.Name);
            }

            var value = Activator.CreateInstance(type);
            Fill(value, xml, scope);
            return value;
        }

        private static void Add(object collection, XElement xml, object value)
        {
            if (collection is IDictionary dictionary)
            {
                dictionary[(string)xml.Attribute(X + "Key") ?? (string)xml.Attribute(X + "Name")] = value;
            }
            else
            {
                ((IList)collection).Add(value);
            }
        }

        private static void SetAttribute(object target, XElement xml, XAttribute attribute, FrameworkElement scope)
        {
            var name = attribute.Name.LocalName;
            if (attribute.Name.Namespace == X)
            {
                if (name == "Name")
                {
                    if (scope != null)
                    {
                        scope.Names[attribute.Value] = target;
                    }
                    if (target is FrameworkElement element)
                    {
                        element.Name = attribute.Value;
                    }
                }
                return;
            }

            // A StaticResource reference is dropped and the property keeps its default, whereas
            // Silverlight looks the key up in the resources.
            if (attribute.Value.StartsWith("{StaticResource", StringComparison.Ordinal))
            {
                return;
            }

            if (name.Contains('.'))
            {
                // An attached property, set through its owner's static setter where it has one.
                var ns = attribute.Name.Namespace == XNamespace.None ? xml.Name.Namespace : attribute.Name.Namespace;
                var setter = FindType(ns, name.Substring(0, name.IndexOf('.')))?.GetMethod("Set" + name.Substring(name.IndexOf('.') + 1), BindingFlags.Public | BindingFlags.Static);
                var converted = setter == null ? null : Convert(attribute.Value, setter.GetParameters()[1].ParameterType);
                if (converted != null)
                {
                    setter.Invoke(null, new[] { target, converted });
                }
                return;
            }

            // Layout and styling properties mean nothing without a renderer: those the type has
            // not are skipped.
            var property = target.GetType().GetProperty(name);
            if (property == null || !property.CanWrite)
            {
                return;
            }

            // Unlike Silverlight, a {Binding} is only recorded by its path in Bindings; this
            // loader does not read the DataContext or set the property from it.
            var binding = BindingPattern.Match(attribute.Value);
            if (binding.Success)
            {
                if (target is FrameworkElement element)
                {
                    element.Bindings[property] = binding.Groups[1].Value;
                }
                return;
            }

            var value = Convert(attribute.Value, property.PropertyType);
            if (value != null)
            {
                property.SetValue(target, value);
            }
        }

        private static object Convert(string text, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(string) || type == typeof(object))
            {
                return text;
            }
            if (type.IsEnum)
            {
                object value;
                return Enum.TryParse(type, text, true, out value) ? value : null;
            }
            if (type == typeof(Uri))
            {
                return new Uri(text, UriKind.RelativeOrAbsolute);
            }
            // Only colour names known to System.Drawing become brushes here. A "#AARRGGBB" value,
            // which Silverlight accepts, gives null, so the property stays unset.
            if (type == typeof(Brush))
            {
                var color = System.Drawing.Color.FromName(text);
                return color.IsKnownColor ? new SolidColorBrush(Color.FromArgb(color.A, color.R, color.G, color.B)) : null;
            }
            if (type.IsPrimitive)
            {
                try
                {
                    return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
                }
                catch (FormatException)
                {
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// The type of a tag: the default namespace means Silverlight's controls, shapes and media;
        /// "clr-namespace:N;assembly=A" means N in any loaded assembly.
        /// </summary>
        private static Type FindType(XNamespace ns, string name)
        {
            var namespaces = ns == Presentation || ns == XNamespace.None
                ? PresentationNamespaces
                : new[] { ns.NamespaceName.Substring("clr-namespace:".Length).Split(';')[0] };
            return (from n in namespaces
                    from assembly in AppDomain.CurrentDomain.GetAssemblies()
                    let type = assembly.GetType(n + "." + name)
                    where type != null
                    select type).FirstOrDefault();
        }
    }
}
