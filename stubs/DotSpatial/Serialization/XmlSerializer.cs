// Stand-in for the DotSpatial serialization library (not served by any registry here): a small
// reflection-based XML serializer of object graphs, written from its callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using System.Xml;

namespace DotSpatial.Serialization
{
    /// <summary>
    /// Writes each object as an element whose "type" attribute is its runtime type. Simple values
    /// (primitives, strings, enums, Color as ARGB) are text; a list holds one Item element per
    /// entry; any other object holds its public read-write properties and its list properties
    /// (also get-only ones), each as an element named after the property. Nulls are left out;
    /// properties of delegate or Control type and ones whose getter throws are skipped.
    /// </summary>
    public class XmlSerializer
    {
        public string Serialize(object value)
        {
            var text = new StringWriter(CultureInfo.InvariantCulture);
            using (var writer = XmlWriter.Create(text, new XmlWriterSettings { Indent = true, OmitXmlDeclaration = true }))
            {
                Write(writer, "Item", value);
            }
            return text.ToString();
        }

        private static void Write(XmlWriter writer, string name, object value)
        {
            writer.WriteStartElement(name);
            if (value != null)
            {
                var type = value.GetType();
                writer.WriteAttributeString("type", type.AssemblyQualifiedName);
                if (IsSimple(type))
                {
                    writer.WriteString(value is Color ? ((Color)value).ToArgb().ToString(CultureInfo.InvariantCulture)
                        : value is double ? ((double)value).ToString("R", CultureInfo.InvariantCulture)
                        : value is float ? ((float)value).ToString("R", CultureInfo.InvariantCulture)
                        : Convert.ToString(value, CultureInfo.InvariantCulture));
                }
                else if (value is IList)
                {
                    foreach (var item in (IList)value) Write(writer, "Item", item);
                }
                else
                {
                    foreach (var p in Properties(type))
                    {
                        object v;
                        try
                        {
                            v = p.GetValue(value, null);
                        }
                        catch
                        {
                            continue;
                        }
                        if (v != null && (p.GetSetMethod() != null || v is IList)) Write(writer, p.Name, v);
                    }
                }
            }
            writer.WriteEndElement();
        }

        internal static bool IsSimple(Type type)
        {
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(Color);
        }

        /// <summary>
        /// Public instance properties with a public getter, the most derived one for each name
        /// (a property hidden with "new" is left out).
        /// </summary>
        internal static IEnumerable<PropertyInfo> Properties(Type type)
        {
            var seen = new HashSet<string>();
            for (var t = type; t != null; t = t.BaseType)
            {
                foreach (var p in t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    if (p.GetGetMethod() == null || p.GetIndexParameters().Length > 0 || !seen.Add(p.Name)) continue;
                    if (typeof(Delegate).IsAssignableFrom(p.PropertyType) || typeof(Control).IsAssignableFrom(p.PropertyType)) continue;
                    yield return p;
                }
            }
        }
    }

    public class XmlDeserializer
    {
        public T Deserialize<T>(string xml)
        {
            var document = new XmlDocument { PreserveWhitespace = true };
            document.LoadXml(xml);
            return (T)Read(document.DocumentElement, null);
        }

        /// <summary>
        /// Reads an element; a list element fills the existing list when one is given.
        /// </summary>
        private static object Read(XmlElement element, IList existing)
        {
            if (!element.HasAttribute("type")) return null;
            var type = Type.GetType(element.GetAttribute("type"), true);
            var children = element.ChildNodes.OfType<XmlElement>().ToList();
            if (type == typeof(Color)) return Color.FromArgb(int.Parse(element.InnerText, CultureInfo.InvariantCulture));
            if (type.IsEnum) return Enum.Parse(type, element.InnerText);
            if (XmlSerializer.IsSimple(type)) return Convert.ChangeType(element.InnerText, type, CultureInfo.InvariantCulture);
            if (type.IsArray)
            {
                var array = Array.CreateInstance(type.GetElementType(), children.Count);
                for (int i = 0; i < children.Count; i++) array.SetValue(Read(children[i], null), i);
                return array;
            }
            if (typeof(IList).IsAssignableFrom(type))
            {
                var list = existing ?? (IList)Activator.CreateInstance(type, true);
                list.Clear();
                foreach (var child in children) list.Add(Read(child, null));
                return list;
            }

            // A type without a parameterless constructor is made without running one.
            var value = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : FormatterServices.GetUninitializedObject(type);
            var properties = XmlSerializer.Properties(type).ToDictionary(p => p.Name);
            foreach (var child in children)
            {
                PropertyInfo p;
                if (!properties.TryGetValue(child.Name, out p)) continue;
                var current = p.GetValue(value, null) as IList;
                if (current != null && !current.GetType().IsArray)
                {
                    Read(child, current);
                }
                else if (p.GetSetMethod() != null)
                {
                    p.SetValue(value, Read(child, null), null);
                }
            }
            return value;
        }
    }
}
