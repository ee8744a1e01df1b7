using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace VELVEREN.Win32.Utilities
{
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using System.Xml.Serialization;

    using EvviNo.Hub.Logging;

    /// <summary>
    /// Agent Settings XML Parser
    /// </summary>
    public class AgentSettingsXmlParser
    {
        /// <summary>
        /// Returns the settings in XML as a dictionary
        /// </summary>
        /// <param name="agentSettingsXml">Xml having settings</param>
        /// <returns>Dictionary with all the settings</returns>
        public Dictionary<string, string> GetSettingsDictionary(string agentSettingsXml)
        {
            return XDocument.Parse(agentSettingsXml).Descendants("parm").ToDictionary(element => element.Attribute("name")?.Value, element => element.Attribute("value")?.Value);
        }
    }
}
