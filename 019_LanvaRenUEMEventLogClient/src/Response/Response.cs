/*
 * Defines the status-code contract that responses share, serialized as status_code, and the error
 * codes for event handling.
 */
using System.Net;
using Newtonsoft.Json;

namespace LanvaRen.UEM.EventLog.Client.Response
{
    public interface IResponse
    {
        [JsonProperty("status_code")]
        HttpStatusCode HttpStatusCode { get; set; }
    }

    public enum EventErrorCodes
    {
        Empty,
        FailedToTransform,
        FailedToSend,
        ValidationFailed,
        RejectedAtServer,
        /// <summary>
        /// From here on the values are set explicitly to 11, 12 and 13; the earlier ones count up
        /// from 0, so Empty is 0 and RejectedAtServer is 4.
        /// </summary>
        FailedToCreatePit = 11,
        FailedToSearchFromPit = 12,
        PitDoesntExist = 13
    }
}
