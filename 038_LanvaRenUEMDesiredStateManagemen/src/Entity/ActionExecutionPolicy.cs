namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    /// <summary>
    /// This enum specifies the execution policy for an action. Define how desired state engine can take a deliver action. This does not express the status of the action
    /// or outcome from device.You can use this context to decide if the action needs to declare it as resolved.
    /// </summary>
    public enum ActionExecutionPolicy
    {
        /// <summary>
        /// Action can be executed now and doesn't require any waiting state.
        /// </summary>
        EXECUTE_NOW = 0,

        /// <summary>
        /// Action can be executed later based on wait state when it is declared.
        /// </summary>
        EXECUTE_LATER = 1,

        /// <summary>
        /// Action will not be acted upon anymore
        /// </summary>
        NO_OP = 2,

        /// <summary>
        /// Action held back by onboarding is given back for execution.
        /// </summary>
        RESTORED = 3,

        /// <summary>
        /// Action held back by onboarding waits until onboarding ends.
        /// </summary>
        PAUSE = 4,
    }
}
