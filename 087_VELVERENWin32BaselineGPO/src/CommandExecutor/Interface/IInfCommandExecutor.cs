namespace VELVEREN.Win32.BaselineGPO.CommandExecutor.Interface
{
    /// <summary>
    /// Defines the contract for executing security policy (INF) operations.
    /// </summary>
    public interface IInfCommandExecutor : ICommandExecutor
    {
    }
}
