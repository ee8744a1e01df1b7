/*
 * Converts objects to and from XML strings with XmlSerializer. Serialization writes indented UTF-8
 * without an XML declaration or the default xsi/xsd namespace attributes. Deserialization parses
 * the text first and feeds only the root element to the serializer.
 */
namespace VELVEREN.Win32.Utilities {
    using System;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Xml;
    using System.Xml.Linq;

    public class XmlSerializationHelper {
        #region Serialization

        public static string ObjectSerializeToString(object obj) {
            // obj must not be null, since its runtime type selects the serializer.
            Type type = obj.GetType();
            string result;
            System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer(type);
            using (var memoryStream = new MemoryStream()) {
                XmlWriterSettings settings = new XmlWriterSettings();
                //dont add unicode character.
                UTF8Encoding utf8NoBOM = new UTF8Encoding();
                settings.Indent = true;
                settings.OmitXmlDeclaration = true; 
                settings.Encoding = utf8NoBOM;
                XmlWriter xtw = XmlWriter.Create(memoryStream, settings);
                System.Xml.Serialization.XmlSerializerNamespaces ns = new System.Xml.Serialization.XmlSerializerNamespaces();
                // An empty prefix and namespace pair replaces the default namespace declarations
                // the serializer would add to the root.
                ns.Add("", "");
                xmlSerializer.Serialize(xtw, obj,ns);
                result = utf8NoBOM.GetString(memoryStream.ToArray(), 0, memoryStream.ToArray().Count());
            }
            return result;
        }

        #endregion Serialization

        #region Deserialization

        public static T XmlDeserializeFromString<T>(string objectData) {
            return (T)XmlDeserializeFromString(objectData, typeof(T));
        }

        public static object XmlDeserializeFromString(string objectData, Type type) {
            // XDocument.Parse throws an XmlException on malformed text before any deserialization
            // starts.
            var document = XDocument.Parse(objectData);
            var root = document.Root;

            System.Xml.Serialization.XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(type);
            object result;

            using (var reader = root.CreateReader())
            {     
                result = serializer.Deserialize(reader);
            }
            
            return result;
        }

        #endregion Deserialization
    }
}
