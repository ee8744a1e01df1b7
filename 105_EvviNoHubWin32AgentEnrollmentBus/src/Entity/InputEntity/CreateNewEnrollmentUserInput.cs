/*
 * Holds the values for the create-new-enrollment-user step: a user name and password with its
 * confirmation, email address and account, integer message and security types, and a flag for
 * generating the password automatically.
 */
namespace EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.InputEntity
{
    public class CreateNewEnrollmentUserInput : StepInput
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public string ConfirmPassword { get; set; }
        public int MessageType { get; set; }
        public bool AutoGeneratePasswordForBasicUser { get; set; }
        public string EmailAddress { get; set; }
        public string EmailUserAccount { get; set; }
        public int SecurityType { get; set; }
    }
}
