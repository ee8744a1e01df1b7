/*
 * Step input for the group identifier selector, carrying one integer value.
 */
namespace EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.InputEntity
{
    public class ValidateGroupIdentifierSelectorInput : StepInput
    {
        public int Lg { get; set; }
    }
}
