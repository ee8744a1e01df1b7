namespace LanvaRen.UEM.DesiredStateManagement.Entity.Overrides
{
    /// <summary>
    /// Action types an override can ask for (the values of <see cref="OverrideModel.ActionType"/>).
    /// </summary>
    public static class OverrideActionType
    {
        public const string REMOVE = "REMOVE";
        public const string BLOCK_OR_REMOVE = "BLOCK_OR_REMOVE";
        public const string NO_OP = "NO_OP";
        // The OS update approval override (029).
        public const string INSTALL = "INSTALL";
    }
}
