/*
 * Implementers expose Attributes as an IList of AttributeChange, the same element type
 * IUpdateEvent uses for Changes.
 */
namespace LanvaRen.UEM.SchemaRegistry.V1.EventNs
{
    using System.Collections.Generic;

    public interface IFullStateEvent
    {
        IList<AttributeChange> Attributes { get; }
    }
}
