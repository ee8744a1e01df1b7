using System;
using System.Collections.Generic;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.ActionMetadata
{
    public class ActionDefinition
    {
        private static ActionDefinition instance;

        /// <summary>
        /// Gets the singleton instance. Throws if not yet initialized.
        /// </summary>
        public static ActionDefinition Instance
        {
            get
            {
                if (instance == null)
                {
                    throw new InvalidOperationException("ActionDefinitionConfig is not initialized.");
                }

                return instance;
            }
        }

        public string Description { get; set; }

        public List<DeviceTypeAction> Actions { get; set; }

        /// <summary>
        /// Sets the singleton instance. Must be called once during bootstrap.
        /// </summary>
        public static void SetInstance(ActionDefinition config)
        {
            instance = config ?? throw new ArgumentNullException(nameof(config));
        }
    }

    public class ActionDefinitionMetadata
    {
        private bool isResourceUuidMandatory;

        /// <summary>
        /// All action names where this metadata applies.
        /// </summary>
        public HashSet<string> ActionNames { get; set; }

        /// <summary>
        /// Optional metadata conditions.
        /// </summary>
        public List<MetaDataInformation> Metadata { get; set; }

        /// <summary>
        /// Optional unique identifier conditions.
        /// </summary>
        public List<MetaDataInformation> UniqueIdentifiers { get; set; }

        public bool IsResourceUuidMandatory
        {
            get => this.isResourceUuidMandatory;
            set
            {
                this.isResourceUuidMandatory = value;
                if (value is true)
                {
                    this.UniqueIdentifiers ??= new List<MetaDataInformation>();
                    this.UniqueIdentifiers.Add(new MetaDataInformation
                        {
                            IsRequired = true,
                            Key = "resource_uuid",
                            TypeOfValue = "guid"
                        });
                }
            }
        }
    }

    public class DeviceTypeAction
    {
        /// <summary>
        /// Device types for this action definition.
        /// </summary>
        public HashSet<string> DeviceTypes { get; set; }

        /// <summary>
        /// Definitions containing action rules and metadata checks.
        /// </summary>
        public List<ActionDefinitionMetadata> Definitions { get; set; }
    }

    public class MetaDataInformation
    {
        /// <summary>
        /// The exact key under metadata_information.resource_metadata or resource_unique_identifiers.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Whether this key is mandatory for validation.
        /// </summary>
        public bool IsRequired { get; set; }

        /// <summary>
        /// Expected value type for the key (e.g., string, bool).
        /// </summary>
        public string TypeOfValue { get; set; }
    }
}
