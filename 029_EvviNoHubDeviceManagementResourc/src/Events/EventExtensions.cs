/*
 * Helpers that build Event objects and fill their EventData with string attributes for process
 * results, applications and targeted system updates. Entry points other than AddAttribute create
 * the dictionary when it is missing. Values that are null, empty or whitespace are skipped rather
 * than stored, so absent data never shows up as an empty attribute. Setting an attribute that is
 * already present overwrites it.
 */
using VELVEREN.Win32.Agent.Entity.Process;
using System;
using System.Collections.Generic;
using EvviNo.Hub.DeviceManagementResources.Apps.Entities;
using EvviNo.Hub.DeviceManagementResources.Events.Entities;
using EvviNo.Hub.DeviceManagementResources.TargetedSystemUpdates.Entities;

namespace EvviNo.Hub.DeviceManagementResources.Events
{
    public static class EventExtensions
    {
        public static Event GetEvent(this EventType eventType, string message)
        {
            // The time is stamped in UTC when the event is built, not when it is posted.
            Event eventToSend = new Event
            {
                EventType = eventType,
                EventTime = DateTime.UtcNow
            };
            InitializeDataAttributesIfNeeded(eventToSend);
            // A blank message leaves EventData empty but non-null.
            AddAttribute(eventToSend, DataAttributeType.MESSAGE_TEXT, message);
            return eventToSend;
        }

        public static void AddDataAttributes(this Event @event, ProcessResult processResult)
        {
            if (processResult == null)
            {
                return;
            }

            InitializeDataAttributesIfNeeded(@event);
            // Exit code 0 adds no ERROR_CODE; any other code is stored as its decimal text, so -1
            // becomes -1 as a string.
            if (processResult.ExitCode != 0)
            {
                @event.EventData[DataAttributeType.ERROR_CODE] = $"{processResult.ExitCode}";
            }

            var description = string.Empty;

            if (!string.IsNullOrWhiteSpace(processResult.StandardOutput))
            {
                description = $"---Output---{Environment.NewLine}{processResult.StandardOutput}";
            }

            if (!string.IsNullOrWhiteSpace(processResult.StandardError))
            {
                // Example: output ok and error bad give ---Output---, newline, ok, newline,
                // ---Error---, newline, bad; with no output the description starts with a newline
                // before ---Error---.
                description = $"{description}{Environment.NewLine}---Error---{Environment.NewLine}{processResult.StandardError}";
            }

            // Both streams blank leaves DESCRIPTION unset.
            if (!string.IsNullOrWhiteSpace(description))
            {
                @event.EventData[DataAttributeType.DESCRIPTION] = description;
            }
        }

        public static void AddApplicationDataAttributes(this Event @event,
                                                        Guid appUuid,
                                                        string packageId,
                                                        string bundleId,
                                                        string name,
                                                        string version)
        {
            InitializeDataAttributesIfNeeded(@event);

            // The UUID is always written, even Guid.Empty, since it bypasses the blank check in
            // AddAttribute.
            @event.EventData[DataAttributeType.APPLICATION_UUID] = appUuid.ToString();
            AddAttribute(@event, DataAttributeType.APPLICATION_NAME, name);
            // APPLICATION_BUNDLE takes bundleId when it has text and falls back to packageId only
            // when bundleId is blank.
            AddAttribute(@event, DataAttributeType.APPLICATION_BUNDLE, string.IsNullOrWhiteSpace(bundleId) ? packageId : bundleId);
            AddAttribute(@event, DataAttributeType.APPLICATION_VERSION, version);
        }

        public static void AddApplicationDataAttributes(this Event @event,
                                                        ApplicationProcessingRequest appRequest)
        {
            // Passes ProductCode as bundleId, so a request with a product code stores it under
            // APPLICATION_BUNDLE in place of PackageIdentifier.
            AddApplicationDataAttributes(@event,
                                         appUuid: appRequest.Uuid,
                                         packageId: appRequest.PackageIdentifier,
                                         bundleId: appRequest.ProductCode,
                                         name: appRequest.Name,
                                         version: appRequest.Version);
        }

        public static void AddTargetedSystemUpdateDataAttributes(this Event @event,
                                                                 Guid tsuUuid,
                                                                 string externalUuid,
                                                                 string deploymentVersionUuid,
                                                                 string revisionNumber)
        {
            InitializeDataAttributesIfNeeded(@event);

            // Written unconditionally like the application UUID; the other three values are
            // skipped when blank.
            @event.EventData[DataAttributeType.TARGETED_SYSTEM_UPDATE_UUID] = tsuUuid.ToString();
            AddAttribute(@event, DataAttributeType.TARGETED_SYSTEM_UPDATE_EXTERNAL_UUID, externalUuid);
            AddAttribute(@event, DataAttributeType.TARGETED_SYSTEM_UPDATE_DEPLOYMENT_VERSION_UUID, deploymentVersionUuid);
            AddAttribute(@event, DataAttributeType.TARGETED_SYSTEM_UPDATE_REVISION_NUMBER, revisionNumber);
        }

        public static void AddTargetedSystemUpdateDataAttributes(this Event @event,
                                                                 TargetedSystemUpdateProcessingRequest tsuRequest)
        {
            AddTargetedSystemUpdateDataAttributes(@event,
                                                  tsuUuid: tsuRequest.TargetedSystemUpdateUuid,
                                                  externalUuid: tsuRequest.ExternalUpdateUuid,
                                                  deploymentVersionUuid: tsuRequest.DeploymentVersionUuid,
                                                  revisionNumber: tsuRequest.RevisionNumber);
        }

        /// <summary>
        /// Unlike the other public methods this does not create EventData, so a non-blank value
        /// needs EventData already set.
        /// </summary>
        public static void AddAttribute(this Event @event, DataAttributeType dataAttribute, string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                @event.EventData[dataAttribute] = value;
            }
        }

        private static void InitializeDataAttributesIfNeeded(Event @event)
        {
            if (@event.EventData == null)
            {
                // Existing entries are kept; the dictionary is only created, never cleared.
                @event.EventData = new Dictionary<DataAttributeType, string>();
            }
        }
    }
}
