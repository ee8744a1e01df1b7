/*
 * Step input reporting whether SAML authentication has completed.
 */
namespace EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.InputEntity
{
    public class SamlAuthInput : StepInput
    {
        public bool IsSamlComplete { get; set; }
    }
}
