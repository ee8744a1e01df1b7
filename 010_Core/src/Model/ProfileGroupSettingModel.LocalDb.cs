using Core.Data.Contracts;
using LiteDB;
using System.ComponentModel;

namespace Core.Model
{
    /// <summary>
    /// Setting fields besides the Id key; ProfileGroupId links the setting to its group.
    /// </summary>
    public partial class ProfileGroupSettingModel : AgentBaseModel, IUnique
    {
        public int ProfileGroupSettingsID { get; set; }

        [TypeConverter(typeof(IDCoverter))]
        public string ProfileGroupId { get; set; }

        /// <summary>
        /// Nullable, so a setting may have no id.
        /// </summary>
        public int? SettingId { get; set; }
    }
}
