/*
 * Builds the DCU 2.4 policy XML in memory and writes it to disk for import on the device. One
 * XmlDocument per instance holds the result: either CreatePolicyXml or CreateEmptyPolicyXml fills
 * it with a dellcommandupdate root, and SavePolicyXmlFile then writes it to a path, normally the
 * one returned by GetPolicyXmlPath. Each setting is a setting element whose name attribute is a
 * property name of OemUpdateProfileEntity and whose text is that property's value, read by
 * reflection or translated from an enum. The build methods catch any exception and return false.
 */
using VELVEREN.Win32.AgentHandler.Interrogator.Oem;
using Microsoft.Extensions.Logging;
using System;
using System.Xml;
using VELVEREN.Win32.NortaRia.ProfileEntity.WinRT.Dcu;
using VELVEREN.Win32.NortaRia.ProfileEntity.WinRT;
using Enum = System.Enum;

namespace VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers.OemUpdate
{
    public class DcuV24FileHandler : IDcuFileHandler
    {
        private readonly ILogger<DcuV24FileHandler> logger;
        /// <summary>
        /// Shared by every build and save call, so a build must run before SavePolicyXmlFile or an
        /// empty document is written.
        /// </summary>
        private readonly XmlDocument xmlDoc;
        /// <summary>
        /// Set only by CreatePolicyXml; the private builders and the reflection-based element
        /// factory read it, so they must not run before it is assigned.
        /// </summary>
        private OemUpdateProfileEntity oemUpdateProfileEntity;
        private Version DcuVersion { get; }
        private IDcuHelper DcuHelper { get; }

        public DcuV24FileHandler(IDcuHelper dcuHelper, ILogger<DcuV24FileHandler> logger)
        {
            xmlDoc = new XmlDocument();
            DcuVersion = dcuHelper.GetVersionOfDcu();
            DcuHelper = dcuHelper;
            this.logger = logger;
        }

        /// <summary>
        /// Creates DCU V2.4 POLICY XML in appropriateness content to import it on user device.
        /// </summary>
        /// <param name="profileEntity">It requires OemUpdateProfileEntity to create XML.</param>
        /// <returns>true if PolicyXml creation successful. false if PolicyXml creation failed.</returns>
        public bool CreatePolicyXml(OemUpdateProfileEntity profileEntity)
        {
            try
            {
                logger.LogDebug("Create DCU v{DcuVersion} Policy XML", DcuVersion);
                // Assigned before any element is built because every helper below reads settings
                // from this field.
                oemUpdateProfileEntity = profileEntity;
                // Children go in a fixed order: schedule settings, criticality filters, device
                // category filters, update type filters, then an optional Catalog.
                var dellCommandUpdateNode = CreateDellCommandUpdateXmlDocument(xmlDoc);

                CreateScheduledExecutionSettingsXML(dellCommandUpdateNode);
                CreateCriticalitySettingsXML(dellCommandUpdateNode);
                CreateDeviceCategorySettingsXML(dellCommandUpdateNode);
                CreateUpdatedTypeSettingsXML(dellCommandUpdateNode);

                // Catalog is written only when it has visible text; null, empty or whitespace-only
                // values leave the setting out entirely.
                if (!string.IsNullOrWhiteSpace(oemUpdateProfileEntity.Catalog))
                {
                    dellCommandUpdateNode.AppendChild(CreateElementWithAttributeValue("Catalog"));
                }

                // The root is attached last, after all children are appended. An XmlDocument
                // accepts one root element, so each instance is meant to be built once; a second
                // build fails in AppendChild and returns false.
                xmlDoc.AppendChild(dellCommandUpdateNode);
                return true;
            }
            catch (Exception e)
            {
                logger.LogError(e, "Exception");
                return false;
            }
        }

        /// <summary>
        /// Produces only the root with its version and doctype attributes and no setting children,
        /// and does not read the profile entity.
        /// </summary>
        public bool CreateEmptyPolicyXml()
        {
            try
            {
                logger.LogDebug("Create empty DCU v{DcuVersion} Policy XML", DcuVersion);
                var rootNode = CreateDellCommandUpdateXmlDocument(xmlDoc);
                xmlDoc.AppendChild(rootNode);
                return true;
            }
            catch (Exception e)
            {
                logger.LogError(e, "Exception");
                return false;
            }
        }


        /// <summary>
        /// Fetches the standard DCU Policy XML path based on DCU Version
        /// </summary>
        public string GetPolicyXmlPath()
        {
            return DcuHelper.GetPolicyXmlPath(DcuVersion);
        }

        /// <summary>
        /// Writes whatever the document currently holds; exceptions from the path or disk are not
        /// caught here and reach the caller.
        /// </summary>
        public void SavePolicyXmlFile(string policyFilePath)
        {
            xmlDoc.Save(policyFilePath);
            logger.LogDebug("Saved empty DCU Policy XML at {policyFilePath} with content {OuterXml}", policyFilePath, xmlDoc.OuterXml);
        }

        #region PRIVATE_METHODS

        private void CreateUpdatedTypeSettingsXML(XmlNode rootNode)
        {
            rootNode.AppendChild(CreateElementWithAttributeValue("FilterUpdateType_Application"));
            rootNode.AppendChild(CreateElementWithAttributeValue("FilterUpdateType_Bios"));
            rootNode.AppendChild(CreateElementWithAttributeValue("FilterUpdateType_Driver"));
            rootNode.AppendChild(CreateElementWithAttributeValue("FilterUpdateType_Firmware"));
            rootNode.AppendChild(CreateElementWithAttributeValue("FilterUpdateType_Other"));
            rootNode.AppendChild(CreateElementWithAttributeValue("FilterUpdateType_Utility"));
        }

        private void CreateDeviceCategorySettingsXML(XmlNode rootNode)
        {
            rootNode.AppendChild(CreateElementWithAttributeValue("FilterDeviceCategory_Audio"));
            rootNode.AppendChild(CreateElementWithAttributeValue("FilterDeviceCategory_Chipset"));
            rootNode.AppendChild(CreateElementWithAttributeValue("FilterDeviceCategory_Input"));
            rootNode.AppendChild(CreateElementWithAttributeValue("FilterDeviceCategory_Storage"));
            rootNode.AppendChild(CreateElementWithAttributeValue("FilterDeviceCategory_Video"));
            rootNode.AppendChild(CreateElementWithAttributeValue("FilterDeviceCategory_Other"));
            rootNode.AppendChild(CreateElementWithAttributeValue("FilterDeviceCategory_Network"));
        }

        private void CreateCriticalitySettingsXML(XmlNode rootNode)
        {
            rootNode.AppendChild(CreateElementWithAttributeValue("FilterCriticality_Optional"));
            rootNode.AppendChild(CreateElementWithAttributeValue("FilterCriticality_Recommended"));
            rootNode.AppendChild(CreateElementWithAttributeValue("FilterCriticality_Urgent"));
        }

        private void CreateScheduledExecutionSettingsXML(XmlNode rootNode)
        {
            // The schedule state is written as the enum member name, for example a value equal to
            // ScheduledExecution.On is written as On.
            rootNode.AppendChild(CreateElementWithAttributeValue("ScheduledExecution", TranslateScheduledExecution(oemUpdateProfileEntity.ScheduledExecution)));
            // The remaining schedule settings are emitted only when scheduling is on; for any
            // other value only the ScheduledExecution setting appears.
            if (oemUpdateProfileEntity.ScheduledExecution == (int)ScheduledExecution.On)
            {
                rootNode.AppendChild(CreateElementWithAttributeValue("AutomationMode", TranslateAutomationMode(oemUpdateProfileEntity.AutomationMode)));
                rootNode.AppendChild(CreateElementWithAttributeValue("ScheduledFrequency", TranslateScheduledFrequency(oemUpdateProfileEntity.ScheduledFrequency)));
                // Empty value will be considered as NULL value , please check this link for more info.
                // https://www.dell.com/support/manuals/pt-br/dell-command-update/dcu_rg/cli-for-scheduling-dell-command-update-actions?guid=guid-8ffa7b2a-435a-4f17-bc22-3755e3dead36&lang=en-us
                rootNode.AppendChild(CreateElementWithAttributeValue("ScheduledDays"));
                rootNode.AppendChild(CreateElementWithAttributeValue("ScheduledHour"));
                rootNode.AppendChild(CreateElementWithAttributeValue("ScheduledMinute"));
                rootNode.AppendChild(CreateElementWithAttributeValue("ScheduledRebootWait"));
            }
        }

        /// <summary>
        /// Creates the root as &lt;dellcommandupdate version="1.0" doctype="settings"&gt; but
        /// leaves it detached; callers append children and then attach it to the document.
        /// </summary>
        private XmlNode CreateDellCommandUpdateXmlDocument(XmlDocument dcuXmlDoc)
        {
            var dellCommandUpdateElement = dcuXmlDoc.CreateElement("dellcommandupdate");
            var versionOfAttribute = dcuXmlDoc.CreateAttribute("version");
            versionOfAttribute.Value = "1.0";
            dellCommandUpdateElement.Attributes.Append(versionOfAttribute);

            var docTypeAttribute = dcuXmlDoc.CreateAttribute("doctype");
            docTypeAttribute.Value = "settings";
            dellCommandUpdateElement.Attributes.Append(docTypeAttribute);
            return dellCommandUpdateElement;
        }

        private XmlElement CreateElementWithAttributeValue(string propertyName)
        {
            // The setting name doubles as the property name, so each name passed in must match a
            // public property of the entity exactly. An unknown name or a null property value
            // throws, which the calling build method turns into false.
            var propertyValue = oemUpdateProfileEntity.GetType().GetProperty(propertyName).GetValue(oemUpdateProfileEntity, null);
            var element = xmlDoc.CreateElement("setting");
            // The value is written with ToString, so a number, text or boolean goes out in its
            // default string form.
            element.InnerText = propertyValue.ToString();
            var attribute = xmlDoc.CreateAttribute("name");
            attribute.Value = propertyName;
            element.Attributes.Append(attribute);
            return element;
        }

        /// <summary>
        /// Used when the value has already been translated, bypassing reflection.
        /// </summary>
        private XmlElement CreateElementWithAttributeValue(string propertyName, string propertyValue)
        {
            var element = xmlDoc.CreateElement("setting");
            element.InnerText = propertyValue;
            var attribute = xmlDoc.CreateAttribute("name");
            attribute.Value = propertyName;
            element.Attributes.Append(attribute);
            return element;
        }

        /// <summary>
        /// Casting an int that matches no enum member still succeeds, and ToString then yields the
        /// digits, for example 7 becomes "7"; the same holds for the other two translators.
        /// </summary>
        private string TranslateScheduledExecution(int schedExecution)
        {
            return ((ScheduledExecution)schedExecution).ToString();
        }

        private string TranslateScheduledFrequency(int schedFrequency)
        {
            return ((ScheduledFrequency)schedFrequency).ToString();
        }

        private string TranslateAutomationMode(int autMode)
        {
            return ((AutomationMode)autMode).ToString();
        }

        #endregion
    }
}
