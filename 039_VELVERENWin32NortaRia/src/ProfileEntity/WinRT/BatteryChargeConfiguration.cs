namespace VELVEREN.Win32.NortaRia.ProfileEntity.WinRT
{
    /// <summary>
    /// Battery charge configuration
    /// </summary>
    public enum BatteryChargeConfiguration
    {
        /// <summary>
        /// Disabled
        /// </summary>
        Disabled = 0,

        /// <summary>
        /// Standard charge 
        /// </summary>
        StandardCharge = 1,

        /// <summary>
        /// Express charge
        /// </summary>
        ExpressCharge = 2,

        /// <summary>
        /// AC use
        /// </summary>
        AcUse = 3,

        /// <summary>
        /// Auto charge
        /// </summary>
        AutoCharge = 4,

        /// <summary>
        /// Custom charge
        /// </summary>
        CustomCharge = 5,
    }
}
