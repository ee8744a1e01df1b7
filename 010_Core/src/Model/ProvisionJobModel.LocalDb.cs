using Core.Data.Contracts;
using LiteDB;
using Newtonsoft.Json;
using System;

namespace Core.Model
{
    /// <summary>
    /// Job fields besides the PolicyJobId key; the udid is a separate lookup field.
    /// </summary>
    public partial class ProvisionJobModel : AgentBaseModel, IUnique
    {
        public int ProvisionJobId { get; set; }
        public string ProvisionJobUdid { get; set; }
        /// <summary>
        /// Free text rather than an enum.
        /// </summary>
        public string JobStatus { get; set; }
        public DateTime JobTime { get; set; }
        public string ProductId { get; set; }
        public int ProductProvisionId { get; set; }
    }
}
