/*
 * Business-layer contract for reading and storing app metadata records, looked up by product code
 * or by application UUID, with bulk save, update and upsert operations taking lists of models.
 */
using Core.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Core.Business
{
    public interface IAppMetadataBusiness
    {
        Task<AppMetadataModel> GetInternalAppMetaDataAsync(string productCode);
        Task<bool> SaveAppMetaDataAsync(List<AppMetadataModel> models);
        Task<bool> UpdateApplicationUuidForProductCodeAsync(List<AppMetadataModel> models);
        Task<bool> UpsertApplicationUuidAndTargetForAppsAsync(List<AppMetadataModel> appMetadataModel);
        Task<AppMetadataModel> GetAppMetaDataByApplicationUuidAsync(Guid resourceUuid);
    }
}
