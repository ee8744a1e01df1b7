/*
 * Gives a resource's execution hierarchy value-like equality built entirely on a hash of its
 * contents. GetHashCodeForREH mixes the resource identifier and type with a hash of every non-null
 * node, taken in Uuid order, so node order in the array does not matter. Each node hash folds in
 * its policy, its resolved sources sorted by action type then source resource uuid, and its
 * properties sorted by key. Both Equals overloads and the operators compare these hash codes, so a
 * node field affects equality only if it is added to the hash.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.ConflictResolution
{
    /// <summary>
    /// Nodes stay mutable, so they must not be changed while an instance is used as a set member or
    /// dictionary key, since their fields feed the hash.
    /// </summary>
    public sealed class ResourceExecutionHierarchy : IEquatable<ResourceExecutionHierarchy>
    {
        public ResourceExecutionHierarchy( string resourceIdentifier, ResourceType type, ResourceHierarchyNode[] resourceHierarchyNodes )
        {
            ResourceIdentifier = resourceIdentifier;
            Type = type;
            ResourceHierarchyNodes = resourceHierarchyNodes;
        }
        public string ResourceIdentifier { get; private set; }
        public ResourceType Type { get; private set; }
        public ResourceHierarchyNode[] ResourceHierarchyNodes { get; private set; }
        /// <summary>
        /// Two nulls are equal and one null is not; otherwise the call goes to Equals(object),
        /// which compares hashes.
        /// </summary>
        public static bool operator ==( ResourceExecutionHierarchy left, ResourceExecutionHierarchy right )
        {
            if( left is null && right is null )
            {
                return true;
            }

            if( left is null || right is null )
            {
                return false;
            }

            return left.Equals( right );
        }

        public static bool operator !=( ResourceExecutionHierarchy left, ResourceExecutionHierarchy right )
        {
            return !( left == right );
        }

        public override int GetHashCode()
        {
            return GetHashCodeForREH( this );
        }

        /// <summary>
        /// Equality here is hash equality: null gives false, otherwise the two GetHashCode results
        /// are compared.
        /// </summary>
        public override bool Equals( object obj )
        {
            if( obj == null )
            {
                return false;
            }

            return GetHashCode().Equals( obj.GetHashCode() );
        }

        // Hash code computation is a core logic of conflict resolution
        bool IEquatable<ResourceExecutionHierarchy>.Equals( ResourceExecutionHierarchy other )
        {
            if ( other is null )
            {
                return false;
            }
            return GetHashCode().Equals( other.GetHashCode() );
        }

        /// <summary>
        /// A null node hashes to 0. System.HashCode is seeded randomly per process, so these values
        /// differ between runs and must not be persisted or sent elsewhere.
        /// </summary>
        private static int GetHashCode( ResourceHierarchyNode resourceHierarchyNode )
        {
            if ( resourceHierarchyNode == null )
            {
                return 0;
            }

            var hash = new HashCode();
            hash.Add( resourceHierarchyNode.Uuid );
            hash.Add( resourceHierarchyNode.ResourceIdentifier );
            hash.Add( resourceHierarchyNode.Type );
            hash.Add( resourceHierarchyNode.Version );
            hash.Add( resourceHierarchyNode.Target );
            // The policy contributes its own combined hash of five settings, or 0 when it is
            // absent.
            hash.Add( GetHashCode( resourceHierarchyNode.Policy ) );
            hash.Add( resourceHierarchyNode.ActionType );

            // A null or empty list adds nothing, so null and empty ResolvedSources hash alike.
            if ( resourceHierarchyNode.ResolvedSources?.Count > 0 )
            {
                // Sorting makes the hash independent of list order, and null entries are skipped.
                // For example, [X-install, Y-delete] and [Y-delete, X-install] feed the same
                // sequence. Entries sharing both keys keep their input order, because OrderBy is
                // stable.
                var resolvedSources = resourceHierarchyNode.ResolvedSources
                    .Where( rs => rs is not null )
                    .OrderBy( rs => rs.ActionType )
                    .ThenBy( rs => rs.Source?.ResourceUuid ?? Guid.Empty );

                foreach ( var rs in resolvedSources )
                {
                    hash.Add( GetHashCode( rs ) );
                }
            }

            if ( resourceHierarchyNode.Properties?.Count > 0 )
            {
                // Copying into a SortedDictionary hashes the pairs in key order, whatever order
                // the source dictionary enumerates them in.
                var properties = new SortedDictionary<string, string>( resourceHierarchyNode.Properties );
                foreach ( var p in properties )
                {
                    hash.Add( p.Key );
                    hash.Add( p.Value );
                }
            }

            return hash.ToHashCode();
        }

        private static int GetHashCode( ResourcePolicy resourcePolicy )
        {
            if( resourcePolicy != null )
            {
                return HashCode.Combine( resourcePolicy.IsRequired, resourcePolicy.IsEVM, resourcePolicy.RetryCount, resourcePolicy.RetryBackoffRate, resourcePolicy.TimeOutInSeconds );
            }
            return 0;
        }

        /// <summary>
        /// Only ActionType and Source feed this hash. IsWinningSource is not hashed, so changing
        /// which source wins does not change equality.
        /// </summary>
        private static int GetHashCode( ActionSource actionSource )
        {
            if ( actionSource != null )
            {
                return HashCode.Combine( actionSource.ActionType, GetHashCode( actionSource.Source ) );
            }
            return 0;
        }

        /// <summary>
        /// Nests SourceInfo's hash; a null at either level contributes 0.
        /// </summary>
        private static int GetHashCode( Source source )
        {
            if ( source != null )
            {
                return HashCode.Combine( source.Type, GetHashCode( source.SourceInfo ), source.ResourceUuid, source.Origin );
            }
            return 0;
        }

        private static int GetHashCode( SourceInfo sourceInfo )
        {
            if ( sourceInfo != null )
            {
                return HashCode.Combine( sourceInfo.Identifier, sourceInfo.Name, sourceInfo.Tag );
            }
            return 0;
        }

        /// <summary>
        /// A null hierarchy gives 0.
        /// </summary>
        private static int GetHashCodeForREH(ResourceExecutionHierarchy reh)
        {
            if( reh is null )
            {
                return 0;
            }

            var hash = new HashCode();
            hash.Add( reh.ResourceIdentifier );
            hash.Add( reh.Type );

            // A null or empty node array contributes nothing beyond the identifier and type.
            if( reh.ResourceHierarchyNodes?.Count() > 0 )
            {
                // Null nodes are skipped. Nodes sharing a Uuid keep their array order, because
                // OrderBy is stable.
                var hierarchyNodes = reh.ResourceHierarchyNodes
                    .Where( rhn => rhn is not null )
                    .OrderBy( rhn => rhn?.Uuid ?? Guid.Empty );

                foreach ( var rhn in hierarchyNodes )
                {
                    hash.Add( GetHashCode( rhn ) );
                }
            }

            return hash.ToHashCode();
        }
    }

    public class ResourceHierarchyNode
    {
        public Guid Uuid { get; set; }
        public string ResourceIdentifier { get; set; }
        public ResourceType Type { get; set; }
        public string Version { get; set; }
        public string Target { get; set; }
        public ResourcePolicy Policy { get; set; }
        public string ActionType { get; set; }
        public List<ActionSource> ResolvedSources { get; set; }
        /// <summary>
        /// HasAnyPendingOverrides, AssignmentStatus, ExecutionPolicy and ExecutionPolicyReason are
        /// not hashed, so nodes differing only in them compare equal.
        /// </summary>
        public bool HasAnyPendingOverrides { get; set; }
        /// <summary>
        /// Starts empty; assigning null later hashes the same as empty.
        /// </summary>
        public IDictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();
        public AssignmentStatus AssignmentStatus { get; set; }
        public ActionExecutionPolicy ExecutionPolicy { get; set; }
        public ActionExecutionPolicyReason ExecutionPolicyReason { get; set; }
    }
}
