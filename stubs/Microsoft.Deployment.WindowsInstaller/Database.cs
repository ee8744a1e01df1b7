using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Microsoft.Deployment.WindowsInstaller
{
    /// <summary>An MSI database opened read-only.</summary>
    public class Database : IDisposable
    {
        private const int ErrorSuccess = 0;
        private const int ErrorMoreData = 234;

        private IntPtr handle;

        public Database(string filePath)
        {
            var result = MsiOpenDatabase(filePath, IntPtr.Zero, out handle);
            if (result != ErrorSuccess)
            {
                throw new InvalidOperationException($"MsiOpenDatabase failed with {result} for {filePath}");
            }
        }

        /// <summary>Runs the query and returns the first field of the first record, or null when there is none.</summary>
        public object ExecuteScalar(string sql)
        {
            Check(MsiDatabaseOpenView(handle, sql, out var view), "MsiDatabaseOpenView");
            try
            {
                Check(MsiViewExecute(view, IntPtr.Zero), "MsiViewExecute");
                if (MsiViewFetch(view, out var record) != ErrorSuccess)
                {
                    return null;
                }

                try
                {
                    var size = 256;
                    var buffer = new StringBuilder(size);
                    var result = MsiRecordGetString(record, 1, buffer, ref size);
                    if (result == ErrorMoreData)
                    {
                        size++;
                        buffer = new StringBuilder(size);
                        result = MsiRecordGetString(record, 1, buffer, ref size);
                    }

                    Check(result, "MsiRecordGetString");
                    return buffer.ToString();
                }
                finally
                {
                    MsiCloseHandle(record);
                }
            }
            finally
            {
                MsiCloseHandle(view);
            }
        }

        public void Dispose()
        {
            if (handle != IntPtr.Zero)
            {
                MsiCloseHandle(handle);
                handle = IntPtr.Zero;
            }
        }

        private static void Check(int result, string call)
        {
            if (result != ErrorSuccess)
            {
                throw new InvalidOperationException($"{call} failed with {result}");
            }
        }

        [DllImport("msi.dll", CharSet = CharSet.Unicode)]
        private static extern int MsiOpenDatabase(string databasePath, IntPtr persist, out IntPtr database);

        [DllImport("msi.dll", CharSet = CharSet.Unicode)]
        private static extern int MsiDatabaseOpenView(IntPtr database, string query, out IntPtr view);

        [DllImport("msi.dll")]
        private static extern int MsiViewExecute(IntPtr view, IntPtr record);

        [DllImport("msi.dll")]
        private static extern int MsiViewFetch(IntPtr view, out IntPtr record);

        [DllImport("msi.dll", CharSet = CharSet.Unicode)]
        private static extern int MsiRecordGetString(IntPtr record, int field, StringBuilder value, ref int size);

        [DllImport("msi.dll")]
        private static extern int MsiCloseHandle(IntPtr handle);
    }
}
