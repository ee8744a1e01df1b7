using Core.Data.Contracts;
using LiteDB;
using Newtonsoft.Json;
using System.ComponentModel;

namespace Core.Model
{
    /// <summary>
    /// EntityId is an ordinary field; the storage keys profiles by CompositeKey.
    /// </summary>
    public partial class ProfilexModel : AgentBaseModel, IUnique
    {
        public int EntityId { get; set; }

        public string ProfileUniqueKey { get; set; }

        [TypeConverter(typeof(IDCoverter))]
        public string ProfileID { get; set; }

        public string ProfileName { get; set; }

        public int ProfileVersion { get; set; }

        public string ProfileType { get; set; }

        /// <summary>
        /// An integer here, while app metadata keeps its product code as a string.
        /// </summary>
        public int ProductCode { get; set; }
    }
}
