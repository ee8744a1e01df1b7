/*
 * Builds SyncML command strings for the Windows Unified Write Filter configuration service
 * provider from a profile's key/value settings, both to apply the profile and to undo it.
 * GenerateInstallPayload walks each matching settings group and compares it with the previous
 * profile version, so exclusion lists become Delete commands for dropped entries and Add commands
 * for new ones, while most other settings become Replace commands; each group ends with a
 * RestartSystem Exec. GenerateRemovePayload writes fixed reset values and deletes the exclusions
 * the profile lists, all inside one Atomic block. Both entry points must first store the command
 * prefix and reload the common-path tables, because every CmdID and every common exclusion key is
 * resolved through that per-instance state.
 */
using LanvaRen.UEM.SyncML.Generator.Interfaces;
using LanvaRen.UEM.SyncML.Generator.Profiles.Enum;
using LanvaRen.UEM.SyncML.Generator.Profiles.Interface;
using IPayloadGenerator = LanvaRen.UEM.SyncML.Generator.Profiles.Interface.IPayloadGenerator;
using LanvaRen.UEM.SyncML.Generator.Profiles.Model;
using LanvaRen.UEM.SyncML.Generator.Xsd;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.RegularExpressions;

namespace LanvaRen.UEM.SyncML.Generator.Profiles.PayloadGenerators
{
    public class UnifiedWriteFilterPayloadGenerator: IPayloadGenerator, IRemovePayloadGenerator
    {
        /// <summary>
        /// Source of the identifier text placed in every CmdID; read through
        /// GetTransactionIdentifier so the command prefix is applied consistently.
        /// </summary>
        private readonly ITransactionProvider transactionProvider;
        /// <summary>
        /// Lookup from a common registry exclusion key, as found in the K member of a
        /// common-exclusion entry, to a full registry path; refilled by LoadRegistryAndCommonPaths
        /// at the start of each Generate call.
        /// </summary>
        private readonly SortedDictionary<string, string> commonRegistryPaths = new SortedDictionary<string, string>();
        /// <summary>
        /// Lookup from a common file exclusion key to a path without a drive letter; refilled with
        /// the registry table and read only through GetFilePathByKey.
        /// </summary>
        private readonly SortedDictionary<string, string> commonFilePaths = new SortedDictionary<string, string>();
        /// <summary>
        /// Command prefix copied from the profile context at the start of each Generate call; every
        /// later CmdID depends on it, so it must be set before any command is built.
        /// </summary>
        private string commandPattern = string.Empty;

        /// <summary>
        /// When no provider is passed, a new default TransactionProvider is created, so
        /// transactionProvider is never null afterwards.
        /// </summary>
        public UnifiedWriteFilterPayloadGenerator(ITransactionProvider transactionProvider = null)
        {
            this.transactionProvider = transactionProvider ?? new Implementations.TransactionProvider();
        }

        public bool IsRemovePayloadCacheable => true;
        /// <summary>
        /// Produces the install payload; the prefix and lookup tables are set first because the
        /// builder methods below read them for every command they append.
        /// </summary>
        public string GenerateInstallPayload(ProfileContext profileContextData, DeviceContext deviceContext)
        {
            commandPattern = profileContextData.CommandPrefix;
            StringBuilder builder = new StringBuilder();
            // Only items whose PayloadType equals the UWF type are processed; an item with no
            // PayloadType key makes the dictionary indexer throw KeyNotFoundException.
            var allUWFSettings = profileContextData.ProfilePayloadSettings.ProfilePayload.Where(x => x["PayloadType"] == "com.lanvaren.winrt.unifiedwritefilter");
            LoadRegistryAndCommonPaths();
            // Null when there is no previous version or it holds no UWF item; only the first
            // previous UWF item is used, and it is compared against every current group.
            var previousSettings = profileContextData.PreviousVersionSettings?.ProfilePayload.FirstOrDefault(x => x["PayloadType"] == "com.lanvaren.winrt.unifiedwritefilter");
            foreach (var settings in allUWFSettings)
            {
                // An empty dictionary makes every previous-value lookup return a default pair with
                // a null Key, so every helper treats the current lists as brand new and emits only
                // Add commands.
                BuildXmlForFirewallSettings(builder, settings, previousSettings ?? new Dictionary<string, string>());
            }

            return ProfileBaseCommandProcessor.FormatPayload(builder.ToString());
        }

        /// <summary>
        /// Produces the undo payload from the first UWF item of the current profile; no previous
        /// version is consulted here.
        /// </summary>
        public string GenerateRemovePayload(ProfileContext profileContextData, DeviceContext deviceContext)
        {
            var builder = new StringBuilder();
            commandPattern = profileContextData.CommandPrefix;
            LoadRegistryAndCommonPaths();
            // First throws InvalidOperationException when the profile holds no UWF item, unlike
            // the install path, which just produces no commands.
            var payloadSettings = profileContextData.ProfilePayloadSettings.ProfilePayload.First(x => x["PayloadType"] == "com.lanvaren.winrt.unifiedwritefilter");
            var currentVolume = "C:";
            // As at install, an absent VolumeToProtect gives "C:". A present but non-numeric
            // value makes int.Parse throw.
            if (payloadSettings.ContainsKey("VolumeToProtect"))
            {
                switch (int.Parse(payloadSettings["VolumeToProtect"]))
                {
                    case 2: 
                        currentVolume = "D:";
                        break;
                    case 3: 
                        currentVolume = "E:";
                        break;
                    default: 
                        currentVolume = "C:";
                        break;
                }
            }

            // Reset and delete commands come first, then one RestartSystem Exec, so the restart is
            // the last command inside the Atomic block.
            AppendSyncMLForRemoveSettings(payloadSettings, builder, currentVolume);
            builder.Append($"<Exec><CmdID>{GetTransactionIdentifier()}</CmdID><Item><Target><LocURI>./Vendor/MSFT/UnifiedWriteFilter/RestartSystem</LocURI></Target></Item></Exec>");
            // The Atomic CmdID is requested only here, after every inner command has already taken
            // its identifier from the provider.
            return ProfileBaseCommandProcessor.FormatPayload(@"<Atomic><CmdID>" + GetTransactionIdentifier() + "</CmdID>" + builder + "</Atomic>");
        }

        /// <summary>
        /// Turns one settings group into SyncML: skips unset values, emits one command per
        /// recognised key in the order the dictionary enumerates them, hands list settings to the
        /// diff helpers, and finally appends a restart.
        /// </summary>
        private void BuildXmlForFirewallSettings(StringBuilder xml, Dictionary<string, string> payloadGroup, Dictionary<string, string> previousInstalledVersionSettings)
        {
            // FirstOrDefault on a dictionary yields a default pair (null Key and Value) when the
            // flag is missing; the common-list handlers then treat a null Value as neither "1" nor
            // "-1".
            var useCommonRegistryPaths = payloadGroup.FirstOrDefault(x => x.Key == "UseCommonRegistryExclusions");
            var useCommonFilePaths = payloadGroup.FirstOrDefault(x => x.Key == "UseCommonFilePathExclusions");
            // The volume is resolved once per group, so the volume commands and every file
            // exclusion URI in this group use the same drive letter.
            var currentVolume = GetCurrentVolume(payloadGroup);
            // The previous WriteFilter value decides whether OverlayType and MaximumOverlaySize
            // may be sent at all; see GetWriteFileTypes.
            var previousWriteEnableStatus = previousInstalledVersionSettings.FirstOrDefault(x => x.Key == "WriteFilter");
            foreach (var setting in payloadGroup)
            {
                // "-1" marks a setting as unset, so no command is emitted for it; the two flags
                // are never emitted on their own and only steer the common-list handlers through
                // the pairs found above.
                if (setting.Value == "-1" || setting.Key.Equals("UseCommonRegistryExclusions") || setting.Key.Equals("UseCommonFilePathExclusions"))
                {
                    continue;
                }

                // Keys that match no case are ignored without error.
                switch (setting.Key)
                {
                    case "PayloadType":
                        break;
                    case "OverlayWarningThreshold":
                        // int.Parse throws FormatException on a non-numeric value and normalises
                        // numeric ones, e.g. "0512" is written as 512; both thresholds target
                        // CurrentSession, unlike the NextSession settings below.
                        xml.Append($@"<{Actions.Replace}><CmdID>{GetTransactionIdentifier()}</CmdID><Item><Target><LocURI>./Vendor/MSFT/UnifiedWriteFilter/CurrentSession/{"WarningOverlayThreshold"}</LocURI></Target><Meta><Format xmlns=""syncml:metinf"">int</Format><Type>text/plain</Type></Meta><Data>{int.Parse(setting.Value)}</Data></Item></{Actions.Replace}>");
                        break;
                    case "OverlayCriticalThreshold":
                        xml.Append($@"<{Actions.Replace}><CmdID>{GetTransactionIdentifier()}</CmdID><Item><Target><LocURI>./Vendor/MSFT/UnifiedWriteFilter/CurrentSession/{"CriticalOverlayThreshold"}</LocURI></Target><Meta><Format xmlns=""syncml:metinf"">int</Format><Type>text/plain</Type></Meta><Data>{int.Parse(setting.Value)}</Data></Item></{Actions.Replace}>");
                        break;
                    case "WriteFilter":
                        // The bool is interpolated as its text, so "1" gives "True" and any other
                        // value, such as "0" or "2", gives "False".
                        xml.Append($@"<{Actions.Replace}><CmdID>{GetTransactionIdentifier()}</CmdID><Item><Target><LocURI>./Vendor/MSFT/UnifiedWriteFilter/NextSession/{"FilterEnabled"}</LocURI></Target><Meta><Format xmlns=""syncml:metinf"">bool</Format><Type>text/plain</Type></Meta><Data>{setting.Value == "1"}</Data></Item></{Actions.Replace}>");
                        break;
                    case "ServicingMode":
                        xml.Append($@"<{Actions.Replace}><CmdID>{GetTransactionIdentifier()}</CmdID><Item><Target><LocURI>./Vendor/MSFT/UnifiedWriteFilter/NextSession/{"ServicingEnabled"}</LocURI></Target><Meta><Format xmlns=""syncml:metinf"">bool</Format><Type>text/plain</Type></Meta><Data>{setting.Value == "1"}</Data></Item></{Actions.Replace}>");
                        break;
                    case "VolumeToProtect":
                        // Any configured (non "-1") value marks the volume as protected, while
                        // the value chooses the drive letter in GetCurrentVolume.
                        xml.Append($@"<{Actions.Replace}><CmdID>{GetTransactionIdentifier()}</CmdID><Item><Target><LocURI>./Vendor/MSFT/UnifiedWriteFilter/NextSession/{"Volume/" + currentVolume + "/Protected"}</LocURI></Target><Meta><Format xmlns=""syncml:metinf"">bool</Format><Type>text/plain</Type></Meta><Data>{true}</Data></Item></{Actions.Replace}>");
                        xml.Append($@"<{Actions.Replace}><CmdID>{GetTransactionIdentifier()}</CmdID><Item><Target><LocURI>./Vendor/MSFT/UnifiedWriteFilter/NextSession/{"Volume/" + currentVolume + "/BindByDriveLetter"}</LocURI></Target><Meta><Format xmlns=""syncml:metinf"">bool</Format><Type>text/plain</Type></Meta><Data>{true}</Data></Item></{Actions.Replace}>");
                        break;
                    case "WriteFilterType":
                        // Passes the previous WriteFilter pair so the overlay type is written only
                        // while the filter was not already enabled.
                        GetWriteFileTypes(xml, setting, previousWriteEnableStatus);
                        break;
                    case "OverlaySize":
                        GetOverlaySize(xml, setting, previousWriteEnableStatus);
                        break;
                    case "PersistTerminalServicesLicensing":
                        xml.Append($@"<{Actions.Replace}><CmdID>{GetTransactionIdentifier()}</CmdID><Item><Target><LocURI>./Vendor/MSFT/UnifiedWriteFilter/NextSession/{"PersistTSCAL"}</LocURI></Target><Meta><Format xmlns=""syncml:metinf"">bool</Format><Type>text/plain</Type></Meta><Data>{setting.Value == "1"}</Data></Item></{Actions.Replace}>");
                        break;
                    case "PersistDomainMembership":
                        xml.Append($@"<{Actions.Replace}><CmdID>{GetTransactionIdentifier()}</CmdID><Item><Target><LocURI>./Vendor/MSFT/UnifiedWriteFilter/NextSession/{"PersistDomainSecretKey"}</LocURI></Target><Meta><Format xmlns=""syncml:metinf"">bool</Format><Type>text/plain</Type></Meta><Data>{setting.Value == "1"}</Data></Item></{Actions.Replace}>");
                        break;
                    case "UseCommonRegistryExclusions":
                    case "UseCommonFilePathExclusions":
                        xml.Append($@"<{Actions.Replace}><CmdID>{GetTransactionIdentifier()}</CmdID><Item><Target><LocURI>./Vendor/MSFT/UnifiedWriteFilter/NextSession/{setting.Key}</LocURI></Target><Meta><Format xmlns=""syncml:metinf"">bool</Format><Type>text/plain</Type></Meta><Data>{setting.Value}</Data></Item></{Actions.Replace}>");
                        break;
                    case "RegistryExclusions":
                        // Diffs the current and previous plain registry lists by Path, rather than
                        // resending every entry.
                        GetRegistryExclusions(xml, setting, previousInstalledVersionSettings);
                        break;
                    case "FilePathExclusions":
                        // The group's volume is passed because file exclusion URIs are built under
                        // a specific volume node.
                        GetFilePathExclusions(xml, setting, previousInstalledVersionSettings, currentVolume);
                        break;
                    case "CommonRegistryExclusions":
                        // The matching Use flag pair decides whether common entries are added,
                        // removed, or left alone.
                        GetCommonRegistryExclusions(xml, setting, useCommonRegistryPaths, previousInstalledVersionSettings);
                        break;
                    case "CommonFilePathExclusions":
                        GetCommonFilePathExclusions(xml, setting, useCommonFilePaths, previousInstalledVersionSettings, currentVolume);
                        break;
                }
            }

            // Appended once per group after all its settings, so two UWF groups yield two
            // RestartSystem commands.
            xml.Append($"<Exec><CmdID>{GetTransactionIdentifier()}</CmdID><Item><Target><LocURI>./Vendor/MSFT/UnifiedWriteFilter/RestartSystem</LocURI></Target></Item></Exec>");
        }

        /// <summary>
        /// Maps the VolumeToProtect value to a drive letter: "2" gives D:, "3" gives E:, and
        /// anything else, including a missing key, a non-numeric value or "1", gives C:.
        /// </summary>
        private string GetCurrentVolume(Dictionary<string, string> payloadGroup)
        {
            var value = payloadGroup.FirstOrDefault(x => x.Key == "VolumeToProtect").Value;

            var currentVolume = "C:";
            // TryParse keeps a bad value from throwing here, whereas GenerateRemovePayload uses
            // int.Parse on the same key and throws.
            if (int.TryParse(value, out var result))
            {
                switch (result)
                {
                    case 2:
                        currentVolume = "D:";
                        break;
                    case 3:
                        currentVolume = "E:";
                        break;
                    default:
                        currentVolume = "C:";
                        break;
                }
            }

            // The drive letter is HTML-encoded before being placed inside the LocURI text.
            return HtmlEncoder.Default.Encode(currentVolume);
        }

        /// <summary>
        /// Writes OverlayType only when the previous version had no WriteFilter key or had it set
        /// to "0"; e.g. a previous "1" or "-1" suppresses the command.
        /// </summary>
        private void GetWriteFileTypes(StringBuilder xml, KeyValuePair<string, string> setting, KeyValuePair<string, string> previousWriteEnableStatus)
        {
            if (previousWriteEnableStatus.Key == null ||
                previousWriteEnableStatus.Value == 0.ToString())
            {
                // int.Parse throws on a non-numeric WriteFilterType value.
                xml.Append($@"<{Actions.Replace}><CmdID>{GetTransactionIdentifier()}</CmdID><Item><Target><LocURI>./Vendor/MSFT/UnifiedWriteFilter/NextSession/{"OverlayType"}</LocURI></Target><Meta><Format xmlns=""syncml:metinf"">int</Format><Type>text/plain</Type></Meta><Data>{int.Parse(setting.Value)}</Data></Item></{Actions.Replace}>");
            }
        }

        /// <summary>
        /// Same gate as GetWriteFileTypes, applied to MaximumOverlaySize; int.Parse throws on a
        /// non-numeric size.
        /// </summary>
        private void GetOverlaySize(StringBuilder xml, KeyValuePair<string, string> setting, KeyValuePair<string, string> previousWriteEnableStatus)
        {
            if (previousWriteEnableStatus.Key == null ||
                previousWriteEnableStatus.Value == 0.ToString())
            {
                xml.Append($@"<{Actions.Replace}><CmdID>{GetTransactionIdentifier()}</CmdID><Item><Target><LocURI>./Vendor/MSFT/UnifiedWriteFilter/NextSession/{"MaximumOverlaySize"}</LocURI></Target><Meta><Format xmlns=""syncml:metinf"">int</Format><Type>text/plain</Type></Meta><Data>{int.Parse(setting.Value)}</Data></Item></{Actions.Replace}>");
            }
        }

        /// <summary>
        /// Diffs the plain file exclusion list against the previous version by exact,
        /// case-sensitive Path: previous paths missing now are deleted, current paths missing
        /// before are added, and unchanged paths produce nothing.
        /// </summary>
        private void GetFilePathExclusions(StringBuilder xml, KeyValuePair<string, string> setting, Dictionary<string, string> previousInstalledVersionSettings, string currentVolume)
        {
            // A null setting value is read as an empty list, so it deletes all previous paths and
            // adds none.
            var deserializedFilePathValues = JsonConvert.DeserializeObject<List<RegistryPath>>(setting.Value ?? "[]");
            var previousFilePathsContainer = previousInstalledVersionSettings.FirstOrDefault(x => x.Key == "FilePathExclusions");
            // With no previous FilePathExclusions key there is nothing to delete, and the add loop
            // below sends every current path.
            if (previousFilePathsContainer.Key != null)
            {
                var deserializedPreviousFilePathValues = JsonConvert.DeserializeObject<List<RegistryPath>>(previousFilePathsContainer.Value ?? "[]");
                foreach (var previousFilePath in deserializedPreviousFilePathValues)
                {
                    if (deserializedFilePathValues.Exists(x => x.Path == previousFilePath.Path) == false)
                    {
                        var replacement = string.Empty;
                        var regexPattern = "^[a-zA-Z]:";
                        var regex = new Regex(regexPattern);
                        // Strips a leading drive letter so the path sits under the volume node,
                        // e.g. "D:\Data" becomes "\Data"; the drive named in the path is dropped
                        // and currentVolume is used instead.
                        var specifiedPathWithoutDrive = regex.Replace(previousFilePath.Path, replacement);
                        // EscapeDataString turns the remaining path into one URI segment, e.g.
                        // "\Data" becomes "%5CData", giving .../Volume/C:/Exclusions/%5CData when
                        // the volume is C:.
                        xml.Append(
                            $@"<{Actions.Delete}><CmdID>{GetTransactionIdentifier()}</CmdID><Item><Target><LocURI>./Vendor/MSFT/UnifiedWriteFilter/NextSession/Volume/{currentVolume}/Exclusions/{System.Uri.EscapeDataString(specifiedPathWithoutDrive)}</LocURI></Target></Item></{Actions.Delete}>");
                    }
                }
            }

            foreach (var filePath in deserializedFilePathValues)
            {
                // The previous list is deserialized again for each current path; a previous key
                // with a null value counts as an empty list, so every current path is added.
                if (previousFilePathsContainer.Key == null || JsonConvert.DeserializeObject<List<RegistryPath>>(previousFilePathsContainer.Value ?? "[]").FirstOrDefault(x => x.Path == filePath.Path) == null)
                {
                    var replacement = string.Empty;
                    var regexPattern = "^[a-zA-Z]:";
                    var regex = new Regex(regexPattern);
                    // Applies the same drive-stripping as the delete branch, so an added URI
                    // matches the one a later version would delete.
                    var specifiedPathWithoutDrive = regex.Replace(filePath.Path, replacement);
                    xml.Append($@"<{Actions.Add}><CmdID>{GetTransactionIdentifier()}</CmdID><Item><Target><LocURI>./Vendor/MSFT/UnifiedWriteFilter/NextSession/Volume/{currentVolume}/Exclusions/{System.Uri.EscapeDataString(specifiedPathWithoutDrive)}</LocURI></Target><Meta><Format xmlns=""syncml:metinf"">chr</Format><Type>text/plain</Type></Meta><Data>True</Data></Item></{Actions.Add}>");
                }
            }
        }

        /// <summary>
        /// Handles the common file exclusion list, whose entries are keys into commonFilePaths
        /// selected when V is 1; the Use flag decides the branch. E.g. previous [3:1, 5:1] with
        /// previous flag "1" and current [3:0, 5:1, 7:1] with flag "1" deletes key 3, leaves key 5
        /// alone and adds key 7.
        /// </summary>
        private void GetCommonFilePathExclusions(StringBuilder xml, KeyValuePair<string, string> setting, KeyValuePair<string, string> useCommonFilePaths, Dictionary<string, string> previousInstalledVersionSettings, string currentVolume)
        {
            var deserializedCommonFilePathValues = JsonConvert.DeserializeObject<List<WinUwfCommonExclusionModel>>(setting.Value ?? "[]");
            var previousCommonFilePathExclusionsContainer = previousInstalledVersionSettings.FirstOrDefault(x => x.Key == "CommonFilePathExclusions");
            // Flag on: first delete entries that were selected before and are now deselected, then
            // add newly needed ones.
            if (useCommonFilePaths.Value == 1.ToString())
            {
                var previousUseCommonFilePath = previousInstalledVersionSettings.FirstOrDefault(x => x.Key == "UseCommonFilePathExclusions");
                if (previousCommonFilePathExclusionsContainer.Key != null)
                {
                    // Passing 0 deletes previous entries with V 1 whose current V is 0.
                    GetPreviousCommonFilePathExclusions(xml, deserializedCommonFilePathValues, previousCommonFilePathExclusionsContainer, currentVolume, 0);
                }

                // Runs even with no previous list; in that case every currently selected entry is
                // added.
                GetCommonDeserializedCommonFilePathValues(xml, deserializedCommonFilePathValues, previousCommonFilePathExclusionsContainer, previousUseCommonFilePath, currentVolume);
            }
            else if (useCommonFilePaths.Value != "-1" 
                     && previousCommonFilePathExclusionsContainer.Key != null)
            {
                // Reached when the flag is any value but "1" or "-1", including a missing flag
                // (null Value); passing 1 deletes previous entries that had V 1 and still have V
                // 1.
                GetPreviousCommonFilePathExclusions(xml, deserializedCommonFilePathValues, previousCommonFilePathExclusionsContainer, currentVolume, 1);
            }
        }

        /// <summary>
        /// Emits Add commands for current entries with V 1 only; each entry is either checked
        /// against the previous list or, when none exists, added directly.
        /// </summary>
        private void GetCommonDeserializedCommonFilePathValues(StringBuilder xml, List<WinUwfCommonExclusionModel> deserializedCommonFilePathValues, KeyValuePair<string, string> previousCommonFilePathExclusionsContainer, KeyValuePair<string, string> previousUseCommonFilePath, string currentVolume)
        {
            foreach (var filePath in deserializedCommonFilePathValues)
            {
                if (filePath.V == 1)
                {
                    if (previousCommonFilePathExclusionsContainer.Key != null)
                    {
                        GetPreviousCommonFilePathExclusionEntry(xml, filePath, previousCommonFilePathExclusionsContainer, previousUseCommonFilePath, currentVolume);
                    }
                    else
                    {
                        // Common file paths carry no drive letter, so the regex leaves them
                        // unchanged and the volume comes only from currentVolume.
                        var replacement = string.Empty;
                        var regexPattern = "^[a-zA-Z]:";
                        var regex = new Regex(regexPattern);
                        // GetFilePathByKey throws KeyNotFoundException for a key outside "1" to
                        // "15".
                        var specifiedPathWithoutDrive = regex.Replace(GetFilePathByKey(filePath.K), replacement);
                        xml.Append($@"<{Actions.Add}><CmdID>{GetTransactionIdentifier()}</CmdID><Item><Target><LocURI>./Vendor/MSFT/UnifiedWriteFilter/NextSession/Volume/{currentVolume}/Exclusions/{System.Uri.EscapeDataString(specifiedPathWithoutDrive)}</LocURI></Target><Meta><Format xmlns=""syncml:metinf"">chr</Format><Type>text/plain</Type></Meta><Data>True</Data></Item></{Actions.Add}>");
                    }
                }
            }
        }

        /// <summary>
        /// Shared delete pass for the common file list; the caller picks which current V makes a
        /// previously selected entry removable.
        /// </summary>
        private void GetPreviousCommonFilePathExclusions(StringBuilder xml, List<WinUwfCommonExclusionModel> deserializedCommonFilePathValues, KeyValuePair<string, string> previousCommonFilePathExclusionsContainer, string currentVolume, int currentValueToCompare)
        {
            // A previous key with a null value is read as an empty list, so nothing is deleted.
            var deserializedPreviousFilePathValues = JsonConvert.DeserializeObject<List<WinUwfCommonExclusionModel>>(previousCommonFilePathExclusionsContainer.Value ?? "[]");
            foreach (var previousCommonFilePathExclusion in deserializedPreviousFilePathValues)
            {
                // Deletes each previous path that had V == 1 and whose current V equals
                // currentValueToCompare. First throws when a previous K is absent from the current
                // list, so both lists must carry the same K values.
                if (deserializedCommonFilePathValues.First(x => x.K == previousCommonFilePathExclusion.K).V == currentValueToCompare && previousCommonFilePathExclusion.V == 1)
                {
                    var replacement = string.Empty;
                    var regexPattern = "^[a-zA-Z]:";
                    var regex = new Regex(regexPattern);
                    var specifiedPathWithoutDrive = regex.Replace(GetFilePathByKey(previousCommonFilePathExclusion.K), replacement);
                    xml.Append(
                        $@"<{Actions.Delete}><CmdID>{GetTransactionIdentifier()}</CmdID><Item><Target><LocURI>./Vendor/MSFT/UnifiedWriteFilter/NextSession/Volume/{currentVolume}/Exclusions/{System.Uri.EscapeDataString(specifiedPathWithoutDrive)}</LocURI></Target></Item></{Actions.Delete}>");
                }
            }
        }

        /// <summary>
        /// Decides whether one currently selected common file entry must be added, by comparing it
        /// with the previous entry for the same key.
        /// </summary>
        private void GetPreviousCommonFilePathExclusionEntry(StringBuilder xml, WinUwfCommonExclusionModel filePath, KeyValuePair<string, string> previousCommonFilePathExclusionsContainer, KeyValuePair<string, string> previousUseCommonFilePath, string currentVolume)
        {
            // The previous list is deserialized again for each entry looked up.
            var previousCommonFilePath = JsonConvert.DeserializeObject<List<WinUwfCommonExclusionModel>>(previousCommonFilePathExclusionsContainer.Value ?? "[]")
                .FirstOrDefault(x => x.K == filePath.K);
            // No previous entry with this key means the path was never sent, so it is added.
            if (previousCommonFilePath == null)
            {
                var replacement = string.Empty;
                var regexPattern = "^[a-zA-Z]:";
                var regex = new Regex(regexPattern);
                var specifiedPathWithoutDrive = regex.Replace(GetFilePathByKey(filePath.K), replacement);
                xml.Append($@"<{Actions.Add}><CmdID>{GetTransactionIdentifier()}</CmdID><Item><Target><LocURI>./Vendor/MSFT/UnifiedWriteFilter/NextSession/Volume/{currentVolume}/Exclusions/{System.Uri.EscapeDataString(specifiedPathWithoutDrive)}</LocURI></Target><Meta><Format xmlns=""syncml:metinf"">chr</Format><Type>text/plain</Type></Meta><Data>True</Data></Item></{Actions.Add}>");
            }
            else if (previousCommonFilePath.V != filePath.V 
                     || (previousCommonFilePath.V == filePath.V && previousUseCommonFilePath.Value != 1.ToString()))
            {
                // Also adds when the previous V differed or the previous Use flag was not "1";
                // e.g. previous V 1 with previous flag "0" re-adds the path, while previous V 1
                // with flag "1" adds nothing.
                var replacement = string.Empty;
                var regexPattern = "^[a-zA-Z]:";
                var regex = new Regex(regexPattern);
                var specifiedPathWithoutDrive = regex.Replace(GetFilePathByKey(filePath.K), replacement);
                xml.Append($@"<{Actions.Add}><CmdID>{GetTransactionIdentifier()}</CmdID><Item><Target><LocURI>./Vendor/MSFT/UnifiedWriteFilter/NextSession/Volume/{currentVolume}/Exclusions/{System.Uri.EscapeDataString(specifiedPathWithoutDrive)}</LocURI></Target><Meta><Format xmlns=""syncml:metinf"">chr</Format><Type>text/plain</Type></Meta><Data>True</Data></Item></{Actions.Add}>");
            }
        }

        /// <summary>
        /// Same Path-based diff as GetFilePathExclusions, but registry paths go under
        /// RegistryExclusions with no volume and no drive-stripping.
        /// </summary>
        private void GetRegistryExclusions(StringBuilder xml, KeyValuePair<string, string> setting, Dictionary<string, string> previousInstalledVersionSettings)
        {
            var deserializedRegistryValues = JsonConvert.DeserializeObject<List<RegistryPath>>(setting.Value ?? "[]");
            var previousRegistryContainer = previousInstalledVersionSettings.FirstOrDefault(x => x.Key == "RegistryExclusions");
            if (previousRegistryContainer.Key != null)
            {
                var deserializedPreviousRegistryValues = JsonConvert.DeserializeObject<List<RegistryPath>>(previousRegistryContainer.Value ?? "[]");
                foreach (var registryPath in deserializedPreviousRegistryValues)
                {
                    if (deserializedRegistryValues.Exists(x => x.Path == registryPath.Path) == false)
                    {
                        // The full path becomes one escaped segment, e.g.
                        // HKEY_LOCAL_MACHINE\SOFTWARE\X becomes HKEY_LOCAL_MACHINE%5CSOFTWARE%5CX.
                        xml.Append($@"<{Actions.Delete}><CmdID>{GetTransactionIdentifier()}</CmdID><Item><Target><LocURI>./Vendor/MSFT/UnifiedWriteFilter/NextSession/RegistryExclusions/{System.Uri.EscapeDataString(registryPath.Path)}</LocURI></Target></Item></{Actions.Delete}>");
                    }
                }
            }

            foreach (var registryPath in deserializedRegistryValues)
            {
                // Only paths absent from the previous list are added, so resending an unchanged
                // list produces no registry commands.
                if (previousRegistryContainer.Key == null || JsonConvert.DeserializeObject<List<RegistryPath>>(previousRegistryContainer.Value ?? "[]")
                        .Exists(x => x.Path == registryPath.Path) == false)
                {
                    xml.Append($@"<{Actions.Add}><CmdID>{GetTransactionIdentifier()}</CmdID><Item><Target><LocURI>./Vendor/MSFT/UnifiedWriteFilter/NextSession/RegistryExclusions/{System.Uri.EscapeDataString(registryPath.Path)}</LocURI></Target><Meta><Format xmlns=""syncml:metinf"">chr</Format><Type>text/plain</Type></Meta><Data>True</Data></Item></{Actions.Add}>");
                }
            }
        }

        /// <summary>
        /// Registry counterpart of GetCommonFilePathExclusions; here the check for a previous list
        /// is done inside GetExcludedRegistryEntry instead of by the caller.
        /// </summary>
        private void GetCommonRegistryExclusions(StringBuilder xml, KeyValuePair<string, string> setting, KeyValuePair<string, string> useCommonRegistryPaths, Dictionary<string, string> previousInstalledVersionSettings)
        {
            var deserializedCommonRegistryValues = JsonConvert.DeserializeObject<List<WinUwfCommonExclusionModel>>(setting.Value ?? "[]");
            var previousCommonRegistryExclusionsContainer = previousInstalledVersionSettings.FirstOrDefault(x => x.Key == "CommonRegistryExclusions");
            // Flag on: delete entries deselected since the previous version (compare value 0),
            // then add the entries that need adding.
            if (useCommonRegistryPaths.Value == 1.ToString())
            {
                var previousUseRegistryExclusions = previousInstalledVersionSettings.FirstOrDefault(x => x.Key == "UseCommonRegistryExclusions");
                GetExcludedRegistryEntry(xml, deserializedCommonRegistryValues, previousCommonRegistryExclusionsContainer, 0);
                GetDeserializedCommonRegistryValues(xml, deserializedCommonRegistryValues, previousCommonRegistryExclusionsContainer, previousUseRegistryExclusions);
            }
            else if (useCommonRegistryPaths.Value != "-1")
            {
                // Any flag value but "1" or "-1", including a missing flag, deletes previously
                // selected entries that are still selected (compare value 1).
                GetExcludedRegistryEntry(xml, deserializedCommonRegistryValues, previousCommonRegistryExclusionsContainer, 1);
            }
        }

        /// <summary>
        /// Adds registry entries with V 1, either after comparing with the previous list or
        /// directly when no previous list exists.
        /// </summary>
        private void GetDeserializedCommonRegistryValues(StringBuilder xml, List<WinUwfCommonExclusionModel> deserializedCommonRegistryValues, KeyValuePair<string, string> previousCommonRegistryExclusionsContainer, KeyValuePair<string, string> previousUseRegistryExclusions)
        {
            foreach (var registryPath in deserializedCommonRegistryValues)
            {
                if (registryPath.V == 1)
                {
                    if (previousCommonRegistryExclusionsContainer.Key != null)
                    {
                        GetExcludedRegistryEntryWithNodeComparision(xml, registryPath, previousCommonRegistryExclusionsContainer, previousUseRegistryExclusions);
                    }
                    else
                    {
                        // GetRegistryPathByKey throws KeyNotFoundException for a key outside "1"
                        // to "14".
                        xml.Append($@"<{Actions.Add}><CmdID>{GetTransactionIdentifier()}</CmdID><Item><Target><LocURI>./Vendor/MSFT/UnifiedWriteFilter/NextSession/RegistryExclusions/{System.Uri.EscapeDataString(GetRegistryPathByKey(registryPath.K))}</LocURI></Target><Meta><Format xmlns=""syncml:metinf"">chr</Format><Type>text/plain</Type></Meta><Data>True</Data></Item></{Actions.Add}>");
                    }
                }
            }
        }

        /// <summary>
        /// Deletes previous registry entries with V 1 whose current V equals currentValueToCompare;
        /// does nothing when the previous version had no CommonRegistryExclusions key.
        /// </summary>
        private void GetExcludedRegistryEntry(StringBuilder xml, List<WinUwfCommonExclusionModel> deserializedCommonRegistryValues, KeyValuePair<string, string> previousCommonRegistryExclusionsContainer, int currentValueToCompare)
        {
            if (previousCommonRegistryExclusionsContainer.Key != null)
            {
                var deserializedPreviousRegistryValues = JsonConvert.DeserializeObject<List<WinUwfCommonExclusionModel>>(previousCommonRegistryExclusionsContainer.Value ?? "[]");
                foreach (var previousCommonRegistry in deserializedPreviousRegistryValues)
                {
                    // First throws when a previous K is missing from the current list, so both
                    // lists must carry the same K values.
                    if (deserializedCommonRegistryValues.First(x => x.K == previousCommonRegistry.K).V == currentValueToCompare && previousCommonRegistry.V == 1)
                    {
                        xml.Append(
                            $@"<{Actions.Delete}><CmdID>{GetTransactionIdentifier()}</CmdID><Item><Target><LocURI>./Vendor/MSFT/UnifiedWriteFilter/NextSession/RegistryExclusions/{System.Uri.EscapeDataString(GetRegistryPathByKey(previousCommonRegistry.K))}</LocURI></Target></Item></{Actions.Delete}>");
                    }
                }
            }
        }

        /// <summary>
        /// Same decision as GetPreviousCommonFilePathExclusionEntry: add when the key is new, when
        /// its V changed, or when the previous Use flag was not "1".
        /// </summary>
        private void GetExcludedRegistryEntryWithNodeComparision(StringBuilder xml, WinUwfCommonExclusionModel registryPath, KeyValuePair<string, string> previousCommonRegistryExclusionsContainer, KeyValuePair<string, string> previousUseRegistryExclusions)
        {
            var previousCommonRegistry = JsonConvert.DeserializeObject<List<WinUwfCommonExclusionModel>>(previousCommonRegistryExclusionsContainer.Value ?? "[]")
                .FirstOrDefault(x => x.K == registryPath.K);
            if (previousCommonRegistry == null)
            {
                xml.Append($@"<{Actions.Add}><CmdID>{GetTransactionIdentifier()}</CmdID><Item><Target><LocURI>./Vendor/MSFT/UnifiedWriteFilter/NextSession/RegistryExclusions/{System.Uri.EscapeDataString(GetRegistryPathByKey(registryPath.K))}</LocURI></Target><Meta><Format xmlns=""syncml:metinf"">chr</Format><Type>text/plain</Type></Meta><Data>True</Data></Item></{Actions.Add}>");
            }
            else if (previousCommonRegistry.V != registryPath.V
                     || (previousCommonRegistry.V == registryPath.V && previousUseRegistryExclusions.Value != 1.ToString()))
            {
                xml.Append($@"<{Actions.Add}><CmdID>{GetTransactionIdentifier()}</CmdID><Item><Target><LocURI>./Vendor/MSFT/UnifiedWriteFilter/NextSession/RegistryExclusions/{System.Uri.EscapeDataString(GetRegistryPathByKey(registryPath.K))}</LocURI></Target><Meta><Format xmlns=""syncml:metinf"">chr</Format><Type>text/plain</Type></Meta><Data>True</Data></Item></{Actions.Add}>");
            }
        }

        /// <summary>
        /// Indexer lookup; throws KeyNotFoundException when the tables were not loaded or the key
        /// is unknown.
        /// </summary>
        private string GetRegistryPathByKey(string key)
        {
            return commonRegistryPaths[key];
        }

        /// <summary>
        /// Same lookup and failure rule as GetRegistryPathByKey, over the file path table.
        /// </summary>
        private string GetFilePathByKey(string key)
        {
            return commonFilePaths[key];
        }

        /// <summary>
        /// Clearing first lets the Generate methods call this on every run; a second round of Add
        /// calls on filled tables would throw ArgumentException for duplicate keys.
        /// </summary>
        private void LoadRegistryAndCommonPaths()
        {
            commonRegistryPaths.Clear();
            commonFilePaths.Clear();

            // Keys are decimal strings, matched exactly against the K values in the profile JSON.
            commonRegistryPaths.Add("1", @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows Defender");
            commonRegistryPaths.Add("2", @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Antimalware");
            commonRegistryPaths.Add("3", @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\WNT\UWFSvc");
            commonRegistryPaths.Add("4", @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\HomeGroup");
            commonRegistryPaths.Add("5", @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion\NetworkList");
            commonRegistryPaths.Add("6", @"HKEY_LOCAL_MACHINE\SYSTEM\WPA");
            commonRegistryPaths.Add("7", @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion\Time Zones");
            commonRegistryPaths.Add("8", @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Control\TimeZoneInformation");
            commonRegistryPaths.Add("9", @"HKEY_LOCAL_MACHINE\SOFTWARE\LanvaRenMDM");
            commonRegistryPaths.Add("10", @"HKEY_LOCAL_MACHINE\SOFTWARE\Policies\Microsoft\Windows\WiredL2\GP_Policy");
            commonRegistryPaths.Add("11", @"HKEY_LOCAL_MACHINE\SOFTWARE\Policies\Microsoft\Windows\Wireless\GPTWirelessPolicy");
            commonRegistryPaths.Add("12", @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\services\Wlansvc");
            commonRegistryPaths.Add("13", @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\services\WwanSvc");
            commonRegistryPaths.Add("14", @"HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\services\dot3svc");

            // File entries start at the root backslash without a drive, and the volume node is
            // added when the URI is built.
            commonFilePaths.Add("1", @"\Windows\System32\spp");
            commonFilePaths.Add("2", @"\Users\Admin\AppData\LocalLow");
            commonFilePaths.Add("3", @"\Program Files\Windows Defender");
            commonFilePaths.Add("4", @"\Windows\WindowsUpdate.log");
            commonFilePaths.Add("5", @"\Windows\Temp\MpCmdRun.log");
            commonFilePaths.Add("6", @"\ProgramData\Microsoft\Windows Defender");
            commonFilePaths.Add("7", @"\Program Files (x86)\Windows Defender");
            commonFilePaths.Add("8", @"\Program Files (x86)\LanvaRen");
            commonFilePaths.Add("9", @"\ProgramData\Lanvaren");
            commonFilePaths.Add("10", @"\ProgramData\LanvaRenMDM");
            commonFilePaths.Add("11", @"\Windows\wlansvc\Policies");
            commonFilePaths.Add("12", @"\ProgramData\Microsoft\wlansvc\Profiles\Interfaces");
            commonFilePaths.Add("13", @"\ProgramData\Microsoft\dot3svc\Profiles\Interfaces");
            commonFilePaths.Add("14", @"\Windows\dot2svc\Policies");
            commonFilePaths.Add("15", @"\Windows\System32\winevt\Logs");
        }

        /// <summary>
        /// Undo pass: for each configured setting, writes a fixed value or deletes the listed
        /// exclusions; settings marked "-1" and the two Use flags produce nothing here.
        /// </summary>
        private void AppendSyncMLForRemoveSettings(Dictionary<string, string> payloadSettings, StringBuilder payloadXml, string currentVolume)
        {
            foreach (var setting in payloadSettings)
            {
                // IsSettingValid returns true for the entries to skip, so the negation keeps
                // configured settings, e.g. WriteFilter "1" yields FilterEnabled False while
                // WriteFilter "-1" yields nothing.
                if (!IsSettingValid(setting.Key, setting.Value))
                {
                    switch (setting.Key)
                    {
                        case "OverlayWarningThreshold":
                            // Fixed values are written regardless of the profile's values: 512 and
                            // 1024 for the thresholds, False for the filter and servicing flags, 0
                            // for OverlayType, 1024 for MaximumOverlaySize, and True for the two
                            // persist flags.
                            payloadXml.Append($@"<{Actions.Replace}><CmdID>{GetTransactionIdentifier()}</CmdID><Item><Target><LocURI>./Vendor/MSFT/UnifiedWriteFilter/CurrentSession/{"WarningOverlayThreshold"}</LocURI></Target><Meta><Format xmlns=""syncml:metinf"">int</Format><Type>text/plain</Type></Meta><Data>{512}</Data></Item></{Actions.Replace}>");
                            break;
                        case "OverlayCriticalThreshold":
                            payloadXml.Append($@"<{Actions.Replace}><CmdID>{GetTransactionIdentifier()}</CmdID><Item><Target><LocURI>./Vendor/MSFT/UnifiedWriteFilter/CurrentSession/{"CriticalOverlayThreshold"}</LocURI></Target><Meta><Format xmlns=""syncml:metinf"">int</Format><Type>text/plain</Type></Meta><Data>{1024}</Data></Item></{Actions.Replace}>");
                            break;
                        case "WriteFilter":
                            payloadXml.Append($@"<{Actions.Replace}><CmdID>{GetTransactionIdentifier()}</CmdID><Item><Target><LocURI>./Vendor/MSFT/UnifiedWriteFilter/NextSession/{"FilterEnabled"}</LocURI></Target><Meta><Format xmlns=""syncml:metinf"">bool</Format><Type>text/plain</Type></Meta><Data>{false}</Data></Item></{Actions.Replace}>");
                            break;
                        case "ServicingMode":
                            payloadXml.Append($@"<{Actions.Replace}><CmdID>{GetTransactionIdentifier()}</CmdID><Item><Target><LocURI>./Vendor/MSFT/UnifiedWriteFilter/NextSession/{"ServicingEnabled"}</LocURI></Target><Meta><Format xmlns=""syncml:metinf"">bool</Format><Type>text/plain</Type></Meta><Data>{false}</Data></Item></{Actions.Replace}>");
                            break;
                        // Uses the volume resolved in GenerateRemovePayload, so protection is
                        // turned off on the same drive letter the install targeted.
                        case "VolumeToProtect":
                            payloadXml.Append($@"<{Actions.Replace}><CmdID>{GetTransactionIdentifier()}</CmdID><Item><Target><LocURI>./Vendor/MSFT/UnifiedWriteFilter/NextSession/{"Volume/" + currentVolume + "/Protected"}</LocURI></Target><Meta><Format xmlns=""syncml:metinf"">bool</Format><Type>text/plain</Type></Meta><Data>{false}</Data></Item></{Actions.Replace}>");
                            payloadXml.Append($@"<{Actions.Replace}><CmdID>{GetTransactionIdentifier()}</CmdID><Item><Target><LocURI>./Vendor/MSFT/UnifiedWriteFilter/NextSession/{"Volume/" + currentVolume + "/BindByDriveLetter"}</LocURI></Target><Meta><Format xmlns=""syncml:metinf"">bool</Format><Type>text/plain</Type></Meta><Data>{false}</Data></Item></{Actions.Replace}>");
                            break;
                        case "WriteFilterType":
                            payloadXml.Append($@"<{Actions.Replace}><CmdID>{GetTransactionIdentifier()}</CmdID><Item><Target><LocURI>./Vendor/MSFT/UnifiedWriteFilter/NextSession/{"OverlayType"}</LocURI></Target><Meta><Format xmlns=""syncml:metinf"">int</Format><Type>text/plain</Type></Meta><Data>{0}</Data></Item></{Actions.Replace}>");
                            break;
                        case "OverlaySize":
                            payloadXml.Append($@"<{Actions.Replace}><CmdID>{GetTransactionIdentifier()}</CmdID><Item><Target><LocURI>./Vendor/MSFT/UnifiedWriteFilter/NextSession/{"MaximumOverlaySize"}</LocURI></Target><Meta><Format xmlns=""syncml:metinf"">int</Format><Type>text/plain</Type></Meta><Data>{1024}</Data></Item></{Actions.Replace}>");
                            break;
                        case "PersistTerminalServicesLicensing":
                            payloadXml.Append($@"<{Actions.Replace}><CmdID>{GetTransactionIdentifier()}</CmdID><Item><Target><LocURI>./Vendor/MSFT/UnifiedWriteFilter/NextSession/{"PersistTSCAL"}</LocURI></Target><Meta><Format xmlns=""syncml:metinf"">bool</Format><Type>text/plain</Type></Meta><Data>{true}</Data></Item></{Actions.Replace}>");
                            break;
                        case "PersistDomainMembership":
                            payloadXml.Append($@"<{Actions.Replace}><CmdID>{GetTransactionIdentifier()}</CmdID><Item><Target><LocURI>./Vendor/MSFT/UnifiedWriteFilter/NextSession/{"PersistDomainSecretKey"}</LocURI></Target><Meta><Format xmlns=""syncml:metinf"">bool</Format><Type>text/plain</Type></Meta><Data>{true}</Data></Item></{Actions.Replace}>");
                            break;
                        case "UseCommonRegistryExclusions":
                        case "UseCommonFilePathExclusions":
                            payloadXml.Append($@"<{Actions.Delete}><CmdID>{GetTransactionIdentifier()}</CmdID><Item><Target><LocURI>./Vendor/MSFT/UnifiedWriteFilter/NextSession/{setting.Key}</LocURI></Target></Item></{Actions.Delete}>");
                            break;
                        case "RegistryExclusions":
                            // Deletes every listed path; the previous version is not consulted on
                            // removal.
                            RemoveDeserializedRegistryValues(payloadXml, setting.Value);
                            break;
                        case "FilePathExclusions":
                            RemoveDeserializedFilePathValues(payloadXml, setting.Value, currentVolume);
                            break;
                        case "CommonRegistryExclusions":
                            // The whole settings dictionary is passed because the Use flag is
                            // never handed to this switch and must be read directly.
                            RemoveCommonRegistryExclusions(payloadXml, payloadSettings, setting.Value);
                            break;
                        case "CommonFilePathExclusions":
                            RemoveCommonFilePathExclusions(payloadXml, payloadSettings, setting.Value, currentVolume);
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Emits one Delete for each plain registry path in the JSON list; a null value is read as
        /// an empty list.
        /// </summary>
        private void RemoveDeserializedRegistryValues(StringBuilder payloadXml, string value)
        {
            var deserializedRegistryValues = JsonConvert.DeserializeObject<List<RegistryPath>>(value ?? "[]");
            foreach (var registryPath in deserializedRegistryValues)
            {
                payloadXml.Append(
                    $@"<{Actions.Delete}><CmdID>{GetTransactionIdentifier()}</CmdID><Item><Target><LocURI>./Vendor/MSFT/UnifiedWriteFilter/NextSession/RegistryExclusions/{System.Uri.EscapeDataString(registryPath.Path)}</LocURI></Target><Meta><Format xmlns=""syncml:metinf"">chr</Format><Type>text/plain</Type></Meta><Data>True</Data></Item></{Actions.Delete}>");
            }
        }

        /// <summary>
        /// Deletes each plain file exclusion under the given volume, stripping the drive letter
        /// exactly as the install path does so the URIs match.
        /// </summary>
        private void RemoveDeserializedFilePathValues(StringBuilder payloadXml, string value, string currentVolume)
        {
            var deserializedFilePathValues = JsonConvert.DeserializeObject<List<RegistryPath>>(value ?? "[]");
            foreach (var filePath in deserializedFilePathValues)
            {
                var regexPattern = "^[a-zA-Z]:";
                var replacement = string.Empty;
                var regex = new Regex(regexPattern);
                var specifiedPathWithoutDrive = regex.Replace(filePath.Path, replacement);
                payloadXml.Append(
                    $@"<{Actions.Delete}><CmdID>{GetTransactionIdentifier()}</CmdID><Item><Target><LocURI>./Vendor/MSFT/UnifiedWriteFilter/NextSession/Volume/{currentVolume}/Exclusions/{System.Uri.EscapeDataString(specifiedPathWithoutDrive)}</LocURI></Target><Meta><Format xmlns=""syncml:metinf"">chr</Format><Type>text/plain</Type></Meta><Data>True</Data></Item></{Actions.Delete}>");
            }
        }

        /// <summary>
        /// Deletes every common registry entry with V 1, but only when this payload's own
        /// UseCommonRegistryExclusions is "1"; otherwise no delete is sent.
        /// </summary>
        private void RemoveCommonRegistryExclusions(StringBuilder payloadXml, Dictionary<string, string> payloadSettings, string value)
        {
            if (payloadSettings.ContainsKey("UseCommonRegistryExclusions") && payloadSettings["UseCommonRegistryExclusions"] == 1.ToString())
            {
                var deserializedCommonRegistryValues = JsonConvert.DeserializeObject<List<WinUwfCommonExclusionModel>>(value ?? "[]");
                foreach (var registryPath in deserializedCommonRegistryValues)
                {
                    if (registryPath.V == 1)
                    {
                        payloadXml.Append(
                            $@"<{Actions.Delete}><CmdID>{GetTransactionIdentifier()}</CmdID><Item><Target><LocURI>./Vendor/MSFT/UnifiedWriteFilter/NextSession/RegistryExclusions/{System.Uri.EscapeDataString(GetRegistryPathByKey(registryPath.K))}</LocURI></Target><Meta><Format xmlns=""syncml:metinf"">chr</Format><Type>text/plain</Type></Meta><Data>True</Data></Item></{Actions.Delete}>");
                    }
                }
            }
        }

        /// <summary>
        /// File counterpart of RemoveCommonRegistryExclusions, gated on UseCommonFilePathExclusions
        /// being "1" and building URIs under the given volume.
        /// </summary>
        private void RemoveCommonFilePathExclusions(StringBuilder payloadXml, Dictionary<string, string> payloadSettings, string value, string currentVolume)
        {
            if (payloadSettings.ContainsKey("UseCommonFilePathExclusions") && payloadSettings["UseCommonFilePathExclusions"] == 1.ToString())
            {
                var deserializedCommonFilePathValues = JsonConvert.DeserializeObject<List<WinUwfCommonExclusionModel>>(value ?? "[]");
                foreach (var filePath in deserializedCommonFilePathValues)
                {
                    if (filePath.V == 1)
                    {
                        var regexPattern = "^[a-zA-Z]:";
                        var replacement = string.Empty;
                        var regex = new Regex(regexPattern);
                        var specifiedPathWithoutDrive = regex.Replace(GetFilePathByKey(filePath.K), replacement);
                        payloadXml.Append(
                            $@"<{Actions.Delete}><CmdID>{GetTransactionIdentifier()}</CmdID><Item><Target><LocURI>./Vendor/MSFT/UnifiedWriteFilter/NextSession/Volume/{currentVolume}/Exclusions/{System.Uri.EscapeDataString(specifiedPathWithoutDrive)}</LocURI></Target><Meta><Format xmlns=""syncml:metinf"">chr</Format><Type>text/plain</Type></Meta><Data>True</Data></Item></{Actions.Delete}>");
                    }
                }
            }
        }

        /// <summary>
        /// True for unset ("-1") values and for the two Use flags; callers skip every entry for
        /// which this returns true.
        /// </summary>
        private bool IsSettingValid(string key, string value)
        {
            return value == "-1"
                   || key.Equals("UseCommonRegistryExclusions") || key.Equals("UseCommonFilePathExclusions");
        }

        /// <summary>
        /// Prefixes the provider's identifier when a prefix is set, e.g. prefix "P" and identifier
        /// "5" give "P.5"; a null or empty prefix gives just "5".
        /// </summary>
        private string GetTransactionIdentifier()
        {
            return !string.IsNullOrEmpty(commandPattern) ? $"{commandPattern}.{transactionProvider.GetTransactionIdentifier}" : transactionProvider.GetTransactionIdentifier;
        }
    }
}
