using System;
using System.IO;
using EvviNo.Hub.SfdAgent.Diagnostics;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    /// The state of one deployment (the root app or one of its dependencies) inside a plan: its stage states
    /// packed two bits each in State, its dependency stage states in DependencyState, and where it stands in
    /// its dependency list.
    /// </summary>
    public class DeploymentStateObject
    {
        private readonly IDeploymentLogger logger;

        public DeploymentStateObject(IDeploymentLogger logger)
        {
            this.logger = logger;
        }

        public Guid DeploymentId { get; set; }

        public Guid RootDeploymentId { get; set; }

        public Guid ParentStateId { get; set; }

        public Guid DependencyDeploymentId { get; set; }

        public uint State { get; set; }

        public uint DependencyState { get; set; }

        public ushort DependencyIndex { get; set; }

        public bool IsDependencyCountingAllowed { get; set; }

        public bool IsPreviouslyInstalled { get; set; }

        public bool IsComplete { get; set; }

        /// <summary>
        /// Sets one stage's value; forceSave addresses the dependency stages (DependencyState).
        /// </summary>
        public void SetState(Guid stateId, DeploymentState deploymentState, State value, bool forceSave = false)
        {
            if (forceSave)
            {
                DependencyState = deploymentState.GetUpdatedValue(DependencyState, value);
            }
            else
            {
                State = deploymentState.GetUpdatedValue(State, value);
            }

            Logger.TraceSource.Information($"StateId: {stateId}, DeploymentId: {DeploymentId}, {deploymentState} => {value}");
            logger?.Log(0, $"{DeploymentId}: {deploymentState} => {value}");
        }

        /// <summary>
        /// Dangling dependencies are counted past the manifest's own dependencies (baseIndex); MaxValue when
        /// none has been started.
        /// </summary>
        public ushort GetDependencyIndex(ushort baseIndex) =>
            DependencyIndex != ushort.MaxValue && DependencyIndex > baseIndex ? (ushort)(DependencyIndex - baseIndex - 1) : ushort.MaxValue;

        public void SetDependencyIndex(ushort baseIndex, ushort index) => DependencyIndex = (ushort)(baseIndex + 1 + index);

        public void Serialize(Stream stream)
        {
            var writer = new BinaryWriter(stream);
            writer.Write(DeploymentId.ToByteArray());
            writer.Write(RootDeploymentId.ToByteArray());
            writer.Write(ParentStateId.ToByteArray());
            writer.Write(DependencyDeploymentId.ToByteArray());
            writer.Write(State);
            writer.Write(DependencyState);
            writer.Write(DependencyIndex);
            writer.Write(IsDependencyCountingAllowed);
            writer.Write(IsPreviouslyInstalled);
            writer.Flush();
        }

        public bool Deserialize(Stream stream)
        {
            try
            {
                var reader = new BinaryReader(stream);
                DeploymentId = new Guid(reader.ReadBytes(16));
                RootDeploymentId = new Guid(reader.ReadBytes(16));
                ParentStateId = new Guid(reader.ReadBytes(16));
                DependencyDeploymentId = new Guid(reader.ReadBytes(16));
                State = reader.ReadUInt32();
                DependencyState = reader.ReadUInt32();
                DependencyIndex = reader.ReadUInt16();
                IsDependencyCountingAllowed = reader.ReadBoolean();
                IsPreviouslyInstalled = reader.ReadBoolean();
                return true;
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Error(ex);
                return false;
            }
        }
    }

    public static class DeploymentStateCodeExtensions
    {
        public static State GetState(this uint operationStateCode, DeploymentState state) => state.GetState(operationStateCode);

        public static bool IsDone(this uint operationStateCode, DeploymentState state) => state.IsDone(operationStateCode);
    }
}
