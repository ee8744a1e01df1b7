/*
 * Step input carrying only the user name that ValidateUserNameStep sends to the server.
 */
namespace EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.InputEntity
{
    public class ValidateUserNameInput : StepInput
    {
        public string Username { get; set; }
    }
}
