using System;
using System.ComponentModel;

namespace Intel.Ccs.ClientCollector.Enums
{
    /// <summary>
    /// Return status from the collector library 
    /// indicating both the status and a performed action.
    /// </summary>
    [Flags]
    internal enum CollectorReturnCode : int
    {
        /// <summary>
        /// Success. The call succeeded. There was no warning or error status.
        /// </summary>
        [Description("OK: The manifest was generated successfully.")]
        GET_MANIFEST_OK = 0x00000000,

        /// <summary>
        /// The called action was skipped per configuration or cmdline arguments.
        /// </summary>
        [Description("CONFIGURED SKIP: The manifest was not generated per configuration.")]
        GET_MANIFEST_SKIP = 0x00000001,

        /// <summary>
        /// The manifest data contained a warning of one or more provider component errors.
        /// </summary>
        [Description("WARNING: One or more providers failed during execution.")]
        GET_MANIFEST_WARN_ERR_PROVIDERS = 0x00000002,

        /// <summary>
        /// Validation errors existed within the configuration.
        /// </summary>
        [Description("WARNING: Invalid values detected in the configuration.")]
        GET_MANIFEST_WARN_CONF_INVALID = 0x00000004,

        /// <summary>
        /// The provided configuration could not be parsed.
        /// </summary>
        [Description("ERROR: The configuration parse error. The configuration must be in json format.")]
        GET_MANIFEST_ERR_CONF_PARSE_ERROR = 0x00000100,

        /// <summary>
        /// The collector.dll could not be located.
        /// </summary>
        [Description("ERROR: The collector.dll file cannot be located.")]
        GET_MANIFEST_ERR_COLLECTOR_MISSING = 0x00000200,

        /// <summary>
        /// The collector.dll is not properly signed.
        /// </summary>
        [Description("ERROR: The collector.dll file is not properly signed.")]
        GET_MANIFEST_ERR_COLLECTOR_UNSIGNED = 0x00000400,

        /// <summary>
        /// The collector.dll was failed to load during execution.
        /// </summary>
        [Description("ERROR: The collector.dll file cannot be loaded for execution.")]
        GET_MANIFEST_ERR_COLLECTOR_LOAD = 0x00000800,

        /// <summary>
        /// A buffer was not provided or was too small for the collected data.
        /// Some data maybe have been populated and will not be complete.
        /// </summary>
        [Description("ERROR: Insufficient buffer size for data was provided.")]
        GET_MANIFEST_ERR_SIZE = 0x00010000,

        /// <summary>
        /// The collector requires admin permissions (at least at this time).
        /// </summary>
        [Description("ERROR: Non admin mode is not supported. Execute the collector in admin mode only.")]
        GET_MANIFEST_ERR_NON_ADMIN_MODE = 0x00020000,

        /// <summary>
        /// The configuration file could not be opened.
        /// </summary>
        [Description("ERROR: The configuration file cannot be found.")]
        GET_MANIFEST_ERR_CONF_MISSING = 0x00040000,

        /// <summary>
        /// Execution was attempted with invalid parameters.
        /// </summary>
        [Description("ERROR: Invalid parameters were used.")]
        GET_MANIFEST_ERR_INVALID_PARAMETERS = 0x00080000,

        /// <summary>
        /// The collector config provided is not properly handled by this tool.
        /// This tool is too early of a version and does not support the provided config.
        /// </summary>
        [Description("ERROR: Unsupported version of the configuration.")]
        GET_MANIFEST_ERR_INVALID_CONFIG_VER = 0x00100000,

        /// <summary>
        /// Failed to create the main collector object (bad memory or some unknown error).
        /// </summary>
        [Description("ERROR: Collector instantiation (memory allocation) failed.")]
        GET_MANIFEST_ERR_COLLECTOR = 0x00200000,

        /// <summary>
        /// An undefined error. This most likely occurs when attempting to run this tool 
        /// without the collector dll loaded properly in the process.
        /// </summary>
        [Description("ERROR: Undefined error. Make sure the collector DLL is loaded.")]
        GET_MANIFEST_ERR_OTHER = 0x40000000,
    }
}
