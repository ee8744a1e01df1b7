/*
 * Step input recording whether the EULA was accepted.
 */
namespace EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.InputEntity
{
    public class ValidateEulaAcceptanceInput : StepInput
    {
        public bool IsEulaAccepted { get; set; }
    }
}
