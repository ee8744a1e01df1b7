/*
 * Declares an INI parser that is given a path, parses the file, lists its security policy sections
 * and reads single values.
 */
using VELVEREN.Win32.BaselineGPO.Model.Compliance;

namespace VELVEREN.Win32.BaselineGPO.PolicyCompliance
{
    public interface IIniFileParser
    {
        List<SecurityPolicySection> GetSections();

        /// <summary>
        /// Returns a nullable string, so a missing section or key may come back as null.
        /// </summary>
        string? IniReadValue(string section, string key);

        void ParseIniFile();

        void SetPath(string path);
    }
}
