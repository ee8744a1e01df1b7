using System;
using System.Globalization;

namespace EvviNo.Hub.SfdAgent.Common.Converters
{
    /// <summary>
    /// Extends the pattern of TryParse() members for types that implement IParsable&lt;TSelf&gt;
    /// 
    /// See https://docs.microsoft.com/en-us/dotnet/api/system.iparsable-1.tryparse?view=net-5.0#system-iparsable-1-tryparse(system-string-system-iformatprovider-0@)
    /// </summary>
    public static class VersionConverter
    {
        /// <summary>
        /// Tries to convert the string representation of a version to its System.Version equivalent.
        /// </summary>
        /// <param name="input">A string containing a version to convert.</param>
        /// <param name="version">When this method returns, contains the System.Version value equivalent
        /// to the version contained in input, if the conversion succeeded.</param>
        /// <returns>True if input was converted successfully, otherwise false.</returns>
        public static bool TryParse(string input, out Version version)
        {
            version = null;

            if (string.IsNullOrEmpty(input))
            {
                return false;
            }

            int major;
            int minor;
            int build = 0;
            int revision = 0;

            // Each part must parse as an int, so "1.2.3-beta" fails and "1.-2" passes int parsing.
            // For example, "1.2.3" gives 1.2.3.0.
            var versionParts = input.Split('.');
            int partLen = versionParts.Length;

            // Only 2 to 4 parts are accepted, so "1" and "1.2.3.4.5" are rejected.
            if (partLen < 2 || partLen > 4)
            {
                return false;
            }

            if (int.TryParse(versionParts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out major) == false)
            {
                return false;
            }

            if (int.TryParse(versionParts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out minor) == false)
            {
                return false;
            }

            partLen -= 2;

            if (partLen > 0)
            {
                if (int.TryParse(versionParts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out build) == false)
                {
                    return false;
                }

                partLen -= 1;

                if (partLen > 0)
                {
                    if (int.TryParse(versionParts[3], NumberStyles.Integer, CultureInfo.InvariantCulture, out revision) == false)
                    {
                        return false;
                    }
                }
            }

            // The Version constructor throws ArgumentOutOfRangeException for negative parts such
            // as "1.-2", so those are rejected here first.
            if (major < 0 || minor < 0 || build < 0 || revision < 0)
            {
                return false;
            }

            version = new Version(major, minor, build, revision);

            return true;
        }
    }
}
