/*
 * Input for validating an authentication token, holding the token, a captcha value and the device
 * model.
 */
namespace EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.InputEntity
{
    public class ValidateAuthenticationTokenInput : StepInput
    {
        public string Token { get; set; }
        public string CaptchaValue { get; set; }
        public string DeviceModel { get; set; }
    }
}
