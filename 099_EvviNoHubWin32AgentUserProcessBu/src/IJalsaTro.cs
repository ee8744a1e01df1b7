namespace EvviNo.Hub.Win32Agent.UserProcess.Business
{
    using EvviNo.Hub.Sdk.ClientPlatform.Client;

    /// <summary>
    /// Plugin type of the user-session tray program: the client platform registers its
    /// implementations under this name.
    /// </summary>
    public interface IJalsaTro : IClientPlugin
    {
    }
}
