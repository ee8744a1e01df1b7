namespace VELVEREN.Win32.NativeEnrollment.Helper
{
    using System.Drawing;

    /// <summary>
    /// Class hold the common methods.
    /// </summary>
    public class Utility
    {
        /// <summary>
        /// Gets the background color for all the controls.
        /// </summary>
        /// <returns>The background color.</returns>
        public static Color GetBackColor()
        {
            // Transparent lets each control show its parent's background, so pages keep one look.
            return Color.Transparent;
        }

        /// <summary>
        /// Gets the fore color for all the controls.
        /// </summary>
        /// <returns>The fore color.</returns>
        public static Color GetForeColor()
        {
            // The same slate grey is used as the normal text colour for every control.
            return Color.FromArgb(97, 113, 125);
        }

        /// <summary>
        /// Gets the hint color for all the controls.
        /// </summary>
        /// <returns>The hint color.</returns>
        public static Color GetHintColor()
        {
            return Color.FromArgb(141, 141, 141);
        }

        /// <summary>
        /// Gets the textBox's background color.
        /// </summary>
        /// <returns>The textBox's back color.</returns>
        public static Color GetTextBoxBackColor()
        {
            return Color.White;
        }

        /// <summary>
        /// Gets the textBox's error background color.
        /// </summary>
        /// <returns>The textBox's back color for error scenario.</returns>
        public static Color GetTextBoxErrorBackColor()
        {
            // A light red fill marks a text box whose input failed validation.
            return Color.FromArgb(248, 183, 182);
        }

        /// <summary>
        /// Gets the textBox's fore color.
        /// </summary>
        /// <returns>The textBox's fore color.</returns>
        public static Color GetTextBoxForeColor()
        {
            // Black text stays readable on both the white and the error backgrounds.
            return Color.Black;
        }
    }
}
