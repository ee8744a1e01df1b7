namespace VELVEREN.Win32.NativeEnrollment.Helper
{
    using EvviNo.Hub.Sdk.ClientPlatform.Client;

    /// <summary>
    /// Plugin type of the native enrollment process: the client platform registers its
    /// implementations under this name.
    /// </summary>
    public interface INativeEnrollment : IClientPlugin
    {
    }
}
