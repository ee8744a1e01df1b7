namespace EvviNo.Hub.Win32Agent.ClientCommunication.Helper.IPCService
{
    /// <summary>
    /// Names of the messages and events the agent sends the Hub app over the pipe.
    /// </summary>
    public static class IPCMessageDefinition
    {
        public const string Enrollment = "Evteto.Hub.Enrollment";
        public const string CloseApp = "Evteto.Hub.CloseApp";
        public const string Sync = "Evteto.Hub.Sync";
        public const string ValidationSuccess = "Evteto.Hub.ValidationSuccess";
    }
}
