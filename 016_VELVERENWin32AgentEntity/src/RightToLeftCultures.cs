/*
 * Supplies the culture names treated as right to left.
 */
using System.Collections.Generic;

namespace VELVEREN.Win32.Agent.Entity
{
    public class RightToLeftCultures
    {
        public static List<string> RightToLeftCultureList
        {
            get
            {
                // A new list is built on every read, so changes one caller makes never reach
                // another.
                return new List<string>() { "ar", "he" };
            }
        }
    }
}
