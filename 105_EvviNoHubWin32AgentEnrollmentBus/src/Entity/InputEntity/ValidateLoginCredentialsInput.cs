/*
 * Input for the login credentials step, holding a user name, password and captcha value, an email
 * user name and account, an access token and external id, and a group id and device model.
 */
namespace EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.InputEntity
{
    public class ValidateLoginCredentialsInput : StepInput
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string CaptchaValue { get; set; }
        public string EmailUserName { get; set; }
        public string EmailAccount { get; set; }
        public string AccessToken { get; set; }
        public string ExternalId { get; set; }
        public string GroupId { get; set; }
        public string DeviceModel { get; set; }
    }
}
