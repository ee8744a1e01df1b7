/*
 * Condition that holds three text lines, a required power level, and an optional countdown with a
 * delay value.
 */
namespace VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions
{
    public class PowerCondition : BaseCondition
    {
        public string FirstLine { get; set; }

        public string SecondLine { get; set; }

        public string ThirdLine { get; set; }

        public RequiredPowerLevel RequiredPowerLevel { get; set; }

        public bool EnableCountdown { get; set; }

        public int Delay { get; set; }
    }
}
