namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Enums
{
    /// <summary>
    /// Defines the horizontal positions for the Custom Tab control and its children.
    /// </summary>
    public enum CustomTabPosition
    {
        /// <summary>
        /// The left horizontal position.
        /// </summary>
        LEFT = 0,

        /// <summary>
        /// The right horizontal position.
        /// </summary>
        RIGHT = 1
    }
}
