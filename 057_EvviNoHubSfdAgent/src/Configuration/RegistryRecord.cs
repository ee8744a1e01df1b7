/*
 * Wraps one registry key under HKEY_LOCAL_MACHINE as a state record that holds typed values and
 * child records. The key is opened or created lazily by the Key property and cached, and nearly
 * every member goes through Key and returns false, null or an empty sequence when it cannot be
 * opened. Child records are new instances built from this record's Path and share its
 * access-control and AdvApi32 helpers, so the caller owns and disposes them. Exceptions are mostly
 * caught and logged rather than thrown. Delete and Dispose both end with the cached handle
 * released and the disposed flag set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using Microsoft.Win32;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Interop.Windows;
using EvviNo.Hub.SfdAgent.Security;

namespace EvviNo.Hub.SfdAgent.Configuration
{
    public class RegistryRecord : IStateRecord
    {
        /// <summary>
        /// All instances share one handle to the local-machine hive in the default registry view,
        /// opened on the first use of Value. Every Path is resolved relative to it.
        /// </summary>
        private static readonly Lazy<RegistryKey> BaseKey = new Lazy<RegistryKey>(() => RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default));
        private readonly bool create;
        private readonly string parentPath;
        private readonly bool isVolatile;
        private readonly RegistrySecurity security;
        private readonly IAccessControl accessControl;
        private readonly IAdvApi32 advApi32Wrapper;
        /// <summary>
        /// The key stays null until Key succeeds. A failed attempt leaves it null, so the next
        /// access tries again.
        /// </summary>
        private RegistryKey key;
        /// <summary>
        /// This is set by Dispose or by Delete, and once it is true Dispose does nothing.
        /// </summary>
        private bool disposed;

        public RegistryRecord(IAccessControl accessControl, IAdvApi32 advApi32Wrapper, string parentPath, string name, bool readOnly = false, bool create = false,
            RegistrySecurity security = null, bool isVolatile = false)
        {
            this.accessControl = accessControl;
            this.advApi32Wrapper = advApi32Wrapper;
            this.parentPath = parentPath;
            // A trailing backslash is added so that Path can simply concatenate. For example,
            // parent "SOFTWARE\A" with name "B" gives "SOFTWARE\A\B". An empty parent is left as
            // it is, so Path is then just Name.
            if (!this.parentPath.IsNullOrEmpty() && !this.parentPath.EndsWith(@"\"))
            {
                this.parentPath += @"\";
            }

            Name = name;
            IsReadOnly = readOnly;
            this.create = create;
            this.isVolatile = isVolatile;
            this.security = security;
        }

        ~RegistryRecord()
        {
            Dispose(false);
        }

        //
        // IStateRecord
        //
        public string Name { get; set; }

        public bool IsReadOnly { get; private set; }

        /// <summary>
        /// For parent "SOFTWARE\A\" and name "B" this gives "SOFTWARE\A\B". With an empty Name the
        /// trailing backslash is trimmed, giving "SOFTWARE\A".
        /// </summary>
        public string Path => (parentPath + Name).TrimEnd('\\');

        /// <summary>
        /// A volatile record wins over every other option. It always creates the key read/write and
        /// ignores IsReadOnly and security. Otherwise create chooses CreateSubKey, with security
        /// when it is given, and a plain record only opens the key, which yields null if the key is
        /// missing.
        /// </summary>
        public RegistryKey Key
        {
            get
            {
                try
                {
                    if (key != null)
                    {
                        return key;
                    }

                    if (isVolatile)
                    {
                        key = BaseKey.Value.CreateSubKey(Path, RegistryKeyPermissionCheck.ReadWriteSubTree, RegistryOptions.Volatile);
                        return key;
                    }

                    if (create)
                    {
                        key = security != null
                            ? BaseKey.Value.CreateSubKey(Path, RegistryKeyPermissionCheck.ReadWriteSubTree, security)
                            : BaseKey.Value.CreateSubKey(Path, !IsReadOnly);
                    }
                    else
                    {
                        key = BaseKey.Value.OpenSubKey(Path, !IsReadOnly);
                    }

                    return key;
                }
                catch (Exception e)
                {
                    Logger.TraceSource.Error($"Exception, Path: {Path}, {e}");
                    return null;
                }
            }
        }

        /// <summary>
        /// For create or volatile records this call makes the key as a side effect of reading Key.
        /// </summary>
        public bool Exists() => Key != null;

        public bool HasValue(string name)
        {
            try
            {
                if (Key == null)
                {
                    return false;
                }

                // Mono reads a missing value as Unknown instead of throwing, so its name is looked
                // up first.
                return Key.GetValueNames().Contains(name, StringComparer.OrdinalIgnoreCase)
                       && Key.GetValueKind(name) != RegistryValueKind.None;
            }
            catch (IOException)
            {
                // This exception means the value has no data, which is not the same as a value being an empty string
                return false;
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error($@"Exception, Path: {Path}\{name}, {e}");
                return false;
            }
        }

        public T GetValue<T>(string name, T defaultValue = default)
        {
            // The default is returned both when the value is missing and when it cannot be
            // converted to T.
            return GetValue(name, out T value)
                ? value
                : defaultValue;
        }

        public bool GetValue<T>(string name, out T value)
        {
            if (!GetValue(name, out object rawValue))
            {
                value = default;
                return false;
            }

            try
            {
                // A failed conversion is logged and reported as false with default(T), the same
                // result as a missing value.
                value = rawValue.CastTo<T>();
                return true;
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error($@"Exception, Path: {Path}\{name}, {e}");
                value = default;
                return false;
            }
        }

        public bool SetValue<T>(string name, T value)
        {
            Logger.TraceSource.Information($@"Writing to '{Path}\{name}' ({typeof(T)})");
            // The write is logged before these checks, so a rejected call still leaves an "Writing
            // to" line in the log.
            if (Key == null || name == null) return false;

            try
            {
                var type = typeof(T);
                object val = value;
                // Enums are reduced to their underlying integer type so that the switch below can
                // pick a registry kind. For example, an enum backed by byte becomes a byte and is
                // stored as DWORD. Each integral underlying type has a case, so an enum never
                // reaches default.
                if (type.IsEnum)
                {
                    type = Enum.GetUnderlyingType(type);
                    val = Convert.ChangeType(val, type);
                }

                switch (val)
                {
                    // DWORD_SIZE(4)
                    //
                    case byte _:
                    case sbyte _:
                    case ushort _:
                    case short _:
                    case int _:
                        Key.SetValue(name, val, RegistryValueKind.DWord);
                        break;
                    case uint uint32Value:
                        // The cast keeps the same 32 bits, so 4294967295 is stored as the DWORD
                        // 0xFFFFFFFF and reads back as an int of -1.
                        Key.SetValue(name, (int)uint32Value, RegistryValueKind.DWord);
                        break;
                    // QWORD_SIZE(8)
                    // 
                    case long _:
                        Key.SetValue(name, val, RegistryValueKind.QWord);
                        break;
                    case ulong uint64Value:
                        Key.SetValue(name, (long)uint64Value, RegistryValueKind.QWord);
                        break;
                    default:
                        // RegistryKey infers the kind here from the runtime type, for example
                        // REG_SZ for a string and REG_BINARY for a byte array. A null value throws
                        // inside SetValue and ends up as false.
                        Key.SetValue(name, value);
                        break;
                }

                return true;
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error($@"Exception writing to '{Path}\{name}' ({typeof(T)}): {e}");
                return false;
            }
        }

        public bool DeleteValue(string name)
        {
            if (Key == null || string.IsNullOrEmpty(name)) return false;

            try
            {
                Logger.TraceSource.Information($"Deleting value '{Path}\\{name}'");
                // With throwOnMissingValue set to false, deleting a value that does not exist
                // still returns true.
                Key.DeleteValue(name, false);
                return true;
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error($@"Exception deleting '{Path}\{name}': {e}");
                return false;
            }
        }

        public IEnumerable<(string name, object value)> GetValues()
        {
            if (Key == null)
            {
                yield break;
            }

            string[] valueNames;
            try
            {
                // The names are snapshotted once. Each value is read only when the caller advances
                // the iterator, so data can change between calls.
                valueNames = Key.GetValueNames();
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error($"Exception, Path: {Path}, {e}");
                valueNames = Array.Empty<string>();
            }

            foreach (var name in valueNames)
            {
                yield return (name, Key.GetValue(name));
            }
        }

        public bool Delete()
        {
            if (Key == null) return false;

            try
            {
                Logger.TraceSource.Information($"Deleting key '{Path}'");
                // This record's own handle is closed before the tree is deleted from the parent
                // key by Name. Members called afterwards go through Key again, which reopens the
                // key or, for create and volatile records, makes it anew.
                Key.Close();
                key = null;

                var pKey = BaseKey.Value.OpenSubKey(parentPath, true);
                if (pKey == null)
                {
                    Logger.TraceSource.Error($@"Unable to open parent key {parentPath} for {Name}.");
                    return false;
                }

                using (pKey)
                {
                    pKey.DeleteSubKeyTree(Name, false);
                    pKey.Flush();
                }

                // Nothing is left to release, and Dispose must not create the key again.
                disposed = true;
                return true;
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error($@"Exception writing to '{Path}': {e}");
                return false;
            }
        }

        public bool DeleteRecord(string name)
        {
            if (Key == null) return false;

            try
            {
                Logger.TraceSource.Information($@"Deleting child '{Path}\{name}'");
                // A missing child is not an error here and still returns true.
                Key.DeleteSubKeyTree(name, false);
                return true;
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error($@"Exception, Path: {Path}\{name}, {e}");
                return false;
            }
        }

        public bool HasRecord(string name)
        {
            if (Key == null) return false;

            try
            {
                return Key.GetSubKeyNames().Contains(name, StringComparer.OrdinalIgnoreCase);
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error($@"Exception, Path: {Path}\{name}, {e}");
                return false;
            }
        }

        public bool GetRecord(string name, bool readOnly, out IStateRecord record)
        {
            // The probe is opened without create, so Exists only opens the key and a missing child
            // gives a null record.
            record = new RegistryRecord(accessControl, advApi32Wrapper, Path, name, readOnly);

            if (record.Exists())
            {
                return true;
            }

            record = null;
            return false;
        }

        /// <summary>
        /// The child is writable and set to create, but the key is created only on its first Key
        /// access. No security is passed to it.
        /// </summary>
        public IStateRecord GetOrCreateRecord(string name) => new RegistryRecord(accessControl, advApi32Wrapper, Path, name, false, true);

        public bool AddRecord(IStateRecord record)
        {
            try
            {
                Logger.TraceSource.Information($"Adding record. Name: \"{record.Name}\" to \"{Path}\". Is registry record: {record is RegistryRecord}");
                if (record is RegistryRecord _record)
                {
                    // A failed user lookup is only logged, and GetRegistrySecurity is still called
                    // with whatever user the lookup returned.
                    if (!StateStore.GetAclUser(StateStore.GetStoreName(_record.Path), out var user))
                    {
                        Logger.TraceSource.Information($"No Acl Users: GetAclUser({_record.Path}).");
                    }

                    // Acls are preserved when recursively copying registry trees, so set to enforce value set by platform
                    if (!accessControl.GetRegistrySecurity(user, true, out var readOnlySecurity))
                    {
                        Logger.TraceSource.Error($"Failed creating security attributes for user: {user?.Value}");
                        return false;
                    }

                    // The source tree is copied under record.Name into this key in one call, with
                    // the read-only security descriptor applied to it.
                    if (!advApi32Wrapper.RegistryCopyTree(_record.Key, Key, record.Name, readOnlySecurity))
                    {
                        Logger.TraceSource.Error($"RegCopyTree({_record.Path}, {Path}) failed.");
                        return false;
                    }

                    // Want state to auto-inherit permissions assignments that are set explicitly on the platform state hive
                    if (!accessControl.ResetRegistrySecurity($@"{Path}\{record.Name}", persistent: false))
                    {
                        // This failure is only logged, and the copy still reports success.
                        Logger.TraceSource.Error($@"ResetRegistrySecurity({Path}\{record.Name}) failed.");
                    }
                }
                else
                {
                    // For any other record type, a child is created with this record's security.
                    // Its values are then copied one by one, and AddRecord recurses into each
                    // child, choosing the copy path again for each child type.
                    using (var newRecord = new RegistryRecord(accessControl, advApi32Wrapper, Path, record.Name, false, true, security))
                    {
                        foreach (var (name, value) in record.GetValues())
                        {
                            // T is inferred as object here, so the enum branch is skipped. The
                            // switch still matches the boxed runtime type, so an int value is
                            // stored as DWORD.
                            newRecord.SetValue(name, value);
                        }

                        foreach (var childRecord in record.GetRecords(true))
                        {
                            using (childRecord)
                            {
                                newRecord.AddRecord(childRecord);
                            }
                        }
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error($@"Exception, Path: {Path}\{record?.Name}, {e}");
                return false;
            }
        }

        public bool Save()
        {
            if (Key == null) return false;
            try
            {
                Stopwatch stopwatch = new Stopwatch();
                stopwatch.Start();
                // Flush pushes pending writes of this key to storage, and the time that took is
                // logged.
                Key.Flush();
                stopwatch.Stop();
                Logger.TraceSource.Information($"Saved to registry in {stopwatch.Elapsed.TotalSeconds:0.###} seconds. Path: {Path}");
                return true;
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error($"Exception, Path: {Path}, {e}");
                return false;
            }
        }

        public IEnumerable<IStateRecord> GetRecords(bool readOnly)
        {
            if (Key == null)
            {
                yield break;
            }

            string[] subKeyNames;
            try
            {
                subKeyNames = Key.GetSubKeyNames();
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error($@"Exception, Path: {Path}, {e}");
                subKeyNames = Array.Empty<string>();
            }

            foreach (var name in subKeyNames)
            {
                // Each child is a new, non-creating record that the caller owns and should
                // dispose, as AddRecord does.
                yield return new RegistryRecord(accessControl, advApi32Wrapper, Path, name, readOnly);
            }
        }

        public override string ToString() => Path;

        //
        // IEnumerable
        //
        public IEnumerator<IStateRecord> GetEnumerator() => GetRecords(true).GetEnumerator();

        /// <summary>
        /// Enumerating a record yields its children read-only, through GetRecords(true).
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        //
        // IDisposable
        //
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The finalizer passes false and touches no key. The disposing path goes through the Key
        /// property, so a record that was never opened is opened here, or created for create and
        /// volatile records, just to be released.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    Key?.Dispose();
                }

                disposed = true;
            }
        }

        //
        // Private Members
        //
        private bool GetValue(string name, out object value)
        {
            try
            {
                if (Key == null)
                {
                    value = null;
                    return false;
                }

                value = Key.GetValue(name);
                // A null from the registry can mean either a missing value or one present without
                // data, so HasValue decides which. Only a value that is listed and has a kind
                // other than None counts as set.
                return value != null || HasValue(name);
            }
            catch (Exception e)
            {
                Logger.TraceSource.Error($@"Exception, Path: {Path}\{name}, {e}");
                value = null;
                return false;
            }
        }
    }
}
