/*
 * Turns a copy-files action, given either as JSON or as an XML fragment, into a CopyFilesEntity
 * holding a source and a target path. Both methods catch any exception, log it through the
 * injected logger and still return a result. Callers therefore get an entity or a list, possibly
 * with unset fields, instead of an exception.
 */
namespace VELVEREN.Win32.AppManagerBusiness.Parsers
{
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections;
    using System.Xml;
    using ProvisionEntity;
    using Microsoft.Extensions.Logging;

    public class CopyFilesParser : IProvisionParser
    {
        private readonly ILogger<CopyFilesParser> logger;

        public CopyFilesParser(ILogger<CopyFilesParser> logger)
        {
            this.logger = logger;
        }

        public BaseProvisionEntity ParseJson(string jsonString)
        {
            var copyFileEntity = new CopyFilesEntity();

            try
            {
                var action = JObject.Parse(jsonString);
                // SelectToken returns null when param, SOURCE or TARGET is absent, so the chained
                // call throws and the catch returns the entity with Source and Target both null.
                var source = action.SelectToken("param").SelectToken("SOURCE").ToString();
                var target = action.SelectToken("param").SelectToken("TARGET").ToString();

                copyFileEntity.Source = source;
                copyFileEntity.Target = target;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while parsing copy file command.");
            }
            return copyFileEntity;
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
                // One entity collects every param child, and later values overwrite earlier ones;
                // for example Source=a, Target=b, Target=c yields Source a and Target c.
                var copyFileEntity = new CopyFilesEntity();

                if (actionNodeList != null)
                {
                    foreach (XmlNode action in actionNodeList)
                    {
                        fileName = action.InnerText;
                    
                        // The name comparison ignores case, and any other name, even an unknown
                        // one, is stored as Target. A param without a name attribute throws, so
                        // the list comes back empty.
                        if (string.Compare(action.Attributes["name"].Value, "Source", true) == 0)
                        {
                            copyFileEntity.Source = fileName;
                        }
                        else
                        {
                            copyFileEntity.Target = fileName;
                        }
                    }
                }

                // The entity is added once, after the loop, so the list holds one entity even when
                // no param nodes matched; in that case both paths stay null.
                actionList.Add(copyFileEntity);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Error while parsing copy file command.");
            }
            return actionList;
        }
    }
}
