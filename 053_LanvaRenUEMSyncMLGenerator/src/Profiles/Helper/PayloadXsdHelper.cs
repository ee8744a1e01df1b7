/*
 * Turns a value and a target URI into the XML text of a single Exec command, or a URI and command
 * id into the XML of a single Delete command. Each public call first rebuilds a fresh per-thread
 * command object and fills in its id and target, plus format and data for Exec. It then hands the
 * object to a shared XmlSerializer, which writes into a StringWriter whose text is returned.
 */
namespace LanvaRen.UEM.SyncML.Generator.Profiles.Helper
{
    using System;
    using System.IO;
    using System.Xml;
    using System.Xml.Serialization;
    using LanvaRen.UEM.SyncML.Generator.Profiles.PayloadGenerators.ProfileBaseXSD;
    using LanvaRen.UEM.SyncML.Generator.Xsd;

    public static class PayloadXsdHelper
    {
        /// <summary>
        /// Chooses the Meta Format text written for an Exec item: chr, int, bool or node.
        /// </summary>
        public enum MetaDataType
        {
            String,
            Integer,
            Boolean,
            Node
        }

        private static readonly XmlSerializer ExecNodeSerializerValue = new XmlSerializer(typeof(Exec));
        private static readonly XmlSerializer DeleteNodeSerializerValue = new XmlSerializer(typeof(Delete));
        /// <summary>
        /// ThreadStatic gives each thread its own copy of this field, and the Initialize methods
        /// replace it with a new object on every call. As a result, callers on different threads do
        /// not overwrite each other's half-built command.
        /// </summary>
        [ThreadStatic]
        private static Delete deleteNode;
        [ThreadStatic]
        private static Exec execNode;

        public static string ExecNodeSerializer(object data, string locUri, MetaDataType type, string transactionId = null)
        {
            InitializeExecNode();
            // An explicit transactionId is used as given. With null, Guid.NewGuid().ToString()
            // supplies a 36-character hyphenated id instead.
            execNode.CmdID = transactionId ?? Guid.NewGuid().ToString();
            execNode.Item.Item = data;
            execNode.Item.Target.LocURI = locUri;
            switch (type)
            {
                case MetaDataType.String:
                    execNode.Item.Meta.Format = "chr";
                    execNode.Item.Item = data;
                    break;
                // data must be a boxed int here; any other type, such as a long or the string "5",
                // makes the cast throw InvalidCastException, and null throws
                // NullReferenceException. The Boolean case below has the same rule for bool.
                case MetaDataType.Integer:
                    execNode.Item.Meta.Format = "int";
                    execNode.Item.Item = (int)data;
                    break;
                case MetaDataType.Boolean:
                    execNode.Item.Meta.Format = "bool";
                    execNode.Item.Item = (bool)data;
                    break;
                // For Node the data set above is written unchanged and only the format text
                // differs.
                case MetaDataType.Node:
                    execNode.Item.Meta.Format = "node";
                    break;
            }

            return CreateExecNode(execNode);
        }

        public static string DeleteNodeSerializer(string locUri, string guid)
        {
            InitializeDeleteNode();
            deleteNode.CmdID = guid;
            deleteNode.Item.Target.LocURI = locUri;

            return CreateDeleteNode(deleteNode);
        }

        private static string CreateExecNode(Exec exec)
        {
            string xmlNode;
            using (var stringWriter = new StringWriter())
            {
                using (var xmlWriter = XmlWriter.Create(stringWriter))
                {
                    ExecNodeSerializerValue.Serialize(xmlWriter, exec);
                    xmlNode = stringWriter.ToString();
                    return xmlNode;
                }
            }
        }

        private static void InitializeExecNode()
        {
            execNode = new Exec
            {
                CmdID = default(Guid).ToString(),
                Item = new ExecItem
                {
                    Meta = new ExecItemMeta(),
                    Target = new ExecItemTarget()
                }
            };
        }

        private static void InitializeDeleteNode()
        {
            deleteNode = new Delete
            {
                CmdID = default(Guid).ToString(),
                Item = new DeleteItem
                {
                    Target = new DeleteItemTarget()
                }
            };
        }

        private static string CreateDeleteNode(Delete delete)
        {
            string xmlNode;
            using (var stringWriter = new StringWriter())
            {
                using (var xmlWriter = XmlWriter.Create(stringWriter))
                {
                    DeleteNodeSerializerValue.Serialize(xmlWriter, delete);
                    xmlNode = stringWriter.ToString();
                    return xmlNode;
                }
            }
        }
    }
}
