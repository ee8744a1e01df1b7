using Core.Model;
using Storage.Repositories;

namespace Storage.LiteDB.Repositories
{
    public interface ITelemetryRepository : IGenericRepositoryAsync<TelemetrySettingModel>
    {
    }
}
