namespace Core.MasterData
{
    /// <summary>
    /// Return value of a WMI method call on a management object; zero is success.
    /// </summary>
    public enum ManagementMethodErrorCodes : uint
    {
        Success = 0
    }
}
