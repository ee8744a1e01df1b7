/*
 * Stores BitLocker data for removable drives in the agent's SQLite database and looks rows up or
 * deletes them by volume identifier. Each database method holds the shared static
 * AgentDatabaseSemaphore around a short-lived entity context built from the injected helper, and
 * releases it in finally. Saves convert the model with MapToEntity and pass it to AddOrUpdate,
 * which inserts or overwrites by the entity's key. Reads convert every stored row with
 * MapEntityToModel; the single-volume read then keeps rows whose identifier matches, ignoring
 * case. The entity uses lower camel case property names and the model uses Pascal case, and the
 * two mappers copy the same twelve fields.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Migrations;
using System.Linq;
using VELVEREN.Win32.Utilities.GenericHelper;
using Core.Model;
using Provider.Helpers;

namespace Provider.SqlLite
{
    public class BitlockerRemovableDriveProvider
    {
        /// <summary>
        /// Passed to every new database context this class opens.
        /// </summary>
        private readonly IHelper helper;
       
        public BitlockerRemovableDriveProvider(IHelper helper)
        {
            this.helper = helper;
        }

        /// <summary>
        /// Save BitLocker removable drive information
        /// </summary>
        /// <param name="bitLockerProtectorModel"></param>
        /// <returns></returns>
        public bool SaveBitLockerRemovableDriveProtector(BitlockerRemovableDriveModel bitLockerProtectorModel)
        {
            // A null model returns false without taking the lock or touching the database.
            if (bitLockerProtectorModel == null)
            {
                return false;
            }
            Helpers.Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    var key = MapToEntity(bitLockerProtectorModel);
                    // AddOrUpdate from System.Data.Entity.Migrations matches on the entity's key,
                    // inserting a new row or overwriting the stored one with every mapped field.
                    dbEntities.BitlockerRemovableDrives.AddOrUpdate(key);
                    // True when SaveChanges reports at least one affected row.
                    return dbEntities.SaveChanges() > 0;
                }
            }
            finally
            {
                Helpers.Helper.AgentDatabaseSemaphore.Release();
            }

        }

        /// <summary>
        /// Returns a list because more than one stored row may carry the same volume identifier;
        /// the list is empty when none does.
        /// </summary>
        public List<BitlockerRemovableDriveModel> GetBitLockerRemovableDriveModel(string volumeIdentifier)
        {
            Helpers.Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    // Initialize a list to store BitLocker removable drive candidates
                    var bitLockerProtectorModels = new List<BitlockerRemovableDriveModel>();
                    // Query the database for BitLocker removable drives
                    var bitLockerProtectors = from pex in dbEntities.BitlockerRemovableDrives select pex;
                    // Map database entities to BitlockerRemovableDriveModel objects
                    foreach (var protector in bitLockerProtectors)
                    {
                        // Every row is converted first. The identifier is then compared ignoring
                        // case, so a stored value differing only in letter case still matches;
                        // volumeIdentifier.ToString() returns the same string.
                        var bitLockerprotectorModel = MapEntityToModel(protector);
                        // Filter for removable drives by comparing VolumeIdentifier with the provided volumeIdentifier
                        if (bitLockerprotectorModel.VolumeIdentifier.Equals(volumeIdentifier.ToString(), StringComparison.OrdinalIgnoreCase))
                        {
                            bitLockerProtectorModels.Add(bitLockerprotectorModel);
                        }
                    }
                    // The list holds only rows for the requested volume, in the order the query
                    // returned them.
                    return bitLockerProtectorModels;
                }
            }
            finally
            {
                Helpers.Helper.AgentDatabaseSemaphore.Release();
            }
        }


        /// <summary>
        /// Get  All BitLocker removable drive information 
        /// </summary>
        /// <returns></returns>
        public List<BitlockerRemovableDriveModel> GetAllBitLockerRemovableDrives()
        {
            // Returns every stored drive record, with no filter.
            Helpers.Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (var dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    // Initialize a list to store BitLocker removable drive candidates
                    var bitLockerProtectorModels = new List<BitlockerRemovableDriveModel>();
                    // Query the database for BitLocker removable drives
                    var bitLockerProtectors = from pex in dbEntities.BitlockerRemovableDrives select pex;
                    // Map database entities to BitlockerRemovableDriveModel objects
                    foreach (var protector in bitLockerProtectors)
                    {
                        var bitLockerprotectorModel = MapEntityToModel(protector);
                        bitLockerProtectorModels.Add(bitLockerprotectorModel);
                    }
                    // Empty list when the table has no rows.
                    return bitLockerProtectorModels;
                }
            }
            finally
            {
                Helpers.Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Delete all BitLocker removable drive information
        /// </summary>
        /// <param name="volumeIdentifier"></param>
        /// <returns></returns>
        public bool DeleteAllBitLockerRemovableDriveModel(string volumeIdentifier)
        {
            // Removes only the rows for the given volume identifier, not the whole table.
            Helpers.Helper.AgentDatabaseSemaphore.Wait();

            try
            {
                // The rows are loaded with ToList and matched in memory against the entity's
                // volumeIdentifier, ignoring case, and each match is marked for deletion.
                using (var dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    // Retrieve all BitlockerRemovableDrive entities
                    var bitLockerProtectors = from pex in dbEntities.BitlockerRemovableDrives select pex;

                    // Remove all protectors with the specified volumeIdentifier
                    foreach (
                        var bitLockerProtectorEntity in
                            bitLockerProtectors.ToList().Where(
                                bitLockerProtectorEntity => bitLockerProtectorEntity.volumeIdentifier.Equals(volumeIdentifier, StringComparison.OrdinalIgnoreCase)))
                    {
                        // Removals are queued on the context; none reach the database until
                        // SaveChanges.
                        dbEntities.BitlockerRemovableDrives.Remove(bitLockerProtectorEntity);
                    }

                    // Commit the changes to the database
                    return dbEntities.SaveChanges() > 0;
                }
            }
            finally
            {
                // Released even when the query or the commit throws, so later database calls are
                // not blocked.
                Helpers.Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Copies all twelve model fields, including RecoveryKey, into a new untracked entity that
        /// AddOrUpdate resolves by key.
        /// </summary>
        private static BitlockerRemovableDrive MapToEntity(BitlockerRemovableDriveModel model)
        {
            var bitLockerProtector = new BitlockerRemovableDrive
            {
                bitlockerVersion = model.BitlockerVersion,
                conversionStatus = model.ConversionStatus,
                encryptionMethod = model.EncryptionMethod,
                friendlyName = model.FriendlyName,
                identificationField = model.IdentificationField,
                keyProtectorId = model.KeyProtectorId,
                lockStatus = model.LockStatus,
                percentageEncrypted = model.PercentageEncrypted,
                protectionStatus = model.ProtectionStatus,
                recoveryKey = model.RecoveryKey,
                sizeInBytes = model.SizeInBytes,
                volumeIdentifier = model.VolumeIdentifier,
            };
            return bitLockerProtector;
        }

        /// <summary>
        /// Copies the same twelve fields back, so a stored record reads back with the values it was
        /// saved with.
        /// </summary>
        private static BitlockerRemovableDriveModel MapEntityToModel(BitlockerRemovableDrive entity)
        {
            var model = new BitlockerRemovableDriveModel
            {
                BitlockerVersion = entity.bitlockerVersion,
                ConversionStatus = entity.conversionStatus,
                EncryptionMethod = entity.encryptionMethod,
                FriendlyName = entity.friendlyName,
                IdentificationField = entity.identificationField,
                KeyProtectorId = entity.keyProtectorId,
                LockStatus = entity.lockStatus,
                PercentageEncrypted = entity.percentageEncrypted,
                ProtectionStatus = entity.protectionStatus,
                RecoveryKey = entity.recoveryKey,
                SizeInBytes = entity.sizeInBytes,
                VolumeIdentifier = entity.volumeIdentifier,
            };
            return model;
        }

    }
}
