/*
 * Wraps the state record for one manifest's dependency, either passed in directly or found under
 * an operation record. The operation path gets or creates a child record named by the manifest
 * id's AsString(false) text, then loads it.
 */
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Configuration;
using System;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    public class DependencyContext : OperationContextBase<DependencyContext>, IOperationContext
    {
        private DependencyContext(IStateRecord dependencyRecord) : base(dependencyRecord)
        {
        }

        private DependencyContext(IStateRecord parentRecord, Guid manifestId) : base (parentRecord, manifestId)
        {
            this.Load(parentRecord.GetOrCreateRecord(manifestId.AsString(false)));
        }

        /// <summary>
        /// Parses the record name back into a Guid, so it yields the manifest id only when the
        /// record was named from one.
        /// </summary>
        public Guid ManifestId => this.Record.Name.FromString();

        public static DependencyContext FromOperationRecord(IStateRecord operationRecord, Guid manifestId)
        {
            return new DependencyContext(operationRecord, manifestId);
        }

        public static DependencyContext FromRecord(IStateRecord dependencyRecord)
        {
            return new DependencyContext(dependencyRecord);
        }
    }
}
