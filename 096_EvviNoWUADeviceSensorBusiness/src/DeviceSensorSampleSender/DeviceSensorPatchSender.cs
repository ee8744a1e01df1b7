/*
 * Sends a sample for only the sensors that changed for a user. It asks the query provider for the
 * changed sensor IDs and removes duplicates. It then loads the details for those IDs and passes
 * them to the sample gateway. Build produces a new sender wired to the same four dependencies.
 */
using System.Linq;
using System.Threading.Tasks;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Unified.API;
using Core.Provider;
using EvviNo.WUA.DeviceSensor.Business.Interfaces;

namespace EvviNo.WUA.DeviceSensor.Business.DeviceSensorSampleSender
{
    public sealed class DeviceSensorPatchSender : IDeviceSampleSender
    {
        private readonly IUnifiedHandler unifiedHandler;
        private readonly ICustomQueryProvider customQueryProvider;
        private readonly IApiWrapper apiWrapper;
        private readonly ISampleServiceGateway sampleServiceGateway;

        public DeviceSensorPatchSender(
            IUnifiedHandler unifiedHandler,
            ICustomQueryProvider customQueryProvider,
            IApiWrapper apiWrapper,
            ISampleServiceGateway sampleServiceGateway)
        {
            this.unifiedHandler = unifiedHandler;
            this.customQueryProvider = customQueryProvider;
            this.apiWrapper = apiWrapper;
            this.sampleServiceGateway = sampleServiceGateway;
        }

        /// <summary>
        /// The new instance shares the same dependency objects, and the class holds no other state.
        /// </summary>
        public IDeviceSampleSender Build()
        {
            return new DeviceSensorPatchSender(unifiedHandler, customQueryProvider, apiWrapper, sampleServiceGateway);
        }

        public async Task SendSampleAsync(string userSid)
        {
            // Distinct stops a sensor that changed several times from being requested or sent more
            // than once.
            var sensorIds = (await customQueryProvider.GetChangedSensorOverTimeAsync(userSid).ConfigureAwait(false)).Distinct();
            var sensors = await customQueryProvider.GetCustomQueryDetailsForSpecifiedIdsAsync(sensorIds, userSid).ConfigureAwait(false);

            await sampleServiceGateway.SendSampleAsync(sensors, userSid).ConfigureAwait(false);
        }
    }
}
