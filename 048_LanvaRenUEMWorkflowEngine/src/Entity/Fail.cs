/*
 * Failure state with Error and Cause strings; its Type is fixed to StateType.Fail.
 */
using LanvaRen.UEM.WorkflowEngine.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanvaRen.UEM.WorkflowEngine.Entity
{
    public class Fail : BaseState
    {
        public override StateType Type => StateType.Fail;
        public string Cause { get; set; }

        public string Error { get; set; }
    }
}
