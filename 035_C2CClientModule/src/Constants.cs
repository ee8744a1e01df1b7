namespace C2CClientModule
{
    /// <summary>
    /// Constant definitions.
    /// </summary>
    internal class Constants
    {
        internal class Module
        {
            internal class AMTCommands
            {
                /// <summary>
                /// The RPC command that reports the AMT state of the device.
                /// </summary>
                internal const string InfoMode = "amtinfo";
            }
        }
    }
}
