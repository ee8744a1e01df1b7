/*
 * Turns an uninstall command, in JSON or XML, into UnInstallEntity objects that carry the name of
 * what to uninstall. Parse errors are logged and swallowed rather than thrown.
 */
using System;
using System.Collections;
using System.Xml;
using VELVEREN.Win32.AppManagerBusiness.ProvisionEntity;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json.Linq;

namespace VELVEREN.Win32.AppManagerBusiness.Parsers
{
    /// <summary>
    /// Command parser to parse uninstall command.
    /// </summary>
    public class UninstallParser : IProvisionParser
    {
        private readonly ILogger<UninstallParser> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="UninstallParser"/> class.
        /// </summary>
        /// <param name="logger">logger.</param>
        public UninstallParser(ILogger<UninstallParser> logger)
        {
            this.logger = logger;
        }

        /// <inheritdoc/>
        public BaseProvisionEntity ParseJson(string jsonString)
        {
            var uninstallEntity = new UnInstallEntity();
            try
            {
                var jsonPayload = JObject.Parse(jsonString);
                // Invalid JSON, or a payload without param or NAME, throws here, and the entity is
                // returned with Name unset.
                string name = jsonPayload.SelectToken("param").SelectToken("NAME").ToString();
                uninstallEntity.Name = name;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while parsing uninstall command.");
            }

            return uninstallEntity;
        }

        /// <inheritdoc/>
        public ArrayList ParseXml(string xmlNode)
        {
            var entityList = new ArrayList();
            try
            {
                var doc = new XmlDocument();
                doc.LoadXml(xmlNode);
                var nodes = doc.SelectNodes("action/param");
                if (nodes != null)
                {
                    // Each param under a root action element becomes its own entity from its inner
                    // text, so several names can be uninstalled from one payload.
                    foreach (XmlNode node in nodes)
                    {
                        var uninstallEntity = new UnInstallEntity { Name = node.InnerText };
                        entityList.Add(uninstallEntity);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while parsing uninstall command.");
            }

            // Empty when loading fails or no param matches.
            return entityList;
        }
    }
}
