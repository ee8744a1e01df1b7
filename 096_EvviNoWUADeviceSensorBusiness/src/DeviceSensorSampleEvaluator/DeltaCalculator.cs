/*
 * Decides whether a sensor's new value differs from the value last stored for the same sensor and
 * user, using one lookup through the query provider.
 */
using Core.Model;
using Core.Provider;
using EvviNo.WUA.DeviceSensor.Business.Interfaces;

namespace EvviNo.WUA.DeviceSensor.Business.DeviceSensorSampleEvaluator
{
    public class DeltaCalculator : IDeltaCalculator
    {
        private readonly ICustomQueryProvider provider;

        public DeltaCalculator(ICustomQueryProvider provider)
        {
            this.provider = provider;
        }

        public async Task<bool> IsSensorChangedAsync(SensorLatestValuesModel latestValues, string userSid)
        {
            var lastSensor = await provider.GetLatestSensorAsync(latestValues.Udid.ToString(), userSid).ConfigureAwait(false);
            // A missing stored record counts as a change; otherwise the values are compared with
            // Equals, so the caller must pass a non-null Value.
            return lastSensor == null || !latestValues.Value.Equals(lastSensor.Value);
        }
    }
}
