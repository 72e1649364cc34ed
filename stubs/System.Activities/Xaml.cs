// Stand-in for Windows Workflow Foundation (System.Activities), written for this project.
// ActivityXamlServices.Load on Portable.Xaml: the XML is pre-processed (x:Class/x:Members, ignorable designer markup,
// namespace prefixes declared outside the element), and the schema context turns argument text into expressions.
using System.Activities.Expressions;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Microsoft.VisualBasic.Activities;
using Portable.Xaml;
using Portable.Xaml.Markup;
using Portable.Xaml.Schema;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/netfx/2009/xaml/activities", "System.Activities")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/netfx/2009/xaml/activities", "System.Activities.Statements")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/netfx/2009/xaml/activities", "System.Activities.Expressions")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/netfx/2009/xaml/activities", "System.Activities.Validation")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/netfx/2009/xaml/activities", "System.Activities.XamlIntegration")]
[assembly: XmlnsDefinition("http://schemas.microsoft.com/netfx/2009/xaml/activities", "Microsoft.VisualBasic.Activities")]

namespace System.Activities.XamlIntegration
{
    public static class ActivityXamlServices
    {
        static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";
        static readonly XNamespace Mc = "http://schemas.openxmlformats.org/markup-compatibility/2006";

        /// <summary>
        /// Loads a workflow. An element with x:Class becomes a DynamicActivity whose Properties come from
        /// x:Members/x:Property and whose Implementation is the activity element inside it.
        /// </summary>
        public static Activity Load(XmlReader xmlReader)
        {
            xmlReader.MoveToContent();
            var prefixes = new Dictionary<string, string>();
            var root = Copy(xmlReader, prefixes);
            foreach (var p in prefixes)
                if (root.GetNamespaceOfPrefix(p.Key) == null) root.Add(new XAttribute(XNamespace.Xmlns + p.Key, p.Value));
            // Declarations made on inner elements move to the root: the object writer takes them only before an object.
            foreach (var a in root.Descendants().Attributes().Where(a => a.IsNamespaceDeclaration).ToList())
                if (root.Attribute(a.Name) == null || root.Attribute(a.Name).Value == a.Value) { root.SetAttributeValue(a.Name, a.Value); a.Remove(); }
            RemoveIgnorable(root);

            var schema = new ActivitySchemaContext();
            var xClass = root.Attribute(X + "Class");
            if (xClass == null) return (Activity)LoadObject(root, schema);

            var activity = new DynamicActivity { Name = xClass.Value };
            foreach (var p in root.Elements(X + "Members").Elements(X + "Property"))
            {
                var typeName = XamlTypeName.Parse((string)p.Attribute("Type"), new Resolver(p));
                activity.Properties.Add(new DynamicActivityProperty { Name = (string)p.Attribute("Name"), Type = schema.GetXamlType(typeName).UnderlyingType });
            }
            var body = root.Elements().FirstOrDefault(e => e.Name.Namespace != X && !e.Name.LocalName.Contains('.'));
            if (body != null)
            {
                var implementation = (Activity)LoadObject(WithScopeNamespaces(body), schema);
                activity.Implementation = () => implementation;
            }
            return activity;
        }

        static object LoadObject(XElement element, XamlSchemaContext schema)
        {
            using (var reader = new XamlXmlReader(element.CreateReader(), schema))
            {
                var writer = new XamlObjectWriter(schema);
                XamlServices.Transform(reader, writer);
                return writer.Result;
            }
        }

        /// <summary>
        /// Reads the current element into an XElement. Prefixes used inside attribute values
        /// (x:TypeArguments="p:T", {x:Null}, Type="InArgument(x:String)") are resolved on the way, so
        /// declarations made on ancestors outside the reader's element are not lost.
        /// </summary>
        static XElement Copy(XmlReader reader, Dictionary<string, string> prefixes)
        {
            var element = new XElement(XName.Get(reader.LocalName, reader.NamespaceURI));
            bool empty = reader.IsEmptyElement;
            if (reader.MoveToFirstAttribute())
            {
                do
                {
                    if (reader.NamespaceURI == XNamespace.Xmlns.NamespaceName)
                        element.Add(new XAttribute(reader.Prefix == "xmlns" ? XNamespace.Xmlns + reader.LocalName : (XName)"xmlns", reader.Value));
                    else
                    {
                        element.Add(new XAttribute(XName.Get(reader.LocalName, reader.NamespaceURI), reader.Value));
                        foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(reader.Value, @"([A-Za-z_][\w.\-]*):"))
                        {
                            var ns = reader.LookupNamespace(m.Groups[1].Value);
                            if (ns != null) prefixes[m.Groups[1].Value] = ns;
                        }
                    }
                } while (reader.MoveToNextAttribute());
                reader.MoveToElement();
            }
            reader.Read();
            if (empty) return element;
            while (reader.NodeType != XmlNodeType.EndElement && !reader.EOF)
            {
                if (reader.NodeType == XmlNodeType.Element) { element.Add(Copy(reader, prefixes)); continue; }
                if (reader.NodeType == XmlNodeType.Text || reader.NodeType == XmlNodeType.CDATA || reader.NodeType == XmlNodeType.SignificantWhitespace)
                    element.Add(new XText(reader.Value));
                reader.Read();
            }
            reader.Read();
            return element;
        }

        /// <summary>Drops mc:Ignorable attributes and every element or attribute in an ignorable namespace (designer markup).</summary>
        static void RemoveIgnorable(XElement root)
        {
            var ignorable = new HashSet<XNamespace>();
            foreach (var e in root.DescendantsAndSelf())
                foreach (var prefix in ((string)e.Attribute(Mc + "Ignorable") ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                    if (e.GetNamespaceOfPrefix(prefix) is XNamespace ns) ignorable.Add(ns);
            root.DescendantsAndSelf().Attributes().Where(a => a.Name.Namespace == Mc || (!a.IsNamespaceDeclaration && ignorable.Contains(a.Name.Namespace))).Remove();
            root.Descendants().Where(e => ignorable.Contains(e.Name.Namespace) || e.Name.Namespace == Mc).Remove();
        }

        static XElement WithScopeNamespaces(XElement element)
        {
            var copy = new XElement(element);
            foreach (var a in element.Ancestors().Attributes().Where(a => a.IsNamespaceDeclaration))
                if (copy.Attribute(a.Name) == null) copy.Add(new XAttribute(a.Name, a.Value));
            return copy;
        }

        sealed class Resolver : IXamlNamespaceResolver
        {
            readonly XElement scope;
            public Resolver(XElement scope) { this.scope = scope; }
            public string GetNamespace(string prefix) => prefix == "" ? scope.GetDefaultNamespace().NamespaceName : scope.GetNamespaceOfPrefix(prefix)?.NamespaceName;
            public IEnumerable<NamespaceDeclaration> GetNamespacePrefixes() =>
                scope.AncestorsAndSelf().Attributes().Where(a => a.IsNamespaceDeclaration)
                    .Select(a => new NamespaceDeclaration(a.Value, a.Name.Namespace == XNamespace.None ? "" : a.Name.LocalName));
        }
    }

    /// <summary>
    /// Resolves assembly names to the loaded assemblies (mscorlib to the core library) and gives
    /// InArgument&lt;T&gt;, OutArgument&lt;T&gt; and Activity&lt;T&gt; a converter from attribute text.
    /// </summary>
    sealed class ActivitySchemaContext : XamlSchemaContext
    {
        readonly Dictionary<Type, XamlType> argumentTypes = new Dictionary<Type, XamlType>();

        public override XamlType GetXamlType(Type type)
        {
            if (type.IsValueType && !type.IsPrimitive && !type.IsEnum && type.Assembly != typeof(object).Assembly)
            {
                if (!argumentTypes.TryGetValue(type, out var structType))
                    argumentTypes[type] = structType = new StructXamlType(type, this);
                return structType;
            }
            if (!type.IsGenericType && typeof(Activity).IsAssignableFrom(type))
            {
                if (!argumentTypes.TryGetValue(type, out var activityType))
                    argumentTypes[type] = activityType = new ActivityXamlType(type, this);
                return activityType;
            }
            if (!type.IsGenericType) return base.GetXamlType(type);
            var definition = type.GetGenericTypeDefinition();
            if (definition != typeof(InArgument<>) && definition != typeof(OutArgument<>) && definition != typeof(Activity<>))
                return base.GetXamlType(type);
            if (!argumentTypes.TryGetValue(type, out var xamlType))
                argumentTypes[type] = xamlType = new ArgumentXamlType(type, this);
            return xamlType;
        }

        protected override Assembly OnAssemblyResolve(string assemblyName)
        {
            var name = new AssemblyName(assemblyName).Name;
            if (name == "mscorlib" || name == "System.Private.CoreLib") return typeof(object).Assembly;
            return AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name) ?? base.OnAssemblyResolve(assemblyName);
        }

        /// <summary>
        /// A struct of the policy (p:Password) whose properties are set by reflection on the boxed
        /// instance: Portable.Xaml's own setter keeps only the first such struct's values.
        /// </summary>
        sealed class StructXamlType : XamlType
        {
            public StructXamlType(Type type, XamlSchemaContext schema) : base(type, schema) { }

            protected override XamlMember LookupMember(string name, bool skipReadOnlyCheck)
            {
                var property = UnderlyingType.GetProperty(name);
                return property == null ? base.LookupMember(name, skipReadOnlyCheck) : new StructMember(property, SchemaContext);
            }
        }

        sealed class StructMember : XamlMember
        {
            public StructMember(PropertyInfo property, XamlSchemaContext schema) : base(property, schema) { }

            protected override XamlMemberInvoker LookupInvoker() => new StructSetter(this);
        }

        sealed class StructSetter : XamlMemberInvoker
        {
            readonly XamlMember member;
            public StructSetter(XamlMember member) : base(member) { this.member = member; }
            public override void SetValue(object instance, object value) => ((PropertyInfo)member.UnderlyingMember).SetValue(instance, value);
        }

        /// <summary>
        /// An activity whose argument properties take text by the argument type's converter, even
        /// where the property names a converter of its own (a designer's property-grid converter).
        /// </summary>
        sealed class ActivityXamlType : XamlType
        {
            public ActivityXamlType(Type type, XamlSchemaContext schema) : base(type, schema) { }

            protected override XamlMember LookupMember(string name, bool skipReadOnlyCheck)
            {
                var member = base.LookupMember(name, skipReadOnlyCheck);
                return member?.UnderlyingMember is PropertyInfo property && member.Type is ArgumentXamlType ? new ArgumentMember(property, SchemaContext) : member;
            }
        }

        sealed class ArgumentMember : XamlMember
        {
            public ArgumentMember(PropertyInfo property, XamlSchemaContext schema) : base(property, schema) { }

            protected override XamlValueConverter<TypeConverter> LookupTypeConverter() => Type.TypeConverter;
        }

        sealed class ArgumentXamlType : XamlType
        {
            public ArgumentXamlType(Type type, XamlSchemaContext schema) : base(type, schema) { }

            protected override XamlValueConverter<TypeConverter> LookupTypeConverter() =>
                new XamlValueConverter<TypeConverter>(typeof(ExpressionTextConverter<,>).MakeGenericType(UnderlyingType, UnderlyingType.GetGenericArguments()[0]), this);
        }
    }

    /// <summary>
    /// Attribute text to an argument or expression: "[Name]" is a VisualBasicValue&lt;T&gt; (a
    /// VisualBasicReference&lt;T&gt; for an OutArgument), other text a Literal&lt;T&gt; of the value converted
    /// by T's TypeConverter in the invariant culture ("%[" escapes a leading bracket).
    /// </summary>
    sealed class ExpressionTextConverter<TTarget, T> : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string);

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var text = (string)value;
            bool isOut = typeof(TTarget) == typeof(OutArgument<T>);
            bool isName = text.Length >= 2 && text[0] == '[' && text[text.Length - 1] == ']';
            if (isOut)
            {
                if (!isName) throw new XamlException("OutArgument text must be a [name] expression: '" + text + "'.");
                return new OutArgument<T> { Expression = new VisualBasicReference<T> { ExpressionText = text.Substring(1, text.Length - 2) } };
            }
            Activity<T> expression = isName
                ? new VisualBasicValue<T>(text.Substring(1, text.Length - 2))
                : new Literal<T>(Parse(text.StartsWith("%[") ? text.Substring(1) : text));
            return typeof(TTarget) == typeof(InArgument<T>) ? new InArgument<T>(expression) : (object)expression;
        }

        static T Parse(string text)
        {
            if (typeof(T) == typeof(string) || typeof(T) == typeof(object)) return (T)(object)text;
            return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(text);
        }
    }
}
