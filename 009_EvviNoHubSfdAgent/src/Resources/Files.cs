using System;
using System.IO;
using System.Reflection;

using EvviNo.Hub.SfdAgent.Diagnostics;

namespace EvviNo.Hub.SfdAgent.Resources
{
    /// <summary>
    /// Provides methods for reading embedded files embedded as resources
    /// </summary>
    internal static class Files
    {
        private static readonly string ResourceNamespace = "EvviNo.Hub.SfdAgent.Resources";
        private static readonly string TasksResourceNamespace = ResourceNamespace + ".Tasks";

        public static readonly string UninstallTask = TasksResourceNamespace + ".Uninstall.xml";
        public static readonly string ProcessQueueTask = TasksResourceNamespace + ".ProcessQueue.xml";
        public static readonly string RequiredAppsCheckTask = TasksResourceNamespace + ".RequiredAppsCheck.xml";

        private const string RootNamespace = "EvviNo.Hub.SfdAgent";

        /// <summary>
        /// Reds the contents of a file embedded as a resource into a string variable.
        /// </summary>
        /// <param name="name">Full name and path of the resource file (i.e. "EvviNo.Hub.SfdAgent.Resources.Tasks.Uninstall.xml")</param>
        /// <param name="content">On success, the containts of the file.</param>
        /// <returns>True on success, false on failure.</returns>
        public static bool ReadFileResource(string name, out string content)
        {
            if (string.IsNullOrEmpty(name))
            {
                content = null;
                return false;
            }

            if (!name.StartsWith(RootNamespace))
            {
                name = ResourceNamespace + '.' + name;
            }


            try
            {
                // get the embedded resource, load it, and read it
				var assembly = Assembly.GetExecutingAssembly();
                using (Stream stream = assembly.GetManifestResourceStream(name))
                {
                    if (stream != null)
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            content = reader.ReadToEnd();
                            return true;
                        }
                    }
                }

                // No resource with that name, oops
                Logger.TraceSource.Error($"Resource not found: {name}");
                content = null;

                return false;
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error(ex);
                content = null;
                return false;
            }
        }
    }
}
