/*
 * Turns a terminate-process command, in JSON or XML, into TerminateEntity objects, each naming a
 * process to end. Errors are logged and swallowed, giving an entity with no name or an empty list.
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
    /// Parser to parse TerminateProcess.
    /// </summary>
    public class TerminateProcessParser : IProvisionParser
    {
        private readonly ILogger<TerminateProcessParser> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="TerminateProcessParser"/> class.
        /// </summary>
        /// <param name="logger"></param>
        public TerminateProcessParser(ILogger<TerminateProcessParser> logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Parses terminate process command.
        /// </summary>
        /// <param name="jsonString">json payload</param>
        /// <returns></returns>
        public BaseProvisionEntity ParseJson(string jsonString)
        {
            var terminateEntity = new TerminateEntity();

            try
            {
                var jsonPayload = JObject.Parse(jsonString);
                // For a string token, ToString gives the bare text; an array or object under
                // MODULES gives its JSON text instead, as a single name. A missing param or
                // MODULES throws here and leaves ProcessName unset.
                string moduleName = jsonPayload.SelectToken("param").SelectToken("MODULES").ToString();
                terminateEntity.ProcessName = moduleName;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while parsing terminate process command.");
            }

            return terminateEntity;
        }

        /// <summary>
        /// Parses terminate process command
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
                // Matches param elements under a root element named action; other roots yield no
                // entities.
                var nodes = doc.SelectNodes("action/param");
                string strVal = string.Empty;

                if (nodes != null)
                {
                    foreach (XmlNode node in nodes)
                    {
                        // One entity per param element, so a payload can list several processes.
                        // The name attribute is not read.
                        var terminateEntity = new TerminateEntity();
                        strVal = node.InnerText;
                        terminateEntity.ProcessName = strVal;
                        entityList.Add(terminateEntity);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while parsing terminate process command.");
            }

            // Empty when the XML cannot be loaded or has no matching param.
            return entityList;
        }
    }
}
