/*
 * Describes the data a device sends on check-in. BeaconRequest places the payload under the
 * "payLoad" member, and BeaconResponse reads the reply's "d" member into a BeaconInfo.
 */
using System;
using System.Runtime.Serialization;

namespace EvviNo.Hub.Sdk.Console.DataContracts
{
    /// <summary>
    /// Represents the payload to be sent to the server from Device.
    /// </summary>
    [DataContract(Name="BeaconPayload")]
    public class BeaconPayload
    {
        [DataMember]
        public string BundleId { get; set; }

        /// <summary>
        /// With EmitDefaultValue false, false is left out of the output, so this flag is sent only
        /// when true.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public bool CanScheduleWindowsPhoneTask { get; set; }

        /// <summary>
        /// IsRequired means deserializing data without this member fails.
        /// </summary>
        [DataMember(Name="DeviceIdentifier", IsRequired = true)]
        public string DeviceIdentifier { get; set; }

        /// <summary>
        /// Always written, even when 0, because EmitDefaultValue keeps its default here.
        /// </summary>
        [DataMember(Name = "DeviceType", IsRequired = true)]
        public int DeviceType { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string EmailAddress { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string FriendlyName { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public BeaconGps GPSData { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string AgentVersion { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string IpAddress { get; set; }

        /// <summary>
        /// A port of 0 is omitted from the output.
        /// </summary>
        [DataMember(EmitDefaultValue = false)]
        public int ListenerPort { get; set; }

        [DataMember(Name ="Name", IsRequired = true)]
        public string Name { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string OsVersion { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string PhoneNumber { get; set; }

        [DataMember(EmitDefaultValue = false)]
        public string SerialNumber { get; set; }

        [DataMember(Name ="TransactionIdentifier")]
        public string TransactionIdentifier { get; set; }

        [DataMember]
        public string WNS { get; set; }

        public override string ToString()
        {
            // A null GPSData interpolates as empty text, so the line then ends in "GPS Data".
            return $"Transaction ID {this.TransactionIdentifier} Name {this.Name} FriendlyName {this.FriendlyName} DeviceID {this.DeviceIdentifier} DeviceType {this.DeviceType} GPS Data{this.GPSData}";
        }
    }

    [DataContract]
    public class BeaconRequest
    {
        /// <summary>
        /// The lowercase-L, uppercase-L name "payLoad" is what the wire uses.
        /// </summary>
        [DataMember(Name = "payLoad")]
        public BeaconPayload BeaconPayload { get; set; }
    }

    [DataContract]
    public class BeaconResponse
    {
        [DataMember(Name = "d")]
        public BeaconInfo BeaconInfo { get; set; }
    }
}
