namespace VELVEREN.Win32.BaselineGPO.Utilities.Uem.Model
{
    /// <summary>
    /// A registry action of a policy: the key, the value name and data, and the action
    /// (a GpoSettingActionType name).
    /// </summary>
    public class Action
    {
        public string Key { get; set; }

        public string ValueName { get; set; }

        public string ValueData { get; set; }

        public string RegistryAction { get; set; }
    }
}
