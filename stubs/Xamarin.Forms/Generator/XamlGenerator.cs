// Stand-in for Xamarin.Forms' XAML build step: for each .xaml with an x:Class, a partial class with
// a field per x:Name outside templates (typed from the element and its xmlns) and InitializeComponent(),
// which builds the tree from the embedded .xaml through Xamarin.Forms.Xaml.XamlLoader.
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Microsoft.CodeAnalysis;

namespace Xamarin.Forms.Generator
{
    [Generator]
    public class XamlGenerator : IIncrementalGenerator
    {
        static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2009/xaml";

        public void Initialize(IncrementalGeneratorInitializationContext context)
        {
            var files = context.AdditionalTextsProvider.Where(f => f.Path.EndsWith(".xaml"))
                .Select((f, token) => f.GetText(token)?.ToString());
            context.RegisterSourceOutput(files, (output, text) =>
            {
                var root = XDocument.Parse(text).Root;
                var cls = (string)root.Attribute(X + "Class");
                if (cls == null) return;
                var dot = cls.LastIndexOf('.');
                var src = new StringBuilder();
                src.AppendLine($"namespace {cls.Substring(0, dot)}\n{{\n    partial class {cls.Substring(dot + 1)}\n    {{");
                var named = root.DescendantsAndSelf().Where(e => e.Attribute(X + "Name") != null
                    && !e.Ancestors().Any(a => a.Name.LocalName == "DataTemplate")).ToList();
                // Every named field is private here, whereas Xamarin.Forms honours an
                // x:FieldModifier on the element.
                foreach (var e in named) src.AppendLine($"        private {TypeOf(e)} {(string)e.Attribute(X + "Name")};");
                src.AppendLine("        private void InitializeComponent()\n        {");
                src.AppendLine($"            var names = global::Xamarin.Forms.Xaml.XamlLoader.Load(this, typeof({cls.Substring(dot + 1)}));");
                foreach (var e in named)
                {
                    var name = (string)e.Attribute(X + "Name");
                    src.AppendLine($"            {name} = ({TypeOf(e)})names[\"{name}\"];");
                }
                src.AppendLine("        }\n    }\n}");
                output.AddSource(cls + ".xaml.g.cs", src.ToString());
            });
        }

        static string TypeOf(XElement e)
        {
            var ns = e.Name.NamespaceName == "http://xamarin.com/schemas/2014/forms" ? "Xamarin.Forms"
                : e.Name.NamespaceName.Split(';')[0].Replace("clr-namespace:", "");
            return $"global::{ns}.{e.Name.LocalName}";
        }
    }
}
