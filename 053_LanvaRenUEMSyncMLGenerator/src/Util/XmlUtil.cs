/*
 * Serializes a manifest object to XML text with XmlSerializer, then passes that text through
 * ProfileBaseCommandProcessor.FormatPayload before returning it.
 */
using LanvaRen.UEM.SyncML.Generator.Xsd;

using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace LanvaRen.UEM.SyncML.Generator.Util
{
    public static class XmlUtil
    {
        public static string CreateXml<T>(T manifest)
        {
            var ns = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace keeps XmlSerializer from adding its
            // default xsi and xsd namespace declarations to the root element.
            ns.Add(string.Empty, string.Empty);

            var xmlSerializer = new XmlSerializer(typeof(T));
            string stringManifest;
            using (var sw = new StringWriter())
            {
                using (var xw = XmlWriter.Create(sw))
                {
                    xmlSerializer.Serialize(xw, manifest, ns);
                    stringManifest = sw.ToString();
                }
            }

            return ProfileBaseCommandProcessor.FormatPayload(stringManifest);
        }
    }
}
