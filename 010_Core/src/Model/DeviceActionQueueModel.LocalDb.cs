using Core.Data.Contracts;
using LiteDB;

namespace Core.Model
{
    /// <summary>
    /// Model that hols information about the command in queue
    /// </summary>
    public partial class DeviceActionQueueModel : AgentBaseModel, IUnique
    {
        /// <summary>
        /// Command Identifier
        /// </summary>
        public string CommandIdentifier { get; set; }

        /// <summary>
        /// Type of the command
        /// </summary>
        public string CommandType { get; set; }

        /// <summary>
        /// Key that identifies the command
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Command attempts count
        /// </summary>
        public int CommandAttempts { get; set; }

        /// <summary>
        /// Meta data required to execute the command
        /// </summary>
        public string MetaData { get; set; }
    }
}
