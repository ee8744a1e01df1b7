/*
 * Converts between storage records, which keep ids, enums and nested objects as strings and JSON
 * text, and the domain objects for scripts, time windows, desired-state actions, overrides,
 * conflict state and workflows. Most conversions come in pairs. One direction parses stored text
 * with Guid.Parse, Enum.Parse or TryParse and JsonConvert. The other writes values back with
 * ToString and JsonConvert.SerializeObject. The Update methods copy onto an existing record in
 * place and return it, and the workflow converters call the step, status-info and reporting
 * converters further down for nested parts. Several converters also fill in unset timestamps on
 * the object they are given.
 */
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.ConflictResolution;
using LanvaRen.UEM.DesiredStateManagement.Entity.Overrides;
using LanvaRen.UEM.TimeWindow.Entities;
using LanvaRen.UEM.WorkflowEngine;
using LanvaRen.UEM.WorkflowEngine.Entity;
using LanvaRen.UEM.WorkflowEngine.Enums;
using LanvaRen.UEM.WorkflowEngine.Models;
using VELVEREN.Win32.Agent.Entity.Script;
using Core.Model;
using Core.Model.Workflow;
using OverrideModel = Core.Model.OverrideModel;
using ResourceType = LanvaRen.UEM.DesiredStateManagement.Entity.ResourceType;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Storage.Common
{
    /// <summary>
    /// Static holder for the extension methods. Malformed ids or enum names in a record surface as
    /// exceptions from the parse calls, except where TryParse with a fallback is used.
    /// </summary>
    public static class DbEntityExtensions
    {
        /// <summary>
        /// Keeps the first item for each key and drops later items whose key was already seen,
        /// preserving source order.
        /// </summary>
        public static IEnumerable<TSource> DistinctBy<TSource, TKey>(this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            // The argument checks run when DistinctBy is called, not when the result is first
            // enumerated.
            if (source == null) throw new ArgumentNullException("source");
            if (keySelector == null) throw new ArgumentNullException("keySelector");
            var seenKeys = new HashSet<TKey>();
            // HashSet.Add returns false for a key already present, so Where keeps an item only on
            // its key's first appearance. For keys 1,2,1,3 the result is items 1,2,3. Filtering is
            // lazy and happens as the result is enumerated.
            return source.Where(item => seenKeys.Add(keySelector(item)));
        }

        /// <summary>
        /// Builds a set with the default equality comparer, so duplicate items in the source
        /// collapse to one entry.
        /// </summary>
        public static HashSet<TSource> ToHashSet<TSource>(this IEnumerable<TSource> source)
        {
            if (source == null) throw new ArgumentNullException("source");
            return new HashSet<TSource>(source);
        }

        /// <summary>
        /// Overwrites the execution outcome fields of an existing detail record with those from a
        /// newer report and returns the same instance. Fields not listed here, such as identifiers,
        /// keep their stored values.
        /// </summary>
        public static ScriptExecutionDetailsModel UpdateScriptExecutionDetail(this ScriptExecutionDetailsModel existing, ScriptExecutionDetailsModel model)
        {
            existing.ExecutionStatus = model.ExecutionStatus;
            existing.ExecutionTime = model.ExecutionTime;
            existing.LastExecutionTime = model.LastExecutionTime;
            existing.ExecutionErrors = model.ExecutionErrors;
            existing.ExecutionStatus = model.ExecutionStatus;
            existing.ExecutionResult = model.ExecutionResult;
            existing.ExecutionLogs = model.ExecutionLogs;
            return existing;
        }

        /// <summary>
        /// Produces one stored variable row per script variable. All rows share the given script
        /// id, and each row gets a freshly generated Id, so calling this twice yields rows with
        /// different ids.
        /// </summary>
        public static List<ScriptVariableModel> ToScriptVariableModel(this Script script, Guid scriptUuid)
        {
            return script.ScriptVariables.Select(variable => new ScriptVariableModel
            {
                ScriptUuid = scriptUuid.ToString(),
                Id = Guid.NewGuid().ToString(),
                Name = variable.Name,
                Value = variable.Value,
                IsLooKUpValue = variable.IsLookUpValue.ToString(),
            }).ToList();
        }

        /// <summary>
        /// Builds a new detail record from a script. Any blank text field is normalised to an empty
        /// string instead of null, and a missing timeout becomes 120.
        /// </summary>
        public static ScriptDetailsModel ToScriptDetailsModel(this Script script, Guid scriptUuid)
        {
            return new ScriptDetailsModel
            {
                ScriptUuid = string.IsNullOrWhiteSpace(scriptUuid.ToString()) ? string.Empty : scriptUuid.ToString(),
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
                VersionUuid = string.IsNullOrWhiteSpace(script.VersionUuid.ToString()) ? string.Empty : script.VersionUuid.ToString(),
            };
        }

        /// <summary>
        /// Applies the same field mapping and blank-to-empty rules as ToScriptDetailsModel onto an
        /// existing record. ScriptUuid is not touched, so the record keeps its identity.
        /// </summary>
        public static ScriptDetailsModel UpdateScriptDetailModel(this Script script, ScriptDetailsModel scriptDetailsModel)
        {
            scriptDetailsModel.ScriptData = string.IsNullOrWhiteSpace(script.ScriptData) ? string.Empty : script.ScriptData;
            scriptDetailsModel.AllowedInCatalog = string.IsNullOrWhiteSpace(script.AllowedInCatalog.ToString()) ? string.Empty : script.AllowedInCatalog.ToString();
            scriptDetailsModel.ExecutionArchitecture = string.IsNullOrWhiteSpace(script.ExecutionArchitecture) ? string.Empty : script.ExecutionArchitecture;
            scriptDetailsModel.ExecutionContext = string.IsNullOrWhiteSpace(script.ExecutionContext) ? string.Empty : script.ExecutionContext;
            scriptDetailsModel.Name = string.IsNullOrWhiteSpace(script.Name) ? string.Empty : script.Name;
            scriptDetailsModel.OgName = string.IsNullOrWhiteSpace(script.OgName) ? string.Empty : script.OgName;
            scriptDetailsModel.OgUuid = string.IsNullOrWhiteSpace(script.OgUuid.ToString()) ? string.Empty : script.OgUuid.ToString();
            scriptDetailsModel.Platform = string.IsNullOrWhiteSpace(script.Platform) ? string.Empty : script.Platform;
            scriptDetailsModel.ScriptType = string.IsNullOrWhiteSpace(script.ScriptType) ? string.Empty : script.ScriptType;
            scriptDetailsModel.TimeOut = script.TimeOut ?? 120;
            scriptDetailsModel.VersionUuid = string.IsNullOrWhiteSpace(script.VersionUuid.ToString()) ? string.Empty : script.VersionUuid.ToString();
            return scriptDetailsModel;
        }

        /// <summary>
        /// Maps a stored time window into the device-facing form. Version turns from the stored
        /// integer into its string text, and LastUpdatedOn is carried over.
        /// </summary>
        public static DeviceTimeWindow ToDeviceTimeWindow(this TimeWindowModel entity)
        {
            // The TryParse results are ignored. Text that does not name a member, e.g. an unknown
            // zone, leaves the default (zero) value of the enum rather than throwing.
            Enum.TryParse(entity.Type, out TimeWindowType type);
            Enum.TryParse(entity.TimeZone, out TimeWindowTimeZone timezone);

            return new DeviceTimeWindow
            {
                TimeWindowUuid = Guid.Parse(entity.Uuid),
                Name = entity.Name,
                Schedules = JsonConvert.DeserializeObject<ICollection<BaseSchedule>>(entity.Schedules),
                Type = type,
                TimeZone = timezone,
                Version = entity.Version.ToString(),
                IsActive = entity.IsActive,
                LastUpdatedOn = entity.LastUpdatedOn
            };
        }

        /// <summary>
        /// Same mapping as ToDeviceTimeWindow, but the target keeps Version as an integer and has
        /// no LastUpdatedOn field.
        /// </summary>
        public static LanvaRen.UEM.TimeWindow.Entities.TimeWindow ToTimeWindowModel(this TimeWindowModel entity)
        {
            Enum.TryParse(entity.Type, out TimeWindowType type);
            Enum.TryParse(entity.TimeZone, out TimeWindowTimeZone timezone);

            return new LanvaRen.UEM.TimeWindow.Entities.TimeWindow
            {
                TimeWindowUuid = Guid.Parse(entity.Uuid),
                Name = entity.Name,
                Schedules = JsonConvert.DeserializeObject<ICollection<BaseSchedule>>(entity.Schedules),
                Type = type,
                TimeZone = timezone,
                Version = entity.Version,
                IsActive = entity.IsActive,
            };
        }

        /// <summary>
        /// Creates a new stored time window from the device form. Version must be integer text,
        /// e.g. "4" maps to 4, while "4.1" or null throws InvalidCastException before anything is
        /// built.
        /// </summary>
        public static TimeWindowModel ToTimeWindowEntity(this DeviceTimeWindow model)
        {
            if (!int.TryParse(model.Version, out int version))
            {
                throw new InvalidCastException("Time window Version type mismatch");
            }

            return new TimeWindowModel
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
        }

        /// <summary>
        /// Writes the device form onto an existing stored window in place. The version check runs
        /// first, so a bad Version leaves the entity unchanged. Uuid is never rewritten.
        /// </summary>
        public static void UpdateTimeWindowEntity(this DeviceTimeWindow model, TimeWindowModel entity)
        {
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
        /// Converts each store row with ToActionEntity. Select is lazy and AsQueryable only wraps
        /// the in-memory sequence, so conversion and any parse exception happen when the query is
        /// enumerated.
        /// </summary>
        public static IQueryable<ActionEntity> ToActionEntityList(this IEnumerable<DsmActionStoreModel> dsmActionStores)
        {
            return dsmActionStores.Select(x => x.ToActionEntity()).AsQueryable();
        }

        /// <summary>
        /// Parses a stored action row into an ActionEntity with its status attached. Every Guid
        /// field except TenantUuid must hold a valid Guid, and ResourceType must name a member
        /// exactly, or Parse throws.
        /// </summary>
        public static ActionEntity ToActionEntity(this DsmActionStoreModel dsmActionStore)
        {
            var actionEntity = new ActionEntity()
            {
                ActionId = dsmActionStore.Id,
                ActionType = dsmActionStore.ActionType,
                ActionUuid = Guid.Parse(dsmActionStore.ActionUuid),
                UserUuid = Guid.Parse(dsmActionStore.UserUuid),
                DeviceUuid = Guid.Parse(dsmActionStore.DeviceUuid),
                ResourceUuid = Guid.Parse(dsmActionStore.ResourceUuid),
                ResourceType = (ResourceType)Enum.Parse(typeof(ResourceType), dsmActionStore.ResourceType),
                Source = "HUB",
                Sources = dsmActionStore.Sources,
                Policy = dsmActionStore.Policy,
                Target = dsmActionStore.Target,
                Version = dsmActionStore.Version,
                MetaData = dsmActionStore.Metadata
            };
            // The status is built after the action so it can point back to it. Both ActionId and
            // ActionStatusId reuse the row's Id, which links the two one-to-one.
            actionEntity.ActionStatus = new ActionStatusEntity()
            {
                ActionId = dsmActionStore.Id,
                ActionStatusId = dsmActionStore.Id,
                Action = actionEntity,
                LastModifiedTime = dsmActionStore.LastModifiedOn.ToUniversalTime(),
                Status = (ActionStatus)Enum.Parse(typeof(ActionStatus), dsmActionStore.Status)
            };
            // A null or empty tenant leaves TenantUuid at its default instead of failing in
            // Guid.Parse.
            if (!string.IsNullOrEmpty(dsmActionStore.TenantUuid))
            {
                actionEntity.TenantUuid = Guid.Parse(dsmActionStore.TenantUuid);
            }

            return actionEntity;
        }

        /// <summary>
        /// Builds a new store row from an action. ActionStatus must be non-null because its Status
        /// is read. Id is not set here.
        /// </summary>
        public static DsmActionStoreModel ToDsmActionStoreEntity(this ActionEntity actionEntity)
        {
            return new DsmActionStoreModel
            {
                ActionType = actionEntity.ActionType.ToString(),
                ActionUuid = Guid.NewGuid().ToString(),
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
                Metadata = actionEntity.MetaData,
                CreatedOn = DateTime.UtcNow,
                LastModifiedOn = DateTime.UtcNow,
                TenantUuid = actionEntity.TenantUuid == null ? null : actionEntity.TenantUuid.Value.ToString()
            };
        }

        /// <summary>
        /// Reads the conflict execution trail from its JSON column. JSON text of null yields a null
        /// list instead of an empty one.
        /// </summary>
        public static List<ConflictResolutionStateModel> ToConflictResolutionStateModel(this DsmConflictStateModel dsmActionStore)
        {
            var conflictResolutionList =
                JsonConvert.DeserializeObject< List<ConflictResolutionStateModel>> (dsmActionStore.ConflictExecutionTrail);

            return conflictResolutionList;
        }

        /// <summary>
        /// Rebuilds a resource's execution hierarchy from its stored identifier, resource type name
        /// and JSON array of dependant nodes. An unknown type name throws from Enum.Parse.
        /// </summary>
        public static ResourceExecutionHierarchy ToResourceExecutionHierarchy(this DsmConflictStateModel dsmActionStore)
        {
            var resourceType =
                (ResourceType)Enum.Parse(typeof(ResourceType), dsmActionStore.ResourceType);
            var executionDependants =
                JsonConvert.DeserializeObject<ResourceHierarchyNode[]>(dsmActionStore.ResourceHierarchyNode);
            var hierarchy = new ResourceExecutionHierarchy(dsmActionStore.ResourceIdentifier, resourceType, executionDependants);
            return hierarchy;
        }

        /// <summary>
        /// Parses a stored override into the domain Override. SourceInfo and Policy are JSON
        /// columns, and the Guid and enum fields throw on malformed text.
        /// </summary>
        public static Override ToOverrideModel(this OverrideModel entity)
        {
            var overrideModel = new Override()
            {
                OverrideId = entity.Id,
                UserUuid = Guid.Parse(entity.UserUuid),
                DeviceUuid = Guid.Parse(entity.DeviceUuid),
                ResourceUuid = Guid.Parse(entity.ResourceUuid),
                ResourceType =
                    (ResourceType)Enum.Parse(typeof(ResourceType), entity.ResourceType),
                ActionType = entity.ActionType,
                Target = entity.Target,
                Source = entity.Source,
                SourceInfo = JsonConvert.DeserializeObject<SourceInfo>(entity.SourceInfo),
                Policy = JsonConvert.DeserializeObject<ResourcePolicy>(entity.Policy),
                MetaData = entity.Metadata,
                OverrideType = (OverrideType)Enum.Parse(typeof(OverrideType), entity.OverrideType),
                Version = entity.Version
            };

            // The optional columns are copied only when present. When absent, the domain object
            // keeps its own defaults, e.g. Status stays unset.
            if (!string.IsNullOrEmpty(entity.Status))
            {
                overrideModel.Status =
                    (OverrideStatus)Enum.Parse(typeof(OverrideStatus), entity.Status);
            }

            if (entity.CreatedTime.HasValue)
            {
                overrideModel.CreatedTime = entity.CreatedTime.Value;
            }

            if (entity.LastModifiedTime.HasValue)
            {
                overrideModel.LastModifiedTime = entity.LastModifiedTime.Value;
            }

            if (!string.IsNullOrEmpty(entity.TenantUuid))
            {
                overrideModel.TenantUuid = Guid.Parse(entity.TenantUuid);
            }

            return overrideModel;
        }

        /// <summary>
        /// Serializes a domain override into a new storage record. Id is not set, so the record's
        /// key comes from elsewhere.
        /// </summary>
        public static OverrideModel ToOverrideEntity(this Override model)
        {
            var overrideModel = new OverrideModel()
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

            if (model.Status.HasValue)
            {
                overrideModel.Status = model.Status.Value.ToString();
            }

            // A missing creation time is filled with DateTime.Now (local time), so a new record
            // always has one. A missing LastModifiedTime is left at the record's default.
            if (model.CreatedTime.HasValue)
            {
                overrideModel.CreatedTime = model.CreatedTime.Value;
            }
            else
            {
                overrideModel.CreatedTime = DateTime.Now;
            }

            if (model.LastModifiedTime.HasValue)
            {
                overrideModel.LastModifiedTime = model.LastModifiedTime.Value;
            }


            if (model.TenantUuid.HasValue)
            {
                overrideModel.TenantUuid = model.TenantUuid.Value.ToString();
            }

            return overrideModel;
        }

        /// <summary>
        /// Merges a partial override onto an existing record in place. Empty Guids, null or empty
        /// strings, null objects and missing nullable values are treated as not supplied and leave
        /// the stored value alone.
        /// </summary>
        public static OverrideModel UpdateOverride(this OverrideModel entity, Override model)
        {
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

            // ResourceType, ActionType and OverrideType are always overwritten because these enum
            // values have no unset state to test for.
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

            if (model.Status.HasValue)
            {
                entity.Status = model.Status.Value.ToString();
            }

            entity.OverrideType = model.OverrideType.ToString();
            if (!string.IsNullOrEmpty(model.Version))
            {
                entity.Version = model.Version;
            }

            if (model.CreatedTime.HasValue)
            {
                entity.CreatedTime = model.CreatedTime.Value;
            }

            // LastModifiedTime falls back to the current local time, so every update moves the
            // modification stamp unless the caller supplies one.
            if (model.LastModifiedTime.HasValue)
            {
                entity.LastModifiedTime = model.LastModifiedTime.Value;
            }
            else
            {
                entity.LastModifiedTime = DateTime.Now;
            }


            // A missing tenant does not clear an existing TenantUuid, because only supplied values
            // are written.
            if (model.TenantUuid.HasValue)
            {
                entity.TenantUuid = model.TenantUuid.Value.ToString();
            }

            return entity;
        }

        /// <summary>
        /// Converts stored trigger rows eagerly into domain triggers, one per row in order.
        /// Unparseable text falls back to a neutral value instead of throwing.
        /// </summary>
        public static List<WorkflowTrigger> ToWorkflowTrigger(this IEnumerable<WorkflowTriggerModel> entities)
        {
            List<WorkflowTrigger> models = new List<WorkflowTrigger>();
            foreach (WorkflowTriggerModel entity in entities)
            {
                WorkflowTrigger model = new WorkflowTrigger();
                model.TriggerId = entity.WorkflowTriggerId;
                // TriggerType falls back to None and the event falls back to Unknown when the
                // stored names do not match a member.
                model.TriggerType = (Enum.TryParse(entity.TriggerType, out TriggerType triggerType)) ? triggerType : TriggerType.None;
                model.TriggerEventValue = (Enum.TryParse(entity.EventTriggerValue, out TriggerEvent triggerEventValue)) ? triggerEventValue : TriggerEvent.Unknown;
                // The schedule interval is stored as text. "15" becomes 15 minutes, while empty or
                // non-numeric text becomes 0.
                model.ScheduleTriggerValueInMins = (int.TryParse(entity.SchedulerTriggerValue, out int schedulerTriggerValue)) ? schedulerTriggerValue : 0;
                model.DeviceStateEvents = entity.DeviceStateEvents;
                model.IsPaused = entity.IsPaused;
                models.Add(model);
            }
            return models;
        }

        /// <summary>
        /// Produces one storage row per trigger of the config, each tagged with the config's bundle
        /// id so the rows can be grouped back under it.
        /// </summary>
        public static IEnumerable<WorkflowTriggerModel> ToTriggers(this LanvaRen.UEM.WorkflowEngine.Entity.WorkflowConfig workflowConfig)
        {
            List<WorkflowTriggerModel> entities = new List<WorkflowTriggerModel>();
            foreach (var obj in workflowConfig.Triggers)
            {
                var entity = new WorkflowTriggerModel();
                entity.ConfigBundleId = workflowConfig.ConfigBundleId.ToString();
                entity.EventTriggerValue = obj.TriggerEventValue.ToString();
                // The interval is written as integer text, which ToWorkflowTrigger reads back with
                // int.TryParse.
                entity.SchedulerTriggerValue = obj.ScheduleTriggerValueInMins.ToString();
                entity.TriggerType = obj.TriggerType.ToString();
                entity.IsPaused = obj.IsPaused;
                // Device state events are stored only for DeviceStateChange triggers. For any
                // other event they are dropped even if set.
                if (obj.TriggerEventValue == TriggerEvent.DeviceStateChange && obj.DeviceStateEvents != null)
                {
                    entity.DeviceStateEvents = obj.DeviceStateEvents.ToList();
                }
                entities.Add(entity);
            }
            return entities;
        }

        /// <summary>
        /// Builds a domain workflow from its stored record, converting every stored step through
        /// ToWorkflowStepModel. StartAt and Uuid must be valid Guid text or the Guid constructor
        /// throws.
        /// </summary>
        public static LanvaRen.UEM.WorkflowEngine.Workflow ToWorkflowModel(this WorkflowModel entity)
        {
            var workflowModel = new LanvaRen.UEM.WorkflowEngine.Workflow()
            {
                Comment = entity.Comment,
                WorkflowName = entity.Name,
                StartAt = new System.Guid(entity.StartAt),
                Version = entity.Version,
                SchemaVersion = entity.SchemaVersion,
                WorkflowUuid = new System.Guid(entity.Uuid),
                Type = entity.Type,
                Steps = entity.WorkflowSteps.Select(s => s.ToWorkflowStepModel()).ToList()
            };

            return workflowModel;
        }

        /// <summary>
        /// Rebuilds a step from storage. The step type name is matched case-insensitively, so
        /// "task" and "Task" both parse. Catches, Retries and TimeWindowPolicy are JSON columns
        /// that stay null when the column is null.
        /// </summary>
        public static LanvaRen.UEM.WorkflowEngine.WorkflowStep ToWorkflowStepModel(this WorkflowStepModel entity)
        {
            var workflowStepModel = new LanvaRen.UEM.WorkflowEngine.WorkflowStep()
            {
                StepUuid = new System.Guid(entity.Uuid),
                StepName = entity.StepName,
                Type = (LanvaRen.UEM.WorkflowEngine.StateType)Enum.Parse(typeof(LanvaRen.UEM.WorkflowEngine.StateType), entity.Type, true),
                Children = entity.Children,
                End = entity.End,
                Next = entity.Next,
                Parameters = entity.Parameters,
                Resource = entity.Resource,
                Scope = entity.Scope,
                WorkflowUuid = new System.Guid(entity.WorkflowUuid),
                Catches = (entity.Catches != null) ? JsonConvert.DeserializeObject<List<LanvaRen.UEM.WorkflowEngine.Entity.Catch>>(entity.Catches) : null,
                Retries = (entity.Retries != null) ? JsonConvert.DeserializeObject<List<LanvaRen.UEM.WorkflowEngine.Entity.Retry>>(entity.Retries) : null,
                TimeoutSeconds = (int)entity.TimeoutSeconds,
                TimeWindowPolicy = entity.TimeWindowPolicy != null ? JsonConvert.DeserializeObject<LanvaRen.UEM.WorkflowEngine.Entity.TimeWindowPolicy>(entity.TimeWindowPolicy) : null
            };

            return workflowStepModel;
        }

        /// <summary>
        /// Converts a stored step status for one device into its domain form, using the workflow id
        /// supplied by the caller.
        /// </summary>
        public static LanvaRen.UEM.WorkflowEngine.DeviceWorkflowStep ToDeviceWorkflowStepModel(this WorkflowStepStatusModel entity, System.Guid workflowUuid)
        {
            // Unset timestamps (DateTime.MinValue) are replaced with the current UTC time on the
            // passed-in record itself, so the caller's entity is changed as well as the result.
            if (entity.LastModifiedOn == DateTime.MinValue)
            {
                entity.LastModifiedOn = DateTime.UtcNow;
            }
            if(entity.ReportedAt == DateTime.MinValue)
            {
                entity.ReportedAt = DateTime.UtcNow;
            }
            var deviceStepModel = new LanvaRen.UEM.WorkflowEngine.DeviceWorkflowStep()
            {
                StepUuid = new System.Guid(entity.StepUuid),
                Status = (string.IsNullOrEmpty(entity.Status)) ? LanvaRen.UEM.WorkflowEngine.WorkflowStepStatus.NotEvaluated : (LanvaRen.UEM.WorkflowEngine.WorkflowStepStatus)Enum.Parse(typeof(LanvaRen.UEM.WorkflowEngine.WorkflowStepStatus), entity.Status, true),
                DeviceUuid = new System.Guid(entity.ContextIdentifier),
                WorkflowUuid = workflowUuid,
                LastModifiedOn = entity.LastModifiedOn,
                Input = entity.Input != null ? JToken.Parse(entity.Input) : null,
                Output = entity.Output != null ? JToken.Parse(entity.Output) : null,
                ExecutionErrorCode = entity.ExecutionErrorCode != null ? ExecutionErrorCode.FromValue(entity.ExecutionErrorCode) : null,
                IsErrorCaught = entity.IsErrorCaught,
                AttemptedRetryPlan = entity.AttemptedRetryPlan != null ? JsonConvert.DeserializeObject<LanvaRen.UEM.WorkflowEngine.Entity.Retry>(entity.AttemptedRetryPlan) : null,
                NextStepUuid = entity.NextStepUuid,
                ReportedAt = entity.ReportedAt
            };

            // StepExecutionInfo is attached only for non-blank text. If the text is not valid
            // StatusInfo JSON, GetStatusInfo returns null and the info object exists with a null
            // StatusInfo.
            if (!string.IsNullOrWhiteSpace(entity.StepStatusInfo))
            {
                deviceStepModel.StepExecutionInfo = new LanvaRen.UEM.WorkflowEngine.Entity.StepExecutionInfo()
                {
                    StatusInfo = GetStatusInfo(entity.StepStatusInfo)
                };
            }

            return deviceStepModel;
        }

        /// <summary>
        /// Writes a device workflow's status into a record. It either fills the given entity in
        /// place or creates a new one when none is passed, and returns whichever was used.
        /// </summary>
        public static WorkflowStatusModel ToWorkflowStatusEntity(this LanvaRen.UEM.WorkflowEngine.DeviceWorkflow model, WorkflowStatusModel entity = null)
        {
            if (entity == null)
            {
                entity = new WorkflowStatusModel();
            }

            entity.WorkflowUuid = model.WorkflowUuid.ToString();
            entity.Status = model.Status.ToString();
            entity.ContextIdentifier = model.DeviceUuid.ToString();
            // LastModifiedOn takes local DateTime.Now here, while the step status writer uses UTC.
            entity.LastModifiedOn = DateTime.Now;
            entity.ReportedAt = model.ReportedAt;

            return entity;
        }
        /// <summary>
        /// Reverse of ToWorkflowStatusEntity. It shares the MinValue-to-UtcNow fill-in of the step
        /// converter, which also mutates the passed-in record.
        /// </summary>
        public static LanvaRen.UEM.WorkflowEngine.DeviceWorkflow ToDeviceWorkflowModel(this WorkflowStatusModel entity)
        {
            if (entity.LastModifiedOn == DateTime.MinValue)
            {
                entity.LastModifiedOn = DateTime.UtcNow;
            }
            if (entity.ReportedAt == DateTime.MinValue)
            {
                entity.ReportedAt = DateTime.UtcNow;
            }
            var deviceWorkflowModel = new LanvaRen.UEM.WorkflowEngine.DeviceWorkflow()
            {
                WorkflowUuid = new System.Guid(entity.WorkflowUuid),
                Status = (string.IsNullOrEmpty(entity.Status)) ? LanvaRen.UEM.WorkflowEngine.WorkflowStatus.NotEvaluated : (LanvaRen.UEM.WorkflowEngine.WorkflowStatus)Enum.Parse(typeof(LanvaRen.UEM.WorkflowEngine.WorkflowStatus), entity.Status, true),
                DeviceUuid = new System.Guid(entity.ContextIdentifier),
                LastModifiedOn = entity.LastModifiedOn,
                ReportedAt = entity.ReportedAt
            };

            return deviceWorkflowModel;
        }

        /// <summary>
        /// Writes a device step status into a new or given record and returns it. The model's
        /// ReportedAt is filled with UTC now first if unset, so both model and record carry the
        /// same stamp.
        /// </summary>
        public static WorkflowStepStatusModel ToWorkflowStepStatusEntity(this LanvaRen.UEM.WorkflowEngine.DeviceWorkflowStep model, WorkflowStepStatusModel entity = null)
        {
            if (model.ReportedAt == DateTime.MinValue)
            {
                model.ReportedAt = DateTime.UtcNow;
            }

            if (entity == null)
            {
                entity = new WorkflowStepStatusModel();
            }

            entity.StepUuid = model.StepUuid.ToString();
            entity.Status = model.Status.ToString();            
            entity.ContextIdentifier = model.DeviceUuid.ToString();
            entity.LastModifiedOn = DateTime.UtcNow;
            entity.Input = model.Input?.ToString();
            entity.Output = model.Output?.ToString();
            entity.ExecutionErrorCode = model.ExecutionErrorCode?.Value;
            entity.IsErrorCaught = model.IsErrorCaught;
            entity.NextStepUuid = model.NextStepUuid;
            entity.ReportedAt = model.ReportedAt;
            // StatusInfo is serialized when present and cleared otherwise, so a reused record does
            // not keep stale info.
            if (model.StepExecutionInfo?.StatusInfo != null)
            {
                entity.StepStatusInfo = JsonConvert.SerializeObject(model.StepExecutionInfo.StatusInfo);
            }
            else
            {
                entity.StepStatusInfo = null;
            }
            // The retry plan is written only when present. A reused record keeps its previous plan
            // when the model has none.
            if (model.AttemptedRetryPlan != null)
            {
                entity.AttemptedRetryPlan = JsonConvert.SerializeObject(model.AttemptedRetryPlan);
            }
            return entity;
        }

        /// <summary>
        /// Links a workflow to its config bundle as one map row holding both ids as text.
        /// </summary>
        public static WorkflowConfigMapModel ToConfigMapEntry(this LanvaRen.UEM.WorkflowEngine.Entity.WorkflowConfig workflowConfig)
        {
            return new WorkflowConfigMapModel
            {
                WorkflowUuid = workflowConfig.WorkflowUuid.ToString(),
                ConfigBundleUuid = workflowConfig.ConfigBundleId.ToString()
            };
        }

        /// <summary>
        /// List form of the single-config mapping, producing one map row per config in input order.
        /// </summary>
        public static IList<WorkflowConfigMapModel> ToConfigMapEntry(this IList<LanvaRen.UEM.WorkflowEngine.Entity.WorkflowConfig> workflowConfigs)
        {
            return (from workflowConfig in workflowConfigs
                    select new WorkflowConfigMapModel
                    {
                        WorkflowUuid = workflowConfig.WorkflowUuid.ToString(),
                        ConfigBundleUuid = workflowConfig.ConfigBundleId.ToString()
                    }).ToList();
        }

        /// <summary>
        /// Mirror of ToWorkflowModel. It writes Guids as text and converts every step through the
        /// WorkflowStep overload of ToWorkflowStepEntity.
        /// </summary>
        public static WorkflowModel ToWorkflowEntity(this LanvaRen.UEM.WorkflowEngine.Workflow model)
        {
            WorkflowModel workflowEntity = new WorkflowModel();
            workflowEntity.Comment = model.Comment;
            workflowEntity.Name = model.WorkflowName;
            workflowEntity.StartAt = model.StartAt.ToString();
            workflowEntity.Version = model.Version;
            workflowEntity.SchemaVersion = model.SchemaVersion;
            workflowEntity.Uuid = model.WorkflowUuid.ToString();
            workflowEntity.Type = model.Type;
            workflowEntity.WorkflowSteps = model.Steps.Select(s => s.ToWorkflowStepEntity()).ToList();

            return workflowEntity;
        }

        /// <summary>
        /// Builds a minimal workflow record from a device workflow, where only the id carries data.
        /// Type is empty, and StartAt holds Guid.Empty as text so that ToWorkflowModel's Guid
        /// constructor can still parse it.
        /// </summary>
        public static WorkflowModel ToWorkflowEntity(this LanvaRen.UEM.WorkflowEngine.DeviceWorkflow model)
        {
            WorkflowModel workflowEntity = new WorkflowModel();
            workflowEntity.Uuid = model.WorkflowUuid.ToString();
            workflowEntity.Type = string.Empty;
            workflowEntity.StartAt = Guid.Empty.ToString();
            return workflowEntity;
        }

        /// <summary>
        /// Mirror of ToWorkflowStepModel. The step type is stored by enum name, and the three
        /// JSON-valued fields are serialized only when non-null.
        /// </summary>
        public static WorkflowStepModel ToWorkflowStepEntity(this LanvaRen.UEM.WorkflowEngine.WorkflowStep model)
        {
            WorkflowStepModel workflowStepEntity = new WorkflowStepModel();
            workflowStepEntity.Uuid = model.StepUuid.ToString();
            workflowStepEntity.StepName = model.StepName;
            workflowStepEntity.Type = model.Type.ToString();
            workflowStepEntity.Children = model.Children;
            workflowStepEntity.End = model.End;
            workflowStepEntity.Next = model.Next;
            workflowStepEntity.Parameters = model.Parameters;
            workflowStepEntity.Resource = model.Resource;
            workflowStepEntity.Scope = model.Scope;
            workflowStepEntity.WorkflowUuid = model.WorkflowUuid.ToString();
            workflowStepEntity.Catches = model.Catches != null ? JsonConvert.SerializeObject(model.Catches) : null;
            workflowStepEntity.Retries = model.Retries != null ? JsonConvert.SerializeObject(model.Retries) : null;
            workflowStepEntity.TimeoutSeconds = model.TimeoutSeconds;
            workflowStepEntity.TimeWindowPolicy = model.TimeWindowPolicy != null ? JsonConvert.SerializeObject(model.TimeWindowPolicy) : null;
            return workflowStepEntity;
        }

        /// <summary>
        /// Builds a minimal step record from a device step. With no name available, StepName is
        /// filled with the step id text, and only ids and timestamps are copied.
        /// </summary>
        public static WorkflowStepModel ToWorkflowStepEntity(this LanvaRen.UEM.WorkflowEngine.DeviceWorkflowStep model)
        {
            WorkflowStepModel workflowStepEntity = new WorkflowStepModel();
            workflowStepEntity.Uuid = model.StepUuid.ToString();
            workflowStepEntity.StepName = model.StepUuid.ToString();
            workflowStepEntity.WorkflowUuid = model.WorkflowUuid.ToString();
            workflowStepEntity.LastModifiedOn = model.LastModifiedOn;
            workflowStepEntity.ReportedAt = model.ReportedAt;

            return workflowStepEntity;
        }

        /// <summary>
        /// Parses stored status info JSON. It returns null for null or empty text and for text that
        /// fails to deserialize, so callers never see a JsonException from here.
        /// </summary>
        public static StatusInfo GetStatusInfo(this string statusInfo)
        {
            if (string.IsNullOrEmpty(statusInfo))
            {
                return null;
            }

            try
            {
                return JsonConvert.DeserializeObject<StatusInfo>(statusInfo);
            }
            catch (JsonException)
            {
                // Data in workflow is not a valid StatusInfo.
            }
            return null;
        }

        /// <summary>
        /// Copies a step log from the workflow engine's type to the storage type field by field.
        /// The overload below copies in the opposite direction.
        /// </summary>
        public static Core.Model.Workflow.WorkflowStepLogModel ToWorkflowStepLogModel(this LanvaRen.UEM.WorkflowEngine.WorkflowStepLogModel model)
        {
            return new Core.Model.Workflow.WorkflowStepLogModel
            {
                ExecutionId = model.ExecutionId,
                StepUuid = model.StepUuid,
                WorkflowUuid = model.WorkflowUuid,
                ExecutionLogs = model.ExecutionLogs,
                Generated = model.Generated
            };
        }

        public static LanvaRen.UEM.WorkflowEngine.WorkflowStepLogModel ToWorkflowStepLogModel(this Core.Model.Workflow.WorkflowStepLogModel model)
        {
            return new LanvaRen.UEM.WorkflowEngine.WorkflowStepLogModel
            {
                ExecutionId = model.ExecutionId,
                StepUuid = model.StepUuid,
                WorkflowUuid = model.WorkflowUuid,
                ExecutionLogs = model.ExecutionLogs,
                Generated = model.Generated
            };
        }

        /// <summary>
        /// Converts a reporting model to storage form. A null step list becomes an empty list, so
        /// the result's Steps is never null.
        /// </summary>
        public static Core.Model.WorkflowStatusReportingModel ToWorkflowStatusReportingEntity(this LanvaRen.UEM.WorkflowEngine.Models.WorkflowStatusReportingModel entity)
        {
            return new Core.Model.WorkflowStatusReportingModel()
            {
                WorkflowUuid = entity.WorkflowUuid,
                WorkflowName = entity.WorkflowName,
                Version = entity.Version,
                Status = entity.Status,
                LastModifiedOn = entity.LastModifiedOn,
                Steps = entity.Steps?.Select(x => x.ToWorkflowStepStatusReportingModel()).ToList() ?? new List<Core.Model.WorkflowStepStatusReportingModel>(),
                StatusInfo = entity.StatusInfo,
                ReportedAt = entity.ReportedAt,
                Operation = entity.Operation,
                WorkflowType = entity.WorkflowType
            };
        }

        /// <summary>
        /// Reverse of the conversion above, with the same null-to-empty rule for Steps.
        /// </summary>
        public static LanvaRen.UEM.WorkflowEngine.Models.WorkflowStatusReportingModel ToWorkflowStatusReportingModel(this Core.Model.WorkflowStatusReportingModel model)
        {
            return new LanvaRen.UEM.WorkflowEngine.Models.WorkflowStatusReportingModel()
            {
                WorkflowUuid = model.WorkflowUuid,
                WorkflowName = model.WorkflowName,
                Version = model.Version,
                Status = model.Status,
                LastModifiedOn = model.LastModifiedOn,
                Steps = model.Steps?.Select(x => x.ToWorkflowStepStatusReportingModel())?.ToList() ?? new List<LanvaRen.UEM.WorkflowEngine.Models.WorkflowStepStatusReportingModel>(),
                StatusInfo = model.StatusInfo,
                ReportedAt = model.ReportedAt,
                Operation = model.Operation,
                WorkflowType = model.WorkflowType
            };
        }

        /// <summary>
        /// Copies a step report field by field. A null StatusInfo stays null because of the
        /// null-conditional call, and otherwise it is converted with ToStatusInfoModel.
        /// </summary>
        public static Core.Model.WorkflowStepStatusReportingModel ToWorkflowStepStatusReportingModel(this LanvaRen.UEM.WorkflowEngine.Models.WorkflowStepStatusReportingModel model)
        {
            return new Core.Model.WorkflowStepStatusReportingModel()
            {
                StepUuid = model.StepUuid,
                StepName = model.StepName,
                Status = model.Status,
                StatusInfo = model.StatusInfo?.ToStatusInfoModel(),
                Reason = model.Reason,
                LastModifiedOn = model.LastModifiedOn,
                NextStep = model.NextStep,
                ReportedAt = model.ReportedAt
            };
        }

        /// <summary>
        /// Reverse direction of the step report copy, using the other ToStatusInfoModel overload
        /// for nested status info.
        /// </summary>
        public static LanvaRen.UEM.WorkflowEngine.Models.WorkflowStepStatusReportingModel ToWorkflowStepStatusReportingModel(this Core.Model.WorkflowStepStatusReportingModel model)
        {
            return new LanvaRen.UEM.WorkflowEngine.Models.WorkflowStepStatusReportingModel()
            {
                StepUuid = model.StepUuid,
                StepName = model.StepName,
                Status = model.Status,
                StatusInfo = model.StatusInfo?.ToStatusInfoModel(),
                Reason = model.Reason,
                LastModifiedOn = model.LastModifiedOn,
                NextStep = model.NextStep,
                ReportedAt = model.ReportedAt
            };
        }

        /// <summary>
        /// Copies the four status info fields into the storage type. Data is assigned directly, so
        /// both objects may refer to the same value.
        /// </summary>
        public static StatusInfoModel ToStatusInfoModel(this LanvaRen.UEM.WorkflowEngine.Models.StatusInfo model)
        {
            return new StatusInfoModel()
            {
                Code = model.Code,
                ExecutionId = model.ExecutionId,
                Message = model.Message,
                Data = model.Data
            };
        }

        /// <summary>
        /// Reverse of the status info copy, with the same four fields in the other direction.
        /// </summary>
        public static LanvaRen.UEM.WorkflowEngine.Models.StatusInfo ToStatusInfoModel(this StatusInfoModel model)
        {
            return new LanvaRen.UEM.WorkflowEngine.Models.StatusInfo()
            {
                Code = model.Code,
                ExecutionId = model.ExecutionId,
                Message = model.Message,
                Data = model.Data
            };
        }
    }
}
