/*
 * Builds a DownloadFileEntity from a download action. JSON supplies SOURCE and TARGET under param,
 * while XML supplies a file element whose attributes carry source, destination, version, an
 * optional hash and an optional httpsid. Only the XML path fills the version, hash and httpsid
 * fields and marks the entity as a new provision. Both methods log and swallow exceptions and
 * return the entity with its fields at their defaults when parsing fails.
 */
namespace VELVEREN.Win32.AppManagerBusiness.Parsers
{
    using ProvisionEntity;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections;
    using System.Xml;
    using Microsoft.Extensions.Logging;

    public class DownloadFileParser : IProvisionParser
    {
        private readonly ILogger<DownloadFileParser> logger;

        public DownloadFileParser(ILogger<DownloadFileParser> logger)
        {
            this.logger = logger;
        }

        public BaseProvisionEntity ParseJson(string jsonString)
        {
            var downloadFileEntity = new DownloadFileEntity();

            try
            {
                var action = JObject.Parse(jsonString);
                var source = action.SelectToken("param").SelectToken("SOURCE").ToString();
                var target = action.SelectToken("param").SelectToken("TARGET").ToString();

                downloadFileEntity.Target = target;
                downloadFileEntity.Source = source;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while parsing download file command.");
            }
            return downloadFileEntity;
        }

        public ArrayList ParseXml(string xmlNode)
        {
            var downloadFileEntity = new DownloadFileEntity();
            try
            {
                var xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(xmlNode);
                // This matches only a root element named file. Any other root leaves every string
                // field empty but still sets NewProvision to true.
                var actionNode = xmlDocument.SelectSingleNode("file");
                var httpsId = string.Empty;
                var source = string.Empty;
                var target = string.Empty;
                var fileVersion = string.Empty;
                var fileHash = string.Empty;

                if (actionNode != null)
                {
                    // src, dst and fileversion are required. If any is absent, the indexer returns
                    // null and the access throws, so the catch leaves every property unset and
                    // NewProvision false.
                    source = actionNode.Attributes["src"].Value;
                    target = actionNode.Attributes["dst"].Value;
                    fileVersion = actionNode.Attributes["fileversion"].Value;
                    // filehash and httpsid are optional and fall back to an empty string when
                    // missing.
                    fileHash = actionNode.Attributes["filehash"] == null ? string.Empty : actionNode.Attributes["filehash"].Value;

                    if (actionNode.Attributes["httpsid"] != null)
                    {
                        httpsId = actionNode.Attributes["httpsid"].Value;
                    }
                }

                downloadFileEntity.Source = source;
                downloadFileEntity.Target = target;
                downloadFileEntity.HttpsId = httpsId;
                downloadFileEntity.NewProvision = true;
                downloadFileEntity.FileVersion = fileVersion;
                downloadFileEntity.FileHash = fileHash;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while parsing download file command.");
            }
            // The result is always a one-element list, whether parsing succeeded or not, because
            // the entity is created before the try block.
            return new ArrayList() { downloadFileEntity };
        }
    }
}
