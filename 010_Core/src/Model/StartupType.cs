using System.ComponentModel;

namespace Core.Model
{
    /// <summary>
    /// Unnumbered members take their position, so inserting one shifts every later value; append
    /// only.
    /// </summary>
    public enum StartupType 
    {
        /// <summary>
        /// Execute whenever stream is restarted.
        /// </summary>
        [Description("Execute whenever Hub Manifest Stream is restarted or user logon happens")]
        OnRestart,

        /// <summary>
        /// Execute when hub manifest OS startup type is restarted
        /// </summary>
        [Description("Execute when Hub Manifest OS startup type is restarted")]
        OnOSStartup,

        /// <summary>
        /// Execute when host and receipt are restarted.
        /// </summary>
        [Description("Execute when Host and Receipt is restarted")]
        OnWorkflowEngineStartup,

        /// <summary>
        /// Execute when schedule falls in range
        /// </summary>
        [Description("Execute when schedule falls in range")]
        OnSchedule,

        /// <summary>
        /// No preference.
        /// </summary>
        [Description("No preference")]
        None,

        /// <summary>
        /// Kept after None so MultiUser and earlier values keep their numbers.
        /// </summary>
        [Description("Deprecated")]
        OnStartup, // Aka OnRestart.

        /// <summary>
        /// Execute when user does not have exclusive ownership of the device
        /// </summary>
        [Description("Execute when user does not have exclusive ownership of the device")]
        MultiUser

    }
}
