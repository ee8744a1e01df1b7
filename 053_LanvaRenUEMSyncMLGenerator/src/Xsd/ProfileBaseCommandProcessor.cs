/*
 * Builds single SyncML Add, Replace and Exec command fragments as XML text. Each public serializer
 * rebuilds its per-thread command object and sets CmdID, the target LocURI and the data. The Meta
 * variants also set a Format chosen from MetaDataTypeEnum. The object then goes to a Create*Node
 * method that runs XmlSerializer into a StringWriter and may HTML-decode the result. FormatPayload
 * is a separate string pass that renames typed data elements, strips the declaration and namespace
 * attributes, and rewrites escaped markup; none of the serializers call it.
 */
using LanvaRen.UEM.SyncML.Generator.Interfaces;
using LanvaRen.UEM.SyncML.Generator.Util;
using System;
using System.CodeDom.Compiler;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;
using XmlSerializer = System.Xml.Serialization.XmlSerializer;
using XmlWriterSettings = System.Xml.XmlWriterSettings;

namespace LanvaRen.UEM.SyncML.Generator.Xsd
{
    public static class ProfileBaseCommandProcessor
    {
        /// <summary>
        /// ThreadStatic gives each thread its own copy of these templates, so calls on different
        /// threads do not share a command object. Each serializer also calls its Initialize method
        /// first, so no target, data or meta from an earlier call on the same thread carries over.
        /// </summary>
        [ThreadStatic]
        private static Add addNode;

        [ThreadStatic]
        private static Add addNodeWithoutMeta;

        [ThreadStatic]
        private static Replace replaceNode;

        [ThreadStatic]
        private static Replace replaceNodeWithoutMeta;

        [ThreadStatic]
        private static Exec execNodeWithoutMeta;

        /// <summary>
        /// Creates a Replace with empty Meta and Target so the serializers can assign into them
        /// without null checks; every caller replaces the initial CmdID.
        /// </summary>
        private static void InitializeReplaceNode()
        {
            replaceNode = new Replace()
            {
                CmdID = Guid.Empty.ToString(),
                Item = new ReplaceItem()
                {
                    Meta = new ReplaceItemMeta(),
                    Target = new ReplaceItemTarget()
                }
            };
        }

        /// <summary>
        /// Meta is left null here and in the other WithoutMeta initializers, so no Meta element is
        /// written for those commands.
        /// </summary>
        private static void InitializeReplaceNodeWithoutMeta()
        {
            replaceNodeWithoutMeta = new Replace()
            {
                CmdID = Guid.Empty.ToString(),
                Item = new ReplaceItem()
                {
                    Target = new ReplaceItemTarget()
                }
            };
        }

        private static void InitializeExecNodeWithoutMeta()
        {
            execNodeWithoutMeta = new Exec()
            {
                CmdID = Guid.Empty.ToString(),
                Item = new ExecItem()
                {
                    Target = new ExecItemTarget(),
                }
            };
        }

        private static void InitializeAddNode()
        {
            addNode = new Add()
            {
                CmdID = Guid.Empty.ToString(),
                Item = new AddItem()
                {
                    Meta = new AddItemMeta(),
                    Target = new AddItemTarget()
                }
            };
        }

        private static void InitializeAddNodeWithoutMeta()
        {
            addNodeWithoutMeta = new Add()
            {
                CmdID = Guid.Empty.ToString(),
                Item = new AddItem()
                {
                    Target = new AddItemTarget(),
                }

            };
        }

        /// <summary>
        /// This overload is chosen for calls like (data, uri) or (data, uri, type, true), because
        /// its fourth parameter is a bool. An empty identifier gets a fresh GUID, while any other
        /// value, null included, is used as CmdID unchanged. A non-null metaDataType fills
        /// Meta.Type; otherwise Type stays null and no Type element is written.
        /// </summary>
        public static string ReplaceNodeSerializer(object data, string locUri, MetaDataTypeEnum type = MetaDataTypeEnum.String, bool isEncodingRequired = false, string identifier = "", string metaDataType = null, bool includeXmlCloseTag = false)
        {
            InitializeReplaceNode();
            replaceNode.CmdID = identifier == string.Empty ? Guid.NewGuid().ToString() : identifier;

            replaceNode.Item.Target.LocURI = locUri;
            replaceNode.Item.Item = data;
            if (metaDataType != null)
            {
                replaceNode.Item.Meta.Type = metaDataType;
            }
            // Maps the enum to the Meta Format text, for example Integer to "int"; a value outside
            // the six members leaves Format null.
            switch (type)
            {
                case MetaDataTypeEnum.String:
                    replaceNode.Item.Meta.Format = "chr";
                    break;
                case MetaDataTypeEnum.Integer:
                    replaceNode.Item.Meta.Format = "int";
                    break;
                case MetaDataTypeEnum.Boolean:
                    replaceNode.Item.Meta.Format = "bool";
                    break;
                case MetaDataTypeEnum.Node:
                    replaceNode.Item.Meta.Format = "node";
                    break;
                case MetaDataTypeEnum.B64:
                    replaceNode.Item.Meta.Format = "b64";
                    break;
                case MetaDataTypeEnum.Xml:
                    replaceNode.Item.Meta.Format = "xml";
                    break;
            }
            return CreateReplaceNode(replaceNode, isEncodingRequired, includeXmlCloseTag);
        }

        /// <summary>
        /// This overload is chosen when a string identifier is passed fourth: (data, uri,
        /// MetaDataTypeEnum.Boolean, "7") yields CmdID "7". A null identifier becomes the literal
        /// text "{CmdID}" rather than a GUID. This overload sets no Meta.Type and uses the default
        /// writer settings.
        /// </summary>
        public static string ReplaceNodeSerializer(object data, string locUri, MetaDataTypeEnum type, string identifier, bool isEncodingRequired = false)
        {
            InitializeReplaceNode();
            replaceNode.CmdID = identifier ?? "{CmdID}";
            replaceNode.Item.Target.LocURI = locUri;
            replaceNode.Item.Item = data;
            switch (type)
            {
                case MetaDataTypeEnum.String:
                    replaceNode.Item.Meta.Format = "chr";
                    break;
                case MetaDataTypeEnum.Integer:
                    replaceNode.Item.Meta.Format = "int";
                    break;
                case MetaDataTypeEnum.Boolean:
                    replaceNode.Item.Meta.Format = "bool";
                    break;
                case MetaDataTypeEnum.Node:
                    replaceNode.Item.Meta.Format = "node";
                    break;
                case MetaDataTypeEnum.B64:
                    replaceNode.Item.Meta.Format = "b64";
                    break;
                case MetaDataTypeEnum.Xml:
                    replaceNode.Item.Meta.Format = "xml";
                    break;
            }
            return CreateReplaceNode(replaceNode, isEncodingRequired);
        }

        /// <summary>
        /// Only a null transactionId is replaced by a new GUID; an empty string is kept, unlike in
        /// the first ReplaceNodeSerializer overload. The result is never HTML-decoded.
        /// </summary>
        public static string ReplaceNodeSerializerWithoutMeta(string data, string locUri, string transactionId)
        {
            InitializeReplaceNodeWithoutMeta();
            replaceNodeWithoutMeta.CmdID = transactionId ?? Guid.NewGuid().ToString();
            replaceNodeWithoutMeta.Item.Item = data;
            replaceNodeWithoutMeta.Item.Target.LocURI = locUri;
            return CreateReplaceNode(replaceNodeWithoutMeta);
        }

        /// <summary>
        /// The string data is written as the item's Data element with no Meta; a null transactionId
        /// gets a new GUID.
        /// </summary>
        public static string ExecNodeSerializerWithoutMeta(string data, string locUri, string transactionId = null)
        {
            InitializeExecNodeWithoutMeta();
            execNodeWithoutMeta.CmdID = transactionId ?? Guid.NewGuid().ToString();
            execNodeWithoutMeta.Item.Item = data;
            execNodeWithoutMeta.Item.Target.LocURI = locUri;
            return CreateExecNode(execNodeWithoutMeta);
        }

        /// <summary>
        /// This function supports sending Empty Exec commands as well
        /// </summary>
        public static string ExecNodeSerializerWithoutMetaAndData(string locUri, string transactionId = null)
        {
            // Fresh initialization leaves the item's data null, so no Data element is written, and
            // that is what makes the Exec empty.
            InitializeExecNodeWithoutMeta();
            execNodeWithoutMeta.CmdID = transactionId ?? Guid.NewGuid().ToString();
            execNodeWithoutMeta.Item.Target.LocURI = locUri;
            return CreateExecNode(execNodeWithoutMeta);
        }

        /// <summary>
        /// The runtime type of the stored data picks its element name: a string becomes Data, an
        /// int intData and a bool boolData. The Integer and Boolean cases unbox, so data must be a
        /// boxed int or bool; passing 5L with Integer throws InvalidCastException. For Node, B64
        /// and Xml the data is kept as given, and it must still be one of those three types to be
        /// written.
        /// </summary>
        public static string AddNodeSerializer(object data, string locUri, MetaDataTypeEnum type, bool isEncodingRequired = false, string transactionId = null)
        {
            InitializeAddNode();
            addNode.CmdID = transactionId ?? Guid.NewGuid().ToString();
            addNode.Item.Item = data;
            addNode.Item.Target.LocURI = locUri;
            switch (type)
            {
                case MetaDataTypeEnum.String:
                    addNode.Item.Meta.Format = "chr";
                    addNode.Item.Item = data;
                    break;
                case MetaDataTypeEnum.Integer:
                    addNode.Item.Meta.Format = "int";
                    addNode.Item.Item = (int)data;
                    break;
                case MetaDataTypeEnum.Boolean:
                    addNode.Item.Meta.Format = "bool";
                    addNode.Item.Item = (bool)data;
                    break;
                case MetaDataTypeEnum.Node:
                    addNode.Item.Meta.Format = "node";
                    break;
                case MetaDataTypeEnum.B64:
                    addNode.Item.Meta.Format = "b64";
                    break;
                case MetaDataTypeEnum.Xml:
                    addNode.Item.Meta.Format = "xml";
                    break;
            }
            return CreateAddNode(addNode, isEncodingRequired);
        }

        /// <summary>
        /// Serializes without any HTML decoding; a null transactionId gets a new GUID.
        /// </summary>
        public static string AddNodeSerializerWithoutMeta(string data, string locUri, string transactionId = null)
        {
            InitializeAddNodeWithoutMeta();
            addNodeWithoutMeta.CmdID = transactionId ?? Guid.NewGuid().ToString();
            addNodeWithoutMeta.Item.Item = data;
            addNodeWithoutMeta.Item.Target.LocURI = locUri;
            return CreateAddNode(addNodeWithoutMeta, false);
        }

        /// <summary>
        /// Uses the default writer settings, so the text begins with a declaration naming utf-16,
        /// the encoding a StringWriter reports. The root also keeps the xsi and xsd namespace
        /// attributes, which FormatPayload strips.
        /// </summary>
        public static string CreateExecNode(Exec exec)
        {
            var s = new XmlSerializer(typeof(Exec));
            using (var stringWriter = new StringWriter())
            {
                using (var writer = XmlWriter.Create(stringWriter))
                {
                    s.Serialize(writer, exec);
                    return stringWriter.ToString();
                }
            }
        }

        public static string CreateReplaceNode(Replace replace, bool isEncodingRequired = false, bool includeXmlCloseTag = false)
        {
            var s = new XmlSerializer(typeof(Replace));
            using (var stringWriter = new StringWriter())
            {
                // Closing-tag mode omits the declaration, and the namespace map with one empty
                // prefix and URI stops the xsi and xsd attributes from being added.
                if (includeXmlCloseTag)
                {
                    var xmlSettings = new XmlWriterSettings
                    {
                        OmitXmlDeclaration = true
                    };
                    var namespaces = new XmlSerializerNamespaces();
                    namespaces.Add(string.Empty, string.Empty); // leave out namespaces
                    using (var writer = XmlWriter.Create(stringWriter, xmlSettings))
                    {
                        s.Serialize(new XmlWriterWithClosingTags(writer), replace, namespaces);
                    }
                }
                else
                {
                    using (var writer = XmlWriter.Create(stringWriter))
                    {
                        s.Serialize(writer, replace);
                    }
                }

                // The text is read only after the writer's using block has ended, by which time
                // disposing the writer has flushed all output into the StringWriter.
                var payload = stringWriter.ToString();

                // HtmlDecode turns entities back into characters, so embedded markup travels
                // unescaped. For example, "&lt;a&gt;" becomes "<a>".
                return isEncodingRequired ? WebUtility.HtmlDecode(payload) : payload;
            }
        }

        /// <summary>
        /// Follows the same decoding rule as CreateReplaceNode but uses only the default writer
        /// settings, so its text carries the declaration and namespace attributes.
        /// </summary>
        public static string CreateAddNode(Add add, bool isEncodingRequired = false)
        {
            var s = new XmlSerializer(typeof(Add));
            using (var stringWriter = new StringWriter())
            {
                using (var writer = XmlWriter.Create(stringWriter))
                {
                    s.Serialize(writer, add);
                    var payload = stringWriter.ToString();
                    return isEncodingRequired ? WebUtility.HtmlDecode(payload) : payload;
                }
            }
        }

        /// <summary>
        /// General Purpose, will do nothing if the string is empty
        /// </summary>
        /// <returns>Formatted String</returns>
        public static string FormatPayload(string payload)
        {
            // A null payload is also returned as is.
            if (string.IsNullOrEmpty(payload))
                return payload;
            // These are plain text replacements over the whole payload, so matching text inside
            // data changes too; for example "<intData>5</intData>" becomes "<Data>5</Data>".
            payload = payload.Replace("stringData", "Data");
            payload = payload.Replace("intData", "Data");
            payload = payload.Replace("boolData", "Data");
            // The escaped, quoted form must be handled before the general SYNCML-METINF
            // replacement below; otherwise that replacement would leave the &quot; marks in place.
            payload = payload.Replace("&quot;SYNCML-METINF&quot;", "\"syncml:metinf\"");

            // Removes the declaration that serializing through a StringWriter produces, and the
            // next two lines remove the namespace attributes XmlSerializer puts on the root.
            payload = payload.Replace("<?xml version=\"1.0\" encoding=\"utf-16\"?>", string.Empty);
            payload = payload.Replace(" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"", string.Empty);
            payload = payload.Replace(" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", string.Empty);
            // Drops an xsi type annotation together with its q1 and p4 namespace declarations,
            // then any remaining q1 prefixes.
            payload = payload.Replace(" xmlns:q1=\"http://www.w3.org/2001/XMLSchema\" p4:type=\"q1:string\" xmlns:p4=\"http://www.w3.org/2001/XMLSchema-instance\"", string.Empty);
            payload = payload.Replace(":q1", string.Empty);
            payload = payload.Replace("q1:", string.Empty);

            payload = payload.Replace("xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\"", string.Empty);
            // Handles a whole serialized Replace that sits in the payload as escaped text: its
            // escaped declaration and root start tag are swapped for a bare "<Replace>".
            payload = payload.Replace("<?xml version=&quot;1.0&quot; encoding=&quot;utf-16&quot;?><Replace xmlns:xsd=&quot;http://www.w3.org/2001/XMLSchema&quot; xmlns:xsi=&quot;http://www.w3.org/2001/XMLSchema-instance&quot;>", "<Replace>");

            payload = payload.Replace("SYNCML-METINF", "syncml:metinf");

            // fix for xml namespace
            payload = payload.Replace("Config&gt;&lt;Eap", "Config xmlns=&quot;http://www.microsoft.com/provisioning/EapHostConfig&quot;&gt;&lt;Eap");
            // Puts a space between adjacent escaped tags. Together with the line above,
            // "Config&gt;&lt;Eap" ends as "Config xmlns=&quot;…&quot;&gt; &lt;Eap".
            payload = payload.Replace("&gt;&lt;", "&gt; &lt;");
            // Collapses double escaping, for example "&amp;gt;" into "&gt;".
            payload = payload.Replace("amp;gt;", "gt;");
            payload = payload.Replace("amp;lt;", "lt;");

            payload = payload.Replace("<?xml version=\"1.0\" encoding=\"utf-16\"?>", "Profile=");
            payload = payload.Replace(" xmlns:q1=\"http://www.w3.org/2001/XMLSchema\" p4:type=\"q1:string\" xmlns:p4=\"http://www.w3.org/2001/XMLSchema-instance\"", string.Empty);
            payload = payload.Replace(" xmlns:q2=\"http://www.w3.org/2001/XMLSchema\"p6:type=\"q2:boolean\" xmlns:p6=\"http://www.w3.org/2001/XMLSchema-instance\"", string.Empty);
            // Unescapes CDATA markers left escaped in Data, for example "&lt;![CDATA[x]]&gt;"
            // becomes "<![CDATA[x]]>". The lazy match ends at the first "]]&gt;" after "CDATA".
            Regex regex = new Regex("&lt;!(.*?CDATA.*?)\\]\\]&gt;");
            // Only &lt; and &gt; inside each match are restored, so other entities remain;
            // "&lt;![CDATA[a&amp;b]]&gt;" becomes "<![CDATA[a&amp;b]]>".
            payload = regex.Replace(payload, m =>
            {
                var match = m.Value;
                match = match.Replace("&lt;", "<");
                match = match.Replace("&gt;", ">");
                return match;
            });
            return payload;
        }
        /// <summary>
        /// Selects the Meta Format text the serializers write: chr, int, bool, node, b64 or xml, in
        /// member order.
        /// </summary>
        public enum MetaDataTypeEnum
        {
            String,
            Integer,
            Boolean,
            Node,
            B64,
            Xml
        }
    }
}
