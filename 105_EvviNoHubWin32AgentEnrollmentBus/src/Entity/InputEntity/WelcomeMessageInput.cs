/*
 * Step input with no fields beyond the step name, used for the welcome message step.
 */
namespace EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.InputEntity
{
    public class WelcomeMessageInput : StepInput
    {
    }
}
