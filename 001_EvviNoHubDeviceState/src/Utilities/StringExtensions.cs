/*
 * Converts snake_case text to camelCase; null, empty and underscore-free input are returned
 * unchanged.
 */
using System.Globalization;

namespace EvviNo.Hub.DeviceState.Utilities
{
    public static class StringExtensions
    {
        public static string SnakeCaseToCamelCase(this string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return input;
            }

            if (!input.Contains("_"))
            {
                return input;
            }

            var camelCaseFormatters = input.Split('_');
            // The first part keeps its case and each later part is title-cased; for example,
            // "update_status" becomes "updateStatus", and "a__b" becomes "aB" because the empty
            // part adds nothing.
            for (int i = 1; i < camelCaseFormatters.Length; i++)
            {
                camelCaseFormatters[i] =
                    CultureInfo.InvariantCulture.TextInfo.ToTitleCase(camelCaseFormatters[i]);
            }

            return string.Join(string.Empty, camelCaseFormatters);
        }
    }
}
