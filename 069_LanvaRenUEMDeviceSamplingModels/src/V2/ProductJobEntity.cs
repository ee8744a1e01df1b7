using System;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Extensions.Json;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    /// <summary>
    /// Null members are dropped by Newtonsoft.Json; defaults and nulls are also dropped per
    /// property by System.Text.Json.
    /// </summary>
    [Serializable]
    [Newtonsoft.Json.JsonObject(ItemNullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
    public class ProductJobEntity
    {
        /// <summary>
        /// UUID for the Product which this job refers to.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public Guid Uuid { get; set; }

        /// <summary>
        /// Contains status information about product assuration that was received from the device.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string Logs { get; set; }

        /// <summary>
        /// Status of the product job
        /// </summary>
        public ProductJobStatus Status { get; set; }

        /// <summary>
        /// Product UUID which is local to the device that this job refers to.
        /// This same UUID is also local to Device Services Profile Assurance Service
        /// This value will be equal to the value of the Uuid or the UUID of the assigned product.
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingDefault)]
        public Guid ProductUuid { get; set; }

        /// <summary>
        /// Product version which is associated to the Product UUID
        /// </summary>
        [JsonConverter(typeof(NumberConverter<int>))]
        public int ProductVersion { get; set; }

        /// <summary>
        /// Number of times the job has been retried.
        /// </summary>
        [JsonConverter(typeof(NumberConverter<int>))]
        public int RetryCount { get; set; }

        /// <summary>
        /// Describes whether this product was forcefully sent to the device (ignoring versions)
        /// </summary>
        [JsonConverter(typeof(BooleanConverter<bool>))]
        public bool Force { get; set; }

        /// <summary>
        /// Error code defined by the platform (e.g. ProvisioningProfileErrorCode or HRESULT)
        /// The engine may choose to apply different logic of retry based on the error code value
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string ErrorCode { get; set; }

        /// <summary>
        /// Error message associated to the job status and error code
        /// </summary>
        [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Represents the date when the job was last updated (defaults to no priviously updated)
        /// </summary>
        public DateTime UpdatedAt { get; set; }

        /// <summary>
        /// Represents the count number that the engine has requeued the job to a permanent failed state.
        /// This is a mechanism of self-healing that the engine uses to keep trying memporarily failed jobs
        /// after a period of time and with consideration of the number of retries and maximum retry limit.
        /// </summary>
        public int ReprocessCount { get; set; }

        /// <summary>
        /// Final compliance status of the job
        /// </summary>
        public ProductComplianceStatus ComplianceStatus { get; set; }
    }
}
