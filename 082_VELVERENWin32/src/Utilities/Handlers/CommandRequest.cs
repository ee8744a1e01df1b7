/*
 * Models a command request serialized as a <Command> XML element with uid, mode, status, cmdId,
 * requestor and capabilities children. ToXmlString writes it with no XML declaration and no
 * namespace attributes. On failure, ToXmlString logs the error and returns an empty string.
 */
namespace VELVEREN.Win32.Utilities.Handlers
{
    using System;
    using System.IO;
    using System.Xml;
    using System.Xml.Serialization;

    using Microsoft.Extensions.Logging;

    using EvviNo.Hub.Logging;

    [XmlRoot(ElementName = "Command")]
    public class CommandRequest
    {
        [XmlElement(ElementName = "uid")]
        public string DeviceUdid { get; set; } = string.Empty;

        [XmlElement(ElementName = "mode")]
        public string Mode { get; set; }

        [XmlElement(ElementName = "status")]
        public string Status { get; set; } = string.Empty;

        [XmlElement(ElementName = "cmdId")]
        public string CommandId { get; set; } = string.Empty;

        /// <summary>
        /// This default is serialized unless a caller sets another requestor.
        /// </summary>
        [XmlElement(ElementName = "requestor")]
        public string RequestingApp { get; set; } = "com.lanvaren.windowsprotectionagent";

        /// <summary>
        /// Will the agent respond with xml command response or not
        /// </summary>
        [XmlElement(ElementName = "capabilities")]
        public string DeviceCapabilities { get; set; }

        /// <summary>
        /// XmlSerializer calls a public ShouldSerialize{Property} method by name to decide whether
        /// to emit that element.
        /// </summary>
        public bool ShouldSerializeMode()
        {
            // discard mode tag during serialization if it is null or vacant
            return !string.IsNullOrWhiteSpace(this.Mode);
        }

        /// <summary>
        /// Serialize the object to raw xml string
        /// </summary>
        /// <returns>Raw XML string</returns>
        public string ToXmlString()
        {
            try
            {
                var namespaces = new XmlSerializerNamespaces();
                // Mapping the empty prefix to the empty namespace stops the serializer from adding
                // xmlns:xsi and xmlns:xsd attributes to the root.
                namespaces.Add(string.Empty, string.Empty);

                var ser = new XmlSerializer(typeof(CommandRequest));
                var settings = new XmlWriterSettings
                {
                    OmitXmlDeclaration = true,
                };
                using (var sw = new StringWriter())
                {
                    using (var writer = XmlWriter.Create(sw, settings))
                    {
                        ser.Serialize(writer, this, namespaces);
                        return sw.ToString();
                    }                    
                }
            }
            catch (Exception ex)
            {
                // After logging, execution falls through to the empty-string return.
                Log.Logger.LogError(ex, "Failed to get xml command request");
            }

            return string.Empty;
        }
    }
}
