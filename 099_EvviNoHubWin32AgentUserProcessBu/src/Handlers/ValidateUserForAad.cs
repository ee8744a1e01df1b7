using VELVEREN.Win32.Agent.Entity.Ipc;
using VELVEREN.Win32.Utilities.MDMRegistration;
using Microsoft.Extensions.Logging;
using System;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace EvviNo.Hub.Win32Agent.UserProcess.Business.Handlers
{
    /// <summary>
    /// Represents a class to handle validate user for AAD operations
    /// </summary>
    public class ValidateUserForAad : IIpcHandler
    {
        /// <summary>
        /// logger instance
        /// </summary>
        private readonly ILogger<ValidateUserForAad> logger;

        /// <summary>
        /// DM Enrollment handler instance
        /// </summary>
        private readonly IDmEnrollmentHandler dmEnrollmentHandler;

        /// <summary>
        /// Initializes a new instance of the <see cref="ValidateUserForAad"/> class.
        /// </summary>
        /// <param name="dmEnrollmentHandler">Instance of the DM Enrollment handler</param>
        /// <param name="logger">Instance of the logger</param>
        public ValidateUserForAad(IDmEnrollmentHandler dmEnrollmentHandler, ILogger<ValidateUserForAad> logger)
        {
            Enforce.NotNull(dmEnrollmentHandler, nameof(dmEnrollmentHandler));
            Enforce.NotNull(logger, nameof(logger));

            this.dmEnrollmentHandler = dmEnrollmentHandler;
            this.logger = logger;
        }

        /// <summary>
        /// Validates whether the current user matches the enrolled user.
        /// </summary>
        /// <returns>Returns true when the current user is the enrolled user, otherwise false</returns>
        public IpcResponse ProcessRequest(IpcEntity ipcEntity)
        {
            return new IpcResponse
            {
                Response = Validate(),
            };
        }

        /// <summary>
        /// Validates if the AAD user is enrolled on the device and matches the current user.
        /// </summary>
        /// <returns>True when current user is the same as the AAD Enrolled user, otherwise false.</returns>
        public bool Validate()
        {
            try
            {
                return this.dmEnrollmentHandler.CheckCurrentUpnWithEnrolledUpn();
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Failed to validate current active user on the device.");
            }

            return false;
        }
    }
}
