using LiteDB;

namespace Core.Model
{
    /// <summary>
    /// Agent setting keyed by Key, so there is one value per key.
    /// </summary>
    public class AgentSettingModel
    {
        [BsonId]
        public string Key { get; set; }

        public string Value { get; set; }
    }
}
