namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    /// Defines a callback model that is given to an execution plan, responsible for being notified when
    /// execution items complete so that the plan can continue its execution.
    /// </summary>
    public interface IExecutionCallback
    {
        /// <summary>
        /// Called when procedure from ExecuteAsync() and the return code is ERROR_SUCCESS or ERROR_SUCCESS_REBOOT_INITIATED.
        /// </summary>
        /// <param name="execution">The plan's execution item that performed asynchronous execution.</param>
        void OnExecutionComplete(IExecutionItem execution);
    }
}
