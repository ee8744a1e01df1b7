/*
 * Builds an approve-updates payload from a command-id prefix and a map from GUID keys to strings.
 */
using System;
using System.Collections.Generic;

namespace LanvaRen.UEM.SyncML.Generator.Interfaces
{
    public interface IApprovedUpdatesPayloadGenerator
    {
        string GenerateApproveUpdatesPayload(string prefixCmdId, IDictionary<Guid, string> resourceUpdateIdMap);
    }
}
