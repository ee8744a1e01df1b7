/*
 * Success state with no fields beyond BaseState; only its Type differs.
 */
using LanvaRen.UEM.WorkflowEngine.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace LanvaRen.UEM.WorkflowEngine.Entity
{
    public class Succeed : BaseState
    {
        public override StateType Type => StateType.Succeed;
    }
}
