/*
 * Choice state and its parameters; Choices is typed object, so it holds whatever the deserializer
 * produces, and ExecutionEnvironment is written as its enum name rather than its number.
 */
using LanvaRen.UEM.WorkflowEngine.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanvaRen.UEM.WorkflowEngine.Entity
{
    public class Choice : BaseState
    {
        public override StateType Type => StateType.Choice;
        public object Choices { get; set; }

        public string Default { get; set; }

        public ChoiceParameters Parameters { get; set; }
    }
    public class ChoiceParameters
    {
        [JsonConverter(typeof(StringEnumConverter))]
        public ExecutionEnvironment ExecutionEnvironment { get; set; }
    }
}
