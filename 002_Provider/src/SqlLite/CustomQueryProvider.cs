/*
 * Stores and reads custom query sensor definitions, their latest reported values, sample-hash
 * mappings, change records and one evaluation queue row through an Entity Framework context over
 * the agent database. Each method that touches the database waits on the shared
 * Helper.AgentDatabaseSemaphore, opens a fresh awWindowsAgentProviderDbEntities built from the
 * injected helper, and releases the semaphore in a finally block, so these calls run one at a time
 * and no context outlives a call. Definitions are joined to value rows by matching attributeuuid
 * to Uuid, and most read paths drop definitions that repeat a Name. MapModelToEntity and
 * MapEntityToModel convert between the stored row and the model, packing subscribed events into a
 * comma-separated TriggerEvent string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using VELVEREN.Win32.Utilities.GenericHelper;
using Core.Model;
using VELVEREN.Win32.Agent.Entity;
using System.Data.Entity;
using System.Data.Entity.Migrations;
using VELVEREN.Win32.Agent.Entity.DeviceSensors;
using VELVEREN.Win32.Agent.Entity.Interrogator.CustomQuery;
using Provider.Helpers;
using Helper = Provider.Helpers.Helper;
using MethodExtensionsEntityFramework = Provider.Helpers.SqliteDbEntityExtensions;

namespace Provider.SqlLite
{
    /// <summary>
    /// Each public database method follows the same pattern: wait on the semaphore, open a context,
    /// query or save, then release. Query results are materialized with ToList before the context
    /// is disposed, except where noted.
    /// </summary>
    public class CustomQueryProvider
    {
        /// <summary>
        /// Used by MapEntityToModel when a stored row has no Timeout. It is never written back to
        /// the row.
        /// </summary>
        const int DefaultTimeout = 300;
        /// <summary>
        /// Used by MapEntityToModel when a stored row has no MaxLength.
        /// </summary>
        const int DefaultMaxLength = 255;

        /// <summary>
        /// Computed once in the constructor from QueueActionType.DeviceSensorEvaluation. The seed,
        /// read and save methods for the evaluation queue use it to find their single
        /// DeviceActionQueues row.
        /// </summary>
        private readonly string deviceActionType;
        /// <summary>
        /// Passed to every awWindowsAgentProviderDbEntities this class creates.
        /// </summary>
        private readonly IHelper helper;
        public CustomQueryProvider(IHelper helper)
        {
            this.helper = helper;
            deviceActionType = QueueActionType.DeviceSensorEvaluation.ToString();
        }

        /// <summary>
        /// Upserts a definition. When the model carries a LastReportedValue, it also upserts a
        /// CustomQueryLatestValue row keyed to the definition's Id.
        /// </summary>
        public bool SaveCustomQuery(CustomQueryDetailModel detailModel)
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (awWindowsAgentProviderDbEntities dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    var customQueryDetailModel = MapModelToEntity(detailModel);
                    // AddOrUpdate matches on the entity key. MapModelToEntity does not set Id, so
                    // the key the row is matched on comes from the entity as built there.
                    dbEntities.CustomQueryDetails.AddOrUpdate(customQueryDetailModel);
                    if (detailModel.LastReportedValue != null)
                    {
                        // Saves the definition first so that any Id the database assigns is
                        // written back to the entity before it is used as AttributeId below.
                        dbEntities.SaveChanges();
                        dbEntities.CustomQueryLatestValues.AddOrUpdate(new CustomQueryLatestValue
                        {
                            AttributeId = customQueryDetailModel.Id,
                            Value = detailModel.LastReportedValue
                        });
                    }

                    // Returns true when the final save writes at least one row. Without a
                    // LastReportedValue, this is the only save.
                    return dbEntities.SaveChanges() > 0;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Returns the DeviceAttributes string mapped to each interrogator hash recorded after the
        /// hash named by referenceIdentifier. An entry is null when a later hash has no mapping.
        /// </summary>
        public IList<string> GetCustomQueriesFromReferencePoint(string referenceIdentifier)
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                string baselineTimestamp;
                using (awWindowsAgentProviderDbEntities dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    // baselineTimestamp is null when no hash has this identifier. IsLaterThan then
                    // falls back to ordinal comparison, where null sorts before any string, so
                    // every hash with a timestamp counts as later.
                    baselineTimestamp = dbEntities.InterrogatorHashes.Where(interrogatorHash => interrogatorHash.TransactionIdentifier == referenceIdentifier).Select(interrogatorHash => interrogatorHash.Timestamp).FirstOrDefault();

                    // All hashes are loaded with ToList because IsLaterThan is a C# method that
                    // cannot run in SQL. Each later hash then issues its own query for the first
                    // mapping whose SampleHash equals its TransactionIdentifier. The reference
                    // hash itself is excluded because its time is not later than itself. Hashes of
                    // every SampleType are included, not only custom query ones.
                    return dbEntities.InterrogatorHashes.ToList().Where(interrogatorHash => IsLaterThan(interrogatorHash.Timestamp, baselineTimestamp)).Select(interrogatorHash =>
                        dbEntities.CustomQuerySampleHashMappings.Where(customQueryHashMapping => customQueryHashMapping.SampleHash == interrogatorHash.TransactionIdentifier).Select(customQueryHashMapping => customQueryHashMapping.DeviceAttributes).FirstOrDefault()).ToList();
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Records that a sample with this identifier was taken now and which custom query ids it
        /// covered. Both upserts go out in one SaveChanges call.
        /// </summary>
        public bool UpdateCustomQuerySampleHashMap(string sampleIdentifier, string customQueryIds)
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (awWindowsAgentProviderDbEntities dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    // The timestamp is written with the invariant culture's general format, which
                    // IsLaterThan parses back. That format has whole seconds only, so two samples
                    // taken within the same second compare as equal.
                    dbEntities.InterrogatorHashes.AddOrUpdate(new InterrogatorHash
                    {
                        Timestamp = DateTime.UtcNow.ToString(System.Globalization.CultureInfo.InvariantCulture),
                        TransactionIdentifier = sampleIdentifier,
                        SampleType = VELVEREN.Win32.Agent.Entity.SampleType.CustomQuery.ToString()
                    });

                    dbEntities.CustomQuerySampleHashMappings.AddOrUpdate(new CustomQuerySampleHashMapping
                    {
                        SampleHash = sampleIdentifier,
                        DeviceAttributes = customQueryIds
                    });
                    return dbEntities.SaveChanges() > 0;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Builds PATCH sample entries for the requested ids. Ids whose definition has no value
        /// row, or whose value row holds null sensorValues, are skipped.
        /// </summary>
        public IList<CustomQuerySampleInfo> GetCustomQueryDetailsForSpecifiedIds(IEnumerable<string> customQueryIdentifiers)
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (awWindowsAgentProviderDbEntities dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    var customQuerySampleInfos = new List<CustomQuerySampleInfo>();

                    // Contains on the identifier sequence is translated into a SQL IN filter.
                    // Removing rows that repeat a Name happens in memory after AsEnumerable.
                    var sensorDefinitions = dbEntities.CustomQueryDetails
                        .Where(p => customQueryIdentifiers.Contains(p.Uuid))
                        .AsEnumerable()
                        .DistinctBy(s => s.Name);

                    // This stays an unexecuted query. Each FirstOrDefault in the loop below sends
                    // its own query to the database while the context is still open.
                    var deviceSensorValues = dbEntities.DeviceSensorValues
                        .Where(p => customQueryIdentifiers.Contains(p.attributeuuid));

                    foreach (var sensorDefinition in sensorDefinitions)
                    {
                        var currentdeviceSensorValue = deviceSensorValues.FirstOrDefault(p => p.attributeuuid == sensorDefinition.Uuid);

                        if (currentdeviceSensorValue?.sensorValues == null) continue;

                        customQuerySampleInfos.Add(new CustomQuerySampleInfo()
                        {
                            Id = sensorDefinition.Id,
                            Name = sensorDefinition.Name,
                            OrganisationUuid = sensorDefinition.OrganizationGroupUuid,
                            Uuid = sensorDefinition.Uuid,
                            Value = currentdeviceSensorValue.sensorValues,
                            DataType = sensorDefinition.ValueDataType,
                            ExecutedAt = currentdeviceSensorValue.LastExecutedTime ?? DateTime.MinValue,
                            Operation = "PATCH"
                        });
                    }

                    return customQuerySampleInfos;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Returns every definition, with rows that repeat a Name removed, mapped to models.
        /// MapEntityToModel throws if a stored enum string cannot be parsed.
        /// </summary>
        public IList<CustomQueryDetailModel> GetAllQueries()
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (awWindowsAgentProviderDbEntities dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    return dbEntities.CustomQueryDetails.ToList().DistinctBy(s => s.Name).Select(MapEntityToModel).ToList();
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Builds POST entries for a full sample. The bool is true when at least one considered
        /// definition has no value, or a null value. Example: with three definitions of which two
        /// have values, this returns two entries and true.
        /// </summary>
        public (List<CustomQuerySampleInfo>, bool) GetAllForFullSample(bool loadDeviceContextSensors = false)
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                bool isSensorValueMissing = false;
                using (var dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    var customQuerySampleInfos = new List<CustomQuerySampleInfo>();

                    var customQueryDetails = dbEntities.CustomQueryDetails.ToList()
                                                 .DistinctBy(s => s.Name);

                    if (loadDeviceContextSensors)
                    {
                        // This comparison runs in memory and is case-sensitive. It matches the
                        // ExecutionContext enum name that MapModelToEntity stores with ToString.
                        customQueryDetails = customQueryDetails.Where(x => x.ExecutionContext == "SYSTEM");
                    }

                    // All value rows are loaded once, so the loop matches definitions against
                    // memory without a query per definition.
                    var sensorValues = dbEntities.DeviceSensorValues.ToList();

                    foreach (var sensorDefinition in customQueryDetails)
                    {
                        var deviceSensorValue = sensorValues.FirstOrDefault(p => p.attributeuuid == sensorDefinition.Uuid);

                        if (deviceSensorValue?.sensorValues != null)
                        {
                            customQuerySampleInfos.Add(new CustomQuerySampleInfo()
                            {
                                Id = sensorDefinition.Id,
                                Uuid = sensorDefinition.Uuid,
                                Value = deviceSensorValue.sensorValues,
                                DataType = sensorDefinition.ValueDataType,
                                Name = sensorDefinition.Name,
                                OrganisationUuid = sensorDefinition.OrganizationGroupUuid,
                                ExecutedAt = deviceSensorValue.LastExecutedTime ?? DateTime.MinValue,
                                Operation = "POST"
                            });
                        }
                        else
                        {
                            isSensorValueMissing = true;
                        }
                    }

                    return (customQuerySampleInfos, isSensorValueMissing);
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Returns event-triggered definitions whose TriggerEvent string contains the event's name.
        /// </summary>
        public IList<CustomQueryDetailModel> GetSensorDefinitionBasedOn(CustomQueryEvent customQueryEvent)
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (awWindowsAgentProviderDbEntities dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    var eventType = customQueryEvent.ToString();

                    return dbEntities.CustomQueryDetails
                        .Where(p => (int)p.SampleTrigger == (int)CustomQuerySampleTriggerType.Event && p.TriggerEvent.Contains(eventType))
                        .AsEnumerable()
                        .Select(MapEntityToModel).DistinctBy(s => s.Name)
                        .ToList();
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Returns schedule-triggered definitions, with rows that repeat a Name removed after
        /// mapping.
        /// </summary>
        public IList<CustomQueryDetailModel> GetSensorDefinitionBasedOnSchedule()
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (awWindowsAgentProviderDbEntities dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    return dbEntities.CustomQueryDetails
                        .Where(p => (int)p.SampleTrigger == (int)CustomQuerySampleTriggerType.Schedule)
                        .AsEnumerable()
                        .Select(MapEntityToModel)
                        .DistinctBy(s => s.Name).ToList();
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }


        /// <summary>
        /// Upserts one value row per model item and stamps each with the current UTC time rather
        /// than any time carried in the model. An empty collection writes nothing and returns
        /// false.
        /// </summary>
        public bool SaveSensorValues(ICollection<DeviceSensorValueModel> model)
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (awWindowsAgentProviderDbEntities dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    foreach (var value in model)
                    {
                        dbEntities.DeviceSensorValues.AddOrUpdate(new DeviceSensorValue()
                        {
                            attributeuuid = value.AttributeUuid,
                            sensorValues = value.SensorValues,
                            LastExecutedTime = DateTime.UtcNow,
                            ExecutionLogs = value.ExecutionLogs
                        });
                    }

                    return dbEntities.SaveChanges() > 0;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Returns the non-blank execution logs of every sensor that has a definition as one
        /// string, then clears all stored logs, so each log is returned at most once.
        /// </summary>
        public string GetSensorLogs()
        {
            string logsOfAllSensors = string.Empty;
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (awWindowsAgentProviderDbEntities dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    // This stays a query. The inner loop enumerates it again, with one database
                    // round trip, for every definition.
                    var sensorValues = dbEntities.DeviceSensorValues
                        .Select(value => value);

                    var customQueryDetails = dbEntities.CustomQueryDetails
                                             .Select(details => details)
                                             .AsEnumerable()
                                             .DistinctBy(s => s.Name);

                    var sensorLogModelList = new List<SensorLogModel>();

                    foreach (var details in customQueryDetails)
                    {
                        foreach (var value in sensorValues)
                        {
                            if (value.attributeuuid == details.Uuid)
                            {
                                sensorLogModelList.Add(
                                    new SensorLogModel() { SensorLogs = value.ExecutionLogs, SensorName = details.Name });
                            }
                        }
                    }

                    // Starts from string.Empty and appends one "Sensor : name logs : text;"
                    // segment, followed by a newline and a space, for each sensor with logs. With
                    // no logs the result stays empty.
                    logsOfAllSensors = sensorLogModelList.Where(model => !String.IsNullOrWhiteSpace(model.SensorLogs)).Aggregate
                    (logsOfAllSensors, (current, model) => current + ("Sensor : " + model.SensorName + " " + "logs : " + model.SensorLogs + ";" + "\n "));
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }

            // Runs after the finally block has released the semaphore, because ClearSensorLogs
            // waits on the same semaphore itself.
            ClearSensorLogs();
            return logsOfAllSensors;
        }

        /// <summary>
        /// Appends one DeviceSensorChanges row listing the changed sensor GUIDs joined by commas,
        /// for example "guidA,guidB". An empty input writes nothing and still returns true.
        /// </summary>
        public bool SaveSensorChanges(IEnumerable<Guid> changedSensorAttributes)
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (awWindowsAgentProviderDbEntities dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    // The input is copied to a list so it is enumerated only once, both for the
                    // join and for the Any check.
                    var sensorAttributesList = changedSensorAttributes.ToList();
                    var result = string.Join(",", sensorAttributesList.Select(p => p.ToString()));
                    if (sensorAttributesList.Any())
                    {
                        // Add, not AddOrUpdate: every call with changes creates a new row, and
                        // these rows build up until ResetDeviceSensorChanges deletes them.
                        dbEntities.DeviceSensorChanges.Add(new DeviceSensorChange()
                        {
                            ChangedSensors = result,
                            EvaluatedTime = DateTime.UtcNow,
                        });
                        return dbEntities.SaveChanges() > 0;
                    }

                    return true;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Rows are loaded with ToList inside the context, but the Select is deferred. Guid.Parse
        /// therefore runs when the caller enumerates the result, and a non-GUID attributeuuid
        /// throws FormatException at that point.
        /// </summary>
        public IEnumerable<SensorLatestValuesModel> GetAllChangeSensors()
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (awWindowsAgentProviderDbEntities dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    var result = dbEntities.DeviceSensorValues.ToList().Select(p => new SensorLatestValuesModel()
                    {
                        Udid = Guid.Parse(p.attributeuuid),
                        Value = p.sensorValues
                    });

                    return result;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Deletes every DeviceSensorChanges row with raw SQL. Returns false when the table was
        /// already empty, because the command reports zero affected rows.
        /// </summary>
        public bool ResetDeviceSensorChanges()
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (awWindowsAgentProviderDbEntities dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    return dbEntities.Database.ExecuteSqlCommand("DELETE FROM DeviceSensorChanges") > 0;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Returns the comma-joined GUID list of each change row as stored. The query gives no
        /// ordering, so the order of the strings is not defined.
        /// </summary>
        public IEnumerable<string> GetChangedSensorOverTime()
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (awWindowsAgentProviderDbEntities dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    var result = dbEntities.DeviceSensorChanges.Select(p => p.ChangedSensors);

                    return result.ToList();
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Creates the evaluation queue row only when none exists for deviceActionType, so repeated
        /// calls are harmless and return true once the row exists.
        /// </summary>
        public bool SeedDeviceActionQueue()
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (awWindowsAgentProviderDbEntities dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    var customQueryEvaluationQueues =
                        dbEntities.DeviceActionQueues.FirstOrDefault(p => p.ActionType == deviceActionType);
                    if (customQueryEvaluationQueues == null)
                    {
                        dbEntities.DeviceActionQueues.Add(new DeviceActionQueue()
                        {
                            ActionID = Guid.NewGuid().ToString(),
                            ActionType = QueueActionType.DeviceSensorEvaluation.ToString(),
                            Status = String.Empty,
                            LastExecutionTime = DateTime.Now,
                        });
                        return dbEntities.SaveChanges() > 0;
                    }

                    return true;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        public DateTime? GetLastExecutionTime()
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (awWindowsAgentProviderDbEntities dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    var customQueryEvaluationQueue =
                        dbEntities.DeviceActionQueues.FirstOrDefault(p => p.ActionType == deviceActionType);
                    // Without a seeded queue row, this reports the current local time, not null.
                    return customQueryEvaluationQueue != null ? customQueryEvaluationQueue.LastExecutionTime : DateTime.Now;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Overwrites the queue row's last execution time. Returns false when no row exists.
        /// Otherwise the result reflects whether SaveChanges wrote a row.
        /// </summary>
        public bool SaveLastExecutionTime(DateTime lastExecutedValue)
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (awWindowsAgentProviderDbEntities dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    var customQueryEvaluationQueue =
                        dbEntities.DeviceActionQueues.FirstOrDefault(p => p.ActionType == deviceActionType);
                    if (customQueryEvaluationQueue != null)
                    {
                        customQueryEvaluationQueue.LastExecutionTime = lastExecutedValue;
                        return dbEntities.SaveChanges() > 0;
                    }

                    return false;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Returns the Uuid of every definition as a Guid. Rows with the same GUID collapse to one
        /// even when their text differs in letter case.
        /// </summary>
        public IEnumerable<Guid> GetAllCurrentSensors()
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (awWindowsAgentProviderDbEntities dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    var sensors = dbEntities.CustomQueryDetails.Select(
                        p => p.Uuid).ToList().Select(p => new Guid(p));
                    return sensors.Distinct();
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Deletes the definitions matching each GUID, and the value row of each such GUID, in one
        /// SaveChanges call.
        /// </summary>
        public void DeleteDeviceSensors(IEnumerable<Guid> sensorsToDelete)
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (awWindowsAgentProviderDbEntities dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    var customQueryDetails = new List<CustomQueryDetail>();
                    var listOfSensorValues = new List<DeviceSensorValue>();
                    foreach (var sensorToDelete in sensorsToDelete)
                    {
                        // Guid.ToString produces the lowercase hyphenated form, and it is compared
                        // to Uuid as a string inside the SQL query.
                        var sensorUdid = sensorToDelete.ToString();
                        var sensorToDeleteDetails =
                            dbEntities.CustomQueryDetails.Where(p => p.Uuid == sensorUdid);
                        // A GUID with no definition is skipped entirely, so its value row, if any,
                        // is left in place.
                        if (sensorToDeleteDetails.Any())
                        {
                            // The query is run again here to load the matching rows, after Any ran
                            // it once to check for existence.
                            customQueryDetails.AddRange(sensorToDeleteDetails);
                            var sensorValue =
                                dbEntities.DeviceSensorValues.FirstOrDefault(p => p.attributeuuid == sensorUdid);
                            if (sensorValue != null)
                            {
                                listOfSensorValues.Add(sensorValue);
                            }
                        }
                    }

                    if (customQueryDetails.Any())
                    {
                        dbEntities.CustomQueryDetails.RemoveRange(customQueryDetails);
                    }

                    if (listOfSensorValues.Any())
                    {
                        dbEntities.DeviceSensorValues.RemoveRange(listOfSensorValues);
                    }

                    dbEntities.SaveChanges();
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Looks up a definition by ScriptUuid, not by Uuid, comparing case-insensitively in memory
        /// after loading all rows. Returns null when none matches. Every row checked before a match
        /// must have a non-null ScriptUuid, since Equals is called on it.
        /// </summary>
        public CustomQueryDetailModel GetSensorDefinition(Guid sensorUuid)
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (awWindowsAgentProviderDbEntities dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    var customQueryDetailEntity =
                        dbEntities.CustomQueryDetails.AsEnumerable().Where(sensorDetail =>
                                                sensorDetail.ScriptUuid.Equals(
                                                    sensorUuid.ToString(),
                                                    StringComparison.InvariantCultureIgnoreCase))
                                            .FirstOrDefault();

                    return customQueryDetailEntity == null ? null : MapEntityToModel(customQueryDetailEntity);
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Returns the first definition whose Name equals the argument ignoring case, or null. Rows
        /// that repeat a Name are not filtered here, so the first loaded row wins.
        /// </summary>
        public CustomQueryDetailModel GetSensorByName(string name)
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (awWindowsAgentProviderDbEntities dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    var customQueryDetailEntity =
                        dbEntities.CustomQueryDetails.AsEnumerable().Where(sensorDetail =>
                                                sensorDetail.Name.Equals(
                                                    name,
                                                    StringComparison.InvariantCultureIgnoreCase))
                                            .FirstOrDefault();

                    return customQueryDetailEntity == null ? null : MapEntityToModel(customQueryDetailEntity);
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Sets ScriptUuid on the first definition with this name, ignoring case. Returns false
        /// when no name matches or when nothing changed, since SaveChanges then writes no rows.
        /// </summary>
        public bool UpdateScriptUuidInDefinition(string sensorUuid, string sensorName)
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (awWindowsAgentProviderDbEntities dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    var customQueryDetail =
                        dbEntities.CustomQueryDetails.AsEnumerable().Where(sensorDetail => sensorDetail.Name.Equals(sensorName, StringComparison.InvariantCultureIgnoreCase)).FirstOrDefault();
                    if (customQueryDetail != null)
                    {
                        customQueryDetail.ScriptUuid = sensorUuid;
                    }

                    return dbEntities.SaveChanges() > 0;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }
        public IEnumerable<DeviceSensorValueModel> GetAllDeviceSensorValues()
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (awWindowsAgentProviderDbEntities dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    // The projection runs in SQL, and ToList materializes it before the context is
                    // disposed, so the caller gets a finished list.
                    return dbEntities.DeviceSensorValues.Select(p => new DeviceSensorValueModel()
                    {
                        AttributeUuid = p.attributeuuid,
                        ExecutionLogs = p.ExecutionLogs,
                        ExitCode = p.ExitCode,
                        LastExecutedTime = p.LastExecutedTime,
                        SensorValues = p.sensorValues
                    }).ToList();
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }

        /// <summary>
        /// Tells whether timestamp is later than baselineTimestamp. Both are first parsed with the
        /// invariant culture, the same culture UpdateCustomQuerySampleHashMap writes with. If
        /// either fails to parse, including null, the strings are compared ordinally.
        /// </summary>
        private static bool IsLaterThan(string timestamp, string baselineTimestamp)
        {
            DateTime current, baseline;
            if (!DateTime.TryParse(timestamp, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out current) ||
                !DateTime.TryParse(baselineTimestamp, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out baseline))
            {
                // Ordinal order matches time order only for formats that put larger units first.
                // The invariant month/day/year form does not, which is why this is only the
                // fallback.
                return String.CompareOrdinal(timestamp, baselineTimestamp) > 0;
            }

            return current > baseline;
        }

        /// <summary>
        /// Builds a new entity from the model. SubscribedEvents must not be null. TriggerSchedule
        /// is always stored as an empty string.
        /// </summary>
        private CustomQueryDetail MapModelToEntity(CustomQueryDetailModel detailModel)
        {
            StringBuilder stringBuilder = new StringBuilder();
            foreach (var subscribedEvent in detailModel.SubscribedEvents)
            {
                // Each event name is followed by a comma. For the events A and B the builder holds
                // "A,B,", and the Substring below cuts the last comma to give "A,B". No events
                // gives "".
                stringBuilder.Append(subscribedEvent.ToString() + ",");
            }
            var eventType = stringBuilder.ToString();
            eventType = string.IsNullOrEmpty(eventType) ? eventType : eventType.Substring(0, eventType.Length - 1);
            return new CustomQueryDetail()
            {
                Name = detailModel.Name,
                OrganizationGroupUuid = detailModel.OrganizationGroupUuid,
                Uuid = detailModel.Uuid,
                QueryType = detailModel.QueryType,
                AttributeGroup = detailModel.AttributeGroup,
                CommandDefinition = detailModel.CommandDefinition,
                ExecutionContext = detailModel.ExecutionContext.ToString(),
                IncludeInSmartGroups = detailModel.IncludeInSmartGroups,
                MaxLength = detailModel.MaxLength,
                SampleTrigger = (int)detailModel.SampleTrigger,
                Timeout = detailModel.Timeout,
                TriggerEvent = eventType,
                TriggerSchedule = string.Empty,
                UseAsLookupValue = detailModel.UseAsLookupValue,
                ValueDataType = detailModel.ValueDataType,
                ExecutionArchitecture = detailModel.ExecutionArchitecture.ToString(),
                ScriptUuid = detailModel.SensorUuid
            };
        }

        /// <summary>
        /// Rebuilds the model from a stored row. TriggerEvent must not be null. Event names,
        /// ExecutionContext and SampleTrigger are parsed ignoring case, and an unknown name throws
        /// ArgumentException.
        /// </summary>
        private CustomQueryDetailModel MapEntityToModel(CustomQueryDetail detailEntity)
        {
            // Empty pieces are dropped and each piece is trimmed, so both "" and "A, B" parse
            // cleanly.
            List<CustomQueryEvent> customQueryEvents = detailEntity.TriggerEvent.Split(',').Where(subscribedEvent => !String.IsNullOrEmpty(subscribedEvent)).Select(subscribedEvent => (CustomQueryEvent)Enum.Parse(typeof(CustomQueryEvent), subscribedEvent.Trim(), true)).ToList();
            ExecutionArchitecture executionArchitecture = ExecutionArchitecture.Native;
            if (!string.IsNullOrWhiteSpace(detailEntity.ExecutionArchitecture))
                Enum.TryParse(detailEntity.ExecutionArchitecture, out executionArchitecture);
            return new CustomQueryDetailModel()
            {
                Name = detailEntity.Name,
                OrganizationGroupUuid = detailEntity.OrganizationGroupUuid,
                Uuid = detailEntity.Uuid,
                QueryType = detailEntity.QueryType,
                AttributeGroup = detailEntity.AttributeGroup,
                CommandDefinition = detailEntity.CommandDefinition,
                ExecutionContext = (ExecutionContext)Enum.Parse(typeof(ExecutionContext), detailEntity.ExecutionContext, true),
                IncludeInSmartGroups = detailEntity.IncludeInSmartGroups,
                MaxLength = detailEntity.MaxLength.GetValueOrDefault(DefaultMaxLength),
                SampleTrigger =
                    (CustomQuerySampleTriggerType)Enum.Parse(typeof(CustomQuerySampleTriggerType),
                        detailEntity.SampleTrigger.ToString(), true),
                Timeout = detailEntity.Timeout.GetValueOrDefault(DefaultTimeout),
                SubscribedEvents = customQueryEvents,
                UseAsLookupValue = detailEntity.UseAsLookupValue,
                ValueDataType = detailEntity.ValueDataType,
                ExecutionArchitecture = executionArchitecture,
                SensorUuid = detailEntity.ScriptUuid,
            };
        }

        /// <summary>
        /// Blanks ExecutionLogs on every value row. GetSensorLogs calls it only after releasing the
        /// semaphore, because this method waits on it again. The bool result is ignored by that
        /// caller.
        /// </summary>
        private bool ClearSensorLogs()
        {
            Helper.AgentDatabaseSemaphore.Wait();
            try
            {
                using (awWindowsAgentProviderDbEntities dbEntities = new awWindowsAgentProviderDbEntities(helper))
                {
                    var sensorValues = dbEntities.DeviceSensorValues.Select(value => value);
                    foreach (var value in sensorValues)
                    {
                        value.ExecutionLogs = string.Empty;
                    }

                    // Returns false when no row was written, for example when there are no value
                    // rows at all.
                    return dbEntities.SaveChanges() > 0;
                }
            }
            finally
            {
                Helper.AgentDatabaseSemaphore.Release();
            }
        }
    }
}
