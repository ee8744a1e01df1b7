/*
 * Chooses the handler for a failed reassignment authorize call by mapping the error code to the
 * string key of a registered IDeviceReassignmentErrorCodeHandler and resolving it from the service
 * provider. A null code goes to "NoErrHandler". Four codes have their own handlers, and every
 * other value, named in the list or not, resolves to "DefaultErrCodeHandler". The lookup runs on
 * each call, so a handler's lifetime follows its container registration, not this factory.
 */
using System;
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using EvviNo.Hub.Win32Agent.Common.Error;
using EvviNo.Hub.Win32Agent.Common.Util;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Implementation.ErrorCodeHandlers
{
    /// <summary>
    ///     Class for returning the appropriate handler for device reassignment authorize endpoint failure.
    /// </summary>
    public class ErrorCodeHandlerFactory : IErrorCodeHandlerFactory
    {
        private readonly IServiceProvider serviceProvider;

        public ErrorCodeHandlerFactory(IServiceProvider serviceProvider)
        {
            Enforce.NotNull(serviceProvider, nameof(serviceProvider));
            this.serviceProvider = serviceProvider;
        }

        /// <inheritdoc />
        public IDeviceReassignmentErrorCodeHandler GetHandler(UemApiErrorCodes? errorCode)
        {
            // Null is tested before the switch because the switch has no null case; a null code
            // would otherwise fall to the default branch and get the default handler.
            if (errorCode == null)
            {
                // The keys are plain strings, so each one must match the name its handler was
                // registered under.
                return this.serviceProvider.GetService<IDeviceReassignmentErrorCodeHandler>("NoErrHandler");
            }

            switch (errorCode)
            {
                // These listed codes resolve to the same key as the default branch, so dropping
                // one from the list would not change which handler it gets.
                case UemApiErrorCodes.None:
                case UemApiErrorCodes.OperationNotAllowedError:
                case UemApiErrorCodes.DeviceAlreadyExistsInOgAndAssignedToAcceptedUser:
                case UemApiErrorCodes.NotificationProviderNotEnabled:
                case UemApiErrorCodes.NotificationSendingFailed:
                case UemApiErrorCodes.NoCompatibleClonedDeviceFound:
                case UemApiErrorCodes.DuplicateClonedDeviceFound:
                case UemApiErrorCodes.ReassignmentFailed:
                case UemApiErrorCodes.MultipleClonedDevicesFound:
                case UemApiErrorCodes.UniqueIdMismatchBetweenClientAndServer:
                case UemApiErrorCodes.DenyDeviceTieOver:
                    return this.serviceProvider.GetService<IDeviceReassignmentErrorCodeHandler>("DefaultErrCodeHandler");
                case UemApiErrorCodes.DomainUserAttributeMismatch:
                    return this.serviceProvider.GetService<IDeviceReassignmentErrorCodeHandler>("DomainUserAttributeMismatchErrorCodeHandler");
                case UemApiErrorCodes.HmacFailed:
                    return this.serviceProvider.GetService<IDeviceReassignmentErrorCodeHandler>("HmacFailedErrorCodeHandler");
                case UemApiErrorCodes.AdvanceTieOverSameTargetGroup:
                    return this.serviceProvider.GetService<IDeviceReassignmentErrorCodeHandler>("ExclusionGroupErrorCodeHandler");
                case UemApiErrorCodes.ReassignmentPaused:
                    return this.serviceProvider.GetService<IDeviceReassignmentErrorCodeHandler>("DeviceReassignmentPausedErrorCodeHandler");
                // Any code not named above, including enum members added later, is handled by the
                // default handler.
                default:
                    return this.serviceProvider.GetService<IDeviceReassignmentErrorCodeHandler>("DefaultErrCodeHandler");
            }
        }
    }
}
