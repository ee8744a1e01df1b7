/*
 * Maps a resource action's reported status to the action status stored for it. SUCCESS becomes
 * PROCESSED, the other three named values keep their names, and any unlisted value falls back to
 * FAILED.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;

namespace LanvaRen.UEM.DesiredStateManagement.Extensions
{
    public static class ResourceActionStatusExtensions
    {
        public static ActionStatus GetActionStatus(this ResourceActionStatus status)
        {
            return status switch
            {
                ResourceActionStatus.FAILED => ActionStatus.FAILED,
                ResourceActionStatus.SUCCESS => ActionStatus.PROCESSED,
                ResourceActionStatus.IN_PROGRESS => ActionStatus.IN_PROGRESS,
                ResourceActionStatus.BLOCKED => ActionStatus.BLOCKED,
                _ => ActionStatus.FAILED
            };
        }
    }
}
