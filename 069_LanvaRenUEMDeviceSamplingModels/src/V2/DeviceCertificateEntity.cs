using System;
using System.Text.Json.Serialization;
using LanvaRen.UEM.Extensions.Json;

namespace LanvaRen.UEM.DeviceSampling.Models.V2
{
    /// <summary>
    ///     This class represents a database -> certificate mapping.
    /// </summary>
    [Serializable]
    public class DeviceCertificateEntity
    {
        /// <summary>
        ///     Primary key of the certificate table in the database.
        /// </summary>
        [JsonConverter(typeof(NumberConverter<int>))]
        public int ID { get; set; }

        /// <summary>
        ///     Certificate UUID.
        /// </summary>
        public Guid Uuid { get; set; }

        /// <summary>
        ///     Indicates the load status of the certificate.
        /// </summary>
        [JsonConverter(typeof(BooleanConverter<bool>))]
        public bool IsLoaded { get; set; }

        /// <summary>
        ///     Certificate Bits
        /// </summary>
        public byte[] Data { get; set; }
    }
}
