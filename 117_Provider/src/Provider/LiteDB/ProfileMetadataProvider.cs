/*
 * Keeps one metadata record per profile and user in storage. SaveProfileMetadataAsync checks its
 * arguments, removes any existing record through DeleteProfileMetadata, then serializes selected
 * payload fields plus two fixed entries into a JSON string and inserts the new record through a
 * storage context opened just for that call. Bad arguments are logged and the call returns without
 * touching storage. DeleteProfileMetadata rethrows storage failures, and SaveProfileMetadataAsync
 * catches them. A failed save is therefore visible only in the log and never reaches the caller as
 * an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.Model;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace Provider.LiteDB
{
    /// <summary>
    /// Storage-backed implementation of profile metadata persistence; it holds no state beyond the
    /// injected context factory and logger.
    /// </summary>
    public class ProfileMetadataProvider : IProfileMetadataProvider
    {
        /// <summary>
        /// Source of storage contexts; each operation takes its own context and disposes it when
        /// done.
        /// </summary>
        private readonly IDbContext dbContext;
        private readonly ILogger<ProfileMetadataProvider> logger;

        public ProfileMetadataProvider(IDbContext dbContext, ILogger<ProfileMetadataProvider> logger)
        {
            this.dbContext = dbContext;
            this.logger = logger;
        }

        /// <summary>
        /// Insert profile metadata
        /// </summary>
        /// <param name="profileUuid"></param>
        /// <param name="userSid"></param>
        /// <param name="profilePayloadModel"></param>
        /// <returns></returns>
        public async Task SaveProfileMetadataAsync(Guid profileUuid, string userSid, ProfilePayloadModel profilePayloadModel)
        {
            // Arguments are checked in a fixed order so that each log message can include the
            // values already known to be present; for example, the empty-uuid message can safely
            // read the payload's Name.
            if (profilePayloadModel == null)
            {
                logger.LogError("Profile payload model is null while profile metadata save for {profileUuid} and {userSid}.", profileUuid, userSid);
                return;
            }

            if (string.IsNullOrWhiteSpace(userSid))
            {
                logger.LogError("User sid is missing while profile metadata save for {profileUuid}.", profileUuid);
                return;
            }

            if (profileUuid == Guid.Empty)
            {
                logger.LogError("Profile uuid is missing while profile metadata save for {userSid} for {profileName}", userSid , profilePayloadModel.Name);
                return;
            }

            try
            {
                // Deleting first makes the save a replace: at most one record is left for this
                // profile and user. If the delete throws, control jumps to the catch below and the
                // insert is skipped, so the old record stays in place.
                await DeleteProfileMetadata(new List<Guid> { profileUuid }, userSid).ConfigureAwait(false);

                // The Metadata string is a flat JSON object of string pairs. Its "ProfileUuid"
                // entry comes from the payload's Uuid, not from the profileUuid argument, so the
                // two values can differ.
                var profileMetadataModel = new ProfileMetadataModel
                {
                    ProfileUuid = profileUuid,
                    UserSid = userSid,
                    Metadata = JsonConvert.SerializeObject(new Dictionary<string, string>
                                        {
                                            {"Name", profilePayloadModel.Name},
                                            {"Version", profilePayloadModel.Version},
                                            {"UniqueKey", profilePayloadModel.UniqueKey},
                                            {"ProfileUuid", profilePayloadModel.Uuid.ToString()},
                                            {"Context", profilePayloadModel.Context},

                                            //Default value. When we support user profiles, we need to alter this
                                            {"ManagementType", "IMPERATIVE"},

                                            // Default value. we are partially supporting provisioning
                                            {"ProvisioningEnabled", "false"}
                                        }),
                    CreatedDateTime = DateTime.UtcNow
                };

                // The context is disposed as soon as the insert finishes, before the debug log
                // runs.
                using (var context = dbContext.GetAsyncStorageContext())
                {
                    await context.ProfileMetadataRepository.InsertAsync(profileMetadataModel).ConfigureAwait(false);
                }

                logger.LogDebug("Profile metadata saved successfully. {profileMetadataModel}", JsonConvert.SerializeObject(profileMetadataModel));
            }
            catch (Exception e)
            {
                // Any failure from the delete or the insert ends here. The method then completes
                // normally, so callers cannot tell that nothing was saved.
                logger.LogError("Failed to delete or insert profile metadata for {profileUuid}, {exception}", profileUuid, e.StackTrace);
            }
        }

        /// <summary>
        /// Delete profile metadata
        /// </summary>
        /// <param name="profileUuids"></param>
        /// <param name="userSid"></param>
        /// <returns></returns>
        public async Task DeleteProfileMetadata(List<Guid> profileUuids, string userSid)
        {
            // A null list, an empty list and a blank userSid are each logged and ignored without
            // an exception. The blank-sid message lists the uuids as a comma-separated string.
            if (profileUuids == null)
            {
                logger.LogError("Profile uuids are null while deleting profile metadata for {userSid}.", userSid);
                return;
            }

            if (profileUuids.Count == 0)
            {
                logger.LogError("No profile uuids passed while deleting profile metadata for {userSid}.", userSid);
                return;
            }

            if (string.IsNullOrWhiteSpace(userSid))
            {
                logger.LogError("User sid is missing while deleting profile metadata for profile {profileUuid}.", string.Join(",", profileUuids.Select(t => t.ToString())));
                return;
            }
            try
            {
                // One context serves every delete in the batch. The uuids are deleted one at a
                // time, so if a later delete fails, the earlier ones are already gone.
                using (var context = dbContext.GetAsyncStorageContext())
                {
                    foreach (var uuid in profileUuids)
                    {
                        await context.ProfileMetadataRepository.DeleteProfileMetadataAsync(uuid, userSid).ConfigureAwait(false);
                    }

                    logger.LogDebug("Profile metadata deleted successfully for {profileUuids}", string.Join(",", profileUuids.Select(t => t.ToString())));
                }
            }
            catch (Exception e)
            {
                logger.LogError("Failed to delete profile metadata for {profileUuid}, {exception}", string.Join(",", profileUuids.Select(t => t.ToString())), e.StackTrace);
                // Rethrown so that SaveProfileMetadataAsync can skip its insert when the delete
                // fails.
                throw;
            }
        }
    }
}
