/*
 * Declares the contract for saving one profile's metadata for a user and deleting metadata for
 * several profiles at once.
 */
using Core.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Provider.LiteDB
{
    public interface IProfileMetadataProvider
    {
        Task SaveProfileMetadataAsync(Guid profileUuid, string userSid, ProfilePayloadModel profilePayloadModel);
        Task DeleteProfileMetadata(List<Guid> profileUuids, string userSid);
    }
}
