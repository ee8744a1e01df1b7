namespace VELVEREN.Win32.Agent.Entity.Profiles
{
    /// <summary>
    /// Profile Parser Factory.
    /// </summary>
    public interface IProfileParserFactory
    {
        /// <summary>
        /// Create Profile Parser.
        /// </summary>
        /// <param name="key">profile key.</param>
        /// <returns>Profile parser.</returns>
        IProfileParser CreateObject(string key);
    }
}
