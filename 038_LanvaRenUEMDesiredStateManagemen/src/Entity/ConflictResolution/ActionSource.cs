namespace LanvaRen.UEM.DesiredStateManagement.Entity.ConflictResolution
{
    /// <summary>
    /// This class contains information w.r.t. actual action of a resource and its likely source and BO information.
    /// It also denotes whether the given action is chosen as final action for resources amongst multiple possible actions.
    /// 
    /// In DSM code, the list ResolvedSource and this class is ActionSource. In EA Semantics and JSON schema, the list is sources.
    /// </summary>
    public class ActionSource
    {
        public ActionSource(bool isWinningSource)
        {
            IsWinningSource = isWinningSource;
        }

        public string ActionType { get; set; }
        public bool IsWinningSource { get; set; }
        public Source Source { get; set; }
    }
}
