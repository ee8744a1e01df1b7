using Core.Data.Contracts;
using LiteDB;

namespace Core.Model
{
    /// <summary>
    /// Model that holds custom query details
    /// </summary>
    public partial class CustomQueryDetailModel : AgentIdentifierModel, IUnique
    {
        /// <summary>
        /// Customer query identifier
        /// </summary>
        public string Identifier { get; set; }

        /// <summary>
        /// Custom Query definition contents
        /// </summary>
        public string Definition { get; set; }

        /// <summary>
        /// Custom query result format preference
        /// </summary>
        public int ResultFormatPreference { get; set; }

        /// <summary>
        /// Custom query payload
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// change/ sample/ snapshot
        /// </summary>
        public string SensorType { get; set; }

        /// <summary>
        /// Represents the periodicity with which this sensor is expected to report
        /// </summary>
        public string ContextType { get; set; }

        /// <summary>
        /// Represents whether sensors are local or global sensors
        /// </summary>
        public string DataSourceType { get; set; }
    }
}
