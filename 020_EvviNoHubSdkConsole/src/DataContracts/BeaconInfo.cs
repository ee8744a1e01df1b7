/*
 * Describes the beacon reply body: the agent setting payload as raw bytes and an integer status.
 */
using System.Runtime.Serialization;

namespace EvviNo.Hub.Sdk.Console.DataContracts
{
    [DataContract(Namespace = "device-services.example/beacon", Name="BeaconResponse")]
        public class BeaconInfo
    {
        /// <summary>
        /// The wire name is set explicitly, so it must keep this exact spelling.
        /// </summary>
        [DataMember(Name = "AgentSenttingPayload")]
        public byte[] AgentSenttingPayload { get;set; }
        [DataMember(Name = "Status")]
        public int Status { get; set; }
    }
}
