using Microsoft.Extensions.Logging;

namespace EvviNo.Hub.Logging
{
    /// <summary>
    /// The <see cref="Log.LogAssemblyInfo"/> call in the form the programs use on their logger.
    /// </summary>
    public static class AssemblyInfoLoggerExtensions
    {
        public static void LogAssemblyInfo(this ILogger logger, string[] args = null) => Log.LogAssemblyInfo(logger, args);
    }
}
