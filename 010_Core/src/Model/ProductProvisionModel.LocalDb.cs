using Core.Data.Contracts;
using LiteDB;

namespace Core.Model
{
    /// <summary>
    /// Package fields besides the Id key.
    /// </summary>
    public partial class ProductProvisionModel : AgentBaseModel, IUnique
    {
        public string PolicyPackageID { get; set; }
        public ProductActionModel[] ProductActions { get; set; }
        public string PackageType { get; set; }
    }
}
