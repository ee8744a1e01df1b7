/*
 * Describes one profile payload: name, uuid, unique key, version, context, lock and blocked flags,
 * an unlock password, whether a native client payload exists, and its items as a list of string
 * dictionaries. Excluded from code coverage.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Core.Model
{
    [ExcludeFromCodeCoverage]
    public class ProfilePayloadModel
    {
        public string Name { get; set;}

        public Guid Uuid { get; set;}

        public string UniqueKey { get; set;}

        public string Version { get; set;}

        public bool NativeClientPayloadExists { get; set;}

        public bool LockOnDevice { get; set;}

        public string Context { get; set;}

        public string UnlockPassword { get; set;}

        public List<Dictionary<string, string>> PayloadList { get; set;}

        public bool IsBlocked { get; set;}
    }
}
