using Core.Data.Contracts;
using LiteDB;
using Newtonsoft.Json;

namespace Core.Model
{
    /// <summary>
    /// Files-and-action fields besides the ProductId key; the udid is an ordinary field.
    /// </summary>
    public partial class FileAndActionModel : AgentBaseModel, IUnique
    {
        public int FilesAndActionId { get; set; }
        public string FilesAndActionUdid { get; set; }
        public string Value { get; set; }
        public string TargetPath { get; set; }
        /// <summary>
        /// Differs from FilesAndActionId and from the ProductId key.
        /// </summary>
        public int ProductFilesAndActionId { get; set; }
    }
}
