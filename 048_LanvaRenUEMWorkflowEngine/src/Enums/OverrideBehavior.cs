namespace LanvaRen.UEM.WorkflowEngine.Enums
{
    public enum OverrideBehavior
    {
        /// <summary>
        /// Provide a feedback to device about an override.
        /// This behavior was only added for backward compatibility.
        /// </summary>
        Feedback,

        /// <summary>
        /// Upon override, let the older agent forget(uninstall) the older resource and install newer one.
        /// </summary>
        Forget,
    }
}
