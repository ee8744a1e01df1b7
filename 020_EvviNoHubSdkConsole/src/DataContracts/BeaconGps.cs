using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;

namespace EvviNo.Hub.Sdk.Console.DataContracts
{
    /// <summary> Represents the GPS information. </summary>
    [ExcludeFromCodeCoverage]
    [DataContract(Namespace = "device-services.example/beacon", Name = "BeaconGPS")]
    public class BeaconGps
    {
        /// <summary>
        /// Altitude in meters.
        /// </summary>
        [DataMember]
        public double Altitude { get; set; }

        /// <summary>
        /// Direction of movement as angle in degrees clockwise from true north.
        /// </summary>
        [DataMember]
        public double Heading { get; set; }

        /// <summary>
        /// Latitude in degrees.
        /// </summary>
        [DataMember]
        public double Latitude { get; set; }

        /// <summary>
        /// Longitude in degrees.
        /// </summary>
        [DataMember]
        public double Longitude { get; set; }

        /// <summary>
        /// Sampling time (UTC string)
        /// </summary>
        [DataMember]
        public string SampleTime { get; set; }

        /// <summary>
        /// Velocity in meters per second.
        /// </summary>
        [DataMember]
        public double Speed { get; set; }

        /// <summary> Returns a System.String that represents this instance. </summary>
        /// <returns> A System.String that represents this instance. </returns>
        public override string ToString()
        {
            // Only time and position are printed; altitude, heading and speed are left out.
            return string.Format("Sample Time :{0} Latitude {1} Longitude {2}", this.SampleTime, this.Latitude, this.Longitude);
        }
    }
}
