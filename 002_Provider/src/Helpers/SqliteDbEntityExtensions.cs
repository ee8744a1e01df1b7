/*
 * Maps rows of the SQLite-backed Provider entity classes to and from the typed models used by the
 * baseline, workflow-engine, time-window, script, desired-state action/override, trigger and
 * task-scheduler code. Going from entity to model, stored text is turned back into typed values:
 * GUIDs, enum names or numbers, JSON documents and round-trip date strings. Going from model to
 * entity, those values are flattened back into strings, numbers and JSON. The Update methods
 * change the entity they are given and return it, rather than building a new one. Workflow
 * conversions call the step conversions once per step, and the list overloads call the single-item
 * conversions. Several methods stamp DateTime.Now or DateTime.UtcNow, so the stored timestamps
 * depend on when the call is made.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.ConflictResolution;
using LanvaRen.UEM.TimeWindow.Entities;
using LanvaRen.UEM.WorkflowEngine;
using LanvaRen.UEM.WorkflowEngine.Entity;
using LanvaRen.UEM.WorkflowEngine.Enums;
using VELVEREN.Win32.Agent.Entity.Script;
using Core.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ComplianceStatus = Core.Model.ComplianceStatus;
using ExecutionErrorCode = LanvaRen.UEM.WorkflowEngine.Enums.ExecutionErrorCode;
using ScriptParser = VELVEREN.Win32.Agent.Entity.Script;
using TimeWindowEntity = LanvaRen.UEM.TimeWindow.Entities;
using ResourceType = LanvaRen.UEM.DesiredStateManagement.Entity.ResourceType;


namespace Provider.Helpers
{
    /// <summary>
    /// Provide conversion method to convert SQLite DB entities to required model
    /// </summary>
    public static class SqliteDbEntityExtensions
    {
        /// <summary>
        /// Converts to the baseline status.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns><see cref="BaselineStatus" /></returns>
        public static BaselineStatus ToBaselineStatus(this BaselineStatusModel model)
        {
            // The model's enum values are widened to long for storage, and ToBaselineStatusModel
            // parses those numbers back. Nullable model fields are copied unchanged, so a null
            // model value stays null in the row.
            return new BaselineStatus()
            {
                BaselineId = model.BaselineId,
                Name = model.BaselineName,
                Status = (long)model.Status,
                ErrorCode = model.ErrorCode,
                ErrorMessage = model.ErrorMessage,
                RetryCount = model.RetryCount,
                ServerStatus = (long)model.ServerStatus,
                BaselineType = (long)model.BaselineType,
                BaselineHash = model.BaselineHash,
                LastAppliedDate = model.LastAppliedDate,
                HashAlgorithmType = (long)model.HashType,
                BaselineVersion = (long)model.BaselineVersion,
                Id = (long)model.Id,
                LastReappliedDate = model.LastReappliedDate,
                ComplianceStatus = (long)model.ComplianceStatus
            };
        }

        /// <summary>
        /// Converts to the baseline status model.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <returns><see cref="BaselineStatusModel" /></returns>
        public static BaselineStatusModel ToBaselineStatusModel(this BaselineStatus entity)
        {
            // Stored enums are held as numbers, so each one is rebuilt by parsing its numeric
            // text. A stored ServerStatus of 2, for example, gives "2", and Enum.Parse returns
            // (Status)2. Enum.Parse accepts a number even when it names no member. The nullable
            // columns ServerStatus, BaselineType and HashAlgorithmType fall back to "0", the
            // member whose value is zero. ErrorCode, RetryCount and Id default to 0 and
            // BaselineVersion defaults to 1. Status and ComplianceStatus get no null fallback.
            return new BaselineStatusModel()
            {
                BaselineId = entity.BaselineId,
                BaselineName = entity.Name,
                Status = (Status)Enum.Parse(typeof(Status), entity.Status.ToString()),
                ErrorCode = entity.ErrorCode ?? 0,
                ErrorMessage = entity.ErrorMessage,
                RetryCount = entity.RetryCount ?? 0,
                ServerStatus = (Status)Enum.Parse(typeof(Status), entity.ServerStatus == null ? "0" : entity.ServerStatus.ToString()),
                BaselineHash = entity.BaselineHash,
                LastAppliedDate = entity.LastAppliedDate,
                BaselineType = (BaselineTemplateType)Enum.Parse(typeof(BaselineTemplateType), entity.BaselineType == null ? "0" : entity.BaselineType.ToString()),
                HashType = (HashAlgorithm)Enum.Parse(typeof(HashAlgorithm), entity.HashAlgorithmType == null ? "0" : entity.HashAlgorithmType.ToString()),
                BaselineVersion = (int)(entity.BaselineVersion ?? 1),
                Id = (int)(entity.Id ?? 0),
                LastReappliedDate = entity.LastReappliedDate,
                ComplianceStatus = (ComplianceStatus)Enum.Parse(typeof(ComplianceStatus), entity.ComplianceStatus.ToString())
            };
        }

        /// <summary>
        /// Converts to the baseline process model.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <returns><see cref="BaselineConcurrencyStatusModel" /></returns>
        public static BaselineConcurrencyStatusModel ToBaselineConcurrencyStatusModel(this BaselineConcurrencyStatus entity)
        {
            // ProcessStatus is parsed from its numeric text. A missing ProcessType is read as "0",
            // so it becomes the ProcessType member with value zero and does not fail the parse.
            return new BaselineConcurrencyStatusModel()
            {
                Id = entity.Id,
                ProcessName = entity.ProcessName,
                Status = (ConcurrencyStatus)Enum.Parse(typeof(ConcurrencyStatus), entity.ProcessStatus.ToString()),
                CreatedDate = entity.CreatedDate,
                UpdatedDate = entity.UpdatedDate,
                ProcessType = (ProcessType)(Enum.Parse(typeof(ProcessType), entity.ProcessType.HasValue ? entity.ProcessType.ToString() : "0"))
            };
        }

        /// <summary>
        /// Converts to the baseline concurrency status.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns><see cref="BaselineConcurrencyStatus" /></returns>
        public static BaselineConcurrencyStatus ToBaselineConcurrencyStatus(this BaselineConcurrencyStatusModel model)
        {
            // This is the reverse of ToBaselineConcurrencyStatusModel. Status is stored as an int
            // and ProcessType as a long, which the model conversion reads back with Enum.Parse.
            return new BaselineConcurrencyStatus()
            {
                Id = model.Id,
                ProcessName = model.ProcessName,
                ProcessStatus = (int)model.Status,
                CreatedDate = model.CreatedDate,
                UpdatedDate = model.UpdatedDate,
                ProcessType = (long)model.ProcessType
            };
        }

        /// <summary>
        /// Converts to the telemetry setting model.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <returns><see cref="TelemetrySettingModel" /></returns>
        public static TelemetrySettingModel ToTelemetrySettingModel(this TelemetrySetting entity)
        {
            // A plain field-for-field copy of the key, value and update date. No parsing or
            // defaulting happens, so null values pass through as they are.
            return new TelemetrySettingModel()
            {
                Key = entity.Key,
                Value = entity.Value,
                UpdatedDate = entity.UpdatedDate
            };
        }

        /// <summary>
        /// Converts to the telemetry setting model.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns><see cref="TelemetrySetting" /></returns>
        public static TelemetrySetting ToTelemetrySetting(this TelemetrySettingModel model)
        {
            // The mirror of ToTelemetrySettingModel. It copies the same three fields with no
            // conversion.
            return new TelemetrySetting()
            {
                Key = model.Key,
                Value = model.Value,
                UpdatedDate = model.UpdatedDate
            };
        }

        /// <summary>
        /// To Workflow Model
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public static LanvaRen.UEM.WorkflowEngine.Workflow ToWorkflowModel(this Provider.Workflow entity)
        {
            // StartAt and Uuid are stored as GUID text. new Guid throws a FormatException when the
            // text is not a valid GUID. Every stored step is converted with ToWorkflowStepModel.
            // WorkflowSteps must not be null, because Select rejects a null source.
            var model = new LanvaRen.UEM.WorkflowEngine.Workflow()
            {
                Comment = entity.Comment,
                WorkflowName = entity.Name,
                StartAt = new Guid(entity.StartAt),
                Version = entity.Version,
                SchemaVersion = entity.SchemaVersion,
                WorkflowUuid = new Guid(entity.Uuid),
                Steps = entity.WorkflowSteps.Select(s => s.ToWorkflowStepModel()).ToList()
            };
            return model;
        }

        /// <summary>
        /// To Workflow Entity
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static Provider.Workflow ToWorkflowEntity(this LanvaRen.UEM.WorkflowEngine.Workflow model)
        {
            // The GUIDs are written in the default hyphenated ToString format, which new Guid in
            // ToWorkflowModel parses back. Steps go through ToWorkflowStepEntity, so their JSON
            // columns are filled the same way as for single steps.
            var entity = new Provider.Workflow()
            {
                Comment = model.Comment,
                Name = model.WorkflowName,
                StartAt = model.StartAt.ToString(),
                Version = model.Version,
                SchemaVersion = model.SchemaVersion,
                Uuid = model.WorkflowUuid.ToString(),
                Type = string.Empty, //(Regarding Data type Breaking Change(Workflow to Hub)) Mapping the parent Type to empty string.
                WorkflowSteps = model.Steps.Select(s => s.ToWorkflowStepEntity()).ToList()
            };

            return entity;
        }

        /// <summary>
        /// To Work flow steps model
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public static LanvaRen.UEM.WorkflowEngine.WorkflowStep ToWorkflowStepModel(this Provider.WorkflowStep entity)
        {
            // Type is parsed by name with ignoreCase set to true, so "task" and "Task" give the
            // same StateType. Catches, Retries and TimeWindowPolicy are JSON text columns. A null
            // column becomes a null list or policy instead of being deserialized. TimeoutSeconds
            // is cast explicitly to int.
            var model = new LanvaRen.UEM.WorkflowEngine.WorkflowStep
            {
                StepUuid = new Guid(entity.Uuid),
                StepName = entity.Name,
                Type = (StateType)Enum.Parse(typeof(StateType), entity.Type, true),
                Children = entity.Children,
                End = entity.End,
                Next = entity.Next,
                Parameters = entity.Parameters,
                Resource = entity.Resource,
                Scope = entity.Scope,
                WorkflowUuid = new Guid(entity.WorkflowUuid),
                Catches = entity.Catches != null ? JsonConvert.DeserializeObject<List<LanvaRen.UEM.WorkflowEngine.Entity.Catch>>(entity.Catches) : null,
                Retries = entity.Retries != null ? JsonConvert.DeserializeObject<List<LanvaRen.UEM.WorkflowEngine.Entity.Retry>>(entity.Retries) : null,
                TimeoutSeconds = (int)entity.TimeoutSeconds,
                TimeWindowPolicy = entity.TimeWindowPolicy != null ? JsonConvert.DeserializeObject<LanvaRen.UEM.WorkflowEngine.Entity.TimeWindowPolicy>(entity.TimeWindowPolicy) : null,
            };

            return model;
        }

        /// <summary>
        /// To Workflow step entity
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static Provider.WorkflowStep ToWorkflowStepEntity(this LanvaRen.UEM.WorkflowEngine.WorkflowStep model)
        {
            // This is the inverse of ToWorkflowStepModel. Type is stored as the enum name, and the
            // retry, catch and time-window structures are serialized with Newtonsoft's default
            // settings. Null structures stay null, so the model conversion maps them back to null.
            var entity = new Provider.WorkflowStep
            {
                Uuid = model.StepUuid.ToString(),
                Name = model.StepName,
                Type = model.Type.ToString(),
                Children = model.Children,
                End = model.End,
                Next = model.Next,
                Parameters = model.Parameters,
                Resource = model.Resource,
                Scope = model.Scope,
                WorkflowUuid = model.WorkflowUuid.ToString(),
                Catches = model.Catches != null ? JsonConvert.SerializeObject(model.Catches) : null,
                Retries = model.Retries != null ? JsonConvert.SerializeObject(model.Retries) : null,
                TimeoutSeconds = model.TimeoutSeconds,
                TimeWindowPolicy = model.TimeWindowPolicy != null ? JsonConvert.SerializeObject(model.TimeWindowPolicy) : null,
            };

            return entity;
        }

        /// <summary>
        /// To Device Workflow Model
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public static DeviceWorkflow ToDeviceWorkflowModel(this Provider.WorkflowStatus entity)
        {
            // A LastModifiedOn of DateTime.MinValue means the column was never set. It is replaced
            // with the current UTC time on the passed entity itself, so the caller's object also
            // changes.
            if (entity.LastModifiedOn == DateTime.MinValue)
            {
                entity.LastModifiedOn = DateTime.UtcNow;
            }

            // An empty or null Status is read as InProgress. Any other text is parsed by name with
            // case ignored, and unknown names throw. ContextIdentifier holds the device GUID.
            var model = new DeviceWorkflow
            {
                WorkflowUuid = new Guid(entity.WorkflowUuid),
                Status = string.IsNullOrEmpty(entity.Status) ? LanvaRen.UEM.WorkflowEngine.WorkflowStatus.InProgress : (LanvaRen.UEM.WorkflowEngine.WorkflowStatus)Enum.Parse(typeof(LanvaRen.UEM.WorkflowEngine.WorkflowStatus), entity.Status, true),
                DeviceUuid = new Guid(entity.ContextIdentifier),
                LastModifiedOn = entity.LastModifiedOn
            };

            return model;
        }

        /// <summary>
        /// To Device Workflow Step Model
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public static DeviceWorkflowStep ToDeviceWorkflowStepModel(this Provider.WorkflowStepStatus entity)
        {
            // As in ToDeviceWorkflowModel, an unset LastModifiedOn is backfilled with UTC now on
            // the caller's entity.
            if (entity.LastModifiedOn == DateTime.MinValue)
            {
                entity.LastModifiedOn = DateTime.UtcNow;
            }

            // An empty Status maps to NotEvaluated. Input and Output are stored JSON text and are
            // parsed into JToken trees, so invalid JSON throws here. The error code is resolved
            // through ExecutionErrorCode.FromValue, and the retry plan is deserialized from JSON.
            // Each of these stays null when its column is null.
            var model = new DeviceWorkflowStep
            {
                StepUuid = new Guid(entity.StepUuid),
                Status = string.IsNullOrEmpty(entity.Status) ? LanvaRen.UEM.WorkflowEngine.WorkflowStepStatus.NotEvaluated : (LanvaRen.UEM.WorkflowEngine.WorkflowStepStatus)Enum.Parse(typeof(LanvaRen.UEM.WorkflowEngine.WorkflowStepStatus), entity.Status, true),
                DeviceUuid = new Guid(entity.ContextIdentifier),
                LastModifiedOn = entity.LastModifiedOn,
                Input = entity.Input != null ? JToken.Parse(entity.Input) : null,
                Output = entity.Output != null ? JToken.Parse(entity.Output) : null,
                ExecutionErrorCode = entity.ExecutionErrorCode != null ? ExecutionErrorCode.FromValue(entity.ExecutionErrorCode) : null,
                IsErrorCaught = entity.IsErrorCaught,
                AttemptedRetryPlan = entity.AttemptedRetryPlan != null ? JsonConvert.DeserializeObject<LanvaRen.UEM.WorkflowEngine.Entity.Retry>(entity.AttemptedRetryPlan) : null
            };

            return model;
        }


        /// <summary>
        /// To App Metadata Model.
        /// </summary>
        /// <param name="entity">App Metadata Entity.</param>
        public static AppMetadataModel ToAppMetadataModel(this Provider.AppMetadata entity)
        {
            // A null Target is normalized to an empty string. All other fields are copied
            // unchanged.
            var model = new AppMetadataModel
            {
                ProductCode = entity.ProductCode,
                PackageId = entity.PackageId,
                Version = entity.Version,
                ApplicationUuId = entity.ApplicationUuid,
                Target = entity.Target ?? "",
                ApplicationSourceType = entity.ApplicationSourceType,
            };

            return model;
        }

        /// <summary>
        /// To Workflow Status Entity
        /// </summary>
        /// <param name="model"></param>
        /// <param name="entity"></param>
        /// <returns></returns>
        public static WorkflowStatus ToWorkflowStatusEntity(this DeviceWorkflow model, WorkflowStatus entity = null)
        {
            // If no entity is passed, a new row object is created. Otherwise the given entity is
            // overwritten in place and returned, so an existing row can be updated without
            // replacing it.
            if (entity == null)
            {
                entity = new WorkflowStatus();
            }

            // The status is stored by enum name, which the case-insensitive parse in
            // ToDeviceWorkflowModel reads back.
            entity.WorkflowUuid = model.WorkflowUuid.ToString();
            entity.Status = model.Status.ToString();
            entity.ContextIdentifier = model.DeviceUuid.ToString();
            // The model's own LastModifiedOn is ignored. The row gets the local time of this call,
            // while the backfill in ToDeviceWorkflowModel uses UTC.
            entity.LastModifiedOn = DateTime.Now;

            return entity;
        }

        /// <summary>
        /// To Workflow Step Status Entity
        /// </summary>
        /// <param name="model"></param>
        /// <param name="entity"></param>
        /// <returns></returns>
        public static WorkflowStepStatus ToWorkflowStepStatusEntity(this DeviceWorkflowStep model, WorkflowStepStatus entity = null)
        {
            // Same create-or-update pattern as ToWorkflowStatusEntity: a passed entity is changed
            // in place.
            if (entity == null)
            {
                entity = new WorkflowStepStatus();
            }

            entity.StepUuid = model.StepUuid.ToString();
            entity.Status = model.Status.ToString();
            entity.ContextIdentifier = model.DeviceUuid.ToString();
            // Local time of the call, as in ToWorkflowStatusEntity.
            entity.LastModifiedOn = DateTime.Now;
            // The JToken values are written back as JSON text, which JToken.Parse in
            // ToDeviceWorkflowStepModel reads back. A null token gives a null column.
            entity.Input = model.Input?.ToString();
            entity.Output = model.Output?.ToString();
            entity.ExecutionErrorCode = model.ExecutionErrorCode?.Value;
            entity.IsErrorCaught = model.IsErrorCaught;

            // Only a non-null plan is written. When an existing entity is passed and the model has
            // no plan, the previously stored AttemptedRetryPlan stays in the row.
            if (model.AttemptedRetryPlan != null)
            {
                entity.AttemptedRetryPlan = JsonConvert.SerializeObject(model.AttemptedRetryPlan);
            }

            return entity;
        }

        /// <summary>
        /// To App Metadata Entity.
        /// </summary>
        /// <param name="model">App Metadata Model.</param>
        public static AppMetadata ToAppMetaDataEntity(this AppMetadataModel model)
        {
            // The mirror of ToAppMetadataModel. A null Target is stored as an empty string.
            var entity = new AppMetadata
            {
                ProductCode = model.ProductCode,
                PackageId = model.PackageId,
                Version = model.Version,
                ApplicationUuid = model.ApplicationUuId,
                Target = model.Target ?? "",
                ApplicationSourceType = model.ApplicationSourceType
            };

            return entity;
        }

        /// <summary>
        /// To LookUpValue Entity.
        /// </summary>
        /// <param name="model">LookUpValue Model.</param>
        public static LookUpValue ToLookUpValueEntity(this LookUpValueModel model)
        {
            // Each call generates a new random Id. Converting the same model twice therefore gives
            // two rows with different keys.
            var entity = new LookUpValue
            {
                Id = Guid.NewGuid().ToString(),
                Name = model.Name,
                Value = model.Value,
            };

            return entity;
        }

        /// <summary>
        /// To LookUpValue Model.
        /// </summary>
        /// <param name="entity">LookUpValue Entity.</param>
        public static LookUpValueModel ToLookUpValueModel(this LookUpValue entity)
        {
            // Only Name and Value are copied. The entity's generated Id is not carried into the
            // model.
            var model = new LookUpValueModel
            {
                Name = entity.Name,
                Value = entity.Value,
            };

            return model;
        }

        /// <summary>
        /// The time window entity
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns>
        /// TimeWindow entity.
        /// </returns>
        public static TimeWindow ToTimeWindowEntity(this DeviceTimeWindow model)
        {
            // The model's Version is text but the row stores an int. Text such as "7" becomes 7.
            // Text such as "2.1" or "" throws an InvalidCastException before any entity is built.
            if (!int.TryParse(model.Version, out int version))
            {
                throw new InvalidCastException("Time window Version type mismatch");
            }

            // Schedules are stored as JSON, and Type and TimeZone by enum name. ToDeviceTimeWindow
            // and ToTimeWindowModel parse them back. LastUpdatedOn is the local time of the call,
            // not a value taken from the model.
            var entity = new TimeWindow
            {
                Uuid = model.TimeWindowUuid.ToString(),
                Name = model.Name,
                Schedules = JsonConvert.SerializeObject(model.Schedules),
                Type = model.Type.ToString(),
                TimeZone = model.TimeZone.ToString(),
                Version = version,
                LastUpdatedOn = DateTime.Now,
                IsActive = model.IsActive
            };

            return entity;
        }

        /// <summary>
        /// To the script deatils.
        /// </summary>
        /// <param name="script">The script.</param>
        /// <param name="scriptUuid">The script uuid.</param>
        /// <returns></returns>
        public static ScriptDetail ToScriptDetailEntity(this ScriptParser.Script script, Guid scriptUuid)
        {
            // Every text column is normalized so that null or whitespace becomes an empty string.
            // Non-string values are first turned into text with ToString, then given the same
            // check. TimeOut defaults to 120 when the script has none. scriptUuid is a Guid, so
            // its text is never blank and is always the hyphenated form.
            var scriptEntity = new ScriptDetail
            {
                ScriptData = string.IsNullOrWhiteSpace(script.ScriptData) ? string.Empty : script.ScriptData,

                AllowedInCatalog = string.IsNullOrWhiteSpace(script.AllowedInCatalog.ToString()) ? string.Empty : script.AllowedInCatalog.ToString(),

                ExecutionArchitecture = string.IsNullOrWhiteSpace(script.ExecutionArchitecture) ? string.Empty : script.ExecutionArchitecture,

                ExecutionContext = string.IsNullOrWhiteSpace(script.ExecutionContext) ? string.Empty : script.ExecutionContext,

                Name = string.IsNullOrWhiteSpace(script.Name) ? string.Empty : script.Name,

                OgName = string.IsNullOrWhiteSpace(script.OgName) ? string.Empty : script.OgName,

                OgUuid = string.IsNullOrWhiteSpace(script.OgUuid.ToString()) ? string.Empty : script.OgUuid.ToString(),

                Platform = string.IsNullOrWhiteSpace(script.Platform) ? string.Empty : script.Platform,

                ScriptType = string.IsNullOrWhiteSpace(script.ScriptType) ? string.Empty : script.ScriptType,

                TimeOut = script.TimeOut ?? 120,

                ScriptUuid = string.IsNullOrWhiteSpace(scriptUuid.ToString()) ? string.Empty : scriptUuid.ToString(),

                VersionUuid = string.IsNullOrWhiteSpace(script.VersionUuid.ToString()) ? string.Empty : script.VersionUuid.ToString(),

                UserInteraction = script.UserInteraction
            };

            return scriptEntity;
        }

        /// <summary>
        /// To the script variable model.
        /// </summary>
        /// <param name="scriptVariable">The script variable.</param>
        /// <returns><see cref="ScriptVariableModel"/></returns>
        public static ScriptVariableModel ToScriptVariableModel(this ScriptVariable scriptVariable)
        {
            // A direct copy. IsLooKUpValue keeps whatever text ToScriptVariableEntity stored.
            var scriptVariabeModel = new ScriptVariableModel
            {
                ScriptUuid = scriptVariable.ScriptUuid,
                Id = scriptVariable.Id,
                Name = scriptVariable.Name,
                Value = scriptVariable.Value,
                IsLooKUpValue = scriptVariable.IsLooKUpValue
            };

            return scriptVariabeModel;
        }

        /// <summary>
        /// Updates the time window entity.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <param name="entity">The entity.</param>
        public static void UpdateTimeWindowEntity(this DeviceTimeWindow model, TimeWindow entity)
        {
            // Applies the same version check and field mapping as ToTimeWindowEntity to an
            // existing row. Uuid is left untouched, so the row keeps its identity, and
            // LastUpdatedOn moves to local now.
            if (!int.TryParse(model.Version, out int version))
            {
                throw new InvalidCastException("Time window Version type mismatch");
            }

            entity.Name = model.Name;
            entity.Schedules = JsonConvert.SerializeObject(model.Schedules);
            entity.Type = model.Type.ToString();
            entity.TimeZone = model.TimeZone.ToString();
            entity.Version = version;
            entity.LastUpdatedOn = DateTime.Now;
            entity.IsActive = model.IsActive;
        }

        /// <summary>
        /// To DeviceTimeWindow.
        /// </summary>
        /// <param name="entity">The time window entity.</param>
        /// <returns>
        ///     <see cref="DeviceTimeWindow" />
        /// </returns>
        public static DeviceTimeWindow ToDeviceTimeWindow(this TimeWindow entity)
        {
            // The results of TryParse are ignored. An unrecognized Type or TimeZone name leaves
            // the enum at its zero value instead of throwing. Uuid, by contrast, goes through
            // Guid.Parse, which throws on bad text.
            Enum.TryParse(entity.Type, out TimeWindowType type);
            Enum.TryParse(entity.TimeZone, out TimeWindowTimeZone timeZone);

            // The integer Version is turned back into the text form the model uses, so 7 becomes
            // "7". The Schedules JSON is deserialized as a collection of BaseSchedule.
            var model = new DeviceTimeWindow
            {
                TimeWindowUuid = Guid.Parse(entity.Uuid),
                Name = entity.Name,
                Schedules = JsonConvert.DeserializeObject<ICollection<BaseSchedule>>(entity.Schedules),
                Type = type,
                TimeZone = timeZone,
                Version = entity.Version.ToString(),
                IsActive = entity.IsActive,
                LastUpdatedOn = entity.LastUpdatedOn
            };

            return model;
        }

        /// <summary>
        /// To TimeWindow model.
        /// </summary>
        /// <param name="entity">The time window entity.</param>
        /// <returns>
        ///     The time window model.
        /// </returns>
        public static TimeWindowEntity.TimeWindow ToTimeWindowModel(this TimeWindow entity)
        {
            // Uses the same lenient enum parsing as ToDeviceTimeWindow. This model keeps Version
            // as an int and has no LastUpdatedOn.
            Enum.TryParse(entity.Type, out TimeWindowType type);
            Enum.TryParse(entity.TimeZone, out TimeWindowTimeZone timeZone);

            var model = new TimeWindowEntity.TimeWindow
            {
                TimeWindowUuid = Guid.Parse(entity.Uuid),
                Name = entity.Name,
                Schedules = JsonConvert.DeserializeObject<ICollection<BaseSchedule>>(entity.Schedules),
                Type = type,
                TimeZone = timeZone,
                Version = entity.Version,
                IsActive = entity.IsActive
            };

            return model;
        }

        /// <summary>
        ///  To ApplicationAction.
        /// </summary>
        /// <param name="dsmActionStore"></param>
        /// <returns></returns>
        public static ActionEntity ToActionEntity(this DsmActionStore dsmActionStore)
        {
            // The device, resource and user ids go through Guid.Parse, and ResourceType is parsed
            // case-sensitively by name. Any malformed column therefore throws. Source is always
            // set to "HUB", whatever the stored Source column holds.
            var actionEntity = new ActionEntity
            {
                ActionId = dsmActionStore.ActionId,
                ActionType = dsmActionStore.ActionType,
                DeviceUuid = Guid.Parse(dsmActionStore.DeviceUuid),
                ResourceType = (ResourceType)Enum.Parse(typeof(ResourceType), dsmActionStore.ResourceType),
                ResourceUuid = Guid.Parse(dsmActionStore.ResourceUuid),
                Source = "HUB",
                Sources = dsmActionStore.Sources,
                Policy = dsmActionStore.Policy,
                Target = dsmActionStore.Target,
                UserUuid = Guid.Parse(dsmActionStore.UserUuid),
                Version = dsmActionStore.Version,
                MetaData = dsmActionStore.Metadata
            };

            // The status object reuses ActionId as its own ActionStatusId and points back to the
            // new action through Action. The action and its status therefore reference each other.
            // Status is parsed case-sensitively by name.
            actionEntity.ActionStatus = new ActionStatusEntity
            {
                ActionId = dsmActionStore.ActionId,
                ActionStatusId = dsmActionStore.ActionId,
                Action = actionEntity,
                LastModifiedTime = dsmActionStore.LastModifiedOn,
                Status = (ActionStatus)Enum.Parse(typeof(ActionStatus), dsmActionStore.Status)
            };

            return actionEntity;
        }

        /// <summary>
        /// To ApplicationAction list.
        /// </summary>
        /// <param name="dsmActionStores"></param>
        /// <returns></returns>
        public static IQueryable<ActionEntity> ToActionEntityList(this List<DsmActionStore> dsmActionStores)
        {
            // Select is deferred, so nothing is converted until the queryable is enumerated. Each
            // enumeration converts every row again, and parse errors surface at that point, not in
            // this method.
            return dsmActionStores.Select(x => x.ToActionEntity()).AsQueryable();
        }

        /// <summary>
        /// To DsmActionStore.
        /// </summary>
        /// <param name="actionEntity">Action Entity</param>
        /// <returns></returns>
        public static DsmActionStore ToDsmActionStoreEntity(this ActionEntity actionEntity)
        {
            // A new ActionUuid is generated on each call. CreatedOn and LastModifiedOn are both
            // set to UTC now. ActionId is not copied, and ActionStatus must be set because its
            // Status is read. Enums are stored by name so that ToActionEntity can parse them back.
            return new DsmActionStore()
            {
                ActionType = actionEntity.ActionType.ToString(),
                ActionUuid = Guid.NewGuid().ToString(),
                CreatedOn = DateTime.UtcNow,
                LastModifiedOn = DateTime.UtcNow,
                DeviceUuid = actionEntity.DeviceUuid.ToString(),
                ResourceUuid = actionEntity.ResourceUuid.ToString(),
                UserUuid = actionEntity.UserUuid.ToString(),
                Target = actionEntity.Target,
                Status = actionEntity.ActionStatus.Status.ToString(),
                ResourceType = actionEntity.ResourceType.ToString(),
                Version = actionEntity.Version,
                Source = actionEntity.Source,
                Sources = actionEntity.Sources,
                Policy = actionEntity.Policy,
                Metadata = actionEntity.MetaData
            };
        }

        /// <summary>
        /// Updates the script detail entity.
        /// </summary>
        /// <param name="scriptDetailEntity">The script detail entity.</param>
        /// <param name="script">The script.</param>
        /// <returns><see cref="ScriptDetail"/></returns>
        public static ScriptDetail UpdateScriptDetailEntity(this ScriptDetail scriptDetailEntity, ScriptParser.Script script)
        {
            // Applies the same blank-to-empty normalization and 120 default as
            // ToScriptDetailEntity. ScriptUuid is not touched, so the existing row keeps its key.
            scriptDetailEntity.ScriptData = string.IsNullOrWhiteSpace(script.ScriptData) ? string.Empty : script.ScriptData;
            scriptDetailEntity.AllowedInCatalog = string.IsNullOrWhiteSpace(script.AllowedInCatalog.ToString()) ? string.Empty : script.AllowedInCatalog.ToString();
            scriptDetailEntity.ExecutionArchitecture = string.IsNullOrWhiteSpace(script.ExecutionArchitecture) ? string.Empty : script.ExecutionArchitecture;
            scriptDetailEntity.ExecutionContext = string.IsNullOrWhiteSpace(script.ExecutionContext) ? string.Empty : script.ExecutionContext;
            scriptDetailEntity.Name = string.IsNullOrWhiteSpace(script.Name) ? string.Empty : script.Name;
            scriptDetailEntity.OgName = string.IsNullOrWhiteSpace(script.OgName) ? string.Empty : script.OgName;
            scriptDetailEntity.OgUuid = string.IsNullOrWhiteSpace(script.OgUuid.ToString()) ? string.Empty : script.OgUuid.ToString();
            scriptDetailEntity.Platform = string.IsNullOrWhiteSpace(script.Platform) ? string.Empty : script.Platform;
            scriptDetailEntity.ScriptType = string.IsNullOrWhiteSpace(script.ScriptType) ? string.Empty : script.ScriptType;
            scriptDetailEntity.TimeOut = script.TimeOut ?? 120;
            scriptDetailEntity.VersionUuid = string.IsNullOrWhiteSpace(script.VersionUuid.ToString()) ? string.Empty : script.VersionUuid.ToString();
            scriptDetailEntity.UserInteraction = script.UserInteraction;
            return scriptDetailEntity;
        }

        /// <summary>
        /// Tos the script variable entity.
        /// </summary>
        /// <param name="script">The script.</param>
        /// <param name="scriptUuid">The script uuid.</param>
        /// <returns><see cref="IReadOnlyList{ScriptVariable}"/></returns>
        public static IReadOnlyList<ScriptVariable> ToScriptVariableEntity(this ScriptParser.Script script, Guid scriptUuid)
        {
            // Each variable gets a new random Id. IsLookUpValue is stored as its ToString text.
            // ToList runs the projection once, so the ids stay fixed in the returned list. A null
            // ScriptVariables collection makes Select throw.
            var scriptVariables = script.ScriptVariables.Select(variable => new ScriptVariable
            {
                ScriptUuid = scriptUuid.ToString(),
                Id = Guid.NewGuid().ToString(),
                Name = variable.Name,
                Value = variable.Value,
                IsLooKUpValue = variable.IsLookUpValue.ToString()
            }).ToList();

            return scriptVariables;
        }

        /// <summary>
        /// Updates the script execution detail.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <param name="model">The model.</param>
        /// <returns><see cref="ScriptExecutionDetail"/></returns>
        public static ScriptExecutionDetail UpdateScriptExecutionDetail(this ScriptExecutionDetail entity, ScriptExecutionDetailsModel model)
        {
            // Copies the execution results onto the existing entity and leaves ScriptUuid
            // unchanged, so the same row is updated.
            entity.ExecutionStatus = model.ExecutionStatus;
            entity.ExecutionTime = model.ExecutionTime;
            entity.LastExecutionTime = model.LastExecutionTime;
            entity.ExecutionErrors = model.ExecutionErrors;
            entity.ExecutionStatus = model.ExecutionStatus;
            entity.ExecutionResult = model.ExecutionResult;
            entity.ExecutionLogs = model.ExecutionLogs;
            return entity;
        }

        /// <summary>
        /// Tos the script execution detail entity.
        /// </summary>
        /// <param name="model">The model.</param>
        /// <returns><see cref="ScriptExecutionDetail"/></returns>
        public static ScriptExecutionDetail ToScriptExecutionDetailEntity(this ScriptExecutionDetailsModel model)
        {
            // Builds a new execution row keyed by the model's ScriptUuid. The values are copied
            // without conversion.
            return new ScriptExecutionDetail
            {
                ScriptUuid = model.ScriptUuid,
                ExecutionStatus = model.ExecutionStatus,
                ExecutionErrors = model.ExecutionErrors,
                ExecutionResult = model.ExecutionResult,
                ExecutionTime = model.ExecutionTime,
                LastExecutionTime = model.LastExecutionTime,
                ExecutionLogs = model.ExecutionLogs
            };
        }

        /// <summary>
        /// To the script details model.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <returns>Core <see cref="ScriptDetailsModel"/></returns>
        public static ScriptDetailsModel ToScriptDetailsModel(this ScriptDetail entity)
        {
            // A direct copy. Null or blank text has already been replaced by empty strings when
            // the row was written.
            return new ScriptDetailsModel
            {
                ScriptUuid = entity.ScriptUuid,
                // Not Converting to Base64 string because storing as Base64 string.
                ScriptData = entity.ScriptData,
                Name = entity.Name,
                ExecutionContext = entity.ExecutionContext,
                AllowedInCatalog = entity.AllowedInCatalog,
                ExecutionArchitecture = entity.ExecutionArchitecture,
                OgName = entity.OgName,
                Platform = entity.Platform,
                ScriptType = entity.ScriptType,
                OgUuid = entity.OgUuid,
                VersionUuid = entity.VersionUuid,
                TimeOut = entity.TimeOut,
                UserInteraction = entity.UserInteraction
            };
        }

        /// <summary>
        /// To the script execution details model.
        /// </summary>
        /// <param name="entity">The entity.</param>
        /// <returns><see cref="ScriptExecutionDetailsModel"/></returns>
        public static ScriptExecutionDetailsModel ToScriptExecutionDetailsModel(this ScriptExecutionDetail entity)
        {
            // A null LastExecutionTime becomes default(DateTime), which is DateTime.MinValue,
            // because the model field is not nullable.
            return new ScriptExecutionDetailsModel
            {
                ScriptUuid = entity.ScriptUuid,
                ExecutionTime = entity.ExecutionTime,
                ExecutionStatus = entity.ExecutionStatus,
                ExecutionErrors = entity.ExecutionErrors,
                ExecutionResult = entity.ExecutionResult,
                LastExecutionTime = entity.LastExecutionTime ?? default(DateTime),
                ExecutionLogs = entity.ExecutionLogs
            };
        }

        /// <summary>
        /// To WorkflowTrigger.
        /// </summary>
        /// <param name="entities"></param>
        /// <returns></returns>
        public static List<LanvaRen.UEM.WorkflowEngine.Entity.WorkflowTrigger> ToWorkflowTrigger(this List<WorkflowTrigger> entities)
        {
            // Builds a new model list. Unparsable rows do not throw; they fall back to zero
            // values.
            List<LanvaRen.UEM.WorkflowEngine.Entity.WorkflowTrigger> workflowTriggerModelList = new List<LanvaRen.UEM.WorkflowEngine.Entity.WorkflowTrigger>();
            foreach (WorkflowTrigger entity in entities)
            {
                LanvaRen.UEM.WorkflowEngine.Entity.WorkflowTrigger workflowTriggerModel = new LanvaRen.UEM.WorkflowEngine.Entity.WorkflowTrigger();
                workflowTriggerModel.TriggerId = entity.WorkflowTriggerId;
                // Enum.TryParse accepts either a member name or a numeric string. Anything else
                // gives 0, the zero-valued trigger type.
                workflowTriggerModel.TriggerType = Enum.TryParse(entity.TriggerType, out LanvaRen.UEM.WorkflowEngine.Entity.TriggerType triggerType) ? triggerType : 0;
                workflowTriggerModel.TriggerEventValue = Enum.TryParse(entity.EventTriggerValue, out LanvaRen.UEM.WorkflowEngine.Entity.TriggerEvent eventTriggerValue) ? eventTriggerValue : 0;
                // The minute count is parsed as an int and then widened to long. "15" gives 15.
                // Text such as "abc", or "3000000000" (which is beyond int range), gives 0.
                workflowTriggerModel.ScheduleTriggerValueInMins = (long)(int.TryParse(entity.SchedulerTriggerValue, out int schedulerTriggerValue) ? schedulerTriggerValue : 0);
                workflowTriggerModelList.Add(workflowTriggerModel);
            }
            return workflowTriggerModelList;
        }

        /// <summary>
        /// To ConfigMapEntry.
        /// </summary>
        /// <param name="workflowConfig"></param>
        /// <returns></returns>
        public static WorkflowConfigMap ToConfigMapEntry(this LanvaRen.UEM.WorkflowEngine.Entity.WorkflowConfig workflowConfig)
        {
            // Links a workflow to its config bundle by storing both ids as GUID text.
            WorkflowConfigMap configEntity = new WorkflowConfigMap()
            {
                WorkflowUuid = workflowConfig.WorkflowUuid.ToString(),
                ConfigBundleUuid = workflowConfig.ConfigBundleId.ToString()
            };
            return configEntity;
        }

        /// <summary>
        /// To WorkflowTriggerEntity.
        /// </summary>
        /// <param name="workflowConfig"></param>
        /// <returns></returns>
        public static IEnumerable<WorkflowTrigger> ToTriggers(this LanvaRen.UEM.WorkflowEngine.Entity.WorkflowConfig workflowConfig)
        {
            // The reverse of ToWorkflowTrigger. Each trigger is stored with its bundle id, its
            // enum names and its minute count as text. WorkflowTriggerId is not set here.
            List<WorkflowTrigger> workflowTriggerList = new List<WorkflowTrigger>();
            foreach (LanvaRen.UEM.WorkflowEngine.Entity.WorkflowTrigger trigger in workflowConfig.Triggers)
            {

                WorkflowTrigger entity = new WorkflowTrigger();
                entity.ConfigBundleId = workflowConfig.ConfigBundleId.ToString();
                entity.EventTriggerValue = trigger.TriggerEventValue.ToString();
                entity.SchedulerTriggerValue = trigger.ScheduleTriggerValueInMins.ToString();
                entity.TriggerType = trigger.TriggerType.ToString();

                workflowTriggerList.Add(entity);
            }

            return workflowTriggerList;
        }

        /// <summary>
        /// To Trigger Scheduler.
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public static WorkflowTriggerScheduler ToTriggerScheduler(this WorkflowTriggerSchedulerModel model)
        {
            // The "o" round-trip format keeps full precision and the DateTimeKind marker: "Z" for
            // UTC, an offset for local, and none for unspecified. ToTriggerSchedulerModel restores
            // the same value and kind from it.
            var scheduler = new WorkflowTriggerScheduler()
            {
                WorkflowTriggerId = model.WorkflowTriggerId,
                LastTriggerTime = model.LastTriggerTime.ToString("o", CultureInfo.InvariantCulture) // round trip format
            };

            return scheduler;
        }

        /// <summary>
        /// To Time Trigger.
        /// </summary>
        /// <param name="entity"></param>
        /// <returns></returns>
        public static WorkflowTriggerSchedulerModel ToTriggerSchedulerModel(this WorkflowTriggerScheduler entity)
        {
            var scheduler = new WorkflowTriggerSchedulerModel() { WorkflowTriggerId = entity.WorkflowTriggerId };

            // The parse is exact, with RoundtripKind, so only text in the "o" format is accepted,
            // and the original DateTimeKind is restored.
            if (DateTime.TryParseExact(entity.LastTriggerTime, "o", CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var parsedDateTime))
            {
                scheduler.LastTriggerTime = parsedDateTime;
            }
            else
            {
                // Null or malformed text is treated as if the trigger last fired at the current
                // local time.
                scheduler.LastTriggerTime = DateTime.Now;
            }

            return scheduler;
        }

        /// <summary>
        /// To Time Trigger.
        /// </summary>
        /// <param name="entities"></param>
        /// <returns></returns>
        public static List<WorkflowTriggerSchedulerModel> ToTriggerSchedulerModel(this List<WorkflowTriggerScheduler> entities)
        {
            // Converts each row with the single-entity overload, in the same order, so the result
            // has the same count as the input.
            var models = new List<WorkflowTriggerSchedulerModel>();
            foreach (var entity in entities)
            {
                models.Add(ToTriggerSchedulerModel(entity));
            }
            return models;
        }

        /// <summary>
        /// Distinct By.
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <typeparam name="TKey"></typeparam>
        /// <param name="source"></param>
        /// <param name="keySelector"></param>
        /// <returns>returns List of distinct workflowConfigs - yield return</returns>
        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            // Keeps the first element for each key and drops later duplicates, while preserving
            // order. Because of yield return, nothing runs until the result is enumerated, and
            // each enumeration starts with a fresh key set.
            HashSet<TKey> seenKeys = new HashSet<TKey>();
            foreach (TSource element in source)
            {
                // keySelector is called twice for every element that is kept: once to test the key
                // and once to add it. It should therefore return the same key each time.
                if (seenKeys.Contains(keySelector(element)) == false)
                {
                    seenKeys.Add(keySelector(element));
                    yield return element;
                }
            }
        }

        /// <summary>
        /// Converts <see cref="Override"/> to <see cref="Entity.Override"/>
        /// </summary>
        /// <param name="model">Override model</param>
        /// <returns>Override entity</returns>
        public static Provider.Override ToOverrideEntity(this LanvaRen.UEM.DesiredStateManagement.Entity.Override model)
        {
            // SourceInfo and Policy are always serialized. A null value is stored as the JSON text
            // "null", which ToOverrideModel reads back as null. Enums are stored by name.
            var entity = new Provider.Override
            {
                UserUuid = model.UserUuid.ToString(),
                DeviceUuid = model.DeviceUuid.ToString(),
                ResourceUuid = model.ResourceUuid.ToString(),
                ResourceType = model.ResourceType.ToString(),
                ActionType = model.ActionType.ToString(),
                Target = model.Target,
                Source = model.Source,
                SourceInfo = JsonConvert.SerializeObject(model.SourceInfo),
                Policy = JsonConvert.SerializeObject(model.Policy),
                Metadata = model.MetaData,
                OverrideType = model.OverrideType.ToString(),
                Version = model.Version
            };

            // Status is written only when the model has one. Otherwise the new entity's Status
            // keeps its default.
            if (model.Status != null)
            {
                entity.Status = model.Status.Value.ToString();
            }

            // A missing CreatedTime is filled with the local time of the call. A missing
            // LastModifiedTime is left at the entity's default.
            if (model.CreatedTime != null)
            {
                entity.CreatedTime = model.CreatedTime;
            }
            else
            {
                entity.CreatedTime = DateTime.Now;
            }

            if (model.LastModifiedTime != null)
            {
                entity.LastModifiedTime = model.LastModifiedTime;
            }

            return entity;
        }

        /// <summary>
        /// Converts <see cref="Entity.Override"/> to <see cref="Override"/>
        /// </summary>
        /// <param name="entity">Override entity</param>
        /// <returns>Override model</returns>
        public static LanvaRen.UEM.DesiredStateManagement.Entity.Override ToOverrideModel(this Provider.Override entity)
        {
            // The three ids go through Guid.Parse, and ResourceType and OverrideType are parsed
            // case-sensitively by name. A malformed column throws a FormatException or an
            // ArgumentException.
            var model = new LanvaRen.UEM.DesiredStateManagement.Entity.Override()
            {
                OverrideId = entity.Id,
                UserUuid = Guid.Parse(entity.UserUuid),
                DeviceUuid = Guid.Parse(entity.DeviceUuid),
                ResourceUuid = Guid.Parse(entity.ResourceUuid),
                ResourceType = (ResourceType)Enum.Parse(typeof(ResourceType), entity.ResourceType),
                ActionType = entity.ActionType,
                Target = entity.Target,
                Source = entity.Source,
                SourceInfo = JsonConvert.DeserializeObject<SourceInfo>(entity.SourceInfo),
                Policy = JsonConvert.DeserializeObject<ResourcePolicy>(entity.Policy),
                MetaData = entity.Metadata,
                OverrideType = (LanvaRen.UEM.DesiredStateManagement.Entity.Overrides.OverrideType)Enum.Parse(typeof(LanvaRen.UEM.DesiredStateManagement.Entity.Overrides.OverrideType), entity.OverrideType),
                Version = entity.Version
            };

            // An empty or null Status column leaves the model's Status unset instead of failing
            // the parse.
            if (!string.IsNullOrEmpty(entity.Status))
            {
                model.Status = (OverrideStatus)Enum.Parse(typeof(OverrideStatus), entity.Status);
            }

            if (entity.CreatedTime != null)
            {
                model.CreatedTime = entity.CreatedTime;
            }

            if (entity.LastModifiedTime != null)
            {
                model.LastModifiedTime = entity.LastModifiedTime;
            }

            return model;
        }

        /// <summary>
        /// Update entity object
        /// </summary>
        /// <param name="entity">Entity to be updated</param>
        /// <param name="model">Model with updated values</param>
        /// <returns>Updated entity</returns>
        public static Provider.Override UpdateOverride(this Provider.Override entity, LanvaRen.UEM.DesiredStateManagement.Entity.Override model)
        {
            // This is a partial update: a Guid.Empty id, null or empty text, or a null object in
            // the model leaves the stored column as it is. For example, a model with only Status
            // and empty ids changes Status, the three enum columns and LastModifiedTime.
            if (model.UserUuid != Guid.Empty)
            {
                entity.UserUuid = model.UserUuid.ToString();
            }

            if (model.DeviceUuid != Guid.Empty)
            {
                entity.DeviceUuid = model.DeviceUuid.ToString();
            }

            if (model.ResourceUuid != Guid.Empty)
            {
                entity.ResourceUuid = model.ResourceUuid.ToString();
            }

            // These two, along with OverrideType further down, have no "unset" check. They are
            // always overwritten from the model.
            entity.ResourceType = model.ResourceType.ToString();
            entity.ActionType = model.ActionType.ToString();

            if (!string.IsNullOrEmpty(model.Target))
            {
                entity.Target = model.Target;
            }

            if (!string.IsNullOrEmpty(model.Source))
            {
                entity.Source = model.Source;
            }

            if (model.SourceInfo != null)
            {
                entity.SourceInfo = JsonConvert.SerializeObject(model.SourceInfo);
            }

            if (model.Policy != null)
            {
                entity.Policy = JsonConvert.SerializeObject(model.Policy);
            }

            if (!string.IsNullOrEmpty(model.MetaData))
            {
                entity.Metadata = model.MetaData;
            }

            if (model.Status != null)
            {
                entity.Status = model.Status.Value.ToString();
            }

            entity.OverrideType = model.OverrideType.ToString();

            if (!string.IsNullOrEmpty(model.Version))
            {
                entity.Version = model.Version;

            }

            // CreatedTime changes only when the model supplies one.
            if (model.CreatedTime != null)
            {
                entity.CreatedTime = model.CreatedTime;
            }

            // LastModifiedTime takes the model's value when there is one, and otherwise the local
            // time of the call. Every update therefore moves it.
            if (model.LastModifiedTime != null)
            {
                entity.LastModifiedTime = model.LastModifiedTime;
            }
            else
            {
                entity.LastModifiedTime = DateTime.Now;
            }

            return entity;
        }

        /// <summary>
        /// Converts to conflict resolution state model.
        /// </summary>
        /// <param name="dsmActionStore">The dsm conflict state.</param>
        public static List<ConflictResolutionStateModel> ToConflictResolutionStateModel(this DSMConflictState dsmActionStore)
        {
            // ConflictExecutionTrail holds a JSON array, and each element becomes one
            // ConflictResolutionStateModel in stored order.
            return JsonConvert.DeserializeObject<List<ConflictResolutionStateModel>>(dsmActionStore.ConflictExecutionTrail);
        }

        /// <summary>
        /// Converts to resource execution hierarchy.
        /// </summary>
        /// <param name="dsmActionStore">The DSMConflictState object</param>
        public static ResourceExecutionHierarchy ToResourceExecutionHierarchy(this DSMConflictState dsmActionStore)
        {
            // ResourceType is parsed case-sensitively by name and throws on unknown text. The node
            // list is a JSON array that is passed, together with the identifier, to the
            // ResourceExecutionHierarchy constructor.
            var resourceType = (ResourceType)Enum.Parse(typeof(ResourceType), dsmActionStore.ResourceType);
            var resourceHierarchyNodeList = JsonConvert.DeserializeObject<ResourceHierarchyNode[]>(dsmActionStore.ResourceHierarchyNode);
            var resourceExecutionHierarchy = new ResourceExecutionHierarchy(dsmActionStore.ResourceIdentifier, resourceType, resourceHierarchyNodeList);
            return resourceExecutionHierarchy;
        }

        /// <summary>
        /// To the DSM task scheduler model.
        /// </summary>
        /// <param name="model">The DsmScheduler object to which the model will be mapped.</param>
        public static Core.Model.DsmTaskSchedulerModel ToDsmTaskSchedulerModel(this DsmScheduler model)
        {
            // A null scheduler row yields null instead of throwing.
            if (model != null)
            {
                // The TryParse results are ignored. Missing or unparsable run times become
                // DateTime.MinValue, and valid text is read with the invariant culture.
                DateTime.TryParse(model.LastRunTime, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime lastRunTime);

                DateTime.TryParse(model.NextRunTime, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime nextRunTime);

                // State is parsed by name with case ignored. Interval goes through Convert.ToInt32
                // to give minutes, and Uuid becomes ScheduleId.
                return new Core.Model.DsmTaskSchedulerModel
                {
                    ActionContext = model.ActionAndContext,
                    IntervalInMins = Convert.ToInt32(model.Interval),
                    ScheduleId = model.Uuid,
                    LastRunTime = lastRunTime,
                    NextRunTime = nextRunTime,
                    State = (DsmTaskSchedulerState)Enum.Parse(typeof(DsmTaskSchedulerState), model.State, true),
                    ScheduleMessageTypeName = model.ScheduleMessageTypeName
                };
            }

            return null;
        }
    }
}
