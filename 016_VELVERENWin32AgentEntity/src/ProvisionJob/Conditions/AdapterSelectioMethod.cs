namespace VELVEREN.Win32.Agent.Entity.ProvisionJob.Conditions
{
    public enum AdapterSelectioMethod
    {
        DoNotSelect = 0,
        SelectFromDropDown = 1,
        TypeName = 2,
        // Names the callers use for the members above.
        NetworkAdapterName = TypeName,
        NetworkAdapterSelection = SelectFromDropDown,
    }
}
