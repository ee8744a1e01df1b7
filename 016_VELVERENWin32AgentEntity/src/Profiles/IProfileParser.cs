using System.Collections.Generic;

namespace VELVEREN.Win32.Agent.Entity.Profiles
{
    /// <summary>
    /// Common profile parser interface.
    /// All parser should be implemented this parser.
    /// Used Factory design pattern.
    /// </summary>
    public interface IProfileParser
    {
        /// <summary>
        /// To send profile Settings.
        /// </summary>
        /// <param name="characteristic"> Characteristic Entity.</param>
        /// <returns><see cref="BaseProfileEntity"/>Profile Entity.</returns>
        BaseProfileEntity ParseXml(Characteristic characteristic);

        /// <summary>
        /// To send profile Settings.
        /// </summary>
        /// <param name="dictionary">profile setting dictionary.</param>
        /// <returns><see cref="BaseProfileEntity"/>Profile Entity.</returns>
        BaseProfileEntity GetProfileEntityFromDictionary(IDictionary<string, string> dictionary);
    }
}
