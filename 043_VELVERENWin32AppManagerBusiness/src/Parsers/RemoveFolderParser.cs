/*
 * Turns a remove-folder command payload, either JSON or XML, into RemoveFolderEntity objects that
 * carry only a folder path. Both methods log and swallow parse errors instead of throwing. Callers
 * then get an entity with no path or an empty list.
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
    /// Parser to parse removeFolder command.
    /// </summary>
    public class RemoveFolderParser : IProvisionParser
    {
        private readonly ILogger<RemoveFolderParser> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="RemoveFolderParser"/> class.
        /// </summary>
        /// <param name="logger"></param>
        public RemoveFolderParser(ILogger<RemoveFolderParser> logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Parses Remove folder command
        /// </summary>
        /// <param name="jsonString">json payload</param>
        /// <returns></returns>
        public BaseProvisionEntity ParseJson(string jsonString)
        {
            var removeFolderEntity = new RemoveFolderEntity();

            try
            {
                var jsonPayload = JObject.Parse(jsonString);
                // SelectToken returns null for a missing key, so a payload without param or PATH
                // throws here and the entity is returned with Path unset.
                string path = jsonPayload.SelectToken("param").SelectToken("PATH").ToString();
                removeFolderEntity.Path = path;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while parsing remove folder command.");
            }

            return removeFolderEntity;
        }

        /// <summary>
        /// Parses Remove folder command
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
                // The XPath is relative to the document, so it matches only param elements under a
                // root element named action.
                var nodes = doc.SelectNodes("action/param");
                string strVal = string.Empty;

                if (nodes != null)
                {
                    // Each param becomes its own entity from its inner text, whatever its name
                    // attribute. For example, two param elements give two folders to remove.
                    foreach (XmlNode node in nodes)
                    {
                        var removeFolderEntity = new RemoveFolderEntity();
                        strVal = node.InnerText;
                        removeFolderEntity.Path = strVal;
                        entityList.Add(removeFolderEntity);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while parsing remove folder command.");
            }

            // Empty when the XML fails to load or has no matching param.
            return entityList;
        }
    }
}
