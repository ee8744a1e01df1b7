/*
 * Converts AdminActionType values to and from the text of their [Description] attributes, and
 * defines AdminActionModel, the typed form of an admin action. A static constructor reflects over
 * the enum once and fills two lookup tables. ToDescriptionString reads the forward table, and
 * ToAdminActionTypeFromDescription reads the reverse one, so both directions agree on which
 * members have descriptions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace LanvaRen.UEM.DesiredStateManagement.Entity.AdminActions
{
    public static class AdminActionTypeExtensions
    {
        /// <summary>
        /// Keys compare case-insensitively, and only members with a non-empty description are
        /// present.
        /// </summary>
        private static readonly Dictionary<string, AdminActionType> DescriptionToEnumMap;
        private static readonly Dictionary<AdminActionType, string> EnumToDescriptionMap;
        /// <summary>
        /// Runs once before either extension method is first used, so the reflection cost is paid a
        /// single time.
        /// </summary>
        static AdminActionTypeExtensions()
        {
            (DescriptionToEnumMap, EnumToDescriptionMap) = CreateDescriptionToEnumMap();
        }

        public static string ToDescriptionString( this AdminActionType value )
        {
            if( EnumToDescriptionMap.TryGetValue( value, out string description ) )
            {
                return description;
            }

            // Reached only for values not in the table; when there is no Description attribute,
            // the enum member name is returned.
            var fieldInfo = typeof( AdminActionType ).GetField( value.ToString() );
            var attribute = (DescriptionAttribute)Attribute.GetCustomAttribute( fieldInfo, typeof( DescriptionAttribute ) );
            return attribute?.Description ?? value.ToString();
        }

        public static AdminActionType ToAdminActionTypeFromDescription( this string description )
        {
            // Null and empty input are both rejected with ArgumentNullException before any lookup.
            if( string.IsNullOrEmpty( description ) )
            {
                throw new ArgumentNullException( nameof( description ) );
            }

            // Matching ignores case. If two members share a description, the member enumerated
            // later wins, because the map builder overwrites earlier entries.
            if( DescriptionToEnumMap.TryGetValue( description, out var actionType ) )
            {
                return actionType;
            }

            // Unknown text throws instead of returning a default member.
            throw new ArgumentException( $"'{description}' is not a valid AdminActionType description", nameof( description ) );
        }

        private static (Dictionary<string, AdminActionType> descriptionToEnum, Dictionary<AdminActionType, string> enumToDescription) CreateDescriptionToEnumMap()
        {
            // OrdinalIgnoreCase lets "Abc" and "abc" resolve to the same member.
            var descriptionToEnum = new Dictionary<string, AdminActionType>( StringComparer.OrdinalIgnoreCase );
            var enumToDescription = new Dictionary<AdminActionType, string>();

            foreach( AdminActionType action in Enum.GetValues( typeof( AdminActionType ) ) )
            {
                var fieldInfo = typeof( AdminActionType ).GetField( action.ToString() );
                var attribute = (DescriptionAttribute)Attribute.GetCustomAttribute(
                    fieldInfo, typeof( DescriptionAttribute ) );

                // Members without a Description, or with an empty one, are left out of both
                // tables, so they cannot be parsed back from text.
                if( attribute != null && !string.IsNullOrEmpty( attribute.Description ) )
                {
                    // Indexer assignment instead of Add, so a repeated description overwrites the
                    // earlier entry rather than throwing.
                    descriptionToEnum[attribute.Description] = action;
                    enumToDescription[action] = attribute.Description;
                }
            }

            return (descriptionToEnum, enumToDescription);
        }
    }

    /// <summary>
    /// Typed counterpart of AdminActionEntity: ActionType is the enum, Metadata is string pairs and
    /// Audit is an AuditContext.
    /// </summary>
    public sealed class AdminActionModel
    {
        public long AdminActionId { get; set; }
        public Guid Uuid { get; set; }
        public Guid UserUuid { get; set; }
        public Guid DeviceUuid { get; set; }
        public Guid TenantUuid { get; set; }
        public AdminActionType ActionType { get; set; }
        public Dictionary<string, string> Metadata { get; set; }
        public string Status { get; set; }
        public DateTime LastModifiedTime { get; set; }
        public string StatusReason { get; set; }
        public AuditContext Audit { get; set; }
        public bool IsActive { get; set; }
        public string MetadataHash { get; set; }
    }
}
