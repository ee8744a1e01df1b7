/*
 * Builds an installation status record for a Win32 app from hub entity data, tagged with the Dsm
 * source. Both identifiers come from hashing the version and entity ID, and any non-null entity
 * reads Queued.
 */
using EvviNo.Hub.HubApi;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Storage.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;

namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions
{
    public static class EntityDataExtensions
    {
        private static ApplicationInstallStatus GetStatus(this EntityData entityData)
        {
            if (entityData == null) return ApplicationInstallStatus.NotInstalled;
            return ApplicationInstallStatus.Queued;
        }

        public static ApplicationInstallationStatus GetApplicationInstallationStatus(this EntityData entityData)
        {
            // Null data gives a default-constructed record rather than throwing.
            if (entityData == null) return new ApplicationInstallationStatus();
            // A null version or ID is hashed as empty text, so missing fields still yield both
            // identifiers.
            var extractAppParams = ExtensionHelper.ConvertVersionHash(entityData.Version ?? string.Empty, entityData.EntityId ?? string.Empty);
            var familyNameOrId = extractAppParams.Item1;
            var fullNameOrId2 = extractAppParams.Item2;
            var status = entityData.GetStatus();
            // InstallDate is the time of this call, not a date taken from the entity data.
            return new ApplicationInstallationStatus
            {
                FamilyNameOrId = familyNameOrId,
                FullNameOrId2 = fullNameOrId2,
                ApplicationType = ApplicationType.Win32,
                Source = InstallStatusSource.Dsm,
                Version = entityData.Version ?? string.Empty,
                Name = entityData.DisplayName,
                InstallDate = DateTimeOffset.Now,
                Status = status,
                Completed = ExtensionHelper.Completed(status)
            };
        }
    }
}
