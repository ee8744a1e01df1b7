/*
 * Per-product record keyed by ProductId, holding a name, integer status and version, a payload and
 * a ProvisionJobId.
 */
using LiteDB;

namespace Core.Model
{
    public partial class FileAndActionModel
    {
        [BsonId]
        public int ProductId { get; set; }

        public string Name { get; set; }

        public int Status { get; set; }

        public int Version { get; set; }

        public string Payload { get; set; }

        public int ProvisionJobId { get; set; }
    }
}
