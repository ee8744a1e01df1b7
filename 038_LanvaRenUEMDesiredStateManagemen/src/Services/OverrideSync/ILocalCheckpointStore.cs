/*
 * Declares reading and saving a string checkpoint keyed by device UUID and user UUID; the read may
 * return null.
 */
namespace LanvaRen.UEM.DesiredStateManagement.Services.OverrideSync
{
    public interface ILocalCheckpointStore
    {
        Task<string?> GetCheckpointAsync(Guid deviceUuid, Guid userUuid, CancellationToken cancellationToken);
        Task SaveCheckpointAsync(Guid deviceUuid, Guid userUuid, string checkpoint, CancellationToken cancellationToken);
    }
}
