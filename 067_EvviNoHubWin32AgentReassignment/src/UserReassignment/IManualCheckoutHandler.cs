/*
 * Extends ICheckoutHandler with a manual checkout taking group-id need, first attempt time and
 * UDID.
 */
using System;
using System.Threading.Tasks;

namespace EvviNo.Hub.Win32Agent.Reassignment.UserReassignment
{
    public interface IManualCheckoutHandler : ICheckoutHandler
    {
        Task<string> PerformCheckoutAsync(bool isGroupIdRequired, DateTime? initialReassignmentAttemptDateTime, string deviceUdId);
    }
}
