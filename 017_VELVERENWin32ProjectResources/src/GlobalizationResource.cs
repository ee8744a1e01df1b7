/*
 * Looks up localized strings in the executing assembly's embedded resources. If the requested
 * culture's resources cannot be found, it retries with English. Any other failure returns an empty
 * string.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Resources;

namespace VELVEREN.Win32.ProjectResources
{
    public class GlobalizationResource
    {
        public static ResourceManager RM { get; } = new ResourceManager("VELVEREN.Win32.ProjectResources.resources", Assembly.GetExecutingAssembly());

		public static string GetString(string key, CultureInfo culture)
		{
            try
            {
                return RM.GetString(key, culture);
            }
            catch (MissingManifestResourceException)
            {
                // This fallback runs only when a resource set is missing; a key absent from a
                // found set makes GetString return null instead.
                try
                {
                    CultureInfo englishCI = new CultureInfo("en");
                    return RM.GetString(key, englishCI);
                }
                catch (Exception)
                {
                    return string.Empty;
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public string GetString(string key)
        {
            // A null culture makes ResourceManager use the current UI culture.
            return GetString(key, null);
        }
    }
}
