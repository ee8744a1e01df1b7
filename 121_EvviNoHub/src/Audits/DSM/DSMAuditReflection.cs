/*
 * Holds the file descriptor for the desired-state audit schema, built once from embedded
 * serialized descriptor bytes when the class is first used. The descriptor maps the single message
 * type to the DesiredState class and its parser.
 */
using Google.Protobuf.Reflection;
using Google.Protobuf;
using System;
using System.Linq;

namespace EvviNo.Hub.Audits.DSM
{
    public static class DSMAuditReflection
    {

        #region Descriptor
        /// <summary>File descriptor for shared/protos/Audit/DSM/DSMAudit.proto</summary>
        public static FileDescriptor Descriptor
        {
            get { return descriptor; }
        }
        /// <summary>
        /// Assigned only in the static constructor, so every reader gets the same instance after
        /// type initialisation.
        /// </summary>
        private static FileDescriptor descriptor;

        static DSMAuditReflection()
        {
            byte[] descriptorData = global::System.Convert.FromBase64String(
                            string.Concat(
                            "CiZzaGFyZWQvcHJvdG9zL0F1ZGl0L0RTTS9EU01BdWRpdC5wcm90byI2CgxEZXNp",
                            "cmVkU3RhdGUSEQoJZHNtX3N0YXRlGAEgASgJEhMKC2RzbV9hY3Rpb25zGAIgASgJ",
                            "Qh6qAhtXb3Jrc3BhY2VPbmUuSHViLkF1ZGl0cy5EU01iBnByb3RvMw=="));
            // The schema depends on no other file descriptors. The property names DsmState and
            // DsmActions must follow the message's field order so reflection matches each field to
            // its property.
            descriptor = FileDescriptor.FromGeneratedCode(descriptorData,
                    new FileDescriptor[] { },
                    new GeneratedClrTypeInfo(null, null, new GeneratedClrTypeInfo[] {
                        new GeneratedClrTypeInfo(typeof(global::EvviNo.Hub.Audits.DSM.DesiredState), global::EvviNo.Hub.Audits.DSM.DesiredState.Parser, new[]{ "DsmState", "DsmActions" }, null, null, null, null)
                    }));
        }
        #endregion
    }
}
