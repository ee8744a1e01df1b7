/*
 * Stores and reads per-user custom-query sensor data in LiteDB: sensor definitions, recorded
 * sensor values, change records and the device action queue entry that tracks when sensors last
 * ran. Each operation opens and disposes its own async storage context, and most filter records by
 * the caller's user SID. GetAllDeviceSensorValuesAsync is the shared helper that reduces stored
 * values to the newest row per sensor uuid. The change-sensor, full-sample, log and log-clearing
 * paths build on it, so they only see values whose sensor still has a definition. Action queue
 * entries are keyed by a user UUID obtained from the user map provider rather than by SID. Reading
 * the sensor logs also clears them afterwards.
 */
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.DeviceSensors;
using VELVEREN.Win32.Agent.Entity.Interrogator.CustomQuery;
using Core.Model;
using Core.Provider;
using LiteDB;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Provider.LiteDB
{
    using Storage.Common;
    /// <summary>
    /// Provides functionality for managing Custom query.
    /// </summary>
    public sealed class CustomQueryProvider : ICustomQueryProvider
    {
        /// <summary>
        /// The enum member's name as a string, computed once and compared against the ActionType
        /// text stored on device action queue records.
        /// </summary>
        private static readonly string DeviceSensorActionType = QueueActionType.DeviceSensorActionChannel.ToString();

        /// <summary>
        /// Factory for the async storage contexts; every method asks it for a fresh context inside
        /// a using block instead of holding one across calls.
        /// </summary>
        private readonly IDbContext dbContext;

        /// <summary>
        /// Translates a user SID into the user UUID that device action queue records use in their
        /// UserId field.
        /// </summary>
        private readonly IUserMapProvider userMapProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomQueryProvider" /> class.
        /// </summary>
        /// <param name="dbContext">The database context.</param>
        public CustomQueryProvider(IDbContext dbContext, IUserMapProvider userMapProvider)
        {
            this.dbContext = dbContext;
            this.userMapProvider = userMapProvider;
        }

        /// <summary>
        /// Adds the device sensors.
        /// </summary>
        /// <param name="sensorsToAdd">The sensors to add.</param>
        /// <param name="userSid"> The user Sid.</param>
        /// <returns></returns>
        public async Task<bool> AddDeviceSensorAsync(ICollection<CustomQueryDetailModel> sensorsToAdd, string userSid)
        {
            // The Select lambda assigns the SID to each sensor in place, and ToList forces it to
            // run; without ToList the lazy Select would never execute and no sensor would be
            // stamped.
            sensorsToAdd.Select(sensor =>
            {
                sensor.UserSid = userSid;
                return sensor;
            }).ToList();

            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                // Upserts all sensors in one call and reports true whenever the returned count is
                // zero or more.
                return await storageContext.CustomQueryDetailRepository.UpsertManyAsync(sensorsToAdd) >= 0;
            }
        }

        /// <summary>
        /// Deletes the device sensors.
        /// </summary>
        /// <param name="sensorsToDelete">The sensors to delete.</param>
        /// <param name="userSid">The userSid.</param>
        /// <returns><see cref="Task"/>.</returns>
        public async Task DeleteDeviceSensorsAsync(IEnumerable<Guid> sensorsToDelete, string userSid)
        {
            var customQueryDetailModelIds = new List<string>();
            var deviceSensorValueModelIds = new List<string>();

            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                foreach (var deletedUuid in sensorsToDelete)
                {
                    // Guid.ToString() yields the lowercase hyphenated form, so stored Uuid and
                    // AttributeUuid values must use that same text for the equality filters to
                    // match.
                    var sensorUdid = deletedUuid.ToString();
                    var customQueryDetailModels = (await storageContext.CustomQueryDetailRepository
                        .GetManyAsync(p => p.Uuid == sensorUdid && p.UserSid == userSid)).ToList();

                    // Sensors with no definition for this user are skipped entirely, so their
                    // value rows are not touched either.
                    if (customQueryDetailModels.Count != 0)
                    {
                        // All matching definitions share this sensor's uuid, so several definition
                        // rows add the same id more than once.
                        customQueryDetailModelIds.AddRange(
                            customQueryDetailModels.Select(e => e.Uuid));

                        // Only the first matching value row is read; its AttributeUuid is the
                        // sensor uuid itself, so one id is queued per sensor however many value
                        // rows exist.
                        var deviceSensorValueModel = (await storageContext.DeviceSensorValueRepository
                                .GetManyAsync(p => p.AttributeUuid == sensorUdid && p.UserSid == userSid))
                            .FirstOrDefault();

                        if (deviceSensorValueModel != null)
                        {
                            deviceSensorValueModelIds.Add(deviceSensorValueModel.AttributeUuid);
                        }
                    }
                }

                // Deletes are batched after the loop and skipped when no ids were collected, so an
                // empty or fully unknown input issues no delete calls.
                if (customQueryDetailModelIds.Count > 0)
                {
                    await storageContext.CustomQueryDetailRepository.DeleteAsync(customQueryDetailModelIds, userSid);
                }

                if (deviceSensorValueModelIds.Count > 0)
                {
                    await storageContext.DeviceSensorValueRepository.DeleteAsync(deviceSensorValueModelIds, userSid);
                }
            }
        }

        /// <summary>
        /// Gets all change sensors.
        /// </summary>
        /// <param name="userSid">The userSid.</param>
        /// <returns> SensorLatestValuesModel.</returns>
        public async Task<IEnumerable<SensorLatestValuesModel>> GetAllChangeSensorsAsync(string userSid)
        {
            // Reuses the newest-value-per-sensor helper, so each sensor appears at most once in
            // the result.
            var valuesList = await this.GetAllDeviceSensorValuesAsync(userSid);
            // The projection is lazy: Guid.Parse runs, and throws FormatException on a non-GUID
            // AttributeUuid, only when the caller enumerates the result.
            return valuesList.Select(p => new SensorLatestValuesModel
            {
                Udid = Guid.Parse(p.AttributeUuid),
                UserSid = p.UserSid,
                Value = p.SensorValues
            });
        }

        /// <summary>
        /// Gets all current sensors.
        /// </summary>
        /// <param name="userSid">The user Sid.</param>
        /// <param name="loadDeviceContextSensors"> to load only device context sensors</param>
        /// <returns>List of sensors.</returns>
        public async Task<IEnumerable<Guid>> GetAllCurrentSensorsAsync(string userSid, bool loadDeviceContextSensors = false)
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                var results = await storageContext.CustomQueryDetailRepository
                                    .GetManyAsync(p => p.UserSid == userSid);

                if (loadDeviceContextSensors)
                {
                    // The Device filter is applied in memory to the rows already loaded for the
                    // user.
                    results = results.Where(p => p.ExecutionContext == ExecutionContext.Device);
                }

                // Collecting into a HashSet drops duplicate uuids when several definitions share
                // one; a malformed Uuid makes Guid.Parse throw here.
                return results.Select(p => Guid.Parse(p.Uuid)).ToHashSet();
            }
        }

        /// <summary>
        /// Deletes all device sensors.
        /// </summary>
        /// <returns>
        /// <see cref="Task"/>.
        /// </returns>
        public async Task DeleteAllDeviceSensorsAsync()
        {
            // Unlike the other methods this clears the tables for every user, and it runs all
            // deletes inside a single LiteDB transaction.
            using (var storageContext = dbContext.GetAsyncStorageContext())
            {
                // BeginTransactionAsync needs direct access to underlying LiteDB context.
                // IGenericRepositoryAsync does not expose a transaction API; cast is the only way to support this operation.
                if (!(storageContext is LiteDbContextAsync asyncContext))
                {
                    // A context of any other type cannot open a transaction, so the method fails
                    // outright instead of deleting without one.
                    throw new InvalidOperationException("Async storage context does not support LiteDB transactions.");
                }

                using (var transactionDb = await asyncContext.Database.BeginTransactionAsync().ConfigureAwait(false))
                {
                    try
                    {
                        // explicit repository instances ensures transactional consistency
                        var changedRepository = new Storage.LiteDB.Repositories.DeviceSensorChangeRepository(transactionDb);
                        // All three repositories are built on the transaction's database handle so
                        // that the deletes share it and are committed or rolled back together.
                        var valueRepository = new EvviNo.Hub.Storage.LiteDB.Repositories.CustomQuery.DeviceSensorValueRepository(transactionDb);
                        var detailRepository = new Storage.LiteDB.Repositories.CustomQueryDetailRepository(transactionDb);

                        // Change records are removed first, then values, then the definitions they
                        // refer to; the commit below makes all three visible at once.
                        await changedRepository.DeleteAllAsync().ConfigureAwait(false);
                        await valueRepository.DeleteAllAsync().ConfigureAwait(false);
                        await detailRepository.DeleteAllAsync().ConfigureAwait(false);

                        await transactionDb.CommitAsync().ConfigureAwait(false);
                    }
                    catch
                    {
                        // Any failure undoes the partial deletes, and the bare throw rethrows the
                        // original exception with its stack trace.
                        await transactionDb.RollbackAsync().ConfigureAwait(false);
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Gets all device sensor values.
        /// </summary>
        /// <param name="userSid">The userSid.</param>
        /// <returns><see cref="Task"/>.</returns>
        public async Task<IEnumerable<DeviceSensorValueModel>> GetAllDeviceSensorValuesAsync(string userSid)
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                // Loads the user's definitions first so that only values belonging to an existing
                // definition are returned.
                var queryDetails = await storageContext.CustomQueryDetailRepository
                    .GetManyAsync(p => p.UserSid == userSid);

                // A HashSet gives constant-time lookups for the Contains check in the value query
                // below.
                var uuids = queryDetails.Select(s => s.Uuid).ToHashSet();

                // Grouping is done in memory as :
                // 1. Final result set is always smaller and here grouping is done by a single field
                // 2. Current repository doesn't perfectly support grouping.
                var filteredResults = await storageContext.DeviceSensorValueRepository
                    .GetManyAsync(e => uuids.Contains(e.AttributeUuid) && e.UserSid == userSid);

                // Keeps the newest row per sensor; e.g. two rows for one uuid executed at 10:00
                // and 11:00 reduce to the 11:00 row. A null LastExecutedTime sorts after every
                // dated row in descending order.
                return filteredResults.GroupBy(s => s.AttributeUuid)
                                      .Select(g => g.OrderByDescending(s => s.LastExecutedTime).First()).ToList();
            }
        }

        /// <summary>
        /// Gets all for full sample.
        /// </summary>
        /// <param name="userSid">The userSid.</param>
        /// <param name="loadDeviceContextSensors"> to load only device context sensors</param>
        /// <returns><see cref="Task"/>.</returns>
        public async Task<(List<CustomQuerySampleInfo>, bool)> GetAllForFullSampleAsync(string userSid, bool loadDeviceContextSensors = false)
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                // Builds the full sample to upload for every defined sensor, together with a flag
                // telling the caller that at least one sensor still needs a forced run.
                var returnValue = new List<CustomQuerySampleInfo>();
                var customQueryDetails = await storageContext.CustomQueryDetailRepository
                                                              .GetManyAsync(p => p.UserSid == userSid);

                // Keeps only the first definition for each name, so duplicate names produce one
                // sample entry.
                var sensorDetails = customQueryDetails.DistinctBy(s => s.Name);

                if (loadDeviceContextSensors)
                {
                    sensorDetails = sensorDetails.Where(x => x.ExecutionContext == ExecutionContext.Device);
                }

                // Values are already reduced to one per sensor uuid, which keeps the
                // SingleOrDefault lookup below from finding more than one match.
                var sensorValueDetails = (await this.GetAllDeviceSensorValuesAsync(userSid)).ToList();

                var hasForceQueues = false;

                foreach (var detail in sensorDetails)
                {
                    var sensorValue = sensorValueDetails.SingleOrDefault(p =>
                                                p.AttributeUuid == detail.Uuid && p.UserSid == userSid);

                    // If Sensor value is null then not executed yet, Hence a force queue is required.
                    if (sensorValue?.SensorValues == null)
                    {
                        // The flag becomes true as soon as any sensor lacks a value, and that
                        // sensor is left out of the sample.
                        hasForceQueues = true;
                        continue;
                    }

                    returnValue.Add(new CustomQuerySampleInfo
                    {
                        Name = detail.Name,
                        OrganisationUuid = detail.OrganizationGroupUuid,
                        Uuid = detail.Uuid,
                        Value = sensorValue.SensorValues,
                        DataType = detail.ValueDataType,
                        Operation = "POST",
                        ExecutedAt = sensorValue.LastExecutedTime ?? DateTime.MinValue,
                    });
                }

                return (returnValue, hasForceQueues);
            }
        }

        /// <summary>
        /// Gets all queries.
        /// </summary>
        /// <param name="userSid"> The user Sid.</param>
        /// <returns>All queries.</returns>
        public async Task<IList<CustomQueryDetailModel>> GetAllQueriesAsync(String userSid)
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                // Deduplicates by name, keeping the first definition for each name.
                return (await storageContext.CustomQueryDetailRepository
                        .GetManyAsync(p => p.UserSid == userSid)).DistinctBy(s => s.Name).ToList();
            }
        }

        /// <summary>
        /// Gets the changed sensor over time.
        /// </summary>
        /// <param name="userSid">The userSid.</param>
        /// <returns>Sensor Uuids.</returns>
        public async Task<IEnumerable<string>> GetChangedSensorOverTimeAsync(string userSid)
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                // Returns the changed sensor identifiers newest first, ordered by the UTC
                // EvaluatedTime that SaveSensorChangesAsync stamps.
                return (await storageContext.DeviceSensorChangeRepository
                    .GetManyAsync(c => c.UserSid == userSid)).OrderByDescending(p => p.EvaluatedTime)
                    .Select(p => p.ChangedSensor).ToList();
            }
        }

        /// <summary>
        /// Gets the Custom QUery Detail objects for the specified Ids.
        /// </summary>
        /// <param name="customQueryIdentifiers">The collection of custom query identifiers.</param>
        /// <param name="userSid">The userSid.</param>
        /// <returns>List of Custom Query details.</returns>
        public async Task<IList<CustomQuerySampleInfo>> GetCustomQueryDetailsForSpecifiedIdsAsync(IEnumerable<string> customQueryIdentifiers, String userSid)
        {
            // Builds a partial sample for just the requested sensor uuids; unlike the full sample
            // it raises no force flag and silently skips sensors with no value.
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                var customQueryDetails = await storageContext.CustomQueryDetailRepository
                                                              .GetManyAsync(p => customQueryIdentifiers.Contains(p.Uuid) && p.UserSid == userSid);

                var sensorDetails = customQueryDetails.DistinctBy(s => s.Name);

                // The identifier sequence is materialised into a set before the value query so
                // that it is not enumerated again for each row tested.
                var attributeUuidSet = customQueryIdentifiers.ToHashSet();

                var sensorValueDetails = (await storageContext.DeviceSensorValueRepository
                                                              .GetManyAsync(p => attributeUuidSet.Contains(p.AttributeUuid) && p.UserSid == userSid)).ToList();

                var returnValue = new List<CustomQuerySampleInfo>();

                foreach (var detail in sensorDetails)
                {
                    // Sorts the loaded values newest first on each pass and takes the first whose
                    // AttributeUuid matches, so each sensor uses its latest value.
                    var sensorValue =
                        sensorValueDetails.OrderByDescending(s => s.LastExecutedTime)
                                          .FirstOrDefault(s => s.AttributeUuid == detail.Uuid);

                    if (sensorValue?.SensorValues == null)
                    {
                        continue;
                    }

                    returnValue.Add(new CustomQuerySampleInfo
                    {
                        Name = detail.Name,
                        OrganisationUuid = detail.OrganizationGroupUuid,
                        Uuid = detail.Uuid,
                        Value = sensorValue.SensorValues,
                        DataType = detail.ValueDataType,
                        Operation = "PATCH",
                        ExecutedAt = sensorValue.LastExecutedTime ?? DateTime.MinValue,
                    });
                }

                return returnValue;
            }
        }

        /// <summary>
        /// Gets the last execution time.
        /// </summary>
        /// <param name="userSid">The userSid.</param>
        /// <returns>DateTime or null if no execution found.</returns>
        public async Task<DateTime?> GetLastExecutionTimeAsync(string userSid)
        {
            // Reads the action queue entry for the sensor action type and this user's UUID;
            // several matching entries resolve to the one with the latest LastExecutionTime.
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                var userUuid = await userMapProvider.GetUserUuidAsync(userSid);
                var lastExecution = (await storageContext.DeviceActionQueueRepository
                        .GetManyAsync(p => p.ActionType == DeviceSensorActionType && p.UserId == userUuid))
                    .OrderByDescending(a => a.LastExecutionTime).FirstOrDefault();

                // When no entry exists the current local time is returned, so callers never
                // receive null from this method.
                return lastExecution != null ? lastExecution.LastExecutionTime : DateTime.Now;
            }
        }

        /// <summary>
        /// Gets the latest sensor data.
        /// </summary>
        /// <param name="sensorUuid">The sensor UDID.</param>
        /// <param name="userSid">The userSid.</param>
        /// <returns>Latest value of sensor execution.</returns>
        public async Task<SensorLatestValuesModel> GetLatestSensorAsync(string sensorUuid, string userSid)
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                // Rows with null SensorValues are excluded in the query, so an executed-but-empty
                // row never counts as the latest value.
                var latestValue = (await storageContext.DeviceSensorValueRepository
                    .GetManyAsync(p => p.AttributeUuid == sensorUuid && p.UserSid == userSid
                                                       && p.SensorValues != null))
                    .OrderByDescending(s => s.LastExecutedTime).FirstOrDefault();

                // Returns null when the user has no non-null value for this sensor; Guid.Parse
                // throws if the stored AttributeUuid is not a GUID.
                return latestValue != null
                    ? new SensorLatestValuesModel
                    {
                        Udid = Guid.Parse(latestValue.AttributeUuid),
                        UserSid = latestValue.UserSid,
                        Value = latestValue.SensorValues
                    }
                    : null;
            }
        }

        /// <summary>
        /// Gets the sensor by name.
        /// </summary>
        /// <param name="name">The change sensor name.</param>
        /// <param name="userSid">The userSid.</param>
        /// <returns>SensorDefinitionModel.</returns>
        public async Task<CustomQueryDetailModel> GetSensorByNameAsync(string name, string userSid)
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                // The name match ignores case; SingleOrDefault throws InvalidOperationException if
                // more than one definition matches, and returns null if none does.
                return (await storageContext.CustomQueryDetailRepository
                    .GetManyAsync(sd => sd.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase) && sd.UserSid == userSid))
                    .SingleOrDefault();
            }
        }

        /// <summary>
        /// Gets the sensor definition from SensorUUID.
        /// </summary>
        /// <param name="versionUuid">The VersionUuid.</param>
        /// <param name="userSid">The userSid.</param>
        /// <returns><see cref="Task"/>.</returns>
        public async Task<CustomQueryDetailModel> GetSensorDefinitionAsync(Guid versionUuid, string userSid)
        {
            // The lookup is on the SensorUuid field, the one UpdateScriptUuidInDefinitionAsync
            // sets, not on the definition's Uuid.
            var sensorUuidString = versionUuid.ToString();
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                // SingleOrDefault returns null when no definition matches and throws when more
                // than one does.
                return (await storageContext.CustomQueryDetailRepository
                        .GetManyAsync(sd => sd.SensorUuid == sensorUuidString && sd.UserSid == userSid))
                    .SingleOrDefault();
            }
        }

        /// <summary>
        /// Gets the sensor definition based on IN_INITIAL_SYNC sample upload trigger.
        /// </summary>
        /// <param name="userSid">The userSid.</param>
        /// <returns>list of samples.</returns>
        public async Task<IList<CustomQueryDetailModel>> GetSensorDefinitionBasedOnAsync(CustomQueryEvent customQueryEvent, String userSid)
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                // Selects event-triggered definitions that list the given event among their
                // subscriptions, then keeps the first definition for each name.
                return (await storageContext.CustomQueryDetailRepository
                        .GetManyAsync(p => p.SampleTrigger == CustomQuerySampleTriggerType.EVENT
                                        && p.SubscribedEvents.Contains(customQueryEvent)
                                        && p.UserSid == userSid))
                        .DistinctBy(s => s.Name).ToList();
            }
        }

        /// <summary>
        /// Gets the sensor definition based on IN_SCHEDULE sample trigger.
        /// </summary>
        /// <param name="userSid">The userSid.</param>
        /// <returns>list of samples.</returns>
        public async Task<IList<CustomQueryDetailModel>> GetSensorDefinitionBasedOnScheduleAsync(String userSid)
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                // Selects schedule-triggered definitions for the user, keeping the first
                // definition for each name.
                return (await storageContext.CustomQueryDetailRepository
                        .GetManyAsync(p => p.SampleTrigger == CustomQuerySampleTriggerType.SCHEDULE
                                        && p.UserSid == userSid))
                         .DistinctBy(s => s.Name).ToList();
            }
        }

        /// <summary>
        /// Gets the sensor logs.
        /// </summary>
        /// <param name="userSid">The userSid.</param>
        /// <returns>Logged value.</returns>
        public async Task<string> GetSensorLogsAsync(string userSid)
        {
            var logBuilder = new StringBuilder();
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                var customQueryDetails =
                    await storageContext.CustomQueryDetailRepository
                        .GetManyAsync(d => d.UserSid == userSid);

                var sensorDetails = customQueryDetails.DistinctBy(s => s.Name);
                // Uses only the newest value row per sensor, so logs held on older rows are not
                // reported.
                var sensorValueDetails = (await this.GetAllDeviceSensorValuesAsync(userSid)).ToList();

                var sensorLogs = new List<SensorLogModel>();

                foreach (var sensorDetail in sensorDetails)
                {
                    // Each definition is paired with its value rows by uuid; a sensor with no
                    // value contributes no log entry.
                    sensorLogs.AddRange(sensorValueDetails
                        .Where(sensorValue => sensorValue.AttributeUuid == sensorDetail.Uuid && sensorValue.UserSid == userSid)
                        .Select(sensorValue => new SensorLogModel
                        {
                            SensorLogs = sensorValue.ExecutionLogs,
                            SensorName = sensorDetail.Name,
                            UserSid = sensorValue.UserSid,
                        }));
                }

                // Sensors whose logs are empty or whitespace are dropped, and each remaining
                // sensor adds one line such as "Sensor : X logs : ...;" to the shared builder.
                logBuilder = sensorLogs.Where(model => !string.IsNullOrWhiteSpace(model.SensorLogs))
                                       .Aggregate(logBuilder, (bldr, model)
                                       => logBuilder.AppendLine($"Sensor : {model.SensorName} logs : {model.SensorLogs};"));

                // Clearing runs only after the text is built, so logs are returned once and then
                // erased; if clearing throws, the collected text is not returned.
                await this.ClearSensorLogsAsync(userSid).ConfigureAwait(false);

                return logBuilder.ToString();
            }
        }

        /// <summary>
        /// Resets the device sensor changes.
        /// </summary>
        /// <param name="userSid">The userSid.</param>
        /// <returns><see cref="Task"/>.</returns>
        public async Task<bool> ResetDeviceSensorChangesAsync(string userSid)
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                // LiteDB expression with a bound parameter that deletes every change record for
                // this SID; the result is true only if at least one record was removed.
                var count = await storageContext.DeviceSensorChangeRepository.DeleteManyAsync(BsonExpression.Create("$.UserSid = @0", userSid));
                return count > 0;
            }
        }

        /// <summary>
        /// Saves the custom query.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="userSid"> user Sid.</param>
        /// <returns><see cref="Task"/>.</returns>
        public async Task<bool> SaveCustomQueryAsync(CustomQueryDetailModel model, string userSid)
        {
            // The model is stamped with the SID before the upsert, overwriting any value it
            // already held.
            model.UserSid = userSid;
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                return await storageContext.CustomQueryDetailRepository.UpsertAsync(model);
            }
        }

        /// <summary>
        /// Saves the last execution time.
        /// </summary>
        /// <param name="lastExecutedValue">The last execution time.</param>
        /// <param name="userSid">The userSid.</param>
        /// <returns><see cref="Task"/>.</returns>
        public async Task<bool> SaveLastExecutionTimeAsync(DateTime lastExecutedValue, string userSid)
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                // The entry updated is the same one GetLastExecutionTimeAsync reads: the sensor
                // action type for this user's UUID, latest first.
                var userUuid = await userMapProvider.GetUserUuidAsync(userSid);
                var actionToUpdate = (await storageContext.DeviceActionQueueRepository
                    .GetManyAsync(p => p.ActionType == DeviceSensorActionType && p.UserId == userUuid))
                    .OrderByDescending(a => a.LastExecutionTime).FirstOrDefault();

                // Nothing is created here; SeedDeviceActionQueueAsync is the method that adds the
                // entry.
                if (actionToUpdate == null)
                {
                    // Corresponding action must have been added already
                    return false;
                }

                actionToUpdate.LastExecutionTime = lastExecutedValue;
                return await storageContext.DeviceActionQueueRepository.UpdateAsync(actionToUpdate);
            }
        }

        /// <summary>
        /// Saves the sensor changes.
        /// </summary>
        /// <param name="changedSensorAttribute">The change sensor.</param>
        /// <param name="userSid">The userSid.</param>
        /// <returns><see cref="Task"/>.</returns>
        public async Task<bool> SaveSensorChangesAsync(string changedSensorAttribute, string userSid)
        {
            // Each call writes a new change record with the current UTC time;
            // GetChangedSensorOverTimeAsync later orders by that time.
            var changedSensorTime = new ChangedDeviceSensorModel()
            {
                ChangedSensor = changedSensorAttribute,
                EvaluatedTime = DateTime.UtcNow,
                UserSid = userSid,
            };

            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                return await storageContext.DeviceSensorChangeRepository.UpsertAsync(changedSensorTime);
            }
        }

        /// <summary>
        /// Saves the sensor values.
        /// </summary>
        /// <param name="latestValue">The update value.</param>
        /// <param name="userSid">The userSid.</param>
        /// <returns><see cref="Task"/>.</returns>
        public async Task<bool> SaveSensorValuesAsync(ICollection<DeviceSensorValueModel> latestValue, string userSid)
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                // Every value is stamped with the caller's SID before saving, replacing any SID
                // already on it.
                foreach (var value in latestValue)
                {
                    value.UserSid = userSid;
                }
                // Reports true whenever the upsert count is zero or more.
                return await storageContext.DeviceSensorValueRepository.UpsertManyAsync(latestValue) >= 0;
            }
        }

        /// <summary>
        /// Seeds the device sensor action queue.
        /// </summary>
        /// <param name="userSid">The userSid.</param>
        /// <returns><see cref="Task"/>.</returns>
        public async Task<bool> SeedDeviceActionQueueAsync(string userSid)
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                // Seeding is idempotent: when an entry for this action type and user already
                // exists, nothing is written and true is returned.
                var userUuid = await userMapProvider.GetUserUuidAsync(userSid);
                var actionExists = await storageContext.DeviceActionQueueRepository
                    .GetManyAsync(p => p.ActionType == DeviceSensorActionType && p.UserId == userUuid);

                if (actionExists.Any())
                {
                    // Corresponding action must have been added already
                    return true;
                }

                var action = new DeviceActionQueueModel()
                {
                    ActionId = Guid.NewGuid().ToString(),
                    ActionType = DeviceSensorActionType,
                    Status = string.Empty,
                    LastExecutionTime = DateTime.Now,
                    UserId = userUuid
                };

                // The new entry is written through the repository's UpdateAsync, and its result is
                // returned.
                return await storageContext.DeviceActionQueueRepository.UpdateAsync(action);
            }
        }

        /// <summary>
        /// Updates the script UUID in definition.
        /// </summary>
        /// <param name="sensorUuid">The sensor uuid.</param>
        /// <param name="sensorName">The sensor name.</param>
        /// <param name="userSid">The userSid.</param>
        /// <returns><see cref="Task"/>.</returns>
        public async Task<bool> UpdateScriptUuidInDefinitionAsync(string sensorUuid, string sensorName, string userSid)
        {
            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                // The definition is found by case-insensitive name; duplicates make
                // SingleOrDefault throw, and a missing definition returns false without writing.
                var sensorDefinition = (await storageContext.CustomQueryDetailRepository
                    .GetManyAsync(sd => sd.Name.Equals(sensorName, StringComparison.InvariantCultureIgnoreCase) && sd.UserSid == userSid))
                    .SingleOrDefault();

                if (sensorDefinition == null)
                {
                    return false;
                }

                // Stores the script's uuid in SensorUuid, the field GetSensorDefinitionAsync looks
                // up.
                sensorDefinition.SensorUuid = sensorUuid;
                return await storageContext.CustomQueryDetailRepository.UpsertAsync(sensorDefinition);
            }
        }

        /// <summary>
        /// Clears the sensor logs.
        /// </summary>
        /// <param name="userSid">The userSid.</param>
        /// <returns><see cref="Task" />.</returns>
        private async Task ClearSensorLogsAsync(String userSid)
        {
            // Only the newest value row per sensor is loaded, so older rows for the same sensor
            // keep their logs.
            var sensorValue = (await this.GetAllDeviceSensorValuesAsync(userSid)).ToList();
            foreach (var sensor in sensorValue)
            {
                // Logs are set to empty rather than null, and the SID is stamped again before the
                // rows are upserted back.
                sensor.ExecutionLogs = string.Empty;
                sensor.UserSid = userSid;
            }

            using (var storageContext = this.dbContext.GetAsyncStorageContext())
            {
                // Uses a context separate from the caller's, and the upsert result is not checked.
                await storageContext.DeviceSensorValueRepository.UpsertManyAsync(sensorValue);
            }
        }
    }
}
