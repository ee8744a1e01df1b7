namespace EvviNo.Hub.Win32Agent.ClientCommunication.Events.AppDeploymentOperations.Enums
{
    /// <summary>
    /// Type of an application; the numbers follow the hub app's application type.
    /// </summary>
    public enum ApplicationType
    {
        Win32 = 1,
    }
}
