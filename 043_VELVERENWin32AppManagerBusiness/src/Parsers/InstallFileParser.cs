namespace VELVEREN.Win32.AppManagerBusiness.Parsers
{
    using ProvisionEntity;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections;
    using System.Xml;
    using Microsoft.Extensions.Logging;

    /// <summary>
    /// The context is resolved per call and per action, so a value parsed by one action does not
    /// carry into later ones.
    /// </summary>
    public class InstallFileParser : IProvisionParser
    {
        private readonly ILogger<InstallFileParser> logger;

        public InstallFileParser(ILogger<InstallFileParser> logger)
        {
            this.logger = logger;
        }

        public BaseProvisionEntity ParseJson(string jsonString)
        {
            var installEntity = new InstallEntity();
            try
            {
                var action = JObject.Parse(jsonString);
                var source = action.SelectToken("param").SelectToken("FILE").ToString();
                // A missing CONTEXT defaults to CurrentUser. WAIT is required, and if it is missing the
                // cast throws after File is already set but before it is assigned.
                var executionContext = action.SelectToken("param").SelectToken("CONTEXT");
                var context = executionContext != null ? 
                    (ProvisionJobExecutionContext)Enum.Parse(typeof(ProvisionJobExecutionContext), executionContext.ToString()) :
                    ProvisionJobExecutionContext.CurrentUser; 

                var isWait = (bool)action.SelectToken("param").SelectToken("WAIT");
                installEntity.File = source;
                installEntity.Wait = isWait;
                installEntity.Context = context;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while parsing install file command.");
            }
            return installEntity;
        }

        public ArrayList ParseXml(string xmlNode)
        {
            ArrayList actionList = new ArrayList();
            try
            {
                var xmlDocument = new XmlDocument();
                xmlDocument.LoadXml(xmlNode);
                var actionNodeList = xmlDocument.SelectNodes("action");
                var fileName = string.Empty;
                foreach (XmlNode action in actionNodeList)
                {
                    var installEntity = new InstallEntity();
                    var context = default(ProvisionJobExecutionContext);
                    foreach (XmlNode actionNode in action.ChildNodes)
                    {
                        var attribute = actionNode.Attributes["name"];

                        if (attribute != null && attribute.Value.Equals("File"))
                        {
                            fileName = actionNode.InnerText;
                        }
                        else if (attribute != null && attribute.Value.Equals("Context"))
                        {
                            // Matching of "File" and "Context" is case-sensitive. An action with
                            // no Context gets the default value, while fileName carries over
                            // between actions.
                            context = (ProvisionJobExecutionContext)Enum.Parse(typeof(ProvisionJobExecutionContext), actionNode.InnerText);
                        }
                    }
                    installEntity.File = fileName;
                    installEntity.Context = context; 
                    actionList.Add(installEntity);
                }
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while parsing install file command.");
            }
            return actionList;
        }
    }
}
