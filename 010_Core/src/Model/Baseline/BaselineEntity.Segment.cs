using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Core.Model.Baseline
{
    /// <summary>
    /// BaselineSegment class provide the info on Baseline related profile.
    /// </summary>
    public class BaselineSegment
    {
        /// <summary>
        /// Gets or sets the baselinesegment.
        /// </summary>
        /// <value>
        /// Set of Baseline.
        /// </value>
        [DataMember(Name = "baselines")]
        public List<BaselineEntity> Baselines { get; set; }
    }
}
