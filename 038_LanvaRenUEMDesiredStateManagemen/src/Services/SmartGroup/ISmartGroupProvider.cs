using LanvaRen.UEM.DesiredStateManagement.Result.Generic;

namespace LanvaRen.UEM.DesiredStateManagement.Services.SmartGroup;

public interface ISmartGroupProvider
{
    /// <summary>
    /// Get list of smart group uuids for device
    /// </summary>
    Task<Result<ISet<Guid>>> GetSmartGroupsAsync(Guid deviceUuid);
}
