/*
 * Builds the fixed action metadata payload for WIN_RT devices: which resource actions they support
 * and which properties identify a resource for those actions. Each call constructs a new object
 * inline and returns it, with no shared state.
 */
namespace EvviNo.Hub.Win32Agent.DSM
{
    using System.Collections.Generic;
    using global::LanvaRen.UEM.DesiredStateManagement.Entity.ActionMetadata;

    public static class ActionDefinitionConfiguration
    {
        /// <summary>
        /// Returns one device-type entry for WIN_RT with two definitions. Profile actions are keyed
        /// by version and require a resource UUID. App actions are keyed by package identifier plus
        /// an optional version and do not require a resource UUID.
        /// </summary>
        public static ActionDefinition RegisterActionDefinitionsForWinRT()
        {
            // Creating WinRT Action dependencies payload

            var actionMetaData = new ActionDefinition()
            {
                Actions = new List<DeviceTypeAction>()
                {
                    new DeviceTypeAction()
                    {
                        // A HashSet ignores a repeated device type, so listing one twice leaves
                        // the set unchanged.
                        DeviceTypes = new HashSet<string>()
                            {
                                "WIN_RT",
                            },
                        Definitions = new List<ActionDefinitionMetadata>()
                        {
                            new ActionDefinitionMetadata()
                            {
                                // Install and remove share one definition, so both actions are
                                // identified by the same keys and the same resource UUID rule.
                                ActionNames = new HashSet<string>()
                                    {
                                        "INSTALL_PROFILES",
                                        "REMOVE_PROFILES",
                                    },
                                UniqueIdentifiers = new List<MetaDataInformation>()
                                    {
                                        new MetaDataInformation()
                                        {
                                            // IsRequired is not set here, so this key takes
                                            // whatever default MetaDataInformation gives it,
                                            // unlike the explicit true and false given to the app
                                            // keys below.
                                            Key = "version",
                                            TypeOfValue = "string",
                                        },
                                    },
                                IsResourceUuidMandatory = true,
                            },
                            new ActionDefinitionMetadata()
                            {
                                ActionNames = new HashSet<string>()
                                    {
                                        "INSTALL_APPS",
                                        "REMOVE_APPS",
                                    },
                                UniqueIdentifiers = new List<MetaDataInformation>()
                                    {
                                        new MetaDataInformation()
                                        {
                                            // Only this key is marked required for apps; the
                                            // version key that follows may be absent.
                                            Key = "package_identifier",
                                            TypeOfValue = "string",
                                            IsRequired = true,
                                        },
                                        new MetaDataInformation()
                                        {
                                            Key = "version",
                                            TypeOfValue = "string",
                                            IsRequired = false,
                                        },
                                    },
                                IsResourceUuidMandatory = false,
                            },
                        },
                    },
                },
            };

            return actionMetaData;
        }
    }
}
