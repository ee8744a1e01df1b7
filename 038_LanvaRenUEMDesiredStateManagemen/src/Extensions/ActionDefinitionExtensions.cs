/*
 * Extension methods that narrow an action definition to the entries whose device types include a
 * given type, then flatten those entries' definitions. They also pick the one definition whose
 * action names contain an "{action}_{resource}" key and project a definition's unique identifiers
 * into (key, isRequired) pairs. The enum overload converts the device type to its name and
 * delegates to the string overload.
 */
using System.Collections.Generic;
using System.Linq;
using LanvaRen.UEM.DesiredStateManagement.Entity;
using LanvaRen.UEM.DesiredStateManagement.Entity.ActionMetadata;
using LanvaRen.UEM.SchemaRegistry.V1.EntityNs;

namespace LanvaRen.UEM.DesiredStateManagement.Extensions
{
    public static class ActionDefinitionExtensions
    {
        public static IEnumerable<ActionDefinitionMetadata> GetActionDefinitionsForDeviceType(this ActionDefinition actionDefinition, SupportedDeviceType deviceType)
        {
            return actionDefinition.GetActionDefinitionsForDeviceType(deviceType.ToString());
        }

        public static IEnumerable<ActionDefinitionMetadata> GetActionDefinitionsForDeviceType(this ActionDefinition actionDefinition, string deviceType)
        {
            return actionDefinition.Actions.Where(x => x.DeviceTypes.Contains(deviceType)).SelectMany(x => x.Definitions);
        }

        public static ActionDefinitionMetadata GetActionDefinitionForResourceAction(this IEnumerable<ActionDefinitionMetadata> actionDefinitions, ResourceType resourceType, string actionType)
        {
            // Example: actionType "ADD" with ResourceType.PROFILES searches for "ADD_PROFILES".
            // SingleOrDefault returns null when no definition lists the key and throws when more
            // than one does.
            var actionNameToSearch = $"{actionType}_{resourceType.ToString()}";
            return actionDefinitions.SingleOrDefault(x => x.ActionNames.Contains(actionNameToSearch));
        }

        public static IEnumerable<(string, bool)> GetActionUniqueIdentifiers(this ActionDefinitionMetadata actionDefinitionMetadata)
        {
            // Returns null rather than an empty sequence when UniqueIdentifiers is null.
            return actionDefinitionMetadata.UniqueIdentifiers?.Select(x => (x.Key, x.IsRequired));
        }
    }
}
