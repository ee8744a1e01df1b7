/*
 * Handles the case with no UEM error. It returns, in a completed task, event data that marks a
 * successful reassignment and names the logged-in user.
 */
using System.Threading.Tasks;
using EvviNo.Hub.Common.Enums;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Entity;
using EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Interface;

namespace EvviNo.Hub.Win32Agent.Reassignment.DeviceReassignment.Implementation.ErrorCodeHandlers
{
    public class NoErrHandler : IDeviceReassignmentErrorCodeHandler
    {
        public Task<ReassignmentPublishEventData> HandleErrorCodeAsync(ReassignmentData reassignmentData)
        {
            // A null reassignmentData throws NullReferenceException here. A null user name becomes
            // empty text in the message. ErrorCode stays 0.
            var publishEventData = new ReassignmentPublishEventData
            {
                EventMessageToPublish = $"Device has been reassigned successfully with user - {reassignmentData.CurrentLoggedInUserName}",
                EventType = DeviceEventTypes.DeviceReassignmentSuccess
            };

            return Task.FromResult(publishEventData);
        }
    }
}
