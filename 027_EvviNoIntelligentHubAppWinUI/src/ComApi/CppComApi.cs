using System;
using System.Runtime.InteropServices;
using WinRT;

namespace EvviNo.IntelligentHub.App.WinUI.ComApi
{
    /// <summary>
    /// COM's class factory interface: what CoRegisterClassObject hands out to create a class's
    /// objects.
    /// </summary>
    [ComImport]
    [Guid("00000001-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IClassFactory
    {
        [PreserveSig]
        int CreateInstance(IntPtr pUnkOuter, ref Guid riid, out IntPtr ppvObject);

        [PreserveSig]
        int LockServer(bool fLock);
    }

    /// <summary>
    /// The COM calls that register this process as the server of a background task's class, so
    /// Windows activates the task in the running app.
    /// </summary>
    public static class CppComApi
    {
        private const int CLASS_E_NOAGGREGATION = unchecked((int)0x80040110);
        private const int E_NOINTERFACE = unchecked((int)0x80004002);
        private static readonly Guid IID_IUnknown = new Guid("00000000-0000-0000-C000-000000000046");

        public enum CLSCTX : uint
        {
            CLSCTX_LOCAL_SERVER = 0x4
        }

        public enum REGCLS : uint
        {
            REGCLS_MULTIPLEUSE = 1
        }

        [DllImport("ole32.dll")]
        public static extern int CoRegisterClassObject(ref Guid rclsid, [MarshalAs(UnmanagedType.Interface)] IClassFactory pUnk, uint dwClsContext, uint flags, out uint lpdwRegister);

        /// <summary>
        /// Creates a new TaskType for every activation, handed out as its Windows Runtime interface.
        /// </summary>
        public class BackgroundTaskFactory<TaskType, TaskInterface> : IClassFactory
            where TaskType : TaskInterface, new()
        {
            public int CreateInstance(IntPtr pUnkOuter, ref Guid riid, out IntPtr ppvObject)
            {
                ppvObject = IntPtr.Zero;
                if (pUnkOuter != IntPtr.Zero)
                {
                    return CLASS_E_NOAGGREGATION;
                }

                if (riid != typeof(TaskInterface).GUID && riid != IID_IUnknown)
                {
                    return E_NOINTERFACE;
                }

                ppvObject = MarshalInspectable<TaskInterface>.FromManaged(new TaskType());
                return 0;
            }

            public int LockServer(bool fLock)
            {
                return 0;
            }
        }
    }
}
