/*
 * Stores telemetry setting records in LiteDB using only the inherited generic async repository
 * members, adding nothing.
 */
using LiteDB.Async;
using Storage.LiteDB.Repositories;
using Core.Model;

namespace EvviNo.Hub.Storage.LiteDB.Repositories.Telemetry
{
    public class TelemetryRepository
        : GenericRepositoryAsync<TelemetrySettingModel>, ITelemetryRepository
    {
        public TelemetryRepository(ILiteDatabaseAsync db) : base(db)
        {
        }
    }
}
