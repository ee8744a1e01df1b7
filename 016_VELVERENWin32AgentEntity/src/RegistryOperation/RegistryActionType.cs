namespace VELVEREN.Win32.Agent.Entity.RegistryOperation
{
    /// <summary>
    /// Registry operation.
    /// </summary>
    public enum RegistryActionType
    {
        /// <summary>
        /// Represents registry replace operation.
        /// </summary>
        Replace,

        /// <summary>
        /// Represents registry removal operation.
        /// </summary>
        Remove
    }
}
