/*
 * Converts profile payloads between XML, dictionaries and typed entities. GetProfileSettings
 * flattens a characteristic's parm and array children into a map, GetProvisioningXml builds a
 * wap-provisioningdoc from payload dictionaries, and GetProvisioningDoc reads such a document
 * back, keeping each characteristic's own XML. Typed entities come from the injected factory,
 * which picks a parser by type; each entity is then stamped with that type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using EvviNo.Hub.Logging;

namespace VELVEREN.Win32.Agent.Entity.Profiles
{
    /// <summary>
    /// Class deals with parsing settings from profile payload.
    /// </summary>
    public class ParserHelper : IParserHelper
    {
        /// <summary>
        /// Keys whose values hold JSON in registry-operation payloads; each value is turned into
        /// XML nodes.
        /// </summary>
        private const string TunnelLookUpKey = "EvtetoTunnelRule";
        private const string KeepAppsKey = "KeepAppsKey";
        private const string KeepHubResourcesKey = "KeepHubResourcesKey";
        /// <summary>
        /// Names the characteristic type; it is required in every payload and never written as a
        /// parm.
        /// </summary>
        private const string PayloadTypeKey = "PayloadType";
        private readonly IProfileParserFactory profileParserFactory;

        public ParserHelper(IProfileParserFactory profileParserFactory)
        {
            this.profileParserFactory = profileParserFactory;
        }

        public IDictionary<string, string> GetProfileSettings(string payload)
        {
            // The root must be a characteristic element; otherwise Element yields null and the
            // next call throws.
            var element = XDocument.Parse(payload).Element("characteristic");
            var parms = element.Elements("parm");
            var returnValue = new Dictionary<string, string>();

            var arrayElements = element.Elements("array");
            if (parms != null && parms.Count() > 0)
            {
                foreach (var parm in parms)
                {
                    var name = parm.Attribute("name")?.Value;
                    var value = parm.Attribute("value")?.Value;

                    // Nameless parms are skipped and the first value per name wins, so A=1 then
                    // A=2 gives A=1.
                    if (!string.IsNullOrEmpty(name) && !returnValue.ContainsKey(name))
                    {
                        returnValue.Add(name, value);
                    }
                }
            }

            if (arrayElements != null && arrayElements.Count() > 0)
            {
                foreach (var arrayElement in arrayElements)
                {
                    // True when the array carries at least one attribute; arrays with none are
                    // left out.
                    bool isArrayElementEmpty = arrayElement.Attributes()?.Count() > 0;
                    if (isArrayElementEmpty)
                    {
                        var reader = arrayElement.CreateReader();
                        reader.MoveToContent();
                        // Keyed by the type attribute, valued with the array's outer XML; Add
                        // throws if that key already came from a parm or an earlier array.
                        returnValue.Add(arrayElement.Attribute("type").Value,
                            reader.ReadOuterXml());
                    }
                }
            }

            return returnValue;
        }

        public string GetProvisioningXml(ProfilePayloadEntity payloadEntity)
        {
            // One characteristic per payload dictionary, in PayloadList order.
            var characteristics = new List<XElement>();
            foreach (var payload in payloadEntity.PayloadList)
            {
                List<XElement> nodes = new List<XElement>();
                if (payload[PayloadTypeKey] == "com.lanvaren.winrt.registryoperation")
                {
                    // Absent keys are skipped; present ones emit nodes in this fixed order.
                    List<string> payloadKeys = new List<string>
                    {
                        TunnelLookUpKey,
                        KeepAppsKey,
                        KeepHubResourcesKey
                    };

                    foreach (var node in payloadKeys.Where(x => payload.ContainsKey(x)))
                    {
                        // DeserializeXmlNode wraps the JSON in a root element whose children
                        // become nodes, so {"a":"1","b":"2"} adds <a>1</a> and <b>2</b>.
                        XElement jsonParsedElement = XElement.Parse(JsonConvert.DeserializeXmlNode(payload[node], "root").InnerXml);
                        nodes.AddRange(jsonParsedElement.Elements());
                    }
                }
                else
                {
                    // Other types become one parm per entry, leaving out PayloadType itself.
                    nodes = payload.Where(x => x.Key != PayloadTypeKey).Select(
                    y => new XElement("parm", new XAttribute("name", y.Key),
                        new XAttribute("value", y.Value))).ToList();
                }

                // A fresh GUID per characteristic means repeated calls give different uuids; the
                // flag is written via bool.ToString as True or False.
                var characteristic = new XElement("characteristic", new XAttribute("type", payload[PayloadTypeKey]),
                    new XAttribute("uuid", Guid.NewGuid()),
                    new XAttribute("LoadedOnlyDeviceContext", payloadEntity.LoadedOnlyDeviceContext.ToString()),
                    nodes);
                characteristics.Add(characteristic);
            }

            // XAttribute writes allowRemoval as lowercase true or false and ProfileContext as its
            // number, which Enum.Parse in GetProvisioningDoc reads back; no UserId is written, so
            // rereading gives -1.
            var wapProvisioningDoc = new XElement("wap-provisioningdoc",
                new XAttribute("id", payloadEntity.ProfileUniqueKey),
                new XAttribute("name", payloadEntity.Name),
                new XAttribute("allowRemoval", payloadEntity.AllowRemoval),
                new XAttribute("ProfileContext", (int)payloadEntity.ProfileContext),
                new XAttribute("profile-uuid", payloadEntity.ProfileUuid.ToString()),
                new XAttribute("version", payloadEntity.Version),
                characteristics);

            // XAttribute rejects a null value, so createdOn is only added when it has text.
            if (!string.IsNullOrWhiteSpace(payloadEntity.CreatedOn))
            {
                wapProvisioningDoc.Add(new XAttribute("createdOn", payloadEntity.CreatedOn));
            }

            return new XDocument(wapProvisioningDoc).ToString();
        }

        public string GetRemoveProvisioningXml(ProfilePayloadEntity payloadEntity)
        {
            // A fresh GUID is the command id on every call; the profile key goes into profileUid
            // as given.
            return $"<cmd><id>{Guid.NewGuid()}</id>"
                              + "<type>10</type>"
                              + "<parms>" + $"<profileUid value=\"{payloadEntity.ProfileUniqueKey}\"/>"
                              + "</parms></cmd>";
        }

        /// <summary>
        /// Gets the provisioning document.
        /// </summary>
        /// <param name="completePayLoad">The complete pay load.</param>
        /// <returns>returns the ProvisioningDoc.</returns>
        public ProvisioningDoc GetProvisioningDoc(string completePayLoad)
        {
            Characteristic[] characteristicArray;
            try
            {
                // Starts empty so a document without characteristics yields an empty array, not
                // null.
                characteristicArray = Array.Empty<Characteristic>();
                XDocument document = XDocument.Parse(completePayLoad);
                // Accepts the document nested under cmd/parms or as the bare root; if neither
                // matches, the null element throws and the catch returns null.
                XElement element = document.Element("cmd")?.Element("parms")?.Element("wap-provisioningdoc") ??
                    document.Element("wap-provisioningdoc");
                var characteristics = element.Elements("characteristic");
                // A root with no attributes is logged below and returns null.
                if (element.Attributes()?.Count() > 0)
                {
                    // Enum.Parse takes the numeric form GetProvisioningXml writes as well as
                    // member names; absent means SystemProvisioning.
                    var executionContext = element.Attribute("ProfileContext") != null ? (ProfileExecutionContext)Enum.Parse(typeof(ProfileExecutionContext), element.Attribute("ProfileContext").Value) : ProfileExecutionContext.SystemProvisioning;
                    string userId = element.Attribute("UserId") != null ? element.Attribute("UserId").Value : "-1";
                    // id and name are required, a missing one ending in the catch's null, while
                    // version, profile-uuid and createdOn may be absent.
                    string uuid = element.Attribute("id").Value;
                    string name = element.Attribute("name").Value;
                    string version = element.Attribute("version")?.Value;
                    string profileUuid = element.Attribute("profile-uuid")?.Value;
                    string createdOn = element.Attribute("createdOn")?.Value;
                    if (characteristics != null && characteristics.Count() > 0)
                    {
                        characteristicArray = new Characteristic[characteristics.Count()];
                        int i = 0;
                        foreach (var characteristic in characteristics)
                        {
                            // Each characteristic must have type and uuid; a missing one fails the
                            // whole parse.
                            string type = characteristic.Attribute("type").Value;
                            string characteristicUuid = characteristic.Attribute("uuid").Value;
                            string loadOnlyDeviceContextAttribute = characteristic.Attribute("LoadedOnlyDeviceContext")?.Value;

                            var reader = characteristic.CreateReader();
                            reader.MoveToContent();
                            // Payload is this characteristic's own outer XML; CompletePayLoad
                            // repeats the full input on every characteristic.
                            string payload = reader.ReadOuterXml();

                            // The flag is true only if the attribute parses as true
                            // case-insensitively, so True or true work and absent or unparsable
                            // values give false.
                            characteristicArray[i++] = new Characteristic()
                            {
                                Payload = payload,
                                Type = type,
                                CompletePayLoad = completePayLoad,
                                Uuid = characteristicUuid,
                                LoadedOnlyDeviceContext = loadOnlyDeviceContextAttribute != null ? bool.TryParse(loadOnlyDeviceContextAttribute, out var isDeviceContextAttributePresent) && isDeviceContextAttributePresent : false
                            };
                        }
                    }

                    // CreatedOn becomes empty when absent, while Version and ProfileUuid stay
                    // null.
                    return new ProvisioningDoc()
                    {
                        Uuid = uuid,
                        Characteristics = characteristicArray,
                        Name = name,
                        ProfileExecutionContext = executionContext,
                        UserId = userId,
                        ProfileUuid = profileUuid,
                        Version = version,
                        CreatedOn = createdOn ?? string.Empty,
                    };
                }

                Log.Logger.LogError("No Provisioning attributes found.");
                return null;
            }
            catch (Exception ex)
            {
                // Every failure is logged and returned as null, so callers must check for null.
                Log.Logger.LogError(ex, "Error occured during Parsing of profile Payload.");
                return null;
            }
        }

        /// <summary>
        /// Gets the profile entity from XML.
        /// </summary>
        /// <param name="characteristic">The characteristic.</param>
        /// <returns>Returns BaseProfileEntity.</returns>
        public BaseProfileEntity GetProfileEntity(Characteristic characteristic)
        {
            // The factory picks a parser by characteristic type, that parser builds the entity,
            // and the type is copied into AwCommandType.
            BaseProfileEntity profileEntity = profileParserFactory.CreateObject(characteristic.Type).ParseXml(characteristic);
            profileEntity.AwCommandType = characteristic.Type;
            return profileEntity;
        }

        /// <summary>
        /// Gets the profile entity from database.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="dictionary">The dictionary.</param>
        /// <returns>Returns BaseProfileEntity.</returns>
        public BaseProfileEntity ParseProfileEntity(string type, Dictionary<string, string> dictionary)
        {
            return GetProfileEntityFromDatabase(type, dictionary);
        }

        /// <summary>
        /// Gets the profile entity from XML.
        /// </summary>
        /// <param name="characteristic">The characteristic.</param>
        /// <returns>Returns BaseProfileEntity.</returns>
        public BaseProfileEntity ParseProfileEntity(Characteristic characteristic)
        {
            return GetProfileEntity(characteristic);
        }

        /// <summary>
        /// Gets the profile entity from database.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="dictionary">The dictionary.</param>
        /// <returns>Returns BaseProfileEntity.</returns>
        private BaseProfileEntity GetProfileEntityFromDatabase(string type, Dictionary<string, string> dictionary)
        {
            // Same as GetProfileEntity but the parser fills the entity from a dictionary, so both
            // routes tag entities with their type alike.
            BaseProfileEntity profileEntity = profileParserFactory.CreateObject(type).GetProfileEntityFromDictionary(dictionary);
            profileEntity.AwCommandType = type;
            return profileEntity;
        }
    }
}
