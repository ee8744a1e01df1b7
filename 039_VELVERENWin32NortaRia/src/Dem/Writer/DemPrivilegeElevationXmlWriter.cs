using Microsoft.Extensions.Logging;
using Core.Model.Dem;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace VELVEREN.Win32.NortaRia.Dem.Writer
{
    /// <summary>
    /// Writes per-profile DEM Privilege Elevation XML files and updates the shared Global/Config.xml.
    /// This writer is intentionally decoupled from DTO models and accepts a minimal contract.
    /// </summary>
    public class DemPrivilegeElevationXmlWriter : IDemPrivilegeElevationXmlWriter
    {
        /// <summary>
        /// Attribute name used on multi-valued child elements for the selector subtype (default is path).
        /// </summary>
        private const string SubTypeAttributeName = "subType";
        /// <summary>
        /// Attribute name for the Elevate element that carries pipe-separated selector values by type.
        /// </summary>
        private const string ElevateAttributeName = "elevate";
        /// <summary>
        /// Elevation type code for User Interface Access.
        /// </summary>
        private const string ElevationTypeUia = "uia";
        /// <summary>
        /// Elevation type code for Elevated Application.
        /// </summary>
        private const string ElevationTypeEa = "ea";

        /// <summary>
        /// Root folder where per-profile XMLs and Global Config reside.
        /// </summary>
        private readonly string rootPath;
        /// <summary>
        /// Absolute path to the shared Global Config.xml file.
        /// </summary>
        private readonly string globalConfigPath;
        /// <summary>
        /// Logger instance for diagnostic messages.
        /// </summary>
        private readonly ILogger<DemPrivilegeElevationXmlWriter> logger;
        /// <summary>
        /// Constructs a new instance of DemPrivilegeElevationXmlWriter.
        /// </summary>
        /// <param name="logger">The logger to use for diagnostic messages.</param>
        public DemPrivilegeElevationXmlWriter(ILogger<DemPrivilegeElevationXmlWriter> logger)
        {
            this.logger = logger;
            string commonDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            rootPath = Path.Combine(commonDataPath, "LanvaRen", "EnvMgmt", "FlexRepository", "PrivilegeElevation");
            globalConfigPath = Path.Combine(rootPath, "Global", "Config.xml");
        }

        /// <summary>
        /// Constructs a new instance of DemPrivilegeElevationXmlWriter with a custom root path.
        /// </summary>
        /// <param name="logger">The logger to use for diagnostic messages.</param>
        /// <param name="rootPath">Custom root path for XML files.</param>
        public DemPrivilegeElevationXmlWriter(ILogger<DemPrivilegeElevationXmlWriter> logger, string rootPath)
        {
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
            this.rootPath = rootPath ?? throw new ArgumentNullException(nameof(rootPath));
            this.globalConfigPath = Path.Combine(this.rootPath, "Global", "Config.xml");
        }
        /// <summary>
        /// Creates or overwrites the per-profile XML and updates Global Config with elevation settings.
        /// </summary>
        /// <param name="profile">The DEM privilege elevation profile entity containing configuration data.</param>
        /// <returns>True if the XML was written successfully, otherwise false.</returns>
        /// <exception cref="ArgumentNullException">Thrown when profile is null.</exception>
        public bool WriteConfiguration(DemPrivilegeElevationProfileEntity profile)
        {
            if (profile == null)
            {
                throw new ArgumentNullException(nameof(profile));
            }

            try
            {
                // Ensure folder exists
                Directory.CreateDirectory(rootPath);

                // Always update global config based on the selected elevation type
                UpdateGlobalConfig(profile);

                // If Elevation Type is Default, skip per-profile XML generation
                if (profile.ProfileElevationType == DemPrivilegeElevationType.Default)
                {
                    logger.LogInformation("Privilege Elevation profile type is Default; skipping per-profile XML generation.");
                    return true;
                }

                string xml = RenderProfileXml(profile);

                // Resolve identity: prefer ProfileId, fallback to new Guid
                string identity = string.IsNullOrWhiteSpace(profile.ProfileId) ? Guid.NewGuid().ToString("N") : profile.ProfileId;
                string targetPath = ResolveProfileFilePath(identity);
                string tempPath = targetPath + ".tmp";

                // Write to temp then replace
                File.WriteAllText(tempPath, xml, Utf8WithBom);
                if (File.Exists(targetPath))
                {
                    File.Delete(targetPath);
                }
                File.Move(tempPath, targetPath);

                return true;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to write DEM configuration XMLs.");
                return false;
            }
        }

        /// <summary>
        /// Removes per-profile XML identified by the provided id. Missing files are ignored.
        /// </summary>
        /// <param name="profileId">The profile id whose XML should be removed.</param>
        /// <returns>True on success; otherwise false.</returns>
        public bool RemoveConfiguration(string profileId)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(profileId))
                {
                    logger.LogWarning("ProfileId is empty; skipping DEM per-profile remove configuration.");
                    return true;
                }

                if (Directory.Exists(rootPath))
                {
                    string targetPath = ResolveProfileFilePath(profileId);
                    if (File.Exists(targetPath))
                    {
                        File.Delete(targetPath);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to remove DEM configuration XMLs.");
                return false;
            }
        }

        /// <summary>
        /// Resolves the per-profile XML path for the given identity and ensures it lies within the root folder.
        /// </summary>
        /// <param name="identity">The profile identity used as file name.</param>
        /// <returns>The full path of the per-profile XML file.</returns>
        private string ResolveProfileFilePath(string identity)
        {
            string baseFull = Path.GetFullPath(string.IsNullOrEmpty(rootPath) ? "." : rootPath);
            if (!baseFull.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal))
            {
                baseFull += Path.DirectorySeparatorChar;
            }

            string fullPath = Path.GetFullPath(Path.Combine(baseFull, identity + ".xml"));
            if (!fullPath.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Profile id resolves outside the privilege elevation folder.", nameof(identity));
            }

            return fullPath;
        }

        /// <summary>
        /// Writes or updates the Global Config.xml that contains global switches for messaging and UIA child tree processing.
        /// The file is keyed by type="privilegeElevation" and is overwritten from this source of truth.
        /// </summary>
        /// <param name="profile">The DEM privilege elevation profile entity containing global configuration settings.</param>
        private void UpdateGlobalConfig(DemPrivilegeElevationProfileEntity profile)
        {
            // Ensure the Global folder exists
            string directoryPath = Path.GetDirectoryName(globalConfigPath);
            if (!string.IsNullOrWhiteSpace(directoryPath) && !Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }

            // Load or create document
            XDocument doc;
            if (File.Exists(globalConfigPath))
            {
                doc = XDocument.Load(globalConfigPath);
            }
            else
            {
                doc = new XDocument(new XDeclaration("1.0", "utf-8", null), new XElement("userEnvironmentSettings"));
            }

            XElement root = doc.Root;
            if (root == null)
            {
                root = new XElement("userEnvironmentSettings");
                doc.Add(root);
            }

            // Replace existing privilegeElevation setting node if present
            XElement existing = root.Element("setting");
            if (existing == null || !string.Equals((string)existing.Attribute("type"), "privilegeElevation", StringComparison.OrdinalIgnoreCase))
            {
                // Always overwrite for freshness
                existing = new XElement("setting", new XAttribute("type", "privilegeElevation"));
                root.RemoveNodes();
                root.Add(existing);
            }

            // Messaging settings (only applicable to the Default elevation type)
            if (profile.ProfileElevationType == DemPrivilegeElevationType.Default)
            {
                if (profile.ShowMessageToUser)
                {
                    existing.SetAttributeValue("askToElevate", "1");
                    
                    if (!string.IsNullOrEmpty(profile.MessageTitle))
                    {
                        existing.SetAttributeValue("messageTitle", profile.MessageTitle);
                    }
                    else
                    {
                        existing.SetAttributeValue("messageTitle", null);
                    }
                    
                    if (!string.IsNullOrEmpty(profile.MessageDescription))
                    {
                        existing.SetAttributeValue("messageText", profile.MessageDescription);
                    }
                    else
                    {
                        existing.SetAttributeValue("messageText", null);
                    }
                }
                else
                {
                    // Remove messaging attributes when ShowMessageToUser is false
                    existing.SetAttributeValue("askToElevate", null);
                    existing.SetAttributeValue("messageTitle", null);
                    existing.SetAttributeValue("messageText", null);
                }
            }

            // UIA child processes switch
            if (profile.ProfileElevationType == DemPrivilegeElevationType.UserInterfaceAccess)
            {
                if (profile.AppPolicies?.Exists(p => p.ElevateChildProcess) == true)
                {
                    existing.SetAttributeValue("elevateUiaChildProcesses", "1");
                }
                else
                {
                    existing.SetAttributeValue("elevateUiaChildProcesses", null);
                }
            }

            // Save file
            File.WriteAllText(globalConfigPath, doc.ToString(SaveOptions.DisableFormatting), Utf8WithBom);
        }

        /// <summary>
        /// Generates the per-profile XML string for the given profile.
        /// Returns a minimal, valid document when there are no app policies.
        /// </summary>
        /// <param name="profile">Producer profile entity.</param>
        /// <returns>The XML as text.</returns>
        private static string RenderProfileXml(DemPrivilegeElevationProfileEntity profile)
        {
            var root = new XElement("userEnvironmentSettings");

            // Guard: if no policies, return minimal document
            if (profile.AppPolicies == null || profile.AppPolicies.Count == 0)
            {
                var doc = new XDocument(root);
                return doc.ToString(SaveOptions.DisableFormatting);
            }

            // Group by subtype to emit one setting per PE type
            var grouped = profile.AppPolicies
                .GroupBy(p => p.PEType)
                .ToDictionary(g => g.Key, g => g.ToList());

            foreach (var kvp in grouped)
            {
                var peType = kvp.Key;
                var items = kvp.Value;

                var setting = new XElement("setting", new XAttribute("type", "privilegeElevation"));
                
                // Set tree attribute if any item has ElevateChildProcess = true
                if (items.Any(i => i.ElevateChildProcess))
                {
                    setting.SetAttributeValue("tree", "1");
                }
                
                // elevationType attribute
                var elevationTypeValue = profile.ProfileElevationType == DemPrivilegeElevationType.UserInterfaceAccess ? ElevationTypeUia : ElevationTypeEa;
                setting.SetAttributeValue("elevationType", elevationTypeValue);

                // Build pipe-separated lists per type
                switch (peType)
                {
                    case DemPrivilegeElevationType.Path:
                    case DemPrivilegeElevationType.UserInterfaceAccess:
                        setting.SetAttributeValue(SubTypeAttributeName, "path");
                        setting.SetAttributeValue(ElevateAttributeName, string.Join("|", items.Where(i => !string.IsNullOrWhiteSpace(i.FilePath)).Select(i => i.FilePath)));
                        break;
                    case DemPrivilegeElevationType.Hash:
                        setting.SetAttributeValue(SubTypeAttributeName, "hash");
                        setting.SetAttributeValue(ElevateAttributeName, string.Join("|", items.Where(i => !string.IsNullOrWhiteSpace(i.Sha256Hash)).Select(i => i.Sha256Hash)));
                        break;
                    case DemPrivilegeElevationType.Publisher:
                        setting.SetAttributeValue(SubTypeAttributeName, "publisher");
                        setting.SetAttributeValue(ElevateAttributeName, string.Join("|", items.Where(i => !string.IsNullOrWhiteSpace(i.PublisherName)).Select(i => i.PublisherName)));
                        break;
                    case DemPrivilegeElevationType.Arguments:
                        setting.SetAttributeValue(SubTypeAttributeName, "patharguments");
                        setting.SetAttributeValue(ElevateAttributeName, string.Join("|", items.Select(EncodeArguments)));
                        break;
                }

                root.Add(setting);
            }

            // Local encoder to encapsulate pattern-string conversion rules
            string EncodeArguments(DemPrivilegeElevationPolicyItem p)
            {
                string inv = p.ArgumentsCaseSensitive ? "Y" : "N";
                string args = (p.Arguments ?? string.Empty).Replace("|", "[Flex#%PiPe%]");
                return p.ExecutableName + "*" + inv + args;
            }

            XDocument document = new XDocument(
                new XDeclaration("1.0", "utf-8", null),
                root);

            return document.ToString(SaveOptions.DisableFormatting);
        }
        /// <summary>
        /// UTF-8 encoding with BOM.
        /// </summary>
        private static readonly Encoding Utf8WithBom = new UTF8Encoding(true);
    }
}
