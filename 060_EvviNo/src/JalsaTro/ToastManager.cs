using System;
using Microsoft.Win32;

namespace JalsaTro
{
    /// <summary>
    /// What Windows needs to show this program's toasts and start it again when one is clicked.
    /// </summary>
    public class ToastActivationHandler
    {
        public string ApplicationId { get; set; }

        public Guid ClassId { get; set; }

        public string DisplayName { get; set; }

        public string ExecutablePath { get; set; }

        public string IconPath { get; set; }
    }

    /// <summary>
    /// Registers the toast sender for the user: its app id with name, icon and activator class, and
    /// that class's local server (the program to start on activation).
    /// </summary>
    public static class ToastManager
    {
        public static void Initialize(ToastActivationHandler handler)
        {
            var classId = handler.ClassId.ToString("B");
            using (var appKey = Registry.CurrentUser.CreateSubKey($@"Software\Classes\AppUserModelId\{handler.ApplicationId}"))
            {
                appKey.SetValue("DisplayName", handler.DisplayName);
                appKey.SetValue("IconUri", handler.IconPath);
                appKey.SetValue("CustomActivator", classId);
            }

            using (var serverKey = Registry.CurrentUser.CreateSubKey($@"Software\Classes\CLSID\{classId}\LocalServer32"))
            {
                serverKey.SetValue(string.Empty, $"\"{handler.ExecutablePath}\"");
            }
        }
    }
}
