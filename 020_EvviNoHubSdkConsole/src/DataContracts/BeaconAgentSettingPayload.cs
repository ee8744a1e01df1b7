/*
 * Maps a provisioning XML document for XmlSerializer. The root element carries the allowRemoval,
 * id and name attributes and holds one characteristic element. That characteristic carries type
 * and uuid attributes and holds a list of parm elements, each a name and value pair.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace EvviNo.Hub.Sdk.Console.DataContracts
{
    [XmlRoot(ElementName = "characteristic")]
    public class Characteristic
    {
        /// <summary>
        /// Each parm element directly inside characteristic becomes one list entry, with no
        /// wrapping element around the list.
        /// </summary>
        [XmlElement(ElementName = "parm")]
        public List<Parm> Parm { get; set; }

        [XmlAttribute(AttributeName = "type")]
        public string Type { get; set; }

        [XmlAttribute(AttributeName = "uuid")]
        public string Uuid { get; set; }
    }

    [XmlRoot(ElementName = "wap-provisioningdoc")]
    public class BeaconAgentSettingPayload
    {
        [XmlAttribute(AttributeName = "allowRemoval")]
        public string AllowRemoval { get; set; }

        [XmlElement(ElementName = "characteristic")]
        public Characteristic Characteristic { get; set; }

        [XmlAttribute(AttributeName = "id")]
        public string Id { get; set; }

        [XmlAttribute(AttributeName = "name")]
        public string Name { get; set; }
    }

    [XmlRoot(ElementName = "parm")]
    public class Parm
    {
        [XmlAttribute(AttributeName = "name")]
        public string Name { get; set; }

        [XmlAttribute(AttributeName = "value")]
        public string Value { get; set; }
    }
}
