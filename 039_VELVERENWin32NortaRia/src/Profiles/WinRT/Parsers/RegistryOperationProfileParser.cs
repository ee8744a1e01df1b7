/*
 * Reads registry operations straight from the payload XML into a RegistryOperationProfileEntity,
 * without using an IParserHelper. ParseXml calls GetRegistryOperationProfileSettings, which turns
 * each parm element under a characteristic root into a RegistryOperationDetails with a path, an
 * action and a list of named values. ParseXml then adds each result to the entity's
 * RegistryOperationDetails.
 */
namespace VELVEREN.Win32.NortaRia.Profiles.WinRT.Parsers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using Microsoft.Extensions.Logging;
    using VELVEREN.Win32.NortaRia.ProfileEntity.WinRT;
    using VELVEREN.Win32.Agent.Entity.Profiles;
    using VELVEREN.Win32.Agent.Entity.RegistryOperation;

    public class RegistryOperationProfileParser : IProfileParser
    {
        private readonly ILogger<RegistryOperationProfileParser> logger;

        public RegistryOperationProfileParser(ILogger<RegistryOperationProfileParser> logger)
        {
            this.logger = logger;
        }

        public BaseProfileEntity ParseXml(Characteristic characteristic)
        {
            // This call sits outside the try, so malformed XML or a bad parm attribute throws to
            // the caller without being logged here; only failures while adding to the entity are
            // caught, and those are logged and swallowed.
            var registryOperationProfileSettings = this.GetRegistryOperationProfileSettings(characteristic.Payload);
            var profileCommand = new RegistryOperationProfileEntity();
            
            try
            {
                foreach (var registryOperationDetail in registryOperationProfileSettings)
                {
                    profileCommand.RegistryOperationDetails.Add(registryOperationDetail);
                }
            }
            catch (Exception e)
            {
                this.logger.LogError("{Exception}", e);
            }

            return profileCommand;
        }

        /// <summary>
        /// Method to get registry operation details from xml
        /// </summary>
        /// <param name="payload">XML payload</param>
        /// <returns>List of registry operation details</returns>
        public List<RegistryOperationDetails> GetRegistryOperationProfileSettings(string payload)
        {
            // Expects a shape such as <characteristic><parm RegistryPath="..." Action="..."><Value
            // Name="..." Data="..." Type="..."/></parm></characteristic>; if the root element has
            // another name, Element returns null and an empty list is returned.
            var profileElements = XDocument.Parse(payload).Element("characteristic")?.Elements("parm");
            var lstRegistryOperation = new List<RegistryOperationDetails>();
            if (profileElements != null && profileElements.Count() > 0)
            {
                foreach (XElement profile in profileElements)
                {
                    var values = new List<RegistryKeyDetails>();
                    // RegistryPath and Action are required on every parm: a missing attribute
                    // makes .Value throw. Action must match a RegistryActionType member name,
                    // which Enum.Parse matches case-sensitively.
                    var registryPath = profile.Attribute("RegistryPath").Value;
                    var action = Enum.Parse(typeof(RegistryActionType), profile.Attribute("Action").Value);
                    var profileChildElements = profile?.Elements("Value");
                    if (profileChildElements != null && profileChildElements.Count() > 0)
                    {
                        foreach (var childElement in profileChildElements)
                        {
                            // Value attributes are optional and any missing one is stored as null;
                            // a parm with no Value children gets an empty list.
                            var name = childElement.Attribute("Name")?.Value;
                            var data = childElement.Attribute("Data")?.Value;
                            var type = childElement.Attribute("Type")?.Value;
                            values.Add(new RegistryKeyDetails() { Name = name, Data = data, Type = type });
                        }
                    }

                    lstRegistryOperation.Add(new RegistryOperationDetails() { RegistryPath = registryPath, Action = (RegistryActionType)action, Value = values });
                }
            }

            return lstRegistryOperation;
        }

        public BaseProfileEntity GetProfileEntityFromDictionary(IDictionary<string, string> dictionary)
        {
            return null;
        }
    }
}
