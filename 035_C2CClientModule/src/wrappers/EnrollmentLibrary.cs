using System.Runtime.InteropServices;

namespace C2CClientModule.wrappers
{
    /// <summary>
    /// The entry points of the native enrollment library.
    /// </summary>
    internal class EnrollmentLibrary
    {
        [DllImport("enrollment.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int Start(string config);

        [DllImport("enrollment.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void Stop();
    }
}
