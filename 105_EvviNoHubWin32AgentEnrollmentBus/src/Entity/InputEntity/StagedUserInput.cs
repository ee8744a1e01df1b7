/*
 * Step input carrying the staged user's name and the device model.
 */
namespace EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.InputEntity
{
    public class StagedUserInput : StepInput
    {
        public string StageUserName { get; set; }
        public string DeviceModel { get; set; }
    }
}
