/*
 * Base class of the step inputs, carrying only the step name.
 */
namespace EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.InputEntity
{
    public class StepInput
    {
        public string StepName { get; set; }
    }
}
