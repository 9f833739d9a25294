// Stand-in for Xamarin.Forms.Xaml: builds a page's tree from its embedded .xaml at run time
// (elements, attributes, content and property elements, x:Arguments, DataTemplate, {Binding}, events, x:Name).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

namespace Xamarin.Forms.Xaml
{
    public enum XamlCompilationOptions
    {
        Compile = 2
    }

    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Module | AttributeTargets.Class)]
    public sealed class XamlCompilationAttribute : Attribute
    {
        /// <summary>
        /// The option is ignored: pages are always built from their embedded .xaml at run time,
        /// while Xamarin.Forms compiles XAML at build time under Compile.
        /// </summary>
        public XamlCompilationAttribute(XamlCompilationOptions xamlCompilationOptions)
        {
        }
    }

    public static class XamlLoader
    {
        static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2009/xaml";
        static readonly ConditionalWeakTable<object, string> names = new ConditionalWeakTable<object, string>();

        // the x:Name an element was given in its .xaml, or null
        public static string NameOf(object element) => names.TryGetValue(element, out var name) ? name : null;

        public static Dictionary<string, object> Load(object root, Type type)
        {
            var xaml = type.Assembly.GetManifestResourceNames().Where(n => n.EndsWith(".xaml"))
                .Select(n => XDocument.Load(type.Assembly.GetManifestResourceStream(n)).Root)
                .Single(r => (string)r.Attribute(X + "Class") == type.FullName);
            var scope = new Dictionary<string, object>();
            new Builder { Root = root, Scope = scope }.Fill(root, xaml);
            ((BindableObject)root).ApplyBindings();
            return scope;
        }

        class Builder
        {
            public object Root;
            public Dictionary<string, object> Scope;

            object Create(XElement e)
            {
                var type = Resolve(e.Name);
                if (type == typeof(DataTemplate))
                {
                    var content = e.Elements().Single();
                    return new DataTemplate(() => new Builder { Root = Root }.Create(content));
                }
                var args = e.Element(X + "Arguments");
                var obj = args == null ? Activator.CreateInstance(type) : Activator.CreateInstance(type, args.Elements().Select(Create).ToArray());
                Fill(obj, e);
                return obj;
            }

            public void Fill(object obj, XElement e)
            {
                var type = obj.GetType();
                foreach (var a in e.Attributes().Where(a => !a.IsNamespaceDeclaration))
                {
                    if (a.Name == X + "Name")
                    {
                        names.AddOrUpdate(obj, a.Value);
                        if (Scope != null) Scope[a.Value] = obj;
                    }
                    // Attached properties such as Grid.Row are skipped, whereas Xamarin.Forms
                    // applies them.
                    if (a.Name.Namespace != XNamespace.None || a.Name.LocalName.Contains('.')) continue;
                    var ev = type.GetEvent(a.Name.LocalName);
                    if (ev != null)
                    {
                        var method = Root.GetType().GetMethod(a.Value, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                            ?? throw new InvalidOperationException($"{Root.GetType()} has no method {a.Value} for {type.Name}.{ev.Name}");
                        ev.AddEventHandler(obj, Delegate.CreateDelegate(ev.EventHandlerType, Root, method));
                        continue;
                    }
                    var property = type.GetProperty(a.Name.LocalName);
                    var value = a.Value.Trim();
                    // Markup extensions other than {Binding}, such as StaticResource, are ignored,
                    // unlike Xamarin.Forms, which evaluates them.
                    if (property == null || !property.CanWrite || value.StartsWith("{") && !value.StartsWith("{Binding")) continue;
                    // Only the binding path before the first comma is kept; Mode, Converter and
                    // other settings are dropped, unlike Xamarin.Forms.
                    if (value.StartsWith("{Binding"))
                        ((BindableObject)obj).Bindings.Add((property, value.Substring(8).TrimEnd('}').Split(',')[0].Trim()));
                    else
                        property.SetValue(obj, Convert(value, property.PropertyType));
                }
                foreach (var child in e.Elements().Where(c => c.Name != X + "Arguments"))
                {
                    if (child.Name.LocalName.Contains('.'))
                    {
                        var property = type.GetProperty(child.Name.LocalName.Split('.')[1]);
                        if (property != null)
                            foreach (var value in child.Elements()) Assign(obj, property, Create(value));
                        continue;
                    }
                    var content = type.GetCustomAttribute<ContentPropertyAttribute>(true);
                    if (content != null) Assign(obj, type.GetProperty(content.Name), Create(child));
                    else if (obj is IList list) list.Add(Create(child));
                    else throw new InvalidOperationException($"{type.Name} takes no content");
                }
            }

            static void Assign(object obj, PropertyInfo property, object value)
            {
                if (value is Element child && obj is Element parent && child.Parent == null) child.Parent = parent;
                if (property.CanWrite) property.SetValue(obj, value);
                else ((IList)property.GetValue(obj)).Add(value);
            }

            Type Resolve(XName name)
            {
                var ns = name.NamespaceName == "http://xamarin.com/schemas/2014/forms" ? "Xamarin.Forms"
                    : name.NamespaceName.Split(';')[0].Replace("clr-namespace:", "");
                var fullName = ns + "." + name.LocalName;
                foreach (var reference in Root.GetType().Assembly.GetReferencedAssemblies()) Assembly.Load(reference);
                return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName)).FirstOrDefault(t => t != null)
                    ?? throw new InvalidOperationException("Unknown element type " + fullName);
            }

            static object Convert(string value, Type type)
            {
                type = Nullable.GetUnderlyingType(type) ?? type;
                if (type.IsEnum) return Enum.Parse(type, value, true);
                if (type == typeof(Color))
                {
                    // Only hex RGB is read: a named color such as Red throws and eight-digit
                    // values lose their alpha, unlike Xamarin.Forms, which accepts both.
                    var rgb = int.Parse(value.TrimStart('#'), NumberStyles.HexNumber);
                    return Color.FromRgb(rgb >> 16 & 255, rgb >> 8 & 255, rgb & 255);
                }
                if (type == typeof(object)) return value;
                return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
        }
    }
}
