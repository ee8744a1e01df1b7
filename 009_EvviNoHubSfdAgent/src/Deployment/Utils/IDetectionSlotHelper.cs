/*
 * Contract to read, advance and assign detection slots, per user SID and app id.
 */
using System;

namespace EvviNo.Hub.SfdAgent.Deployment.Utils
{
    public interface IDetectionSlotHelper
    {
        bool RetrieveNextDetectionSlot(out int nextDetectionSlot);
        bool UpdateNextDetectionSlot();
        bool GenerateAppDetectionSlot(string sid, Guid appId, out int detectionSlot);
    }
}
