namespace LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState
{
    /// <summary>
    /// One JSON-patch style change to a device's state.
    /// </summary>
    public sealed class DeviceStatePatchOperation
    {
        public DeviceStateOperation Operation { get; set; }

        public string Path { get; set; }

        public object Value { get; set; }
    }
}
