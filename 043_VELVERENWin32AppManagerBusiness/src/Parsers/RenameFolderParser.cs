/*
 * Builds a RenameFolderEntity holding a source and a target folder from a JSON or XML rename
 * command. JSON yields one entity; XML yields a list with at most one entity. Parse errors are
 * logged and not rethrown.
 */
namespace VELVEREN.Win32.AppManagerBusiness.Parsers
{
    using System;
    using System.Collections;
    using System.Xml;
    using VELVEREN.Win32.AppManagerBusiness.ProvisionEntity;
    using Microsoft.Extensions.Logging;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Parser to parse RenameFolder commads.
    /// </summary>
    public class RenameFolderParser : IProvisionParser
    {
        private readonly ILogger<RenameFolderParser> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="RenameFolderParser"/> class.
        /// </summary>
        /// <param name="logger"></param>
        public RenameFolderParser(ILogger<RenameFolderParser> logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// parse json payload of RenameFolder command
        /// </summary>
        /// <param name="jsonString">json payload</param>
        /// <returns></returns>
        public BaseProvisionEntity ParseJson(string jsonString)
        {
            var renameFolderEntity = new RenameFolderEntity();
            try
            {
                // Invalid JSON throws here, and the entity is returned with both paths unset.
                var jsonPayload = JObject.Parse(jsonString);
                string source = jsonPayload.SelectToken("param").SelectToken("SOURCE").ToString();
                // Both values are read before either is assigned, so a payload missing TARGET
                // leaves Source unset as well.
                string target = jsonPayload.SelectToken("param").SelectToken("TARGET").ToString();

                renameFolderEntity.Source = source;
                renameFolderEntity.Target = target;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while parsing rename folder command.");
            }

            return renameFolderEntity;
        }

        /// <summary>
        /// Parse xml payload of RenameFolder command
        /// </summary>
        /// <param name="xmlNode">xml payload</param>
        /// <returns></returns>
        public ArrayList ParseXml(string xmlNode)
        {
            var entityList = new ArrayList();
            try
            {
                var doc = new XmlDocument();
                doc.LoadXml(xmlNode);
                var nodes = doc.SelectNodes("action/param");
                string strVal = string.Empty;
                // One entity gathers all param elements. With no params it is still added, with
                // both paths unset.
                var renameFolderEntity = new RenameFolderEntity();

                if (nodes != null)
                {
                    foreach (XmlNode node in nodes)
                    {
                        strVal = node.InnerText;

                        // The match ignores case, so "source" or "SOURCE" fills Source. Any other
                        // name, not only Target, fills Target, and a repeated name keeps the last
                        // value. A param without a name attribute throws here, and the list is
                        // returned empty.
                        if (string.Compare(node.Attributes["name"].Value, "Source", true) == 0)
                        {
                            renameFolderEntity.Source = strVal;
                        }
                        else
                        {
                            renameFolderEntity.Target = strVal;
                        }
                    }
                }

                entityList.Add(renameFolderEntity);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while parsing rename folder command.");
            }

            // Empty only when loading or matching throws.
            return entityList;
        }
    }
}
