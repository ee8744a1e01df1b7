/*
 * Directory queries behind IDirectoryHelper, used by SecurityValidator to locate the collector DLL
 * and reject linked directories.
 */
using Intel.Ccs.ClientCollector.Interfaces;
using System;
using System.IO;

namespace Intel.Ccs.ClientCollector.Utils
{
    internal class DirectoryHelper : IDirectoryHelper
    {
        public string GetCurrentBaseDirectory()
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        public bool IsSymbolic(string path)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(path);

            // Junctions and symlinks both carry the ReparsePoint attribute.
            return dirInfo.Attributes.HasFlag(FileAttributes.ReparsePoint);
        }

        public bool Exists(string path)
        {
            return Directory.Exists(path);
        }
    }
}
