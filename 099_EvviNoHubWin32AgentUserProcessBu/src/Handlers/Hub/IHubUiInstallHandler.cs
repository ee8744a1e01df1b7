namespace EvviNo.Hub.Win32Agent.UserProcess.Business.Handlers.Hub
{
    /// <summary>
    /// Installs and launches the Hub UI app in the user's session (the HubUiInstallOperation handler).
    /// </summary>
    public interface IHubUiInstallHandler : IIpcHandlerAsync
    {
    }
}
