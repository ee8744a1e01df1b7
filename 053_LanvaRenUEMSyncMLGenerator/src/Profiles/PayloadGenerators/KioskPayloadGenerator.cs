/*
 * Builds the SyncML commands that install or remove a Windows assigned access (kiosk)
 * configuration at ./Device/Vendor/MSFT/AssignedAccess/Configuration. On install, GetCspFile
 * gathers the configuration XML for each kiosk payload. It reads that XML from an uploaded blob,
 * or builds it from designer JSON through CreateAssignedAccessXml and its node builders.
 * EncodeCspPayload then linearizes the result, puts the start layout into CDATA and HTML-encodes
 * the whole text for the Replace command's Data. On remove, a Delete and an Exec on the same node
 * are wrapped in a Sequence inside an Atomic. Each Generate method first stores the context's
 * command prefix in commandPattern, because GetIdentifier reads it for every CmdID.
 */
namespace LanvaRen.UEM.SyncML.Generator.Profiles.PayloadGenerators
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Text.Encodings.Web;
    using System.Xml;
    using System.Xml.Linq;
    using LanvaRen.UEM.SyncML.Generator.Implementations;
    using LanvaRen.UEM.SyncML.Generator.Interfaces;
    using LanvaRen.UEM.SyncML.Generator.Profiles.Enum;
    using Interface;
    using IPayloadGenerator = LanvaRen.UEM.SyncML.Generator.Profiles.Interface.IPayloadGenerator;
    using Model;
    using Newtonsoft.Json;

    /// <summary>
    /// The Payload Generator
    /// </summary>
    public class KioskPayloadGenerator : IPayloadGenerator, IRemovePayloadGenerator
    {
        /// <summary>
        /// Name of the StartLayout node in the assigned access configuration.
        /// </summary>
        private const string StartLayoutNodeName = "{http://schemas.microsoft.com/AssignedAccess/2017/config}StartLayout";

        /// <summary>
        /// Payload key telling whether the designer was used.
        /// </summary>
        private const string UseDesigner = "UseDesigner";

        /// <summary>
        /// Payload key holding the designer JSON.
        /// </summary>
        private const string KioskDesignJson = "KioskDesignJson";

        /// <summary>
        /// The transaction provider
        /// </summary>
        private readonly ITransactionProvider transactionProvider;

        /// <summary>
        /// Xml writer setting.
        /// </summary>
        private readonly XmlWriterSettings linearizeXmlSettings = new XmlWriterSettings
        {
            Indent = false,
            NewLineOnAttributes = false,
            OmitXmlDeclaration = true,
            NewLineChars = string.Empty,
            NewLineHandling = NewLineHandling.Replace
        };

        /// <summary>
        /// Command Pattern.
        /// </summary>
        private string commandPattern = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="KioskPayloadGenerator"/> class.
        /// </summary>
        public KioskPayloadGenerator(ITransactionProvider transactionProvider = null)
        {
            // A null provider argument falls back to a new TransactionProvider, so GetIdentifier
            // always has a source of identifiers.
            this.transactionProvider = transactionProvider ?? new TransactionProvider();
        }

        /// <summary>
        /// Gets a value indicating whether If false, this remove command it's not cached (Wifi is a special case)
        /// </summary>
        public bool IsRemovePayloadCacheable
        {
            get
            {
                // Remove payloads are reported as cacheable. GenerateRemovePayload reads only the
                // command prefix from the context and otherwise uses provider identifiers.
                return true;
            }
        }

        /// <summary>
        /// Generates the payload for install.
        /// </summary>
        /// <param name="profileContextData">The profile context data.</param>
        /// <param name="deviceContext">The device version.</param>
        /// <returns>
        /// The SyncMl payload.
        /// </returns>
        public string GenerateInstallPayload(ProfileContext profileContextData, DeviceContext deviceContext)
        {
            // Model families up to and including WindowsOne get no install command; the comparison
            // relies on the enum's numeric order.
            if (deviceContext.ModelFamily <= ModelFamily.WindowsOne)
            {
                return string.Empty;
            }

            // This must be set before any GetIdentifier call below, since every CmdID is built
            // from it.
            this.commandPattern = profileContextData.CommandPrefix;

            string cspPayload = this.GetCspFile(profileContextData);

            // The result is empty when there is no kiosk payload, when a payload lacks a required
            // key, or when designer data has no apps; no command is produced in that case.
            if (string.IsNullOrWhiteSpace(cspPayload))
            {
                return string.Empty;
            }

            // Parsing happens inside EncodeCspPayload, so text that is not well-formed XML throws
            // there instead of producing a command.
            cspPayload = this.EncodeCspPayload(cspPayload);
            string identifier = this.GetIdentifier();
            // {0} takes the CmdID and {1} the encoded configuration. Format chr marks the Data as
            // character data, which is why the XML is escaped rather than embedded as elements.
            const string SyncMlCommandReplace = "<Replace><CmdID>" + "{0}" +
                                    "</CmdID>" +
                                    "<Item>" +
                                    "<Target>" +
                                    "<LocURI>./Device/Vendor/MSFT/AssignedAccess/Configuration</LocURI>" +
                                    "</Target>" +
                                    "<Meta>" +
                                    "<Format xmlns=\"syncml:metinf\">chr</Format>" +
                                    "</Meta>" +
                                    "<Data>" +
                                    "{1}" +
                                    "</Data>" +
                                    "</Item>" +
                                    "</Replace>";

            return string.Format(SyncMlCommandReplace, identifier, cspPayload);
        }

        /// <summary>
        /// Generates the payload for remove.
        /// </summary>
        /// <param name="profileContextData">The profile context data.</param>
        /// <param name="deviceContext">The profile version.</param>
        /// <returns>
        /// The SyncMl payload.
        /// </returns>
        public string GenerateRemovePayload(ProfileContext profileContextData, DeviceContext deviceContext)
        {
            // The prefix is stored even though this path has no model-family check, because all
            // four CmdIDs below depend on it.
            this.commandPattern = profileContextData.CommandPrefix;

            // The Delete clears the Configuration node, and the Exec on the same LocURI follows it
            // in order inside the Sequence; each placeholder gets its own GetIdentifier result.
            const string SyncMlCommandSequenceDeleteExecReset =
                                                     "<Sequence>" +
                                                     "<CmdID>" + "{0}" + "</CmdID>" +
                                                     "<Delete>" +
                                                     "<CmdID>" + "{1}" + "</CmdID>" +
                                                     "<Item>" +
                                                     "<Target>" +
                                                     "<LocURI>./Device/Vendor/MSFT/AssignedAccess/Configuration</LocURI>" +
                                                     "</Target>" +
                                                     "</Item>" +
                                                     "</Delete>" +
                                                     "<Exec>" +
                                                     "<CmdID>" + "{2}" + "</CmdID>" +
                                                     "<Item>" +
                                                     "<Target>" +
                                                     "<LocURI>./Device/Vendor/MSFT/AssignedAccess/Configuration</LocURI>" +
                                                     "</Target>" +
                                                     "</Item>" +
                                                     "</Exec>" +
                                                     "</Sequence>";

            // Arguments are evaluated left to right, so the Sequence, Delete and Exec identifiers
            // are drawn before the Atomic identifier below.
            var syncMlCommandSequence = string.Format(SyncMlCommandSequenceDeleteExecReset, this.GetIdentifier(), this.GetIdentifier(), this.GetIdentifier());
            const string SyncMlAtomicCommand = "<Atomic>" +
                                                "<CmdID>{0}</CmdID>" +
                                                "{1}" +
                                                "</Atomic>";
            // The Atomic wrapper asks the device to apply the Delete and Exec sequence as one
            // unit.
            return string.Format(SyncMlAtomicCommand, this.GetIdentifier(), syncMlCommandSequence);
        }

        /// <summary>
        /// Encode CSP payload
        /// </summary>
        /// <param name="cspPayload">CSP payload string</param>
        /// <returns>Returns encoded CSP payload</returns>
        /// <remarks>
        /// Logic -
        /// 1. Check if CData node is present
        /// 2. If present then get CData node content and linearize it. Linearized CSP string then Wraps into a CData and then encode the entire CSP string.
        /// 3. Else wrap CSP into a CData and then encode the entire CSP string.
        /// </remarks>
        private string EncodeCspPayload(string cspPayload)
        {
            // LoadOptions.None discards insignificant whitespace while parsing, and malformed
            // input throws an XmlException here.
            var xmlDocument = XDocument.Parse(cspPayload, LoadOptions.None);

            // StartLayoutNodeName uses XName's {namespace}local form, so only a StartLayout in the
            // AssignedAccess 2017 config namespace matches; the first match in document order is
            // used.
            var cDataNode = xmlDocument.Descendants(StartLayoutNodeName).FirstOrDefault();
            if (cDataNode == null)
            {
                // Without a StartLayout, the original text is encoded as it is, keeping its
                // whitespace and any declaration, because nothing is linearized on this path.
                return HtmlEncoder.Default.Encode(cspPayload);
            }

            // Value joins the text of the element's content, so the layout XML held in CDATA comes
            // back as plain text. It is linearized on its own and then put back as a single CDATA
            // section that replaces all previous children.
            var encapsulatedCData = new XCData(LinearizeXml(cDataNode.Value));
            cDataNode.ReplaceNodes(encapsulatedCData);

            // XDocument.ToString leaves out any XML declaration, and this second pass removes the
            // remaining line breaks and indentation between elements while the CDATA section stays
            // a CDATA section.
            var linearizedCspPayload = LinearizeXml(xmlDocument.ToString());

            // Encoding escapes characters such as < and &, so the configuration, CDATA markers
            // included, travels as text inside the Data element.
            return HtmlEncoder.Default.Encode(linearizedCspPayload);
        }

        /// <summary>
        /// Removes all whitespace from xml.
        /// </summary>
        /// <param name="xml">Xml string.</param>
        /// <returns>Linearized xml.</returns>
        private string LinearizeXml(string xml)
        {
            // Null, empty or whitespace-only input is returned unchanged instead of reaching the
            // parser, which would throw on it.
            if (string.IsNullOrWhiteSpace(xml))
            {
                return xml;
            }

            var sb = new StringBuilder(xml.Length);
            var xDocument = XDocument.Parse(xml, LoadOptions.None);
            // linearizeXmlSettings writes no indentation and no declaration, and its Replace
            // handling swaps line breaks in text for the empty NewLineChars. Disposing the writer
            // at the end of the using block flushes it into the builder before ToString.
            using (var xmlWriter = XmlWriter.Create(sb, this.linearizeXmlSettings))
            {
                xDocument.WriteTo(xmlWriter);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Gets the CSP file for Kiosk profile.
        /// </summary>
        /// <param name="profileContext">The profile context.</param>
        /// <returns>The CSP string.</returns>
        private string GetCspFile(ProfileContext profileContext)
        {
            // Contains AssignedAccess Configuration data.
            var kioskPayloads = profileContext.ProfilePayloadSettings.ProfilePayload.Where(x => x["PayloadType"] == "com.lanvaren.winrt.kiosk");
            // This builder collects the XML of every kiosk payload, concatenated in list order.
            var cspPayload = new StringBuilder();

            // A payload missing UseDesigner, the file id or the designer JSON makes the whole
            // method return empty, discarding anything already appended for earlier payloads.
            foreach (Dictionary<string, string> payload in kioskPayloads)
            {
                // UseDesigner must be text that Convert.ToBoolean accepts, that is "true" or
                // "false" in any letter case; other text throws a FormatException.
                if (!payload.ContainsKey(UseDesigner))
                {
                    return string.Empty;
                }

                // XML data uploaded. UseDesigner parameter is false in kiosk profile XML.
                // Kiosk Designer: UseDesigner parameter is true in kiosk profile XML.
                if (!Convert.ToBoolean(payload[UseDesigner]))
                {
                    // 'AssignedAccessConfigurationXmlFileId' data is XML file.
                    if (!payload.ContainsKey("AssignedAccessConfigurationXmlFileId"))
                    {
                        return string.Empty;
                    }

                    // A file id that is present but not numeric throws, whereas a missing id
                    // yields an empty result.
                    if (!int.TryParse(payload["AssignedAccessConfigurationXmlFileId"], out var xmlBlobId))
                    {
                        throw new FormatException("xmlBlobId is not a valid integer");
                    }

                    // The blob whose Id equals the parsed file id supplies the XML, read as UTF-8.
                    // Only the first match is used, and disposing the reader closes that stream.
                    using (var streamReader = new StreamReader(profileContext.BlobData.Where(x => x.Id == xmlBlobId).Select(x => x.Stream).FirstOrDefault(), Encoding.UTF8))
                    {
                        cspPayload.Append(streamReader.ReadToEnd());
                    }
                }
                else
                {
                    // Kiosk Designer: Create AssignedAccessConfigurationXml if UseDesigner parameter is true.
                    if (!payload.ContainsKey(KioskDesignJson))
                    {
                        return string.Empty;
                    }

                    // The profile UUID becomes the Profile Id in the generated XML. Designer data
                    // with no apps returns an empty string, which appends nothing.
                    var assignedAccessXml = this.CreateAssignedAccessXml(payload[KioskDesignJson], profileContext.ProfilePayloadSettings.ProfileUuid);
                    cspPayload.Append(assignedAccessXml);
                }
            }

            return cspPayload.ToString();
        }

        /// <summary>
        /// Builds the sync Kiosk profile.
        /// </summary>
        /// <param name="designerJson">Json generated by Kiosk designer web js.</param>
        /// <param name="profileUuid">Unique profile for every version.</param>
        /// <returns>AssignedAccessConfigurationXml for Kiosk profile.</returns>
        private string CreateAssignedAccessXml(string designerJson, Guid profileUuid)
        {
            // Deserializing also rebuilds PublishedApps as the flattened list of apps from all
            // groups.
            var kioskDesignModel = this.DeserializeKioskDesignerJSON(designerJson);

            // Example: two groups holding zero apps each sum to 0, so no configuration is built
            // and the install payload ends up empty.
            if (kioskDesignModel.Groups.Sum(x => x.PublishedApps.Count) == 0)
            {
                return string.Empty;
            }

            XmlDocument xmlDoc = new XmlDocument();
            var configNode = xmlDoc.CreateElement("AssignedAccessConfiguration");
            string xmlNs = "http://schemas.microsoft.com/AssignedAccess/2017/config";
            // Setting xmlns as a plain attribute does not put the elements made by CreateElement
            // into that namespace; they only gain it when the text is reparsed below.
            configNode.SetAttribute("xmlns", xmlNs);
            xmlDoc.AppendChild(configNode);

            var profilesNode = xmlDoc.CreateElement("Profiles");

            // Format "B" gives the hyphenated GUID enclosed in curly braces.
            string profileId = profileUuid.ToString("B");
            var profileNode = xmlDoc.CreateElement("Profile");
            // The same Id string is written on the Profile and on the DefaultProfile in Config,
            // and that shared value links the two.
            profileNode.SetAttribute("Id", profileId);

            // AllAppList
            var allAppsListNode = this.CreateAllAppsListXmlNode(xmlDoc, kioskDesignModel.PublishedApps);
            profileNode.AppendChild(allAppsListNode);

            // StartLayout
            var startLayoutNode = this.CreateStartLayoutXmlNode(xmlDoc, kioskDesignModel.Groups);
            profileNode.AppendChild(startLayoutNode);

            // Taskbar
            var taskBarNode = xmlDoc.CreateElement("Taskbar");
            // Designer-built configurations always hide the taskbar.
            taskBarNode.SetAttribute("ShowTaskbar", "false");
            profileNode.AppendChild(taskBarNode);
            profilesNode.AppendChild(profileNode);

            var configsNode = xmlDoc.CreateElement("Configs");
            var specConfigNode = xmlDoc.CreateElement("Config");

            // AutoLogonAccount is added as an empty element with no attributes.
            specConfigNode.AppendChild(xmlDoc.CreateElement("AutoLogonAccount"));
            var defaultProfileNode = xmlDoc.CreateElement("DefaultProfile");
            defaultProfileNode.SetAttribute("Id", profileId);
            specConfigNode.AppendChild(defaultProfileNode);

            configsNode.AppendChild(specConfigNode);

            configNode.AppendChild(profilesNode);
            configNode.AppendChild(configsNode);

            // Reloading the serialized root makes the parser apply the xmlns declaration. Every
            // unprefixed element, StartLayout included, then belongs to the AssignedAccess
            // namespace that EncodeCspPayload searches for.
            xmlDoc.LoadXml(configNode.OuterXml);

            using (var stringWriter = new StringWriter())
            {
                xmlDoc.Save(stringWriter);

                return stringWriter.ToString();
            }
        }

        /// <summary>
        /// Deserialize Kiosk Designer generated JSON.
        /// </summary>
        /// <param name="designerJson">Json generated by Kiosk designer web js.</param>
        /// <returns>
        /// Kiosk design model.
        /// </returns>
        private KioskDesignModel DeserializeKioskDesignerJSON(string designerJson)
        {
            var kioskDesignModel = JsonConvert.DeserializeObject<KioskDesignModel>(designerJson);

            // Any PublishedApps value from the JSON is replaced by all groups' apps in group
            // order, so an app placed in two groups appears twice in AllowedApps.
            kioskDesignModel.PublishedApps = new List<KioskApp>();
            kioskDesignModel.PublishedApps.AddRange(kioskDesignModel.Groups.SelectMany(g => g.PublishedApps));

            return kioskDesignModel;
        }

        /// <summary>
        /// Creates AllAppList XMLNode for kiosk XML data.
        /// </summary>
        /// <param name="xmlDoc">Xml document object.</param>
        /// <param name="appsList">List of Apps data.</param>
        /// <returns>
        /// The XmlNode.
        /// </returns>
        private XmlNode CreateAllAppsListXmlNode(XmlDocument xmlDoc, List<KioskApp> appsList)
        {
            var allAppsListNode = xmlDoc.CreateElement("AllAppsList");
            var allowedAppsNode = xmlDoc.CreateElement("AllowedApps");

            // Apps with AppType "2" get one DesktopAppPath entry per comma-separated path; every
            // other type is allowed by its AUMID.
            foreach (var app in appsList)
            {
                if (app.AppType != "2")
                {
                    var appNode = xmlDoc.CreateElement("App");
                    appNode.SetAttribute("AppUserModelId", app.AUMID);
                    allowedAppsNode.AppendChild(appNode);
                    continue;
                }

                this.CreateDesktopAppPath(xmlDoc, app, allowedAppsNode);
            }

            allAppsListNode.AppendChild(allowedAppsNode);

            return allAppsListNode;
        }

        /// <summary>
        /// Creates Desktop App path.
        /// </summary>
        /// <param name="xmlDoc">Xml document object.</param>
        /// <param name="app">App data.</param>
        /// <param name="allowedAppsNode">Allowed app node.</param>
        private void CreateDesktopAppPath(XmlDocument xmlDoc, KioskApp app, XmlElement allowedAppsNode)
        {
            // Example: ExePath "C:\a.exe,C:\b.exe" yields two App elements. The parts are not
            // trimmed, so a space after a comma stays in the path.
            var path = app.ExePath.Split(new char[] { ',' });
            foreach (var url in path)
            {
                var appNode = xmlDoc.CreateElement("App");
                appNode.SetAttribute("DesktopAppPath", url);
                allowedAppsNode.AppendChild(appNode);
            }
        }

        /// <summary>
        /// Creates StartLayout XMLNode for kiosk XML data.
        /// </summary>
        /// <param name="xmlDoc">Xml document object.</param>
        /// <param name="appsList">List of Apps data.</param>
        /// <returns>
        /// The XmlNode.
        /// </returns>
        private XmlNode CreateStartLayoutXmlNode(XmlDocument xmlDoc, List<KioskPublishedApp> appsList)
        {
            var startLayoutNode = xmlDoc.CreateElement("StartLayout");

            var layoutModificationTemplate = xmlDoc.CreateElement("LayoutModificationTemplate");
            var defaultlayoutUrl = "http://schemas.microsoft.com/Start/2014/FullDefaultLayout";
            // The three namespace declarations are written as attributes on the template root. In
            // the serialized text, the default namespace covers the unprefixed LayoutOptions and
            // DefaultLayoutOverride elements.
            layoutModificationTemplate.SetAttribute("xmlns:defaultlayout", defaultlayoutUrl);
            var startUrl = "http://schemas.microsoft.com/Start/2014/StartLayout";
            layoutModificationTemplate.SetAttribute("xmlns:start", startUrl);
            layoutModificationTemplate.SetAttribute("Version", "1");
            var layouModificationsUrl = "http://schemas.microsoft.com/Start/2014/LayoutModification";
            layoutModificationTemplate.SetAttribute("xmlns", layouModificationsUrl);

            var layoutOptions = xmlDoc.CreateElement("LayoutOptions");
            // Both the layout options and the defaultlayout StartLayout use a group cell width of
            // 6.
            layoutOptions.SetAttribute("StartTileGroupCellWidth", "6");

            var defaultLayoutOverride = xmlDoc.CreateElement("DefaultLayoutOverride");
            var startLayoutCollection = xmlDoc.CreateElement("StartLayoutCollection");

            var xmlns = "http://schemas.microsoft.com/Start/2014/FullDefaultLayout";
            var startLayout = xmlDoc.CreateNode(XmlNodeType.Element, "defaultlayout", "StartLayout", xmlns);
            XmlAttribute attrib = xmlDoc.CreateAttribute("GroupCellWidth");
            attrib.Value = "6";
            // CreateNode returns the general XmlNode type, whose Attributes is null only for
            // non-element nodes; every node given attributes here is an element.
            startLayout.Attributes?.Append(attrib);

            foreach (var group in appsList)
            {
                // Groups with no apps are left out of the layout entirely.
                if (group.PublishedApps.Count > 0)
                {
                    var tileGroup = xmlDoc.CreateNode(XmlNodeType.Element, "start", "Group", startUrl);

                    attrib = xmlDoc.CreateAttribute("Name");
                    attrib.Value = group.GroupName;
                    tileGroup.Attributes?.Append(attrib);

                    foreach (var app in group.PublishedApps)
                    {
                        var size = app.AppSize;

                        XmlNode appNode;
                        // Apps of any type other than "2" become Tile elements keyed by AUMID, and
                        // type "2" becomes a DesktopApplicationTile.
                        if (app.AppType != "2")
                        {
                            appNode = xmlDoc.CreateNode(XmlNodeType.Element, "start", "Tile", startUrl);

                            attrib = xmlDoc.CreateAttribute("AppUserModelID");
                            attrib.Value = app.AUMID;
                            appNode.Attributes?.Append(attrib);
                        }
                        else
                        {
                            appNode = xmlDoc.CreateNode(XmlNodeType.Element, "start", "DesktopApplicationTile", startUrl);

                            attrib = xmlDoc.CreateAttribute("DesktopApplicationLinkPath");
                            // The tile uses only the first comma-separated path, while AllAppsList
                            // allows every path.
                            attrib.Value = app.ExePath.Split(new char[] { ',' }).First();
                            appNode.Attributes?.Append(attrib);
                        }

                        attrib = xmlDoc.CreateAttribute("Size");
                        attrib.Value = this.GetAppSize(size);
                        appNode.Attributes?.Append(attrib);

                        attrib = xmlDoc.CreateAttribute("Column");
                        // Column and Row copy the designer's coordinates verbatim, with no
                        // validation.
                        attrib.Value = app.XCoOrdinate;
                        appNode.Attributes?.Append(attrib);

                        attrib = xmlDoc.CreateAttribute("Row");
                        attrib.Value = app.YCoOrdinate;
                        appNode.Attributes?.Append(attrib);

                        tileGroup.AppendChild(appNode);
                    }

                    startLayout.AppendChild(tileGroup);
                }
            }

            startLayoutCollection.AppendChild(startLayout);
            defaultLayoutOverride.AppendChild(startLayoutCollection);

            layoutModificationTemplate.AppendChild(layoutOptions);
            layoutModificationTemplate.AppendChild(defaultLayoutOverride);

            // The whole template is stored as CDATA text, not as child elements. EncodeCspPayload
            // later reads it back through the element's Value and linearizes it again.
            var cData = xmlDoc.CreateCDataSection(layoutModificationTemplate.OuterXml);
            startLayoutNode.AppendChild(cData);

            return startLayoutNode;
        }

        /// <summary>
        /// Gets app size.
        /// </summary>
        /// <param name="appSize">App Size.</param>
        /// <returns>
        /// The new aap size.
        /// </returns>
        private string GetAppSize(string appSize)
        {
            const string AppSizeOneByOne = "1x1";
            const string AppSizeTwoByTwo = "2x2";
            const string AppSizeFourByTwo = "4x2";
            const string AppSizeFourByFour = "4x4";

            // Example: "3" becomes "4x2", while "2", null or any unknown code falls through to the
            // default "2x2".
            switch (appSize)
            {
                case "1":
                    appSize = AppSizeOneByOne;
                    break;
                case "3":
                    appSize = AppSizeFourByTwo;
                    break;
                case "4":
                    appSize = AppSizeFourByFour;
                    break;
                default:
                    appSize = AppSizeTwoByTwo;
                    break;
            }

            return appSize;
        }

        /// <summary>
        /// SyncML transaction ID for the batch.
        /// </summary>
        /// <returns>The identifier for the new batch.</returns>
        private string GetIdentifier()
        {
            // Example: with prefix "5" and provider identifier "12" the result is "5.12". An empty
            // or null prefix returns the provider identifier alone.
            if (!string.IsNullOrEmpty(this.commandPattern))
            {
                return $"{this.commandPattern}.{this.transactionProvider.GetTransactionIdentifier}";
            }

            return this.transactionProvider.GetTransactionIdentifier;
        }
    }
}
