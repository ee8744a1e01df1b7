using System;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Extensions;
using EvviNo.Hub.Sdk.ClientPlatform.CommonUtilities;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    /// <summary>
    /// This class represents and operational scheme of an application or prerequisite.
    /// </summary>
    /// <typeparam name="T">A child operation type that inherits <see cref="IOperationContext"/></typeparam>
    public abstract class OperationContextBase<T> : DisposableBase where T : IOperationContext
    {
        protected OperationContextBase()
        {
            OperationStatus = OperationStatus.None;
        }

        protected OperationContextBase(IStateRecord record)
        {
            Load(record);
        }

        protected OperationContextBase(IStateRecord record, Guid manifestId)
        {
            Load(record.GetOrCreateRecord(manifestId.AsString()));
        }

        /// <summary>
        ///     Indicates whether operation context opened as read-only
        /// </summary>
        public bool IsReadOnly => Record.IsReadOnly;

        /// <summary>
        ///     For dependency operations, stores the manifest id of "parent" operation that did not go through supersedence.
        /// </summary>
        public Guid ParentManifestId
        {
            get =>
                Record.GetValue("ParentManifestId", Guid.Empty.AsString())
                    .FromString();
            set => CheckAndSet("ParentManifestId", value);
        }

        public OperationType OperationType
        {
            get => Record.GetValue("OperationType", (OperationType)unchecked((int)0xFFFFFFFF));
            set => CheckAndSet("OperationType", (int)value, -1);
        }

        /// <summary>
        ///     Represents the state and result of the most recently performed action.
        /// </summary>
        public OperationStatus OperationStatus
        {
            get => Record.GetValue("StatusCode", OperationStatus.None);
            set => CheckAndSet("StatusCode", (uint)value);
        }

        /// <summary>
        ///     Represents the suspend state of an in-progress operation, which can remain set after a reboot or process exit.
        /// </summary>
        public PendingState SuspendState
        {
            get => Record.GetValue("PendingState", PendingState.None);
            set
            {
                if (value != PendingState.None)
                {
                    Record.SetValue("PendingState", (uint)value);
                    return;
                }

                if (ParentManifestId.IsEmpty())
                {
                    Record.DeleteValue("PendingState");
                    Record.DeleteValue("PendingTime");
                    Record.DeleteValue("WakeTime");
                    return;
                }

                Record.DeleteValue("PendingState");
            }
        }

        public int LastError
        {
            get => Record.GetValue("LastErrorHRESULT", 0);
            set
            {
                if (value != 0)
                {
                    Record.SetValue("LastErrorHRESULT", value);
                    return;
                }

                Record.DeleteValue("LastErrorHRESULT");
                Record.DeleteValue("LastErrorDesc");
            }
        }

        public string LastErrorDesc
        {
            get => Record.GetValue("LastErrorDesc", (string)null);
            set
            {
                if (!value.IsNullOrEmpty())
                {
                    Record.SetValue("LastErrorDesc", value);
                    return;
                }

                Record.DeleteValue("LastErrorDesc");
            }
        }

        /// <summary>
        ///     This represents a sub-state under <see cref="OperationStatus" />.
        /// </summary>
        public uint State { get; set; }

        /// <summary>
        ///     Stores operation data
        /// </summary>
        protected IStateRecord Record { get; set; }

        public virtual bool Save()
        {
            Logger.TraceSource.Information($"Saving Operation: {Record?.Name}");
            try
            {
                if (Record == null)
                {
                    Logger.TraceSource.Warning("Save failed: Record is null.");
                    return false;
                }

                if (LastError == 0)
                {
                    Record.DeleteValue("LastErrorHRESULT");
                    Record.DeleteValue("LastErrorDesc");
                }

                if (SuspendState == PendingState.None)
                {
                    Record.DeleteValue("PendingState");
                }

                return Record.Save();
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error(e);
                return false;
            }
        }

        /// <summary>
        ///     Sets a string value for the given key name and sets the state record. If the value is null or empty, the key name
        ///     will not be set.
        /// </summary>
        /// <param name="name">Key Name</param>
        /// <param name="value">String Value</param>
        protected void CheckAndSet(string name, string value)
        {
            if (!value.IsNullOrEmpty())
            {
                Record.SetValue(name, value);
            }
        }

        /// <summary>
        ///     Sets a uint value for the given key name and sets the state record. If the value equals the default value, the
        ///     key name will not be set.
        /// </summary>
        /// <param name="name">Key Name</param>
        /// <param name="value">UINT Value</param>
        /// <param name="defaultValue">The value that is treated as the default and therefore not set</param>
        protected void CheckAndSet(string name, uint value, uint defaultValue = uint.MaxValue)
        {
            if (value != defaultValue)
            {
                Record.SetValue(name, value);
            }
        }

        /// <summary>
        ///     Sets an integer value for the given key name and sets the state record. If the value equals the default value,
        ///     the key name will not be set.
        /// </summary>
        /// <param name="name">Key Name</param>
        /// <param name="value">Int Value</param>
        /// <param name="defaultValue">The value that is treated as the default and therefore not set</param>
        protected void CheckAndSet(string name, int value, int defaultValue = int.MaxValue)
        {
            if (value != defaultValue)
            {
                Record.SetValue(name, value);
            }
        }

        /// <summary>
        ///     Sets a guid value for the given key name and sets the state record. If the value is the zero value (default), the
        ///     key name will not be set.
        /// </summary>
        /// <param name="name">Key Name</param>
        /// <param name="value">Guid Value</param>
        protected void CheckAndSet(string name, Guid value)
        {
            if (value != Guid.Empty)
            {
                Record.SetValue(name, value.AsString());
            }
        }


        /// <summary>
        ///     Sets a DateTime value for the given key name and sets the state record. If the value is the default value,
        ///     the key name will not be set.
        /// </summary>
        /// <param name="name">Key Name</param>
        /// <param name="value">DateTime Value</param>
        /// <param name="isLocalTime">If true, the value is stored as a local file time; otherwise as a UTC file time</param>
        protected void CheckAndSet(string name, DateTime value, bool isLocalTime = false)
        {
            if (!value.IsDefault())
            {
                Record.SetValue(name, isLocalTime ? value.ToFileTime() : value.ToFileTimeUtc());
            }
        }

        /// <summary>
        ///     Sets the operation record for the deployment service.
        /// </summary>
        /// <param name="record">State record <see cref="IStateRecord" />.</param>
        /// <returns></returns>
        protected bool Load(IStateRecord record)
        {
            Record = record;

            return true;
        }

        protected override void OnDispose()
        {
            Record?.Dispose();
            base.OnDispose();
        }
    }
}
