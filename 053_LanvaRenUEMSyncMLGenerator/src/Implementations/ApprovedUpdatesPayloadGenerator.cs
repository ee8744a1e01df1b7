/*
 * Builds a SyncML payload that approves pending Windows updates. Every entry of the
 * resource-to-update-id map becomes one approval command, and all of them are wrapped in a single
 * sequence block. The sequence id comes from the injected command-prefix helper, while each inner
 * command id is the prefix joined to the entry's Guid key.
 */
using LanvaRen.UEM.SyncML.Generator.Interfaces;
using LanvaRen.UEM.SyncML.Generator.SyncML;
using LanvaRen.UEM.SyncML.Generator.Util;
using System;
using System.Collections.Generic;
using System.Text;

namespace LanvaRen.UEM.SyncML.Generator.Implementations
{
    /// <summary>
    /// Generate Approve Windows pending Updates payload.
    /// </summary>
    public class ApprovedUpdatesPayloadGenerator : IApprovedUpdatesPayloadGenerator
    {
        private readonly ICommandPrefixUtil commandPrefixUtil;

        /// <summary>
        /// ApprovedUpdatesPayloadGenerator constructor.
        /// </summary>
        /// <param name="commandPrefixUtil"></param>
        public ApprovedUpdatesPayloadGenerator(ICommandPrefixUtil commandPrefixUtil)
        {
            this.commandPrefixUtil = commandPrefixUtil;
        }

        /// <summary>
        /// Generate syncml payload to approve pending windows updates.
        /// </summary>
        /// <param name="prefixCmdId"></param>
        /// <param name="resourceUpdateIdMap"></param>
        /// <returns></returns>
        public string GenerateApproveUpdatesPayload(string prefixCmdId, IDictionary<Guid, string> resourceUpdateIdMap)
        {
            StringBuilder commandToApprovedUpdates = new StringBuilder();
            // Entries are emitted in the map's enumeration order. An empty map still yields a
            // sequence wrapper with no inner commands, and a null map throws when enumerated.
            // Example: prefix "7" gives inner ids of the form "7.<guid>", and the entry's value
            // fills the template's second slot.
            foreach (var resourceUpdateIdPair in resourceUpdateIdMap)
            {
                commandToApprovedUpdates.Append(string.Format(SyncMLTemplate.CommandToApprovedUpdates,
                    $"{prefixCmdId}.{resourceUpdateIdPair.Key.ToString()}",
                    resourceUpdateIdPair.Value));
            }

            // The accumulated builder is passed as a format argument, so its text is inserted as
            // is and any braces inside it are not read as placeholders.
            var approveUpdatePayload = string.Format(SyncMLTemplate.SequenceCmdIdPrefix, commandPrefixUtil.GetCommandId(prefixCmdId), commandToApprovedUpdates);

            return approveUpdatePayload;
        }
    }
}
