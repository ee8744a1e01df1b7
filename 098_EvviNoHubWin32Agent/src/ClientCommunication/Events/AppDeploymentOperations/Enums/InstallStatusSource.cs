namespace EvviNo.Hub.Win32Agent.ClientCommunication.Events.AppDeploymentOperations.Enums
{
    /// <summary>
    /// Source of an installation status; the numbers follow the hub app's install status source.
    /// </summary>
    public enum InstallStatusSource
    {
        Sfd = 3,
    }
}
