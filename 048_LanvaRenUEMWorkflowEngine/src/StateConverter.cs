/*
 * Deserializes a workflow state into its concrete subclass, chosen by the object's "Type" field.
 * The JSON is loaded once and then deserialized again as the selected subclass. That second pass
 * uses settings whose resolver drops converters for concrete BaseState types, so the nested call
 * does not come back into this converter. Writing is not supported, because CanWrite is false and
 * WriteJson throws.
 */
using System;

using LanvaRen.UEM.WorkflowEngine.Entity;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace LanvaRen.UEM.WorkflowEngine
{
    public class StateConverter : JsonConverter
    {
        /// <summary>
        /// One static settings instance is shared by every read; its resolver is what stops the
        /// nested deserialization from reentering this converter.
        /// </summary>
        private static readonly JsonSerializerSettings SpecifiedSubclassConversion = new JsonSerializerSettings { ContractResolver = new BaseStateConcreteClassConverter() };

        public override bool CanWrite => false;

        public override bool CanConvert(Type objectType)
        {
            return typeof(BaseState).IsAssignableFrom(objectType) || typeof(BaseState) == objectType;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            JObject jsonObject = JObject.Load(reader);

            // The TryParse result is ignored, so an unparsable "Type" leaves stateType at
            // default(StateType), and the outcome then depends on which member has the value zero.
            Enum.TryParse(jsonObject["Type"].Value<string>(), out StateType stateType);

            switch (stateType)
            {
                case StateType.Task:
                    return JsonConvert.DeserializeObject<Task>(jsonObject.ToString(), SpecifiedSubclassConversion);
                case StateType.Parallel:
                    return JsonConvert.DeserializeObject<Parallel>(jsonObject.ToString(), SpecifiedSubclassConversion);
                case StateType.Choice:
                    return JsonConvert.DeserializeObject<Choice>(jsonObject.ToString(), SpecifiedSubclassConversion);
                case StateType.Fail:
                    return JsonConvert.DeserializeObject<Fail>(jsonObject.ToString(), SpecifiedSubclassConversion);
                case StateType.Succeed:
                    return JsonConvert.DeserializeObject<Succeed>(jsonObject.ToString(), SpecifiedSubclassConversion);
                case StateType.Wait:
                    return JsonConvert.DeserializeObject<Wait>(jsonObject.ToString(), SpecifiedSubclassConversion);
                // Any StateType without a case here yields null instead of a state.
                default:
                    return null;
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        private sealed class BaseStateConcreteClassConverter : DefaultContractResolver
        {
            /// <summary>
            /// Returning null for concrete BaseState subclasses removes whatever converter the
            /// default resolver would attach to them. Abstract types, and types outside BaseState,
            /// keep the default resolution.
            /// </summary>
            protected override JsonConverter ResolveContractConverter(Type objectType)
            {
                if (typeof(BaseState).IsAssignableFrom(objectType) && !objectType.IsAbstract)
                {
                    return null;
                }

                return base.ResolveContractConverter(objectType);
            }
        }
    }
}
