using System;
using System.IO;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    /// One queued step of an execution plan: which execution item runs (ExecutionId), for which manifest,
    /// under which plan state, with its argument and a context packing the deployment state it completes.
    /// </summary>
    public class ExecutionRecord
    {
        public Guid ExecutionId { get; set; }

        public Guid StateId { get; set; }

        public Guid ManifestId { get; set; }

        public Guid RootManifestId { get; set; }

        public uint Argument { get; set; }

        /// <summary>
        /// Low byte: the deployment state; second byte: the dependency state; high word: the dependency index.
        /// </summary>
        public uint Context { get; set; }

        public DeploymentState GetState() => (DeploymentState)(Context & 0xFF);

        public DeploymentState GetDependencyState() => (DeploymentState)((Context >> 8) & 0xFF);

        public ushort GetDependencyIndex() => (ushort)(Context >> 16);

        public ExecutionRecord Copy() => (ExecutionRecord)MemberwiseClone();

        internal void Write(BinaryWriter writer)
        {
            writer.Write(ExecutionId.ToByteArray());
            writer.Write(StateId.ToByteArray());
            writer.Write(ManifestId.ToByteArray());
            writer.Write(RootManifestId.ToByteArray());
            writer.Write(Argument);
            writer.Write(Context);
        }

        internal static ExecutionRecord Read(BinaryReader reader) => new ExecutionRecord
        {
            ExecutionId = new Guid(reader.ReadBytes(16)),
            StateId = new Guid(reader.ReadBytes(16)),
            ManifestId = new Guid(reader.ReadBytes(16)),
            RootManifestId = new Guid(reader.ReadBytes(16)),
            Argument = reader.ReadUInt32(),
            Context = reader.ReadUInt32(),
        };
    }

    public static class ExecutionRecordContextExtensions
    {
        public static uint CreateContext(this DeploymentState state) => (uint)state & 0xFF;

        public static uint CreateContext(DeploymentState state, DeploymentState dependencyState, ushort dependencyIndex) =>
            ((uint)state & 0xFF) | (((uint)dependencyState & 0xFF) << 8) | ((uint)dependencyIndex << 16);
    }
}
