/*
 * Keeps a rotating detection slot counter in settings and writes per-app detection slots into a
 * user's state store. RetrieveNextDetectionSlot reads the NextDetectionSlot counter and creates it
 * as 0 when it is absent. UpdateNextDetectionSlot advances the counter and fails if the value does
 * not exist yet, so on a fresh machine the retrieve call must come first. GenerateAppDetectionSlot
 * works on its own. Each method reports failure through its bool result and an error log entry.
 */
using System;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Extensions;

namespace EvviNo.Hub.SfdAgent.Deployment.Utils
{
    public class DetectionSlotHelper : IDetectionSlotHelper
    {
        /// <summary>
        /// Holds the NextDetectionSlot counter that the retrieve and update methods share.
        /// </summary>
        private readonly ISettings settings;
        private readonly IStateStore stateStore;

        /// <summary>
        /// Initializes a new instance of the <see cref="DetectionSlotHelper"/> class.
        /// </summary>
        public DetectionSlotHelper(ISettings settings, IStateStore stateStore)
        {
            this.settings = settings ?? throw new ArgumentNullException(nameof(settings));
            this.stateStore = stateStore ?? throw new ArgumentNullException(nameof(stateStore));
        }

        /// <inheritdoc />
        public bool RetrieveNextDetectionSlot(out int nextDetectionSlot)
        {
            // A failed read counts as a missing value. The out value is 0 afterwards, even when
            // saving it fails and false is returned.
            if (!this.settings.GetValue("NextDetectionSlot", out nextDetectionSlot))
            {
                nextDetectionSlot = 0;

                if (!this.settings.SetValue("NextDetectionSlot", nextDetectionSlot))
                {
                    Logger.TraceSource.Error("Failed to create NextDetectionSlot in registry.");
                    return false;
                }

                Logger.TraceSource.Information("Created NextDetectionSlot in registry and initialized it with 0.");
            }

            return true;
        }

        /// <inheritdoc />
        public bool UpdateNextDetectionSlot()
        {
            if (this.settings.GetValue("NextDetectionSlot", out int nextDetectionSlot))
            {
                // Keeps the counter in 0..23: 23 becomes 0, and a stored -5 becomes 6. A stored
                // int.MinValue makes Math.Abs throw OverflowException, which this method does not
                // catch.
                nextDetectionSlot = (Math.Abs(nextDetectionSlot) + 1) % 24; // Cap on hosting 24 items per prime index slot (DetectionService)

                if (!this.settings.SetValue("NextDetectionSlot", nextDetectionSlot))
                {
                    Logger.TraceSource.Error("Failed to update NextDetectionSlot in registry.");
                    return false;
                }

                Logger.TraceSource.Information($"Updated NextDetectionSlot with {nextDetectionSlot}.");
                return true;
            }

            Logger.TraceSource.Error("NextDetectionSlot key not present in registry.");
            return false;
        }

        /// <inheritdoc />
        public bool GenerateAppDetectionSlot(string sid, Guid appId, out int detectionSlot)
        {
            // The slot is set before the store is touched, so the out value carries the computed
            // slot even when the method returns false.
            detectionSlot = appId.ToPredictableHashCode(24); // Cap on hosting 24 items per prime index slot (DetectionService)

            try
            {
                // The record key is the app id wrapped in braces, produced by the escaped braces
                // around the interpolated Guid.
                if (this.stateStore is null || !this.stateStore.OpenRecord(sid, $"{{{appId}}}", false, true, out IStateRecord sr) || sr is null)
                {
                    Logger.TraceSource.Error("Unable to open app store to set DetectionSlot.");
                    return false;
                }

                // The using block disposes the record on every path, including the early false
                // return.
                using (sr)
                {
                    if (!sr.SetValue("DetectionSlot", detectionSlot))
                    {
                        Logger.TraceSource.Error("Unable to set DetectionSlot.");
                        return false;
                    }

                    Logger.TraceSource.Information($"DetectionSlot missing for {appId} for user {sid}. Set to {detectionSlot}.");
                }

                return true;
            }
            catch (Exception ex)
            {
                // Any exception from the store is logged and turned into a false result rather
                // than passed to the caller.
                Logger.TraceSource.Error($"Exception: {ex}");
                return false;
            }
        }
    }
}
