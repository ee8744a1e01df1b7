namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    /// Logger interface providing the main logging operation which takes in a log message and log level.
    /// </summary>
    public interface IDeploymentLogger
    {
        void Log(int level, string message, [System.Runtime.CompilerServices.CallerFilePath] string source = "", [System.Runtime.CompilerServices.CallerMemberName] string method = "", [System.Runtime.CompilerServices.CallerLineNumber] int lineNumber = 0);
    }
}
