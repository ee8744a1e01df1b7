using Core.Data.Contracts;
using LiteDB;
using Newtonsoft.Json;
using System.ComponentModel;

namespace Core.Model
{
    /// <summary>
    /// The key is the integer EntityId, not the profile key or the uuid.
    /// </summary>
    public class ProfilexModel : AgentBaseModel, IUnique
    {
        [BsonId]
        public int EntityId { get; set; }

        public string ProfileUniqueKey { get; set; }

        [TypeConverter(typeof(IDCoverter))]
        public string ProfileUUId { get; set; }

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
