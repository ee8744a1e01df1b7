/*
 * Data-access contract for app metadata; it holds every IAppMetadataBusiness member and adds a
 * read of all records and lookups by package id and version, with or without a product code.
 */
using Core.Model;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;

namespace Core.Provider
{
    public interface IAppMetadataProvider
    {
        Task<AppMetadataModel> GetInternalAppMetaDataAsync(string productCode);
        Task<IEnumerable<AppMetadataModel>> GetAppMetaDataAsync();
        /// <summary>
        /// The two overloads differ only by the leading product code argument.
        /// </summary>
        Task<AppMetadataModel> GetAppMetaDataAsync(string packageId, string version);
        Task<AppMetadataModel> GetAppMetaDataAsync(string productCode, string packageId, string version);
        Task<bool> SaveAppMetaDataAsync(List<AppMetadataModel> models);
        Task<bool> UpdateApplicationUuidForProductCodeAsync(List<AppMetadataModel> models);
        Task<bool> UpsertApplicationUuidAndTargetForAppsAsync(List<AppMetadataModel> appMetadataModel);
        Task<AppMetadataModel> GetAppMetaDataByApplicationUuidAsync(Guid resourceUuid);
    }
}
