namespace LanvaRen.UEM.SamplesDataModel.BitLocker
{
    /// <summary>
    /// When the protector was created, as the BitLocker interrogator (031) records it. It is no
    /// field of the generated message, so it does not go into the protobuf encoding.
    /// </summary>
    public sealed partial class KeyProtector
    {
        public global::Google.Protobuf.WellKnownTypes.Timestamp GeneratedTime { get; set; }
    }
}
