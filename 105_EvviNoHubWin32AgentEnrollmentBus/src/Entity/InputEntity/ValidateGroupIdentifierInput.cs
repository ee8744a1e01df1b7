/*
 * Input for the group identifier step, holding the server name, group identifier, captcha and
 * email, plus whether image mode was selected.
 */
namespace EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.InputEntity
{
    public class ValidateGroupIdentifierInput : StepInput
    {
        public string ServerName { get; set; }
        public string GroupIdentifier { get; set; }
        public string Captcha { get; set; }
        public string Email { get; set; }

        public bool IsImageModeSelected { get; set; }
    }
}
