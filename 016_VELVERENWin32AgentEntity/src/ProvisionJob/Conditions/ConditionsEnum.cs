namespace VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions
{
    public enum ConditionsEnum
    {
        AdapterTime,
        Power,
        Schedule,
        CardEncrypt
    }
}
