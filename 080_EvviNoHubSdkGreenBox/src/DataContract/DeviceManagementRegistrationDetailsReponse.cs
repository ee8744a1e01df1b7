/*
 * Joins device management status, device registration details and a list of links into one
 * response. It also declares the management status type. Both enum properties use
 * StringEnumConverter, so they are read and written as enum names instead of numbers. Links starts
 * as an empty list, so a response without a links key still yields a non-null list.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using EvviNo.Hub.Sdk.GreenBox.Enums;
using EvviNo.Hub.Sdk.Http.HttpResource;

namespace EvviNo.Hub.Sdk.GreenBox.DataContract
{
    public class DeviceManagementRegistrationDetailsReponse : IHttpResource
    {
        [JsonProperty(PropertyName = "deviceMgmtDetails")]
        public DeviceManagementDetails DeviceManagementDetails { get; set; }

        [JsonProperty(PropertyName = "deviceRegistrationDetails")]
        public DeviceRegistrationDetails DeviceRegistrationDetails { get; set; }

        [JsonProperty(PropertyName = "links")]
        public List<Link> Links { get; set;} = new List<Link>();
    }

    /// <summary>
    /// Also used by DeviceRegistrationDetailsResponse under the same deviceMgmtDetails key, so
    /// changes here affect both responses.
    /// </summary>
    public class DeviceManagementDetails : IHttpResource
    {
        /// <summary>
        /// Read by name through StringEnumConverter. A string that matches no DeviceManagementType
        /// member makes deserialization fail.
        /// </summary>
        [JsonProperty(PropertyName = "deviceMgmtType")]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public DeviceManagementType DeviceManagementType { get; set; }

        [JsonProperty(PropertyName = "deviceEnrollStatusType")]
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public DeviceEnrollmentStatusType DeviceEnrollmentStatusType { get; set; }

        [JsonProperty(PropertyName = "userName")]
        public string UserName { get; set; }

        [JsonProperty(PropertyName = "domain")]
        public string Domain { get; set; }

        /// <summary>
        /// DeviceContainerOrMdmEnrolled and DeviceMdmEnrolled come from separate keys. Each
        /// defaults to false when absent.
        /// </summary>
        [JsonProperty(PropertyName = "deviceContainerOrMdmEnrolled")]
        public bool DeviceContainerOrMdmEnrolled { get; set; }

        [JsonProperty(PropertyName = "deviceMdmEnrolled")]
        public bool DeviceMdmEnrolled { get; set; }

        [JsonProperty(PropertyName = "deviceBlocked")]
        public bool DeviceBlocked { get; set; }

        [JsonProperty(PropertyName = "deviceStateInvalid")]
        public bool DeviceStateInvalid { get; set; }
    }
}
