namespace EvviNo.Hub.Device.Management.Core
{
    /// <summary>
    /// Result code of an encryptable volume method call; zero is success.
    /// </summary>
    public enum ReturnCode : uint
    {
        Success = 0
    }
}
