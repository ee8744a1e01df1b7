using Core.Data.Contracts;
using LiteDB;

namespace Core.Model
{
    /// <summary>
    /// Use these model for localdb data manipulation.
    /// </summary>
    public partial class AppDependencyModel : AgentBaseModel, IUnique
    {
        /// <summary>
        /// source application uuid
        /// </summary>
        public string SourceAppUuid { get; set; }

        /// <summary>
        /// target application uuid
        /// </summary>
        public string TargetAppUuid { get; set; }

        /// <summary>
        /// dependency app json or not
        /// </summary>
        public bool IsDependent { get; set; }
    }
}
