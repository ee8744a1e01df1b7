using System;
using System.IO;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Security;

namespace EvviNo.Hub.SfdAgent.Configuration
{
    /// <summary>
    /// The agent's data folders: one sub folder per <see cref="SfdConstants.Folder"/> under the common application
    /// data folder of the company and product. New folders are secured for the system account.
    /// </summary>
    public class AppDataFolder : IAppDataFolder
    {
        private readonly IAccessControl accessControl;

        public AppDataFolder(IAccessControl accessControl)
        {
            this.accessControl = accessControl;
        }

        /// <summary>
        /// Name the running program gives its log files.
        /// </summary>
        public static string LogFileName { get; set; }

        public static string GetBasePathStatic() =>
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                SfdConstants.ProductInfo.CompanyName, SfdConstants.ProductInfo.ProductName);

        /// <summary>
        /// The folder's path, ending with a separator so that a file name can be appended.
        /// </summary>
        public static string GetPathStatic(SfdConstants.Folder folder) =>
            Path.Combine(GetBasePathStatic(), folder.ToString()) + Path.DirectorySeparatorChar;

        public string GetPath(SfdConstants.Folder folder) => GetPathStatic(folder);

        public bool GetPath(SfdConstants.Folder folder, bool create, out string path)
        {
            path = GetPathStatic(folder);
            return EnsureFolder(path, create);
        }

        public bool EnsureFolder(string path, bool create)
        {
            if (Directory.Exists(path))
            {
                return true;
            }

            if (!create)
            {
                return false;
            }

            try
            {
                var info = Directory.CreateDirectory(path);
                accessControl?.SetDirectorySecurity(info);
                return true;
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error($"Unable to create folder {path}: {e.Message}");
                return false;
            }
        }

        public bool TryFolderAccess(string path)
        {
            try
            {
                Directory.GetFileSystemEntries(path);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
