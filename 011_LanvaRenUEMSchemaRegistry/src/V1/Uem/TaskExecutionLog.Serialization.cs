/*
 * Gives task execution logs an identity built only from the pair WorkflowInstanceId and
 * TaskInstanceId, so two logs that differ only in status or timestamps count as equal. The
 * operators, Equals, GetHashCode and CompareTo all rest on that pair, and GetUniqueKeys packs it
 * for equality and hashing.
 */
#region Serialization code

#pragma warning disable CA1305 // Specify IFormatProvider
#pragma warning disable CA1307 // Specify StringComparison
#pragma warning disable CS0162 // Unreachable code detected
#pragma warning disable CS0219 // Variable is assigned but its value is never used

using System;

using Microsoft.Extensions.ObjectPool;

using Newtonsoft.Json;

using LanvaRen.UEM.SchemaRegistry.V1.Uem;

using Avro.Reflect;
using System.Text.Json;

namespace LanvaRen.UEM.SchemaRegistry.V1.Uem
{
    public sealed partial class TaskExecutionLog : System.IComparable<TaskExecutionLog>, System.IEquatable<TaskExecutionLog>, IEvent, IHasDefinedUniqueKeys, IValidatable, IValidatableInternal, IWorkflowEvent
    {
        /// <summary>
        /// Object.Equals returns true when both sides are null and false when only one is;
        /// otherwise it calls Equals(object), which compares the keys.
        /// </summary>
        public static bool operator ==(global::LanvaRen.UEM.SchemaRegistry.V1.Uem.TaskExecutionLog left, global::LanvaRen.UEM.SchemaRegistry.V1.Uem.TaskExecutionLog right) => System.Object.Equals(left, right);

        public static bool operator !=(global::LanvaRen.UEM.SchemaRegistry.V1.Uem.TaskExecutionLog left, global::LanvaRen.UEM.SchemaRegistry.V1.Uem.TaskExecutionLog right) => !System.Object.Equals(left, right);

        public int CompareTo(global::LanvaRen.UEM.SchemaRegistry.V1.Uem.TaskExecutionLog other)
        {
            // Shortcut the trivial case
            if (((object)other) == null) { return 1; }

            int c = 0;
            // Sorts by workflow instance first; the task id only breaks ties, so ("wf1","t2")
            // sorts after ("wf1","t1").
            c = this.WorkflowInstanceId.CompareTo(other.WorkflowInstanceId); if (c != 0) return c;
            c = this.TaskInstanceId.CompareTo(other.TaskInstanceId); if (c != 0) return c;
            return c;

        }

        /// <summary>
        /// The != here goes through Object.Equals with null, so it does not recurse into this
        /// method.
        /// </summary>
        public bool Equals(global::LanvaRen.UEM.SchemaRegistry.V1.Uem.TaskExecutionLog other) => other != null && this.GetUniqueKeys().Equals(other.GetUniqueKeys());

        public override bool Equals(object obj) => Equals(obj as global::LanvaRen.UEM.SchemaRegistry.V1.Uem.TaskExecutionLog);

        public override int GetHashCode() => this.GetUniqueKeys().GetHashCode();

        System.Collections.Immutable.IImmutableDictionary<string, object> IValidatable.Validate(string groupName) => Validator.ConvertErrorMap(this, null, groupName);

        private object GetUniqueKeys()
        {
            // An anonymous type compares and hashes its members by value, which makes the string
            // keys match ordinally and case-sensitively.
            return new
            {
                WorkflowInstanceId = this.WorkflowInstanceId,
                TaskInstanceId = this.TaskInstanceId
            };
        }

        /// <summary>
        /// The value must expose both members, and each is assigned through its validating setter.
        /// </summary>
        private void SetUniqueKeys(dynamic value)
        {
            this.WorkflowInstanceId = value.WorkflowInstanceId;                   
            this.TaskInstanceId = value.TaskInstanceId;                   
        }
    }
}

#pragma warning restore CA1305
#pragma warning restore CA1307
#pragma warning restore CS0162
#pragma warning restore CS0219


#endregion
