/*
 * Builds a policy XML document for DCU versions 3.1.x and 4.0 from an OemUpdateProfileEntity and
 * writes it to disk. CreatePolicyXml assembles the tree in XmlDoc: a Configuration root holding a
 * Settings group with fixed default properties, then General (catalog paths), Schedule (mode,
 * time, day, automation, reboot wait) and UpdateFilter (boolean selections) groups. Every node
 * goes through CreateElementNode and CreateValueNode, so the output is always Group or Property
 * elements carrying a Name attribute, with Value children. The DCU version is read once in the
 * constructor and decides both the catalog property name and the policy path. SavePolicyXmlFile
 * should run after CreatePolicyXml, because it writes nothing while XmlDoc has no root.
 */
namespace VELVEREN.Win32.NortaRia.Profiles.WinRT.Handlers.OemUpdate
{
    using System;
    using System.Linq;
    using System.Xml;
    using AgentHandler.Interrogator.Oem;
    using VELVEREN.Win32.NortaRia.ProfileEntity.WinRT;
    using VELVEREN.Win32.NortaRia.ProfileEntity.WinRT.Dcu;
    using Microsoft.Extensions.Logging;
    using Dcu = VELVEREN.Win32.NortaRia.ProfileEntity.WinRT.Dcu;

    /// <summary>
    /// This class handles save Policy xml file for DCU V3.1.X and v4.0.
    /// </summary>
    public class DcuV31And40FileHandler : IDcuFileHandler
    {
        /// <summary>
        /// Round-trip style local time with seconds and no offset, written with the invariant
        /// culture in GetTimeValue.
        /// </summary>
        private const string DcuV31TimeFormat = "yyyy-MM-ddTHH:mm:ss";
        /// <summary>
        /// Exclusive upper bound for ScheduledHour, so valid hours are 0 through 23.
        /// </summary>
        private const int NumberOfHoursInDay = 24;
        /// <summary>
        /// Exclusive upper bound for ScheduledMinute, so valid minutes are 0 through 59.
        /// </summary>
        private const int NumberOfMinutesInHour = 60;
        /// <summary>
        /// Separates several catalog locations packed into the single Catalog string.
        /// </summary>
        private const char CatalogLocationDelimiter = ';';
        /// <summary>
        /// Versions at or above this use the 4.0 catalog property name.
        /// </summary>
        private const string DcuV40 = "4.0";
        private readonly ILogger<DcuV31And40FileHandler> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="DcuV31And40FileHandler" /> class.
        /// </summary>
        /// <param name="dcuHelper">DCU Helper, must not be null.</param>
        /// <param name="logger">The logger, must not be null.</param>
        public DcuV31And40FileHandler(IDcuHelper dcuHelper, ILogger<DcuV31And40FileHandler> logger)
        {
            // Starts empty and is only filled by CreatePolicyXml.
            XmlDoc = new XmlDocument();
            // The version is captured once here, so a DCU change after construction is not seen by
            // GetPolicyXmlPath or the catalog naming.
            DcuVersion = dcuHelper.GetVersionOfDcu();
            DcuHelper = dcuHelper;
            this.logger = logger;
        }

        /// <inheritdoc/>
        public XmlDocument XmlDoc { get; private set; }

        private Version DcuVersion { get; }

        private IDcuHelper DcuHelper { get; }

        /// <inheritdoc />
        public bool CreateEmptyPolicyXml()
        {
            // Returns true without touching XmlDoc, which therefore keeps no root element, and a
            // following SavePolicyXmlFile writes nothing.
            return true;
        }

        /// <inheritdoc />
        public bool CreatePolicyXml(OemUpdateProfileEntity profileEntity)
        {
            // This check sits outside the try block, so a null entity throws instead of returning
            // false.
            if (profileEntity == null)
            {
                this.logger.LogError("profileEntity is null");
                throw new ArgumentNullException(nameof(profileEntity));
            }

            // Any exception from the group builders, such as an unknown frequency, hour,
            // automation mode or reboot wait, is logged and reported as false.
            try
            {
                this.logger.LogDebug("Create DCU v{DcuVersion} Policy XML", DcuVersion);
                // The root is created detached and is attached only after all groups succeed, so a
                // failure partway leaves XmlDoc without a DocumentElement.
                var configurationNode = XmlDoc.CreateElement("Configuration");
                XmlNode settingsNode = CreateElementNode(XmlDoc, configurationNode, "Group", "Settings");
                // The default properties come first in Settings, ahead of the General, Schedule
                // and UpdateFilter groups.
                CreateDefaultDcuSettingsPropertyNodes(XmlDoc, settingsNode);

                CreateGeneralGroupNode(settingsNode, profileEntity);
                CreateScheduleGroupNode(settingsNode, profileEntity);
                CreateUpdateFilterGroupNode(settingsNode, profileEntity);
                // XmlDocument allows only one document element, so a second CreatePolicyXml call
                // on the same instance throws here, is caught and returns false.
                XmlDoc.AppendChild(configurationNode);

                return true;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Exception");
                return false;
            }
        }

        /// <inheritdoc />
        public string GetPolicyXmlPath()
        {
            // The path depends on the version captured at construction.
            return DcuHelper.GetPolicyXmlPath(DcuVersion);
        }

        /// <inheritdoc />
        public void SavePolicyXmlFile(string policyFilePath)
        {
            // An empty path is rejected with the same ArgumentNullException as a null one.
            if (string.IsNullOrEmpty(policyFilePath))
            {
                this.logger.LogError("policyFilePath is empty");
                throw new ArgumentNullException(nameof(policyFilePath));
            }

            // No root means CreatePolicyXml was not run, or failed before attaching the root, so
            // there is nothing to write.
            if (XmlDoc.DocumentElement == null)
            {
                this.logger.LogDebug("Empty policy XML, skip save");
                return;
            }

            // XmlDocument.Save creates the file or overwrites an existing one at this path.
            XmlDoc.Save(policyFilePath);
            this.logger.LogDebug("Saved DCU Policy XML at {policyFilePath} with content {OuterXml}", policyFilePath, XmlDoc.OuterXml);
        }

        private void CreateDefaultDcuSettingsPropertyNodes(XmlDocument xmlDoc, XmlNode parentNode)
        {
            if (xmlDoc == null)
            {
                this.logger.LogError("xmlDoc is null");
                throw new ArgumentNullException("xmldDoc");
            }

            if (parentNode == null)
            {
                this.logger.LogError("parentNode is null");
                throw new ArgumentNullException(nameof(parentNode));
            }

            // Default values that should exist for DCU policy to correctly apply.
            XmlNode appCode = CreateElementNode(xmlDoc, parentNode, "Property", "AppCode");
            // AppCode is always written as Classic, whatever the profile holds.
            CreateValueNode(xmlDoc, appCode, "Classic");

            // The install path comes from the helper at build time, not from the profile.
            string installPath = DcuHelper.GetInstallPathOfDcu();
            XmlNode installPathNode = CreateElementNode(xmlDoc, parentNode, "Property", "InstallPath");
            CreateValueNode(xmlDoc, installPathNode, installPath);

            XmlNode appExeName = CreateElementNode(xmlDoc, parentNode, "Property", "AppExeName");
            CreateValueNode(xmlDoc, appExeName, "DellCommandUpdate.exe");
        }

        private XmlNode CreateElementNode(XmlDocument xmlDoc, XmlNode parentNode, string elementName, string attibuteName)
        {
            if (xmlDoc == null)
            {
                this.logger.LogError("xmlDoc is null");
                throw new ArgumentNullException("xmldDoc");
            }

            if (parentNode == null)
            {
                this.logger.LogError("parentNode is null");
                throw new ArgumentNullException(nameof(parentNode));
            }

            if (string.IsNullOrEmpty(elementName))
            {
                this.logger.LogError("elementName is null");
                throw new ArgumentNullException(nameof(elementName));
            }

            if (string.IsNullOrEmpty(attibuteName))
            {
                this.logger.LogError("attibuteName is null");
                throw new ArgumentNullException(nameof(attibuteName));
            }

            // For elementName "Property" and attibuteName "Time" this produces <Property
            // Name="Time"/>.
            XmlElement node = xmlDoc.CreateElement(elementName);
            var nameAttribute = xmlDoc.CreateAttribute("Name");
            nameAttribute.Value = attibuteName;
            node.Attributes.Append(nameAttribute);
            // AppendChild returns the node it added, so callers can hang children off the returned
            // value.
            return parentNode.AppendChild(node);
        }

        private void CreateValueNode(XmlDocument xmlDoc, XmlNode parentNode, string attributeValue)
        {
            if (xmlDoc == null)
            {
                this.logger.LogError("xmlDoc is null");
                throw new ArgumentNullException("xmldDoc");
            }

            if (parentNode == null)
            {
                this.logger.LogError("parentNode is null");
                throw new ArgumentNullException(nameof(parentNode));
            }

            // The result looks like <Value>text</Value> under parentNode.
            XmlElement valueNode = xmlDoc.CreateElement("Value");
            // InnerText escapes markup characters, so catalog URLs containing & stay well formed.
            valueNode.InnerText = attributeValue;
            _ = parentNode.AppendChild(valueNode);
        }

        private XmlNode CreateGeneralGroupNode(XmlNode parentNode, OemUpdateProfileEntity profileEntity)
        {
            if (parentNode == null)
            {
                this.logger.LogError("parentNode is null");
                throw new ArgumentNullException(nameof(parentNode));
            }

            if (profileEntity == null)
            {
                this.logger.LogError("profileEntity is null");
                throw new ArgumentNullException(nameof(profileEntity));
            }

            // The General group is always written, even when it ends up with no children.
            XmlNode groupNodeGeneral = CreateElementNode(XmlDoc, parentNode, "Group", "General");

            // With no catalog configured, General stays empty and no catalog property is emitted.
            if (!string.IsNullOrEmpty(profileEntity.Catalog))
            {
                // v3.1 uses "CatalogsPath", v4.0 uses "CustomCatalogPaths".
                string propertyName = (DcuVersion.CompareTo(new Version(DcuV40)) >= 0) ? "CustomCatalogPaths" : "CatalogsPath";

                // The property name comes from the version comparison above: 3.1.2 is below 4.0
                // and gives CatalogsPath, while 4.0.0 and 4.1 give CustomCatalogPaths.
                XmlNode catalogNode = CreateElementNode(XmlDoc, groupNodeGeneral, "Property", propertyName);

                // For "a; b;;" Split yields "a", " b", "" and "", so two Value nodes, "a" and "b",
                // are written.
                var catalogUrls = profileEntity.Catalog.Split(CatalogLocationDelimiter).ToList<string>();
                // All catalog entries go into one ValueList element inside the property instead of
                // being direct Value children.
                XmlNode urlListNode = catalogNode.AppendChild(XmlDoc.CreateElement("ValueList"));

                foreach (string catalogUrl in catalogUrls)
                {
                    // Only empty pieces are skipped; a whitespace-only piece passes this check and
                    // is written as an empty Value after Trim.
                    if (!string.IsNullOrEmpty(catalogUrl))
                    {
                        // Trim removes the space that usually follows the delimiter.
                        CreateValueNode(XmlDoc, urlListNode, catalogUrl.Trim());
                    }
                }
            }

            return groupNodeGeneral;
        }

        private XmlNode CreateScheduleGroupNode(XmlNode parentNode, OemUpdateProfileEntity profileEntity)
        {
            if (parentNode == null)
            {
                this.logger.LogError("parentNode is null");
                throw new ArgumentNullException(nameof(parentNode));
            }

            if (profileEntity == null)
            {
                this.logger.LogError("profileEntity is null");
                throw new ArgumentNullException(nameof(profileEntity));
            }

            // Children are appended in this order: ScheduleMode, then Time and a day property for
            // timed modes, then AutomationMode and RebootWait.
            XmlNode scheduleNode = CreateElementNode(XmlDoc, parentNode, "Group", "Schedule");

            XmlNode scheduleModeNode = CreateElementNode(XmlDoc, scheduleNode, "Property", "ScheduleMode");

            switch (profileEntity.ScheduledFrequency)
            {
                // Manual updates need no time or day, so no Time node is added.
                case (int)ScheduledFrequency.Never:
                    CreateValueNode(XmlDoc, scheduleModeNode, "ManualUpdates");
                    break;
                case (int)ScheduledFrequency.Weekly:
                    CreateValueNode(XmlDoc, scheduleModeNode, "Weekly");
                    CreateTimeNode(scheduleNode, profileEntity);
                    XmlNode dayOfWeekNode = CreateElementNode(XmlDoc, scheduleNode, "Property", "DayOfWeek");
                    // ScheduledDays is cast to the Dcu DayOfWeek enum and written by member name;
                    // a value with no matching member prints as its number.
                    CreateValueNode(XmlDoc, dayOfWeekNode, ((Dcu.DayOfWeek)profileEntity.ScheduledDays).ToString());
                    break;
                case (int)ScheduledFrequency.Monthly:
                    CreateValueNode(XmlDoc, scheduleModeNode, "Monthly");
                    CreateTimeNode(scheduleNode, profileEntity);
                    XmlNode dayOfMonthNode = CreateElementNode(XmlDoc, scheduleNode, "Property", "DayOfMonth");
                    // Monthly uses the raw day number, unlike Weekly, which uses an enum name.
                    CreateValueNode(XmlDoc, dayOfMonthNode, (profileEntity.ScheduledDays).ToString());
                    break;
                // An unrecognised frequency throws, and CreatePolicyXml catches it and returns
                // false.
                default:
                    this.logger.LogError("profileEntity has invalid value of ScheduledFrequency: {ScheduledFrequency}", profileEntity.ScheduledFrequency);
                    throw new ArgumentException("profileEntity has invalid value of ScheduledFrequency: " + profileEntity.ScheduledFrequency);
            }

            // AutomationMode and RebootWait are written for every frequency, including manual
            // updates, so invalid values there still fail the build.
            XmlNode automationModeNode = CreateElementNode(XmlDoc, scheduleNode, "Property", "AutomationMode");
            CreateValueNode(XmlDoc, automationModeNode, GetAutomationModeValue(profileEntity));

            XmlNode rebootWaitNode = CreateElementNode(XmlDoc, scheduleNode, "Property", "RebootWait");
            CreateValueNode(XmlDoc, rebootWaitNode, GetScheduledRebootWaitValue(profileEntity.ScheduledRebootWait));

            return scheduleNode;
        }

        private XmlNode CreateUpdateFilterGroupNode(XmlNode parentNode, OemUpdateProfileEntity profileEntity)
        { 
            if (parentNode == null)
            {
                this.logger.LogError("parentNode is null");
                throw new ArgumentNullException(nameof(parentNode));
            }

            if (profileEntity == null)
            {
                this.logger.LogError("profileEntity is null");
                throw new ArgumentNullException(nameof(profileEntity));
            }

            XmlNode updateFilterNode = CreateElementNode(XmlDoc, parentNode, "Group", "UpdateFilter");
            // The three subgroups are created before any property, so they always appear in this
            // order regardless of the property calls below.
            XmlNode recommendedLevelNode = CreateElementNode(XmlDoc, updateFilterNode, "Group", "RecommendedLevel");
            XmlNode updateTypeNode = CreateElementNode(XmlDoc, updateFilterNode, "Group", "UpdateType");
            XmlNode deviceCategoryNode = CreateElementNode(XmlDoc, updateFilterNode, "Group", "DeviceCategory");

            // RecommendedLevel
            AddUpateFilterProperty(XmlDoc, profileEntity.FilterCriticality_Optional, recommendedLevelNode, "IsOptionalUpdatesSelected");
            // Urgent criticality in the profile maps to the IsCriticalUpdatesSelected property.
            AddUpateFilterProperty(XmlDoc, profileEntity.FilterCriticality_Recommended, recommendedLevelNode, "IsRecommendedUpdatesSelected");
            AddUpateFilterProperty(XmlDoc, profileEntity.FilterCriticality_Urgent, recommendedLevelNode, "IsCriticalUpdatesSelected");

            // UpdateType
            AddUpateFilterProperty(XmlDoc, profileEntity.FilterUpdateType_Driver, updateTypeNode, "IsDriverSelected");
            AddUpateFilterProperty(XmlDoc, profileEntity.FilterUpdateType_Application, updateTypeNode, "IsApplicationSelected");
            AddUpateFilterProperty(XmlDoc, profileEntity.FilterUpdateType_Bios, updateTypeNode, "IsBiosSelected");
            AddUpateFilterProperty(XmlDoc, profileEntity.FilterUpdateType_Firmware, updateTypeNode, "IsFirmwareSelected");
            AddUpateFilterProperty(XmlDoc, profileEntity.FilterUpdateType_Utility, updateTypeNode, "IsUtilitySelected");
            AddUpateFilterProperty(XmlDoc, profileEntity.FilterUpdateType_Other, updateTypeNode, "IsUpdateTypeOtherSelected");

            // DeviceCategory
            AddUpateFilterProperty(XmlDoc, profileEntity.FilterDeviceCategory_Audio, deviceCategoryNode, "IsAudioSelected");
            AddUpateFilterProperty(XmlDoc, profileEntity.FilterDeviceCategory_Chipset, deviceCategoryNode, "IsChipsetSelected");
            AddUpateFilterProperty(XmlDoc, profileEntity.FilterDeviceCategory_Input, deviceCategoryNode, "IsInputSelected");
            AddUpateFilterProperty(XmlDoc, profileEntity.FilterDeviceCategory_Network, deviceCategoryNode, "IsNetworkSelected");
            AddUpateFilterProperty(XmlDoc, profileEntity.FilterDeviceCategory_Storage, deviceCategoryNode, "IsStorageSelected");
            AddUpateFilterProperty(XmlDoc, profileEntity.FilterDeviceCategory_Video, deviceCategoryNode, "IsVideoSelected");
            AddUpateFilterProperty(XmlDoc, profileEntity.FilterDeviceCategory_Other, deviceCategoryNode, "IsDeviceCategoryOtherSelected");

            return updateFilterNode;
        }

        private void AddUpateFilterProperty(XmlDocument xmlDoc, bool isEnabled, XmlNode parentNode, string nodeName)
        {
            if (xmlDoc == null)
            {
                this.logger.LogError("xmlDoc is null");
                throw new ArgumentNullException("xmldDoc");
            }

            if (parentNode == null)
            {
                this.logger.LogError("parentNode is null");
                throw new ArgumentNullException(nameof(parentNode));
            }

            if (string.IsNullOrEmpty(nodeName))
            {
                this.logger.LogError("nodeName is null");
                throw new ArgumentNullException(nameof(nodeName));
            }

            XmlNode filterChildNode = CreateElementNode(xmlDoc, parentNode, "Property", nodeName);
            // bool.ToString yields "True" or "False", so it is lowered to the "true" or "false"
            // form written into the policy.
            string filterValue = isEnabled ? true.ToString().ToLowerInvariant() : false.ToString().ToLowerInvariant();
            CreateValueNode(XmlDoc, filterChildNode, filterValue);
        }

        private void CreateTimeNode(XmlNode scheduleNode, OemUpdateProfileEntity profileEntity)
        {
            if (scheduleNode == null)
            {
                this.logger.LogError("scheduleNode is null");
                throw new ArgumentNullException(nameof(scheduleNode));
            }

            if (profileEntity == null)
            {
                this.logger.LogError("profileEntity is null");
                throw new ArgumentNullException(nameof(profileEntity));
            }

            // Only called for Weekly and Monthly schedules, after the ScheduleMode value.
            XmlNode timeNode = CreateElementNode(XmlDoc, scheduleNode, "Property", "Time");
            CreateValueNode(XmlDoc, timeNode, GetTimeValue(profileEntity));
        }

        private string GetTimeValue(OemUpdateProfileEntity profileEntity)
        {
            if (profileEntity == null)
            {
                this.logger.LogError("profileEntity is null");
                throw new ArgumentNullException(nameof(profileEntity));
            }

            int scheduledHour = profileEntity.ScheduledHour;
            int scheduledMinute = profileEntity.ScheduledMinute;

            // For example, hour 24 or -1 throws here and ends up as a false result from
            // CreatePolicyXml.
            if (scheduledHour < 0 || scheduledHour >= NumberOfHoursInDay)
            {
                this.logger.LogError("profileEntity has invalid value of ScheduledHour: {scheduledHour}", scheduledHour);
                throw new ArgumentException("profileEntity has invalid value of ScheduledHour: " + scheduledHour);
            }

            if (scheduledMinute < 0 || scheduledMinute >= NumberOfMinutesInHour)
            {
                this.logger.LogError("profileEntity has invalid value of ScheduledMinute: {scheduledMinute}", scheduledMinute);
                throw new ArgumentException("profileEntity has invalid value of ScheduledMinute: " + scheduledMinute);
            }

            // Local today's date is used only to carry the time of day; the date part has no
            // scheduling meaning here.
            var currentTime = DateTime.Now;
            var defaultRunTime = new TimeSpan(scheduledHour, scheduledMinute, 0);
            // Hour 14 and minute 5 give today's date followed by "T14:05:00".
            return (currentTime.Date + defaultRunTime).ToString(DcuV31TimeFormat, System.Globalization.CultureInfo.InvariantCulture);
        }

        private string GetAutomationModeValue(OemUpdateProfileEntity profileEntity)
        {
            if (profileEntity == null)
            {
                this.logger.LogError("profileEntity is null");
                throw new ArgumentNullException(nameof(profileEntity));
            }

            string automationModeValue;

            // Only codes 1, 2 and 3 are accepted; anything else, including 0, throws.
            switch (profileEntity.AutomationMode)
            {
                case 1:
                    automationModeValue = Dcu.AutomationMode.ScanNotify.ToString();
                    break;
                case 2:
                    automationModeValue = Dcu.AutomationMode.ScanDownloadNotify.ToString();
                    break;
                case 3:
                    // The enum name ScanDownloadApplyReboot becomes "ScanDownloadApplyNotify"
                    // after the replacement.
                    automationModeValue = Dcu.AutomationMode.ScanDownloadApplyReboot.ToString().Replace("Reboot", "Notify");
                    break;
                default:
                    this.logger.LogError("profileEntity has invalid value of AutomationMode: {AutomationMode}", profileEntity.AutomationMode);
                    throw new ArgumentException("profileEntity has invalid value of AutomationMode: " + profileEntity.AutomationMode);
            }

            return automationModeValue;
        }

        private string GetScheduledRebootWaitValue(int scheduledRebootWait)
        {
            string scheduledRebootWaitValue;

            // Each known value maps to a string equal to its member name; any other value throws
            // and fails the whole build.
            switch (scheduledRebootWait)
            {
                case (int)ScheduledRebootWait.Never:
                    scheduledRebootWaitValue = "Never";
                    break;
                case (int)ScheduledRebootWait.FiveMinutes:
                    scheduledRebootWaitValue = "FiveMinutes";
                    break;
                case (int)ScheduledRebootWait.FifteenMinutes:
                    scheduledRebootWaitValue = "FifteenMinutes";
                    break;
                case (int)ScheduledRebootWait.OneHour:
                    scheduledRebootWaitValue = "OneHour";
                    break;
                default:
                    this.logger.LogError("profileEntity has invalid value of ScheduledRebootWaitValue: {scheduledRebootWait}", scheduledRebootWait);
                    throw new ArgumentException("profileEntity has invalid value of ScheduledRebootWaitValue: " + scheduledRebootWait);
            }

            return scheduledRebootWaitValue;
        }
    }
}
