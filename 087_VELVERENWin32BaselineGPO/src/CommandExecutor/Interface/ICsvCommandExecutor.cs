namespace VELVEREN.Win32.BaselineGPO.CommandExecutor.Interface
{
    /// <summary>
    /// Defines the contract for executing audit policy (CSV) operations.
    /// </summary>
    public interface ICsvCommandExecutor : ICommandExecutor
    {
    }
}
