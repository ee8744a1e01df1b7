namespace EvviNo.Hub.Win32Agent.IntelCloudIntegration
{
    /// <summary>
    /// The command handed to one Intel module.
    /// </summary>
    public class IntelModuleExecutionParameters
    {
        /// <summary>
        /// Gets or sets the name of the module that runs the command; the chip-to-cloud client module unless told otherwise.
        /// </summary>
        public string ModuleName { get; set; } = "C2CClientModule";

        /// <summary>
        /// Gets or sets the command (the module's "cmd" property), e.g. "getinfo" or "deactivate".
        /// </summary>
        public string CommandValue { get; set; }
    }
}
