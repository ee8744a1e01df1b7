using System.Collections.Generic;

namespace VELVEREN.Win32.Utilities
{
    /// <summary>
    /// What a toast reports when it is activated, dismissed or fails: the toast's data, the activation argument and the user's input.
    /// </summary>
    public class ToastEventArgs
    {
        public IDictionary<string, string> Data { get; set; }

        public string Argument { get; set; }

        public IDictionary<string, string> UserInput { get; set; }
    }
}
