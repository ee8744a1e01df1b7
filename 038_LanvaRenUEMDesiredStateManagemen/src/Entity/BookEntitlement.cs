/*
 * Entitlement subtype for books: identifiers, book type, an optional internal file type, and
 * assignment type, context and assignment source kept as strings.
 */
using System;
using LanvaRen.UEM.DesiredStateManagement.Entity.Entitlements;
using LanvaRen.UEM.SchemaRegistry.V1.EntityNs;

namespace LanvaRen.UEM.DesiredStateManagement.Entity
{
    public class BookEntitlement : Entitlement
    {
        public string PersistentIdentifier { get; set; }

        public string ItunesStoreId { get; set; }

        public SupportedBookType Type { get; set; }

        /// <summary>
        /// Nullable, so a book without an internal file type leaves this null.
        /// </summary>
        public SupportedInternalBookFileType? FileType { get; set; }

        public string AssignmentType { get; set; }
        public string ResourceContext { get; set; }
        public string ResourceAssignmentSource { get; set; }
    }
}
