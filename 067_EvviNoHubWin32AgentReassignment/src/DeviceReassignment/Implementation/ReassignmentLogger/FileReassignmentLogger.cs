using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Interface;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Implementation.ReassignmentLogger
{
    /// <summary>
    /// Writes failed attempt details to log file.
    /// </summary>
    internal class FileReassignmentLogger : IReassignmentFailureAction
    {
        private readonly ILogger<FileReassignmentLogger> logger;

        /// <summary>
        ///  Initializes an isntance of <see cref="FileReassignmentLogger"/>.
        /// </summary>
        /// <param name="logger">
        /// The logger instance used for logging operational details and errors within the <see cref="FileReassignmentLogger"/>.
        /// </param>
        public FileReassignmentLogger(ILogger<FileReassignmentLogger> logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Writes log to file.
        /// </summary>
        public Task HandleFailureAsync(ReassignmentContext context)
        {
            try
            {
                logger.LogWarning("Reassignment attempt failed with context, {context}", context != null ? JsonConvert.SerializeObject(context) : string.Empty);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "Failed to log reassignment context in log file");
            }

            return Task.CompletedTask;
        }
    }
}
