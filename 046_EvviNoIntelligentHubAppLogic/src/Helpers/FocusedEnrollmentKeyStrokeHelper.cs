using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace EvviNo.IntelligentHub.App.Logic.Helpers
{
    /// <summary>
    /// Helper class for parsing and evaluating keystroke combinations
    /// Contains Windows API methods and utility functions for keystroke handling
    /// </summary>
    public static class FocusedEnrollmentKeyStrokeHelper
    {
        #region Windows APIs

        /// <summary>
        /// Windows API method to get the state of a single key
        /// </summary>
        /// <param name="nVirtKey">Virtual-key code</param>
        /// <returns>The state of the key</returns>
        [DllImport("user32.dll")]
        private static extern short GetKeyState(int nVirtKey);

        #endregion

        #region Keystroke Evaluation Methods

        /// <summary>
        /// Key name to VirtualKey mapping
        /// </summary>
        private static readonly Dictionary<string, Windows.System.VirtualKey> KeyNameMap =
            new Dictionary<string, Windows.System.VirtualKey>(StringComparer.OrdinalIgnoreCase)
            {
                { "A", Windows.System.VirtualKey.A }, { "B", Windows.System.VirtualKey.B }, { "C", Windows.System.VirtualKey.C },
                { "D", Windows.System.VirtualKey.D }, { "E", Windows.System.VirtualKey.E }, { "F", Windows.System.VirtualKey.F },
                { "G", Windows.System.VirtualKey.G }, { "H", Windows.System.VirtualKey.H }, { "I", Windows.System.VirtualKey.I },
                { "J", Windows.System.VirtualKey.J }, { "K", Windows.System.VirtualKey.K }, { "L", Windows.System.VirtualKey.L },
                { "M", Windows.System.VirtualKey.M }, { "N", Windows.System.VirtualKey.N }, { "O", Windows.System.VirtualKey.O },
                { "P", Windows.System.VirtualKey.P }, { "Q", Windows.System.VirtualKey.Q }, { "R", Windows.System.VirtualKey.R },
                { "S", Windows.System.VirtualKey.S }, { "T", Windows.System.VirtualKey.T }, { "U", Windows.System.VirtualKey.U },
                { "V", Windows.System.VirtualKey.V }, { "W", Windows.System.VirtualKey.W }, { "X", Windows.System.VirtualKey.X },
                { "Y", Windows.System.VirtualKey.Y }, { "Z", Windows.System.VirtualKey.Z }
            };

        /// <summary>
        /// Parses a keystroke string and returns the combination of modifier keys and the main key
        /// </summary>
        /// <param name="keystroke">Keystroke string (e.g., "CTRL + SHIFT + A")</param>
        /// <param name="parsed">Parsed keystroke information</param>
        /// <returns>True if parsing succeeds, False otherwise</returns>
        public static bool TryParse(string keystroke, out ParsedKeyStroke parsed)
        {
            // The out value is reset first, so every early return leaves the default with Key = 0.
            parsed = default(ParsedKeyStroke);
            if (string.IsNullOrWhiteSpace(keystroke))
                return false;

            // Both '+' and space act as separators, so "CTRL+A", "ctrl + a" and "Ctrl A" all parse
            // alike. Repeated modifiers are harmless.
            var parts = keystroke.Split(new[] { '+', ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                return false;

            bool hasCtrl = false, hasShift = false, hasAlt = false;
            Windows.System.VirtualKey key = 0;

            foreach (var raw in parts)
            {
                var part = raw.Trim();
                if (string.Equals(part, "CTRL", StringComparison.OrdinalIgnoreCase))
                {
                    hasCtrl = true;
                }
                else if (string.Equals(part, "SHIFT", StringComparison.OrdinalIgnoreCase))
                {
                    hasShift = true;
                }
                else if (string.Equals(part, "ALT", StringComparison.OrdinalIgnoreCase))
                {
                    hasAlt = true;
                }
                else
                {
                    // Main key
                    if (KeyNameMap.TryGetValue(part, out var vk))
                    {
                        // Zero means no main key yet, because no letter in the map has the value
                        // 0.
                        if (key != 0)
                            return false; // two main keys
                        key = vk;
                    }
                    else
                    {
                        return false; // unknown token
                    }
                }
            }

            if (key == 0)
                return false; // no main key

            parsed = new ParsedKeyStroke
            {
                Ctrl = hasCtrl,
                Shift = hasShift,
                Alt = hasAlt,
                Key = key
            };
            return true;
        }

        /// <summary>
        /// Determines if the pressed keystroke matches the expected keystroke
        /// </summary>
        /// <param name="parsed">Expected keystroke</param>
        /// <param name="keyPressed">Currently pressed key</param>
        /// <returns>True if matches, False otherwise</returns>
        public static bool Matches(ParsedKeyStroke parsed, Windows.System.VirtualKey keyPressed)
        {
            // Check main key first
            if (parsed.Key != keyPressed)
                return false;

            // Modifiers are read live from the keyboard, so the match must be made while the keys
            // are still held. Extra modifiers make it fail: "CTRL + A" will not match
            // Ctrl+Shift+A.
            var ctrl = IsKeyDown(Windows.System.VirtualKey.Control);
            var shift = IsKeyDown(Windows.System.VirtualKey.Shift);
            var alt = IsKeyDown(Windows.System.VirtualKey.Menu); // Alt

            return parsed.Ctrl == ctrl
                   && parsed.Shift == shift
                   && parsed.Alt == alt;
        }

        /// <summary>
        /// Ignores modifiers entirely. A plain A matches "CTRL + A".
        /// </summary>
        public static bool MatchesMainKeyOnly(ParsedKeyStroke parsed, Windows.System.VirtualKey keyPressed)
        {
            return parsed.Key == keyPressed;
        }

        /// <summary>
        /// Determines if the specified key is currently pressed
        /// </summary>
        /// <param name="key">Key to check</param>
        /// <returns>True if pressed, False otherwise</returns>
        private static bool IsKeyDown(Windows.System.VirtualKey key)
        {
            // The high bit of the short (0x8000) is set while the key is down. The low toggle bit
            // is ignored.
            return (GetKeyState((int)key) & 0x8000) != 0;
        }
        #endregion
        #region Structures

        /// <summary>
        /// Parsed keystroke structure
        /// </summary>
        public struct ParsedKeyStroke
        {
            /// <summary>
            /// Ctrl key
            /// </summary>
            public bool Ctrl { get; set; }

            /// <summary>
            /// Shift key
            /// </summary>
            public bool Shift { get; set; }

            /// <summary>
            /// Alt key
            /// </summary>
            public bool Alt { get; set; }

            /// <summary>
            /// Main key
            /// </summary>
            public Windows.System.VirtualKey Key { get; set; }
        }

        #endregion
    }
}
