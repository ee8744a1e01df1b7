/*
 * Converts objects to and from UTF-8 JSON bytes, and defines a message envelope that holds an
 * action, a sequence number, the data's type name and the data as a JSON object.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Text;

namespace VELVEREN.Win32.Agent.Entity.AdvancedRemoteManagement.Json
{
    public class Json
    {
        public static byte[] Serialize<T>(T obj)
        {
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(obj));
        }

        public static T Deserialize<T>(byte[] bytes)
        {
            return JsonConvert.DeserializeObject<T>(Encoding.UTF8.GetString(bytes));
        }
    }

    public class JsonMessage
    {
        /// <summary>
        /// Shared by all instances; every new JsonMessage bumps it, replies included.
        /// </summary>
        static int seqCounter;
        [JsonProperty("sequence-number")]
        public int SequenceNumber { get; set; } = ++seqCounter;
        [JsonProperty("action")]
        public string Action { get; set; }
        [JsonProperty("data-type")]
        public string Type { get; set; }
        [JsonProperty("data")]
        public JObject Data { get; set; }

        [JsonIgnore]
        public bool HasData { get => Data != null && Data.Type != JTokenType.Null; }

        public T GetData<T>()
        {
            return Data.ToObject<T>();
        }

        public void SetData<T>(T data)
        {
            // Records the runtime type; data must not be null.
            Type = data.GetType().FullName;
            // Data must serialize to a JSON object; a number, string or array makes FromObject
            // throw.
            Data = JObject.FromObject(data);
        }

        public JsonMessage CreateResponse()
        {
            // The initializer overwrites the newly counted number with the request's, so the reply
            // pairs with its request.
            return new JsonMessage
            {
                SequenceNumber = SequenceNumber,
                Action = Action
            };
        }

        /// <summary>
        /// Gets json message
        /// </summary>
        /// <returns>Json serialized message</returns>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this) ?? "";
        }
    }
}
