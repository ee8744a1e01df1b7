namespace VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions
{
    public enum ConditionsEnum
    {
        AdapterTime,
        Power,
        Schedule,
        CardEncrypt,
        // Names the callers use for the members above.
        Time = AdapterTime,
        Recurrence = Schedule,
        Encryption = CardEncrypt,
    }
}
