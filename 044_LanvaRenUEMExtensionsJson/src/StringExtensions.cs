using System;
using System.Globalization;
using System.Text;

namespace LanvaRen.UEM.Extensions.Json
{
    /// <summary>
    ///     Set of string extensions
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        ///     Convert current string in SnakeCase style in Lower letters
        ///     Example: EnableGPSTracking to enable_gps_tracking
        /// </summary>
        /// <param name="name">Current name to Convert</param>
        /// <returns>Ready-SnakeCase string</returns>
        public static string ToLowerSnakeCase(this string name) => name.ToSeparatedCase('_', false);

        /// <summary>
        ///     Convert current string in SnakeCase style in Upper letters
        ///     Example: EnableGPSTracking to ENABLE_GPS_TRACKING
        /// </summary>
        /// <param name="name">Current name to Convert</param>
        /// <returns>Ready-SnakeCase string</returns>
        public static string ToUpperSnakeCase(this string name) => name.ToSeparatedCase('_', true);

        /// <summary>
        ///     Convert current string in SnakeCase style in
        ///     Example: (upperCase: true) "EnableGPSTracking to ENABLE_GPS_TRACKING", (upperCase: false) "EnableGPSTracking to enable_gps_tracking"
        /// </summary>
        /// <param name="name">Current name to Convert</param>
        /// <param name="upperCase">Parameter to specify between Lower or Upper case</param>
        /// <returns>Ready-SnakeCase string</returns>
        public static string ToSnakeCase(this string name, bool upperCase) => name.ToSeparatedCase('_', upperCase);

        /// <summary>
        ///     Convert current string in SeparatedCase style in 
        /// </summary>
        /// <param name="currentPropertyValue">Current value to Convert</param>
        /// <param name="upperCase">Parameter to specify between Lower or Upper case</param>
        /// <returns>Ready-SeparatedCase string</returns>
        private static string ToSeparatedCase(this string currentPropertyValue, char separator, bool upperCase)
        {
            // Null or empty input is returned unchanged.
            if (string.IsNullOrEmpty(currentPropertyValue))
            {
                return currentPropertyValue;
            }

            var stringBuilder = new StringBuilder(currentPropertyValue.Length);

            SeparatedCaseState separatedCaseState = SeparatedCaseState.Start;

            for (int currentStringPosition = 0; currentStringPosition < currentPropertyValue.Length; currentStringPosition++)
            {
                char currentCharacter = currentPropertyValue[currentStringPosition];

                // Each character's handling depends on the state left by the one before it.
                separatedCaseState = BuildSeparateCase(currentPropertyValue, separator, upperCase, stringBuilder, separatedCaseState, currentStringPosition, currentCharacter);
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Spaces are dropped but start a new word, an upper-case letter may open a new word, the
        /// separator is kept and restarts, lower-case letters continue the word, and other
        /// characters such as digits are copied without a state change.
        /// </summary>
        private static SeparatedCaseState BuildSeparateCase(string currentPropertyValue, char separator, bool upperCase, StringBuilder stringBuilder, SeparatedCaseState separatedCaseState, int currentStringPosition, char currentCharacter)
        {
            if (currentCharacter == ' ')
            {
                // Leading spaces and spaces right after a separator add no separator.
                if (separatedCaseState != SeparatedCaseState.Start)
                {
                    separatedCaseState = SeparatedCaseState.NewWord;
                }
            }
            else if (char.IsUpper(currentCharacter))
            {
                AppendUpperSeparater(currentPropertyValue, separator, stringBuilder, separatedCaseState, currentStringPosition);

                // Lower-casing uses the invariant culture, so results do not depend on the
                // machine's locale.
                char valueToAppend = upperCase ? currentCharacter : char.ToLower(currentCharacter, CultureInfo.InvariantCulture);

                stringBuilder.Append(valueToAppend);

                separatedCaseState = SeparatedCaseState.Upper;
            }
            else if (currentCharacter == separator)
            {
                stringBuilder.Append(separator);

                // An explicit separator resets to Start so no second separator is added before the
                // next word.
                separatedCaseState = SeparatedCaseState.Start;
            }
            else if (char.IsLower(currentCharacter))
            {
                // Only a preceding space adds a separator here; plain lower-case runs do not.
                if (separatedCaseState == SeparatedCaseState.NewWord)
                {
                    stringBuilder.Append(separator);
                }

                stringBuilder.Append(upperCase ? char.ToUpper(currentCharacter, CultureInfo.InvariantCulture) : currentCharacter);

                separatedCaseState = SeparatedCaseState.Lower;
            }
            else
            {
                stringBuilder.Append(currentCharacter);
            }

            return separatedCaseState;
        }

        private static void AppendUpperSeparater(string currentPropertyValue, char separator, StringBuilder stringBuilder, SeparatedCaseState separatedCaseState, int currentStringPosition)
        {
            switch (separatedCaseState)
            {
                // Inside an upper-case run, a separator goes in only before the last capital of an
                // acronym: in "GPSTracking" it goes before the T because "r" follows, giving
                // "gps_tracking".
                case SeparatedCaseState.Upper:
                    bool nextPositionExists = currentStringPosition + 1 < currentPropertyValue.Length;

                    if (currentStringPosition > 0 && nextPositionExists)
                    {
                        char nextCharacter = currentPropertyValue[currentStringPosition + 1];
                        // A capital followed by another capital, a digit or the separator stays in
                        // the same word, so "ID2" stays "id2".
                        if (!char.IsUpper(nextCharacter) && !char.IsNumber(nextCharacter) && nextCharacter != separator)
                        {
                            stringBuilder.Append(separator);
                        }
                    }
                    break;
                // A capital after a lower-case letter or a space always starts a new word.
                case SeparatedCaseState.Lower:
                case SeparatedCaseState.NewWord:
                    stringBuilder.Append(separator);
                    break;
            }
        }

        private enum SeparatedCaseState
        {
            Start,
            Lower,
            Upper,
            NewWord
        }
    }
}
