/*
 * Packs the device capability bytes into a fixed 41-byte body and wraps it with the
 * device-capability sample header; any failure produces an empty body instead.
 */
using VELVEREN.Win32.Agent.Entity.Sample;
using VELVEREN.Win32.AgentHandler.Common;
using VELVEREN.Win32.AgentHandler.Interrogator;
using VELVEREN.Win32.Utilities.DeviceCapability;
using Microsoft.Extensions.Logging;

namespace VELVEREN.Win32.AgentHandler.Interrogator;

public class DeviceCapabilitySample : IDeviceCapabilitySample
{
    private readonly ILogger<DeviceCapabilitySample> logger;
    private readonly IDeviceCapabilityHelper deviceCapabilityHelper;

    public DeviceCapabilitySample(ILogger<DeviceCapabilitySample> logger,
        IDeviceCapabilityHelper deviceCapabilityHelper)
    {
        this.logger = logger;
        this.deviceCapabilityHelper= deviceCapabilityHelper;
    }

    public object SampleObject { get; set; }
    public async Task<SampleMessageEntity> PrepareSamplesAsync()
    {
        SampleMessageEntity sampleMessage = new SampleMessageEntity();
        try
        {
            // Capability bytes start at offset 7, leaving the first 7 bytes zero. At most 34 bytes
            // fit; CopyTo throws on more, and the catch turns that into an empty body. Shorter
            // data leaves the trailing bytes zero.
            byte[] bytearray = new byte[41];
            (await deviceCapabilityHelper.GetDeviceCapabilityBytesAsync().ConfigureAwait(false)).CopyTo(bytearray, 7);

            sampleMessage.SampleMessage =
                Utility.AddHeaderToSample(bytearray.ToList(),
                    InterrogatorEnumerations.DeviceCapabilitySample);
        }
        catch (Exception e)
        {
            sampleMessage.SampleMessage = Array.Empty<byte>();
            logger.LogError(e, "PrepareSamplesAsync");
        }

        return sampleMessage;
    }
}
