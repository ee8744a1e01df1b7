using Core.Data.Contracts;
using LiteDB;

namespace Core.Model
{
    /// <summary>
    /// PackageID is the key, so saving again with the same id replaces the record.
    /// </summary>
    public class ProductProvisionModel : AgentBaseModel, IUnique
    {
        [BsonId]
        public string PackageID { get; set; }
        public string PolicyPackageID { get; set; }
        public ProductActionModel[] ProductActions { get; set; }
        public string PackageType { get; set; }
    }
}
