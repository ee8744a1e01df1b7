using Core.Data.Contracts;
using LiteDB;
using System;
using System.ComponentModel;

namespace Core.Model
{
    /// <summary>
    /// Group fields besides the Id key. ProfileId links the group to its profile.
    /// </summary>
    public partial class ProfileGroupModel : AgentBaseModel, IUnique
    {
        [TypeConverter(typeof(IDCoverter))]
        public string ProfileGroupID { get; set; }

        [TypeConverter(typeof(IDCoverter))]
        public string ProfileId { get; set; }

        /// <summary>
        /// Used together with the date range.
        /// </summary>
        public bool IsCurrent { get; set; }

        public DateTime UseFromDate { get; set; }

        public DateTime UseToDate { get; set; }

        public string ProfileGroupType { get; set; }
    }
}
