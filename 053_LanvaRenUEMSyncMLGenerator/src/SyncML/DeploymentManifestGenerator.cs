/*
 * Builds a deployment manifest object for a Windows application from its stored entity, its
 * payload properties and its deployment options. GetDeploymentManifest fills in the identity and
 * content ids, then calls CreateProperties, which turns each identification and install criterion
 * into a numbered query property and records its condition text in the detectCriteria or
 * requirements dictionary. The install, uninstall and detect methods run next, and
 * CreateRequirementParameters runs last; the detect and requirement steps each fold their
 * dictionary into one AND/OR expression through GenerateLogicalCondition and then clear it. That
 * order matters because the dictionaries and the property counter are instance state shared by
 * those calls. GetInstallMode and GetInstallContext use no instance state and map payload settings
 * to client values.
 */
using LanvaRen.UEM.SyncML.Generator.Enum;
using LanvaRen.UEM.SyncML.Generator.Implementations;
using LanvaRen.UEM.SyncML.Generator.Model;
using LanvaRen.UEM.SyncML.Generator.Util;
using LanvaRen.UEM.SyncML.Generator.Xsd;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using RegistryValueType = LanvaRen.UEM.SyncML.Generator.Enum.RegistryValueType;

namespace LanvaRen.UEM.SyncML.Generator.SyncML
{
    /// <summary>
    /// Keeps mutable state between calls. The property counter keeps rising across manifests, and
    /// the two condition dictionaries are filled and emptied within one GetDeploymentManifest call,
    /// so concurrent calls on one instance would mix their conditions.
    /// </summary>
    public class DeploymentManifestGenerator
    {
        /// <summary>
        /// Decides whether registry and version criteria may use the full set of comparison
        /// operators or only the smaller set of equal, greater and less.
        /// </summary>
        private readonly FeatureFlags featureFlags;

        /// <summary>
        /// Numbers the generated property ids as Property1, Property2 and so on. It is incremented
        /// before use and never reset, so ids stay distinct for the lifetime of the instance.
        /// </summary>
        private int propertyIndex;
        private const string DEPLOYTYPE = "EXEC";
        private const string CONDITIONTYPE = "CONDITION";
        private const string PRODUCTCODE = "PRODUCTCODE";
        private const string UPGRADECODE = "UPGRADECODE";
        private const string METHODUSEELEVATEDTOKEN = "UseElevatedToken";

        /// <summary>
        /// Maps a criterion's logical link to its keyword. GenerateLogicalCondition looks up only
        /// the And and Or entries and sends every value other than And to OR.
        /// </summary>
        private readonly Dictionary<LogicalCondition, string> criteriaOperator = new Dictionary<LogicalCondition, string> {
                                   { LogicalCondition.End, "OR" },
                                   { LogicalCondition.And, "AND" },
                                   { LogicalCondition.Or, "OR" }
                               }; 
        
        /// <summary>
        /// Holds the condition text of install-time criteria, keyed by expression, with the
        /// criterion's LogicalCondition as the value. ProcessCriteria fills it when whenToInstall
        /// is set, and CreateRequirementParameters empties it.
        /// </summary>
        private readonly Dictionary<string, int> requirements = new Dictionary<string, int>();
        
        /// <summary>
        /// Holds the condition text of identification criteria. ProcessCriteria fills it by
        /// default, and CreateDetectDeploymentParameters empties it.
        /// </summary>
        private readonly Dictionary<string, int> detectCriteria = new Dictionary<string, int>();

        public DeploymentManifestGenerator(FeatureFlags featureFlags)
        {
            this.featureFlags = featureFlags;
        }

        /// <summary>
        /// CreateProperties must run before the detect method and before
        /// CreateRequirementParameters, because it fills the dictionaries they read. The list
        /// initializer for the deploy methods keeps install, uninstall and detect in that order.
        /// </summary>
        public DeploymentManifest GetDeploymentManifest(WindowsApplication applicationEntity, PayloadExtendedProperties extendedProperties, MsiDeploymentOptions deploymentOptions, bool isDependencyApp)
        {
            // Picks the file for the requested architecture and falls back to the generic binary
            // when that file has no blob, so the content id below comes from whichever file is
            // actually present.
            WindowsAppFile currentFile = extendedProperties.AppArchitecture == "x64"
                                             ? applicationEntity.X64ArchitectureApplicationFile
                                             : applicationEntity.X86ArchitectureApplicationFile;
            if (EntityKey.IsNullOrEmpty(currentFile.BlobId))
                currentFile = applicationEntity.BinaryFile;

            var deploymentManifest = new DeploymentManifest();

            string msiProductCode;
            if (!isDependencyApp)
            {
                string temp = applicationEntity.BuildPackageVersion;
                // For a non-dependency MSI the stored version holds the product code with one
                // wrapping character on each side, so the first and last characters are cut, and
                // "{ABC}" becomes "ABC". A string shorter than two characters throws here.
                msiProductCode = applicationEntity.ApplicationFileType == FileType.WindowsPcMsi ?// get actual GUID from { GUID } 
                                 temp.Substring(1, temp.Length - 2) : temp;
            } 
            else
            {
                msiProductCode = applicationEntity.BuildPackageVersion;
            }
            string contentManifestId = currentFile.BlobGuid.ToString();
            // Normalizes the code before it is braced again below, so the identity id is built
            // from the code with its braces removed.
            msiProductCode = StringUtil.RemoveBraces(msiProductCode);
            
            string versionUuid = null;
            if (applicationEntity.DeploymentVersionUuid != null)
            {
                versionUuid = applicationEntity.DeploymentVersionUuid;
            }

            // Architecture depends only on whether an x64 file blob exists, not on the requested
            // AppArchitecture used above. Revision goes through Convert.ToByte, so a value outside
            // 0 to 255 throws instead of wrapping.
            deploymentManifest.Identity = new DeploymentManifestIdentity
            {
                Architecture = EntityKey.IsNullOrEmpty(applicationEntity.X64ArchitectureApplicationFile.BlobId) ? "x86" : "x64",
                Id = StringUtil.SurroundWithBraces(msiProductCode),
                Name = applicationEntity.Name,
                Revision = Convert.ToByte(applicationEntity.InternalVersion),
                Version = applicationEntity.PackageVersion,
                DeploymentVersionUuid = versionUuid
            };

            deploymentManifest.Properties = CreateProperties(applicationEntity, extendedProperties);

            deploymentManifest.ContentManifestIdentity = new ContentManifestIdentity
            {
                Id = StringUtil.SurroundWithBraces(contentManifestId)
            };

            var deploymentMethods = new List<DeploymentManifestMethod>
                {
                    CreateInstallDeploymentParameters(applicationEntity, deploymentOptions),
                    CreateUninstallDeploymentParameters(applicationEntity, deploymentOptions),
                    CreateDetectDeploymentParameters(applicationEntity)
                };
            deploymentManifest.Deploy = deploymentMethods.ToArray();
            // Dependencies are emitted only for top-level apps; for a dependency app the field
            // keeps its default. Each dependency uses its build version as both its id and its
            // manifest id, and is marked to install automatically and to fail the deployment if it
            // fails.
            if (!isDependencyApp)
            {
                var apphashDependency = new List<DeploymentManifestDependency>();
                foreach (var dependency in applicationEntity.AppDependencies)
                {
                    var depDeployId = dependency.BuildVersion;
                    var depStackableApp = new DeploymentManifestDependency
                    {
                        AutoInstall = true,
                        DeploymentManifestId = depDeployId,
                        Fatal = true,
                        Id = depDeployId
                    };
                    apphashDependency.Add(depStackableApp);
                }
                deploymentManifest.Dependencies = apphashDependency.ToArray();
            }
            
            // Reads the entity's own deployment options rather than the deploymentOptions
            // argument. It has to come after CreateProperties because it consumes the requirements
            // dictionary.
            deploymentManifest.Requirements = CreateRequirementParameters(applicationEntity.DeploymentOptions);

            return deploymentManifest;
        }

        /// <summary>
        /// Gets the install mode to be sent to push mode client for stack on stack application
        /// </summary>
        /// <param name="extendedProperties">The extended properties of the application</param>
        /// <returns>The install mode</returns>
        public int GetInstallMode(PayloadExtendedProperties extendedProperties)
        {
            // The flags are OR-ed into one bit set. For example, a corporate device with assume
            // management enabled and notifications hidden gets ALWAYS_AS_SYSTEM combined with
            // HIDE_BALLOON_TIP. Employee-owned devices never get the system flag.
            int installMode = (int)InstallMode.NONE;

            if (!extendedProperties.IsEmployeeOwned && extendedProperties.IsAssumeManagementEnabled)
            {
                installMode |= (int)InstallMode.ALWAYS_AS_SYSTEM;
            }
            if (extendedProperties.RequireDesiredStateManagement)
            {
                installMode |= (int)InstallMode.ALLOW_LOCAL_UPDATE_CACHING;
            }
            if (extendedProperties.HideNotifications)
            {
                installMode |= (int)InstallMode.HIDE_BALLOON_TIP;
            }

            return installMode;
        }

        /// <summary>
        /// Gets the install context to be sent to push mode client for stack on stack application
        /// </summary>
        /// <param name="installContext">The install context</param>
        /// <returns>The equivalent install context required by the push mode client</returns>
        public string GetInstallContext(int? installContext)
        {
            // A null scope compares unequal to Device, so null and every value other than Device
            // give the user context.
            return installContext == (int)InstallationScope.Device ?
                                     InstallContext.DEVICE : InstallContext.USER;
        }


        /// <summary>
        /// Builds the detect method from the entity's options. Defining criteria and unknown
        /// identification both produce a condition method, and a custom script produces an exec
        /// method. Any other identification value leaves Type, Condition and Key unset.
        /// </summary>
        private DeploymentManifestMethod CreateDetectDeploymentParameters(WindowsApplication applicationEntity)
        {
            MsiDeploymentOptions deploymentOptions = applicationEntity.DeploymentOptions;
            var deploymentMethodUninstall = new DeploymentManifestMethod
                {
                    Id = DeploymentManifestMethodID.detect
                };

            if (deploymentOptions.IdentifyApplicationBy == (int)IdentifyAppBy.DefiningCriteria ||
                deploymentOptions.IdentifyApplicationBy == (int)IdentifyAppBy.Unknown)
            {
                deploymentMethodUninstall.Type = CONDITIONTYPE;
                // Reads the expression that CreateProperties recorded for the identification
                // criteria.
                var detectCriteriaExpression = GenerateLogicalCondition(detectCriteria);

                if (!string.IsNullOrWhiteSpace(detectCriteriaExpression))
                    deploymentMethodUninstall.Condition = detectCriteriaExpression;
                else
                {
                    // With no criteria, an MSI falls back to the PRODUCTCODE property that
                    // CreateProperties adds for MSI files. Other file types get no condition.
                    if (applicationEntity.ApplicationFileType == FileType.WindowsPcMsi)
                        deploymentMethodUninstall.Condition = PRODUCTCODE;
                }
            }

            if (deploymentOptions.IdentifyApplicationBy == (int)IdentifyAppBy.UsingCustomScript)
            {
                var deploymentMethodUninstallKeys = new List<DeploymentManifestMethodKey>
                    {
                        new DeploymentManifestMethodKey(METHODUSEELEVATEDTOKEN, Convert.ToString(deploymentOptions.AdminPrivileges))
                    };
                deploymentMethodUninstall.Type = DEPLOYTYPE;

                deploymentMethodUninstallKeys.Add(new DeploymentManifestMethodKey
                    {
                        Name = "CommandLine",
                        Value = deploymentOptions.CommandScript
                    });
                // The exit-code keys are added only when the text form of the success code is not
                // blank.
                if (!string.IsNullOrWhiteSpace(deploymentOptions.SuccessExitCode.ToString()))
                {
                    deploymentMethodUninstallKeys.Add(new DeploymentManifestMethodKey
                        {Name = "CheckExitCode", Value = "true"});
                    deploymentMethodUninstallKeys.Add(new DeploymentManifestMethodKey
                        {
                            Name = "SuccessExitCodeList",
                            Value = deploymentOptions.SuccessExitCode.ToString()
                        });
                }
                deploymentMethodUninstall.Key = deploymentMethodUninstallKeys.ToArray();
            }

            // Cleared whichever branch ran, so criteria from this manifest cannot leak into the
            // next call on the same instance.
            detectCriteria.Clear();
            return deploymentMethodUninstall;
        }

        /// <summary>
        /// Builds the uninstall method. The restart and elevation keys come from the entity's
        /// options, while the retry, timeout and exit-code values come from the deploymentOptions
        /// argument.
        /// </summary>
        private DeploymentManifestMethod CreateUninstallDeploymentParameters(WindowsApplication applicationEntity, MsiDeploymentOptions deploymentOptions)
        {
            WindowsAppUninstallProcess uninstallProcess = applicationEntity.ApplicationUninstallProcess;
            var deploymentMethodUninstallKeys = new List<DeploymentManifestMethodKey>();
            deploymentMethodUninstallKeys.AddRange(GetUninstallManifestMethodKeys(applicationEntity.DeploymentOptions, deploymentOptions));

            // Overwrites the command stored on the entity's uninstall process, so the entity
            // itself changes. A dependency file uses its build version as the target and any other
            // app uses the binary's file name, giving for example MSIEXEC /x "setup.msi" /qn.
            if (applicationEntity.ApplicationFileType == FileType.WindowsPcMsi && !uninstallProcess.UseCustomScript)
            {
                uninstallProcess.UninstallCommand = "MSIEXEC /x \"" + (applicationEntity.IsDependencyFile ? applicationEntity.BuildPackageVersion : applicationEntity.BinaryFile.FileName) + "\" /qn";
            }

            deploymentMethodUninstallKeys.Add(new DeploymentManifestMethodKey("CommandLine", uninstallProcess.UninstallCommand));

            if (!string.IsNullOrWhiteSpace(deploymentOptions.InstallerSuccessExitCode))
            {
                deploymentMethodUninstallKeys.Add(new DeploymentManifestMethodKey("CheckExitCode", "true"));
                deploymentMethodUninstallKeys.Add(new DeploymentManifestMethodKey("SuccessExitCodeList", deploymentOptions.InstallerSuccessExitCode));
            }

            // CheckExitCode is added at most once, because the reboot branch adds it only when the
            // success branch did not.
            if (!string.IsNullOrWhiteSpace(deploymentOptions.InstallerRebootExitCode))
            {
                if (!deploymentMethodUninstallKeys.Exists(x => x.Name == "CheckExitCode"))
                {
                    deploymentMethodUninstallKeys.Add(new DeploymentManifestMethodKey("CheckExitCode", "true"));
                }
                deploymentMethodUninstallKeys.Add(new DeploymentManifestMethodKey("RebootExitCodeList", deploymentOptions.InstallerRebootExitCode));
            }
            return new DeploymentManifestMethod
                {
                    Type = DEPLOYTYPE,
                    Id = DeploymentManifestMethodID.uninstall,
                Key = deploymentMethodUninstallKeys.ToArray()
                };
        }

        /// <summary>
        /// Takes the command and exit codes entirely from the entity's options. The argument
        /// options supply only the retry and timeout values, through GetInstallManifestMethodKeys.
        /// </summary>
        private DeploymentManifestMethod CreateInstallDeploymentParameters(WindowsApplication applicationEntity, MsiDeploymentOptions deploymentOptions)
        {
            var deploymentMethodInstallKeys = new List<DeploymentManifestMethodKey>();
            MsiDeploymentOptions msiOptions = applicationEntity.DeploymentOptions;
            deploymentMethodInstallKeys.AddRange(GetInstallManifestMethodKeys(msiOptions, deploymentOptions));

            // This placeholder in the install command stands for the semicolon-separated list of
            // transform file names.
            var replacementString = "{transform files}";
            if (!string.IsNullOrEmpty(msiOptions.InstallCommand) && msiOptions.InstallCommand.Contains(replacementString))
            {
                string transformedInstallCommand;
                if (0 < applicationEntity.ApplicationTransforms.Count)//if there are no transforms, remove the TRANSFORMS parameter
                {
                    var transformFileNames = string.Empty;

                    // Entries with an empty second item are skipped, so transforms ("a.mst", "",
                    // "b.mst") give "a.mst;b.mst".
                    applicationEntity.ApplicationTransforms.ForEach(x =>
                    {
                        if (!string.IsNullOrEmpty(x.Item2))
                        {
                            if (!string.IsNullOrEmpty(transformFileNames))//more than one transform file: add a ";" between their file names
                                transformFileNames += ";" + x.Item2;
                            else
                                transformFileNames += x.Item2; //first transform file, don't add the ";"
                        }
                    });
                    if (!string.IsNullOrEmpty(transformFileNames))//if there are no file names (still), remove the TRANSFORMS parameter
                    {
                        // Regex.Replace reads the placeholder as a pattern whose braces match
                        // literally. A command "msiexec /i x.msi TRANSFORMS={transform files}"
                        // becomes "msiexec /i x.msi TRANSFORMS=a.mst;b.mst".
                        transformedInstallCommand = Regex.Replace(msiOptions.InstallCommand, replacementString, transformFileNames);
                    }
                    else
                    {
                        // The removal matches only this exact text, with its leading space and
                        // upper-case TRANSFORMS. A command spelled differently keeps the
                        // placeholder.
                        transformedInstallCommand = Regex.Replace(msiOptions.InstallCommand, @" TRANSFORMS={transform files}", string.Empty);
                    }
                }
                else
                {
                    // Same removal as above, used when the application has no transforms at all.
                    transformedInstallCommand = Regex.Replace(msiOptions.InstallCommand, @" TRANSFORMS={transform files}", string.Empty);
                }
                deploymentMethodInstallKeys.Add(new DeploymentManifestMethodKey("CommandLine", transformedInstallCommand));
            }
            else
            {
                deploymentMethodInstallKeys.Add(new DeploymentManifestMethodKey("CommandLine", msiOptions.InstallCommand));
            }

            if (!string.IsNullOrWhiteSpace(msiOptions.InstallerSuccessExitCode))
            {
                deploymentMethodInstallKeys.Add(new DeploymentManifestMethodKey("CheckExitCode", "true"));
                deploymentMethodInstallKeys.Add(new DeploymentManifestMethodKey("SuccessExitCodeList", msiOptions.InstallerSuccessExitCode));
            }

            if (!string.IsNullOrWhiteSpace(msiOptions.InstallerRebootExitCode))
            {
                if (!deploymentMethodInstallKeys.Exists(x => x.Name == "CheckExitCode"))
                {
                    deploymentMethodInstallKeys.Add(new DeploymentManifestMethodKey("CheckExitCode", "true"));
                }
                deploymentMethodInstallKeys.Add(new DeploymentManifestMethodKey("RebootExitCodeList", msiOptions.InstallerRebootExitCode));
            }

            // The options hash key is sent only when a hash is present.
            if (!string.IsNullOrWhiteSpace(msiOptions.DeploymentOptionsHash))
            {
                deploymentMethodInstallKeys.Add(new DeploymentManifestMethodKey("DeploymentOptionsHash", msiOptions.DeploymentOptionsHash));
            }

            return new DeploymentManifestMethod
                {
                    Type = DEPLOYTYPE,
                    Id = DeploymentManifestMethodID.install,
                    Key = deploymentMethodInstallKeys.ToArray()
                };

        }

        /// <summary>
        /// Lists the properties in a fixed order: the MSI product code (MSI files only), the
        /// upgrade code, identification criteria, install criteria, then free disk space. The
        /// detect condition refers to PRODUCTCODE by id, and the requirement lines refer to
        /// SystemDriveFreeDiskSpace by id.
        /// </summary>
        private DeploymentManifestProperty[] CreateProperties(WindowsApplication appEntity, PayloadExtendedProperties extendedProperties)
        {
            var properties = new List<DeploymentManifestProperty>();

            MsiDeploymentOptions msiOptions = appEntity.DeploymentOptions;

            if (appEntity.ApplicationFileType == FileType.WindowsPcMsi)
            {
                var productCodeProperty = new DeploymentManifestProperty();
                var productCodeQueryCriteria = new MSIQuery
                    {
                        ProductCode = appEntity.BuildPackageVersion
                    };

                productCodeProperty.Id = PRODUCTCODE;
                productCodeProperty.Item = productCodeQueryCriteria;
                properties.Add(productCodeProperty);
            }

            var upgradeCodeProperty = new DeploymentManifestProperty();
            var upgradeCodeQueryCriteria = new MSIQuery
                {
                    UpgradeCode = appEntity.UniqueApplicationIdentifier
                };

            upgradeCodeProperty.Id = UPGRADECODE;
            upgradeCodeProperty.Item = upgradeCodeQueryCriteria;
            properties.Add(upgradeCodeProperty);

            // Identification criteria become properties only for DefiningCriteria with additional
            // criteria enabled, even though the detect method also treats Unknown as
            // criteria-based. When they are skipped, detectCriteria stays empty.
            if (msiOptions.UseAdditionalCriteria && msiOptions.IdentifyApplicationBy == (int)IdentifyAppBy.DefiningCriteria)
            {
                properties.AddRange(ProcessCriteria(extendedProperties.ProcessorArchitecture, msiOptions.AppIdentificationCriteria));
            }

            // Install criteria are always processed with whenToInstall set, so their conditions
            // land in requirements.
            properties.AddRange(ProcessCriteria(extendedProperties.ProcessorArchitecture,
                                              msiOptions.Criteria, true));

            properties.Add(AddDiskSpaceProperty());

            return properties.ToArray();
        }

        /// <summary>
        /// Turns each criterion into a query property plus a condition string that refers to it,
        /// and records that string in requirements or detectCriteria. A null list yields nothing. A
        /// criterion whose type matches none of the branches still gets a property, with no item.
        /// </summary>
        private List<DeploymentManifestProperty> ProcessCriteria(int processorArchitecture, List<MsiDeploymentOptionsCriteria> definingCriteriaList, bool whenToInstall = false)
        {
            List<DeploymentManifestProperty> manifestProperties = new List<DeploymentManifestProperty>();

            if (definingCriteriaList == null)
            {
                return manifestProperties;
            }

            foreach (MsiDeploymentOptionsCriteria definingCriteria in definingCriteriaList)
            {
                var property = new DeploymentManifestProperty
                    {
                        Id = string.Format("Property{0}", ++propertyIndex)
                    }; // ++ propertyIndex to guarantee different names for evaluation(required) properties
                DeploymentManifestProperty generatedManifestProperty = property;

                if (definingCriteria.CriteriaType == CriteriaType.FileDoesNotExist || definingCriteria.CriteriaType == CriteriaType.FileExists)
                {
                    generatedManifestProperty.Item = GetDirectoryQueryCriteria(definingCriteria, processorArchitecture);
                }

                if (definingCriteria.CriteriaType == CriteriaType.AppDoesNotExist || definingCriteria.CriteriaType == CriteriaType.AppExists)
                {
                    generatedManifestProperty.Item = GetMsiQueryCriteria(definingCriteria);
                }

                if (definingCriteria.CriteriaType == CriteriaType.RegistryExists || definingCriteria.CriteriaType == CriteriaType.RegistryDoesNotExist)
                {
                    generatedManifestProperty.Item = GetRegistryQueryCriteria(definingCriteria, processorArchitecture);
                }


                manifestProperties.Add(generatedManifestProperty);

                // Starts as the bare property id. File and application criteria keep that form, so
                // a FileExists criterion yields just "Property4".
                var criteriaProperty = generatedManifestProperty.Id;

                // Registry criteria compare data only when a value name or a non-default type is
                // set and ConfigureRegistryData is on; otherwise the condition tests only the key.
                // SubKeyValue must be non-null on this path.
                if ((definingCriteria.CriteriaType == CriteriaType.RegistryDoesNotExist || definingCriteria.CriteriaType ==
                     CriteriaType.RegistryExists) &&
                    (definingCriteria.SubKeyType != (int)RegistryQueryType.Default || !string.IsNullOrEmpty(definingCriteria.SubKeyName)) && definingCriteria.ConfigureRegistryData)
                {
                    // START: handle custom data types 
                    if (definingCriteria.SubKeyValue.Contains("LIST"))
                    {
                        // this means that the value type is custom
                        // and is supported(only supported one) LIST
                        // Syntax:  (Publisher CONTAINS LIST(CustomSample, ISVTool))
                        criteriaProperty = "(" + criteriaProperty + " CONTAINS " + definingCriteria.SubKeyValue + ")";
                    }
                    else if (definingCriteria.SubKeyValue.Contains("\""))
                    {
                        //in this case, the value has to be outside the brackets, as part of a property
                        //e.g: (MsiBaseProduct < "3.1.409.2603")... " The quotes are in a property
                        var secondaryProperty = new DeploymentManifestProperty //this property will hold the string value (e.g. ""MsiBaseProductCheck"")
                        {
                            Id = generatedManifestProperty.Id + "Value",
                            Item = definingCriteria.SubKeyValue
                        };
                        // The raw value gets its own property, Property3Value for Property3, and
                        // the condition compares the two ids.
                        manifestProperties.Add(secondaryProperty);

                        criteriaProperty = GenerateRegistryCriteria(criteriaProperty, secondaryProperty.Id,definingCriteria.CriteriaOperator); //e.g: "(MsiBaseProduct > MsiBaseProductCheck)"
                    }
                    else
                    {
                        // Wraps the value in quotes, so a value of 1 compared to Property3 with
                        // EqualTo gives (Property3 = "1").
                        var valueToCheck = "\"" + definingCriteria.SubKeyValue + "\"";
                        // normal configuration one value to compare
                        criteriaProperty = GenerateRegistryCriteria(criteriaProperty, valueToCheck,definingCriteria.CriteriaOperator);
                    }
                }

                // Negative criteria wrap whatever was built, so (Property3 = "1") becomes (NOT
                // ((Property3 = "1"))) and Property4 becomes (NOT (Property4)).
                if (definingCriteria.CriteriaType == CriteriaType.RegistryDoesNotExist ||
                    definingCriteria.CriteriaType == CriteriaType.FileDoesNotExist ||
                    definingCriteria.CriteriaType == CriteriaType.AppDoesNotExist)
                {
                    // create NOT clause 
                    criteriaProperty = "(NOT (" + criteriaProperty + "))";
                }

                // Dictionary.Add throws on a repeated key. Every expression contains its own
                // property id, and the rising counter keeps those ids distinct.
                if (whenToInstall)
                {
                    requirements.Add(criteriaProperty, definingCriteria.LogicalCondition);
                }
                else
                {
                    detectCriteria.Add(criteriaProperty, definingCriteria.LogicalCondition);
                }
            }
            return manifestProperties;
        }

        /// <summary>
        /// With the feature flag off, every operator becomes equality. With it on, the operator
        /// byte selects the symbol and unknown values fall back to equality. The greater and less
        /// signs are written as the entity text &amp;gt; and &amp;lt;, so GreaterThan gives
        /// (Property2 &amp;gt; "5").
        /// </summary>
        private string GenerateRegistryCriteria(string criteriaProperty, string criteriaValue, byte logicalOperator)
        {
            if (featureFlags.ShouldAllowRegistryDetectionToUseComparisonOperators)
            {
                switch ((LogicalOperator)logicalOperator)
                {
                    case LogicalOperator.EqualTo:
                        return "(" + criteriaProperty + " = " + criteriaValue + ")";
                    case LogicalOperator.GreaterThan:
                        return "(" + criteriaProperty + " &gt; " + criteriaValue + ")";
                    case LogicalOperator.LessThan:
                        return "(" + criteriaProperty + " &lt; " + criteriaValue + ")";
                    case LogicalOperator.NotEqualTo:
                        return "(" + criteriaProperty + " != " + criteriaValue + ")";
                    case LogicalOperator.GreaterThanOrEqualTo:
                        return "(" + criteriaProperty + " &gt;= " + criteriaValue + ")";
                    case LogicalOperator.LessThanOrEqualTo:
                        return "(" + criteriaProperty + " &lt;= " + criteriaValue + ")";
                    default:
                        return "(" + criteriaProperty + " = " + criteriaValue + ")";
                }
            }
            else
            {
                return "(" + criteriaProperty + " = " + criteriaValue + ")";
            }
        }

        /// <summary>
        /// Builds the keys common to every install. The retry count, retry interval and timeout
        /// come from the argument options, and the restart and elevation keys come from msiOptions.
        /// The interval and timeout are multiplied by 60, so 5 becomes "300". A null stays null,
        /// which Convert.ToString turns into an empty string.
        /// </summary>
        private List<DeploymentManifestMethodKey> GetInstallManifestMethodKeys(MsiDeploymentOptions msiOptions, MsiDeploymentOptions deploymentOptions)
        {
            var deploymentMethodInstallKeys = new List<DeploymentManifestMethodKey>
                        {
                            new DeploymentManifestMethodKey("RetryCount", Convert.ToString(deploymentOptions.RetryCount)),
                            new DeploymentManifestMethodKey("RetryInterval", Convert.ToString(deploymentOptions.RetryInterval == null ? null : deploymentOptions.RetryInterval * 60)),
                            new DeploymentManifestMethodKey("ForceReboot", (msiOptions.InstallDeviceRestart == (int)MsiOptionsDeviceRestart.RestartDevice) ? "true" : "false"),
                            new DeploymentManifestMethodKey("PerformReboot", msiOptions.InstallDeviceRestart == (int)MsiOptionsDeviceRestart.RestartDevice ||
                                                                             msiOptions.InstallDeviceRestart ==
                                                                             (int)MsiOptionsDeviceRestart.RestartOnReturnCodeName
                                                                                ? "true"
                                                                                : "false"),
                            new DeploymentManifestMethodKey(METHODUSEELEVATEDTOKEN, Convert.ToString(msiOptions.AdminPrivileges)),
                            new DeploymentManifestMethodKey("MaxExecuteTimeout", Convert.ToString(deploymentOptions.InstallTimeout == null ? null : deploymentOptions.InstallTimeout *   60))
                        };

            return deploymentMethodInstallKeys;
        }

        /// <summary>
        /// Builds the same set of keys as the install version, but the restart flags read
        /// UninstallDeviceRestart. MaxExecuteTimeout still comes from InstallTimeout.
        /// </summary>
        private List<DeploymentManifestMethodKey> GetUninstallManifestMethodKeys(MsiDeploymentOptions msiOptions, MsiDeploymentOptions deploymentOptions)
        {
            var deploymentMethodInstallKeys = new List<DeploymentManifestMethodKey>
                        {
                            new DeploymentManifestMethodKey("RetryCount", Convert.ToString(deploymentOptions.RetryCount)),
                            new DeploymentManifestMethodKey("RetryInterval", Convert.ToString(deploymentOptions.RetryInterval == null ? null : deploymentOptions.RetryInterval * 60)),
                            new DeploymentManifestMethodKey("ForceReboot", (msiOptions.UninstallDeviceRestart == (int)MsiOptionsDeviceRestart.RestartDevice) ? "true" : "false"),
                            new DeploymentManifestMethodKey("PerformReboot", msiOptions.UninstallDeviceRestart == (int)MsiOptionsDeviceRestart.RestartDevice ||
                                                                             msiOptions.UninstallDeviceRestart ==
                                                                             (int)MsiOptionsDeviceRestart.RestartOnReturnCodeName
                                                                                ? "true"
                                                                                : "false"),
                            new DeploymentManifestMethodKey(METHODUSEELEVATEDTOKEN, Convert.ToString(msiOptions.AdminPrivileges)),
                            new DeploymentManifestMethodKey("MaxExecuteTimeout", Convert.ToString(deploymentOptions.InstallTimeout ==null ? null : deploymentOptions.InstallTimeout * 60))
                        };

            return deploymentMethodInstallKeys;
        }

        /// <summary>
        /// Defines the SystemDriveFreeDiskSpace property that the disk-space requirement line in
        /// CreateRequirementParameters compares against.
        /// </summary>
        private DeploymentManifestProperty AddDiskSpaceProperty()
        {
            var diskSpaceProperty = new DeploymentManifestProperty();
            var dirSpaceQueryCriteria = new GetDiskFreeSpaceEx
                {
                    VolumePropertyId = "SystemDrive"
                };

            diskSpaceProperty.Id = "SystemDriveFreeDiskSpace";
            diskSpaceProperty.Item = dirSpaceQueryCriteria;

            return diskSpaceProperty;
        }

        /// <summary>
        /// Splits KeyPath at its first backslash into a root key and a subkey, so
        /// HKEY_LOCAL_MACHINE\Software\App gives HKLM and Software\App. A path without a backslash
        /// throws, because IndexOf returns -1 and Substring rejects a negative length.
        /// </summary>
        private RegistryQuery GetRegistryQueryCriteria(MsiDeploymentOptionsCriteria definingCriteria, int processorArchitecture)
        {
            var stringIndex = definingCriteria.KeyPath.IndexOf(@"\", StringComparison.InvariantCultureIgnoreCase);
            var rootKey = definingCriteria.KeyPath.Substring(0, stringIndex).ToUpper();
            var abbreviatedRootKey = GetAbbreviatedRegistryRootKeyName(rootKey);
            var registrySubKey = definingCriteria.KeyPath.Substring(stringIndex + 1);

            RegistryQuery registryQuery;
            // Builds one of three shapes. A default type with no value name queries just the key.
            // A type defined in RegistryValueType adds the value name and the enum member's name
            // as the type. Any other type adds only the value name. Win64 is set for processor
            // architecture 9 or 12.
            if (definingCriteria.SubKeyType == (int)RegistryQueryType.Default
                && string.IsNullOrEmpty(definingCriteria.SubKeyName))
            {
                registryQuery = new RegistryQuery
                {
                    Key = abbreviatedRootKey,
                    SubKey = registrySubKey,
                    Win64 = (processorArchitecture == 9 || processorArchitecture == 12)
                };
            }
            // Enum.IsDefined is to check the subKey type, if it's a valid type, add value type.
            else if (System.Enum.IsDefined(typeof(RegistryValueType), definingCriteria.SubKeyType))
            {
                var keyValue = (RegistryValueType)definingCriteria.SubKeyType;
                registryQuery = new RegistryQuery
                {
                    Key = abbreviatedRootKey,
                    SubKey = registrySubKey,
                    ValueName = definingCriteria.SubKeyName,
                    ValueType = keyValue.ToString(),
                    Win64 = (processorArchitecture == 9 || processorArchitecture == 12)
                };
            }
            else
            {
                registryQuery = new RegistryQuery
                {
                    Key = abbreviatedRootKey,
                    SubKey = registrySubKey,
                    ValueName = definingCriteria.SubKeyName,
                    Win64 = (processorArchitecture == 9 || processorArchitecture == 12)
                };
            }
            return registryQuery;
        }

        /// <summary>
        /// Strips double and single quotes from the path and then splits it, so "C:\App\a.exe"
        /// gives directory C:\App and file a.exe, searched at depth 0. A minimum date is sent only
        /// when ModifiedOn differs from DateTime.MinValue, and Win64 is set only for architecture
        /// 9.
        /// </summary>
        private DirectoryQuery GetDirectoryQueryCriteria(MsiDeploymentOptionsCriteria definingCriteria, int processorArchitecture)
        {
            var path = definingCriteria.FilePath.Replace("\"", string.Empty).Replace("'", string.Empty);
            var fileQuery = new FileQuery
                {
                    Name = System.IO.Path.GetFileName(path),
                    MaxDateSpecified = false,
                    MinDateSpecified = definingCriteria.ModifiedOn != DateTime.MinValue,
                    MinDate = definingCriteria.ModifiedOn
                };

            string minVersion;
            string maxVersion;
            bool? checkEquals;
            UpdateQueryPropertyFields(definingCriteria, out minVersion, out maxVersion, out checkEquals);
            // Empty bounds are left unset, so only the side that the operator constrains reaches
            // the query.
            if (!string.IsNullOrEmpty(minVersion))
            {
                fileQuery.MinVersion = minVersion;
            }
            if (!string.IsNullOrEmpty(maxVersion))
            {
                fileQuery.MaxVersion = maxVersion;
            }
            // CheckEquals is written as "true" or "false", and is left out entirely when the
            // smaller operator set is in use.
            if (checkEquals.HasValue)
            {
                fileQuery.CheckEquals = checkEquals.ToString().ToLowerInvariant();
            }
            return new DirectoryQuery
                {
                    Depth = "0",
                    Path = System.IO.Path.GetDirectoryName(path),
                    Win64 = (processorArchitecture == 9),
                    Item = fileQuery
                };
        }

        /// <summary>
        /// Queries an installed MSI by the criterion's identifier wrapped in braces, with the same
        /// version bounds that file queries use.
        /// </summary>
        private MSIQuery GetMsiQueryCriteria(MsiDeploymentOptionsCriteria definingCriteria)
        {
            var msiQuery = new MSIQuery
                {
                    ProductCode = StringUtil.SurroundWithBraces(definingCriteria.Identifier)
                };

            string minVersion;
            string maxVersion;
            bool? checkEquals;
            UpdateQueryPropertyFields(definingCriteria, out minVersion, out maxVersion, out checkEquals);
            if (!string.IsNullOrEmpty(minVersion))
            {
                msiQuery.MinVersion = minVersion;
            }
            if (!string.IsNullOrEmpty(maxVersion))
            {
                msiQuery.MaxVersion = maxVersion;
            }
            if (checkEquals.HasValue)
            {
                msiQuery.CheckEquals = checkEquals.ToString().ToLowerInvariant();
            }
            return msiQuery;
        }

        /// <summary>
        /// The three hardware lines are always sent, and a null value gives "&gt;=" with nothing
        /// after it. For disk space, an MB value is used as it is, so 1500 gives 1500. A GB
        /// value is multiplied by 1024, so 2 gives 2048. RAM in GB is multiplied by 1024, so 4
        /// gives 4096.
        /// </summary>
        private string[] CreateRequirementParameters(MsiDeploymentOptions msiOptions)
        {
            // Starts from the raw value, which also stands when the unit is neither MB nor GB.
            int? diskSpace = msiOptions.DiskSpaceRequired;

            if (msiOptions.DiskSpaceUnit == (int)DiskSpaceUnit.MB)
            {
                diskSpace = msiOptions.DiskSpaceRequired;
            }
            else if (msiOptions.DiskSpaceUnit == (int)DiskSpaceUnit.GB)
            {
                diskSpace = msiOptions.DiskSpaceRequired * 1024;
            }

            // Any RAM unit other than GB uses the raw value, and a null RAM value stays null.
            var ramMemory = msiOptions.RamUnit == (int)DiskSpaceUnit.GB ? msiOptions.RamRequired * 1024 : msiOptions.RamRequired;

            var requirementParameters = new List<string>()
                {
                    string.Format("DevicePowerLevel >={0}", msiOptions.DevicePowerRequired),
                    string.Format("PhysicalMemory >={0}", ramMemory),
                    string.Format("SystemDriveFreeDiskSpace >={0}", diskSpace)
                };

            // The combined install criteria, when there are any, become a fourth requirement line
            // after the three hardware lines.
            var requirementsCriteria = GenerateLogicalCondition(requirements);

            if (!string.IsNullOrWhiteSpace(requirementsCriteria))
                requirementParameters.Add(requirementsCriteria);

            // Emptied so that the next manifest built by this instance starts without these
            // criteria.
            requirements.Clear();
            return requirementParameters.ToArray();
        }

        /// <summary>
        /// Joins the expressions in the dictionary's enumeration order, each linked to the rest by
        /// its own operator, with later terms nested to the right. For A (And), B (Or) and C, the
        /// loop writes "A AND ", then "(B OR ", then "C", and the closing loop adds one ")", giving
        /// A AND (B OR C). The last entry's operator is never used. One entry yields that entry
        /// alone, and an empty dictionary yields an empty string.
        /// </summary>
        private string GenerateLogicalCondition(Dictionary<string, int> conditions)
        {
            var condition = new StringBuilder(string.Empty);
            int numberOfConditions = conditions.Count;
            var noOfParenthesis = 0;
            var count = 1;

            foreach (var logicalCondition in conditions)
            {
                string logicalOp = logicalCondition.Value == (int)LogicalCondition.And
                    ? criteriaOperator[LogicalCondition.And]
                    : criteriaOperator[LogicalCondition.Or];


                if (count == numberOfConditions)
                {
                    condition.Append(logicalCondition.Key);
                    break;
                }
                // The first term stays unparenthesised, and each middle term opens a parenthesis
                // that is counted so it can be closed at the end.
                if (count == 1)
                {
                    condition.Append(logicalCondition.Key + " " + logicalOp + " ");
                }
                else
                {
                    condition.Append("(" + logicalCondition.Key + " " + logicalOp + " ");
                    noOfParenthesis++;
                }
                count++;
            }

            while (noOfParenthesis-- > 0)
            {
                condition.Append(")");
            }
            return condition.ToString();
        }

        /// <summary>
        /// Drops one trailing colon, then maps a full hive name to its short form. A name that does
        /// not parse as a RegistryRootKey member, or parses to a member not listed here, is
        /// returned unchanged. The caller upper-cases the text first, and an empty string throws on
        /// the last-character check.
        /// </summary>
        private string GetAbbreviatedRegistryRootKeyName(string rootKey)
        {
            if (':'.Equals(rootKey[rootKey.Length - 1]))
            {
                rootKey = rootKey.Substring(0, rootKey.Length - 1);
            }
            RegistryRootKey rootKeyName;
            if (System.Enum.TryParse(rootKey, out rootKeyName))
            {
                switch (rootKeyName)
                {
                    case RegistryRootKey.HKEY_CLASSES_ROOT:
                        rootKey = "HKCR";
                        break;
                    case RegistryRootKey.HKEY_CURRENT_CONFIG:
                        rootKey = "HKCC";
                        break;
                    case RegistryRootKey.HKEY_CURRENT_USER:
                        rootKey = "HKCU";
                        break;
                    case RegistryRootKey.HKEY_LOCAL_MACHINE:
                        rootKey = "HKLM";
                        break;
                    case RegistryRootKey.HKEY_USERS:
                        rootKey = "HKU";
                        break;
                }
            }
            return rootKey;
        }
               
        private void UpdateQueryPropertyFields(MsiDeploymentOptionsCriteria definingCriteria, out string minVersion, out string maxVersion, out bool? checkEquals)
        {
            minVersion = string.Empty;
            maxVersion = string.Empty;
            checkEquals = null;
            LogicalOperator logicalOperator = (LogicalOperator)definingCriteria.CriteriaOperator;

            if (featureFlags.ShouldAllowRegistryDetectionToUseComparisonOperators)
            {
                if (logicalOperator == LogicalOperator.EqualTo ||
                    logicalOperator == LogicalOperator.NotEqualTo)
                {
                    minVersion = string.Format("{0}.{1}.{2}.{3}", definingCriteria.MajorVersion, definingCriteria.MinorVersion, definingCriteria.BuildNumber, definingCriteria.RevisionNumber);
                    maxVersion = string.Format("{0}.{1}.{2}.{3}", definingCriteria.MajorVersion, definingCriteria.MinorVersion, definingCriteria.BuildNumber, definingCriteria.RevisionNumber);
                }
                else if (logicalOperator == LogicalOperator.GreaterThan ||
                    logicalOperator == LogicalOperator.GreaterThanOrEqualTo)
                {
                    minVersion = string.Format("{0}.{1}.{2}.{3}", definingCriteria.MajorVersion, definingCriteria.MinorVersion, definingCriteria.BuildNumber, definingCriteria.RevisionNumber);
                }
                else if (logicalOperator == LogicalOperator.LessThan ||
                    logicalOperator == LogicalOperator.LessThanOrEqualTo)
                {
                    maxVersion = string.Format("{0}.{1}.{2}.{3}", definingCriteria.MajorVersion, definingCriteria.MinorVersion, definingCriteria.BuildNumber, definingCriteria.RevisionNumber);
                }
                switch (logicalOperator)
                {
                    case LogicalOperator.EqualTo:
                    case LogicalOperator.GreaterThanOrEqualTo:
                    case LogicalOperator.LessThanOrEqualTo:
                        checkEquals = true;
                        break;
                    default:
                        checkEquals = false;
                        break;
                }
            }
            else
            {
                if (logicalOperator == LogicalOperator.EqualTo)
                {
                    minVersion = string.Format("{0}.{1}.{2}.{3}", definingCriteria.MajorVersion, definingCriteria.MinorVersion, definingCriteria.BuildNumber, definingCriteria.RevisionNumber);
                    maxVersion = string.Format("{0}.{1}.{2}.{3}", definingCriteria.MajorVersion, definingCriteria.MinorVersion, definingCriteria.BuildNumber, definingCriteria.RevisionNumber);
                }
                else if (logicalOperator == LogicalOperator.GreaterThan)
                {
                    minVersion = string.Format("{0}.{1}.{2}.{3}", definingCriteria.MajorVersion, definingCriteria.MinorVersion, definingCriteria.BuildNumber, definingCriteria.RevisionNumber);
                }
                else if (logicalOperator == LogicalOperator.LessThan)
                {
                    maxVersion = string.Format("{0}.{1}.{2}.{3}", definingCriteria.MajorVersion, definingCriteria.MinorVersion, definingCriteria.BuildNumber, definingCriteria.RevisionNumber);
                }
            }
        }
    }
}
