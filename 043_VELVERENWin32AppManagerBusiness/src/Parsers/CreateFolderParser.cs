/*
 * Reads folder-creation actions into CreateFolderEntity objects holding a path, either from a JSON
 * action's param.PATH or from the param children of an XML action. Errors are logged and
 * swallowed. Callers always receive an entity or a list, which may be empty or hold a null Path.
 */
namespace VELVEREN.Win32.AppManagerBusiness.Parsers
{
    using ProvisionEntity;
    using Microsoft.Extensions.Logging;
    using System;
    using System.Collections;
    using System.Xml;
    using Newtonsoft.Json.Linq;

    public class CreateFolderParser : IProvisionParser
    {
        private readonly ILogger<CreateFolderParser> logger;

        public CreateFolderParser(ILogger<CreateFolderParser> logger)
        {
            this.logger = logger;
        }

        public BaseProvisionEntity ParseJson(string jsonString)
        {
            var createFolderEntity = new CreateFolderEntity();
            try
            {
                var action = JObject.Parse(jsonString);
                // A missing param or PATH makes the chained call throw, and the entity is then
                // returned with Path left null.
                var targetPath = action.SelectToken("param").SelectToken("PATH").ToString();

                createFolderEntity.Path = targetPath;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while parsing create folder file command.");
            }
            return createFolderEntity;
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

                // Each action/param element yields its own entity, so an action with three params
                // produces three paths in document order. Malformed XML throws in LoadXml and
                // leaves the list empty.
                foreach (XmlNode action in actionNodeList)
                {
                    var createFolderEntity = new CreateFolderEntity();
                    fileName = action.InnerText;
                    createFolderEntity.Path = fileName;
                    actionList.Add(createFolderEntity);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while parsing create folder command.");
            }
            return actionList;
        }
    }
}
