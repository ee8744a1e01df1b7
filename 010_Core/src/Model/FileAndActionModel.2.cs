using Core.Data.Contracts;
using LiteDB;
using Newtonsoft.Json;

namespace Core.Model
{
    /// <summary>
    /// The integer key is FilesAndActionId; the udid and the product id are ordinary fields.
    /// </summary>
    public class FileAndActionModel : AgentBaseModel, IUnique
    {
        [BsonId]
        public int FilesAndActionId { get; set; }
        public string FilesAndActionUdid { get; set; }
        public string Name { get; set; }
        public string Value { get; set; }
        public int ProvisionJobId { get; set; }
        public string TargetPath { get; set; }
        public string ProductId { get; set; }
        /// <summary>
        /// Differs from FilesAndActionId, which is this record's own key.
        /// </summary>
        public int ProductFilesAndActionId { get; set; }
    }
}
