using System;
using System.Diagnostics.CodeAnalysis;
using LanvaRen.UEM.SchemaRegistry.V1.DeviceNs;
using LanvaRen.UEM.SchemaRegistry.V1.EntityNs;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.DeviceState;
[ExcludeFromCodeCoverage]
public sealed class ManagedMedia
{
    public string PersistentIdentifier { get; set; }

    public Guid Uuid { get; set; }

    public string ItunesStoreId { get; set; }

    public string Name { get; set; }

    public SupportedBookType Type { get; set; }

    public SupportedInternalBookFileType? FileType { get; set; }

    public SupportedBookStatus Status { get; set; }
}
