/*
 * Describes one BitLocker key protector, keyed in LiteDB by ProtectorId, with its generation time,
 * rotation and grace periods, status and type.
 */
using System;
using LiteDB;
using Newtonsoft.Json;

namespace Core.Model
{
    public partial class BitLockerProtectorModel
    {
        [BsonId]
        public string ProtectorId { get; set; }
        public string GenerationTime { get; set; }
        public int RotationPeriod { get; set; }
        public int GracePeriod { get; set; }
        public string Status { get; set; }
        public string Type { get; set; }
    }
}
