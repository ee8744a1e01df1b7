/*
 * Implementers expose their attribute changes through a get-only Changes property typed as an
 * IList of AttributeChange.
 */
namespace LanvaRen.UEM.SchemaRegistry.V1.EventNs
{
    using System.Collections.Generic;
    using System.CodeDom.Compiler;

    public interface IUpdateEvent
    {
        IList<AttributeChange> Changes { get; }
    }
}
