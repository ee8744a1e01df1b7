/*
 * Reads delete-file actions into DeleteFileEntity objects holding a path, either from a JSON
 * action's param.PATH or from each param child of an XML action. Both methods log and swallow
 * exceptions. They return an entity with a null Path or an empty list when parsing fails.
 */
namespace VELVEREN.Win32.AppManagerBusiness.Parsers
{
    using ProvisionEntity;
    using Microsoft.Extensions.Logging;
    using System;
    using System.Collections;
    using System.Xml;
    using Newtonsoft.Json.Linq;

    public class DeleteFilesParser : IProvisionParser
    {
        private readonly ILogger<DeleteFilesParser> logger;

        public DeleteFilesParser(ILogger<DeleteFilesParser> logger)
        {
            this.logger = logger;
        }

        public BaseProvisionEntity ParseJson(string jsonString)
        {
            var deleteFileEntity = new DeleteFileEntity();
            try
            {
                var action = JObject.Parse(jsonString);
                // If param or PATH is absent, SelectToken yields null, the chained call throws,
                // and Path stays null.
                var targetPath = action.SelectToken("param").SelectToken("PATH").ToString();

                deleteFileEntity.Path = targetPath;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while parsing delete file command.");
            }
            return deleteFileEntity;
        }

        public ArrayList ParseXml(string xmlNode)
        {
            ArrayList actionList = new ArrayList();
            try
            {
                var xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(xmlNode);
                var actionNodeList = xmlDocument.SelectNodes("action/param");
                var fileName = string.Empty;
                // One entity per action/param element, kept in document order; an action with no
                // param children returns an empty list rather than an entity.
                foreach (XmlNode action in actionNodeList)
                {
                    var deleteFileEntity = new DeleteFileEntity();
                    fileName = action.InnerText;
                    deleteFileEntity.Path = fileName;
                    actionList.Add(deleteFileEntity);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while parsing delete file command.");
            }
            return actionList;
        }
    }
}
