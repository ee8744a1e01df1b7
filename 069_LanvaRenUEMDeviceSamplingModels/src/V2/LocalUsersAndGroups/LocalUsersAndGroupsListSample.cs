using FluentValidation;
using FluentValidation.Results;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json.Serialization;

namespace LanvaRen.UEM.DeviceSampling.Models.V2.LocalUsersAndGroups
{
    /// <summary>
    /// A local group as reported by the device. Name and Sid are required by the nested validator;
    /// the other fields may be null.
    /// </summary>
    [Serializable]
    public class LocalGroup
    {
        /// <summary>
        /// The name of the group.
        /// </summary>
        [JsonProperty("name")]
        [JsonPropertyName("name")]
        public string Name { get; set; }

        /// <summary>
        /// The local group description.
        /// </summary>
        [JsonProperty("description")]
        [JsonPropertyName("description")]
        public string Description { get; set; }

        /// <summary>
        /// The local group account type.
        /// </summary>
        [JsonProperty("account_type")]
        [JsonPropertyName("account_type")]
        public string AccountType { get; set; }

        /// <summary>
        /// The local group SID.
        /// </summary>
        [JsonProperty("sid")]
        [JsonPropertyName("sid")]
        public string Sid { get; set; }

        /// <summary>
        /// The members of the group.
        /// </summary>
        [JsonProperty("members")]
        [JsonPropertyName("members")]
        public IList<LocalGroupMember> Members { get; set; }

        /// <summary>
        /// The total count of members in the group.
        /// </summary>
        [JsonProperty("member_count_total")]
        [JsonPropertyName("member_count_total")]
        public int MemberCountTotal { get; set; }

        /// <summary>
        /// Requires a non-empty Name and Sid. Members and MemberCountTotal are not checked, so the
        /// count need not match the list length.
        /// </summary>
        internal sealed class Validator : AbstractValidator<LocalGroup>
        {
            /// <summary>
            /// The constructor is private, so the shared Instance is the only way to get this
            /// validator.
            /// </summary>
            private Validator()
            {
                // NotEmpty already fails on null, so the NotNull before it adds no further case.
                RuleFor(g => g.Name)
                    .NotNull().NotEmpty().WithName(nameof(LocalGroup.Name));

                RuleFor(g => g.Sid)
                    .NotNull().NotEmpty().WithName(nameof(LocalGroup.Sid));
            }

            /// <summary>
            /// A single shared instance, used by LocalUsersAndGroupsListSample.Validator for each
            /// group in the list.
            /// </summary>
            internal static Validator Instance { get; } = new Validator();
        }
    }

    /// <summary>
    /// A member of a local group. Neither field is validated, so Name or Sid may be null.
    /// </summary>
    [Serializable]
    public class LocalGroupMember
    {
        /// <summary>
        /// The name of the member.
        /// </summary>
        [JsonProperty("name")]
        [JsonPropertyName("name")]
        public string Name { get; set; }

        /// <summary>
        /// The member's Sid.
        /// </summary>
        [JsonProperty("sid")]
        [JsonPropertyName("sid")]
        public string Sid { get; set; }
    }

    /// <summary>
    /// A local user account as reported by the device. Only Name and Sid are validated.
    /// </summary>
    [Serializable]
    public class LocalUser
    {
        /// <summary>
        /// The account name of the local user.
        /// </summary>
        [JsonProperty("name")]
        [JsonPropertyName("name")]
        public string Name { get; set; }

        /// <summary>
        /// The full name of the local user.
        /// </summary>
        [JsonProperty("full_name")]
        [JsonPropertyName("full_name")]
        public string FullName { get; set; }

        /// <summary>
        /// The description of the local user.
        /// </summary>
        [JsonProperty("description")]
        [JsonPropertyName("description")]
        public string Description { get; set; }

        /// <summary>
        /// The account type of the local user.
        /// </summary>
        [JsonProperty("account_type")]
        [JsonPropertyName("account_type")]
        public string AccountType { get; set; }

        /// <summary>
        /// The SID of the local user.
        /// </summary>
        [JsonProperty("sid")]
        [JsonPropertyName("sid")]
        public string Sid { get; set; }

        /// <summary>
        /// Whether the local user account is disabled.
        /// </summary>
        [JsonProperty("is_disabled")]
        [JsonPropertyName("is_disabled")]
        public bool IsDisabled { get; set; }

        /// <summary>
        /// Whether the local user account is locked out.
        /// </summary>
        [JsonProperty("is_locked_out")]
        [JsonPropertyName("is_locked_out")]
        public bool IsLockedOut { get; set; }

        /// <summary>
        /// Whether password is required for the local user account.
        /// </summary>
        [JsonProperty("password_required")]
        [JsonPropertyName("password_required")]
        public bool PasswordRequired { get; set; }

        /// <summary>
        /// Whether the local user password is allowed to expire.
        /// </summary>
        [JsonProperty("password_expires")]
        [JsonPropertyName("password_expires")]
        public bool PasswordExpires { get; set; }

        /// <summary>
        /// The last logon time for the local user.
        /// </summary>
        [JsonProperty("last_logon")]
        [JsonPropertyName("last_logon")]
        public string LastLogon { get; set; }

        /// <summary>
        /// The last time that the local user's password was set (record as epoch timestamp).
        /// </summary>
        [JsonProperty("password_last_set")]
        [JsonPropertyName("password_last_set")]
        public string PasswordLastSet { get; set; }

        /// <summary>
        /// Requires a non-empty Name and Sid. Every other field may be null or default.
        /// </summary>
        internal sealed class Validator : AbstractValidator<LocalUser>
        {
            /// <summary>
            /// The constructor is private, so the shared Instance is the only way to get this
            /// validator.
            /// </summary>
            private Validator()
            {
                RuleFor(u => u.Name)
                    .NotNull().NotEmpty().WithName(nameof(LocalUser.Name));

                RuleFor(u => u.Sid)
                    .NotNull().NotEmpty().WithName(nameof(LocalUser.Sid));
            }

            /// <summary>
            /// A single shared instance, used by LocalUsersAndGroupsListSample.Validator for each
            /// user in the list.
            /// </summary>
            internal static Validator Instance { get; } = new Validator();
        }
    }

    /// <summary>
    /// Object for listing of Local Users and Groups on a platform
    /// </summary>
    [Serializable]
    public class LocalUsersAndGroupsListSample : InterrogatorTypedSample
    {
        /// <summary>
        /// A fixed prefix written at the start of the hash string. Changing it changes the hash of
        /// every sample of this type.
        /// </summary>
        public const string LocalUsersAndGroupsListSampleType = "LocalUsersAndGroupsListSample";
        /// <summary>
        /// This sample reports Unknown rather than a dedicated sample type.
        /// </summary>
        public override SampleTypes SampleType => SampleTypes.Unknown;

        /// <summary>
        /// List of local users on the device
        /// </summary>
        public IList<LocalUser> LocalUsers { get; set; }

        /// <summary>
        /// List of local groups on the device
        /// </summary>
        public IList<LocalGroup> LocalGroups { get; set; }

        /// <summary>
        /// Builds the string used for change detection. The caller's builder is appended to, not
        /// cleared, so any text already in it becomes part of the result.
        /// </summary>
        public override string GetSampleValueToComputeHash(StringBuilder stringBuilder)
        {
            // Writes the type prefix first. With both lists null or empty, the result is only this
            // prefix.
            stringBuilder.Append(LocalUsersAndGroupsListSampleType);

            // Hash the Local Users - ordered by SID for a deterministic order.
            if (LocalUsers != null)
            {
                // Sorting by Sid with ordinal, case-insensitive comparison makes the hash
                // independent of the order users were reported. Users whose Sid differs only by
                // case keep their input order, because OrderBy is stable.
                foreach (var user in LocalUsers.OrderBy(u => u.Sid, StringComparer.OrdinalIgnoreCase))
                {
                    // AccountType and LastLogon are not appended, so a change to either alone does
                    // not change the hash. Null strings append nothing, so null and "" hash the
                    // same. Booleans append as "True" or "False".
                    stringBuilder
                        .Append(user.Sid).Append('|')
                        .Append(user.Name).Append('|')
                        .Append(user.FullName).Append('|')
                        .Append(user.Description).Append('|')
                        .Append(user.IsDisabled).Append('|')
                        .Append(user.IsLockedOut).Append('|')
                        .Append(user.PasswordRequired).Append('|')
                        .Append(user.PasswordExpires).Append('|')
                        .Append(user.PasswordLastSet).Append(';');
                }
            }

            // Hash the Local Groups - ordered by SID for a deterministic order.
            if (LocalGroups != null)
            {
                // Sorts groups by Sid, as for users, so reordering the groups does not change the
                // hash.
                foreach (var group in LocalGroups.OrderBy(g => g.Sid, StringComparer.OrdinalIgnoreCase))
                {
                    // AccountType is not part of the group hash.
                    stringBuilder
                        .Append(group.Sid).Append('|')
                        .Append(group.Name).Append('|')
                        .Append(group.Description).Append('|')
                        .Append(group.MemberCountTotal).Append('|');

                    // Members go after the group fields and before the ';' that ends the group. A
                    // null member list appends nothing, so it hashes the same as an empty one.
                    AppendGroupMembers(stringBuilder, group.Members);
                    stringBuilder.Append(';');
                }
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Appends each member as "Name,Sid,". Members are sorted so their order within the group
        /// does not affect the hash.
        /// </summary>
        private void AppendGroupMembers(StringBuilder stringBuilder, IList<LocalGroupMember> members)
        {
            if (members == null)
            {
                return;
            }

            // Falls back to Name when Sid is null, so members without a Sid still sort in a fixed
            // order.
            foreach (var member in members.OrderBy(m => m.Sid ?? m.Name, StringComparer.OrdinalIgnoreCase))
            {
                stringBuilder
                    .Append(member.Name).Append(',')
                    .Append(member.Sid).Append(',');
            }
        }

        /// <summary>
        /// Validates each user and group with their own validators. Null lists are skipped rather
        /// than reported as errors.
        /// </summary>
        internal sealed class Validator : AbstractValidator<LocalUsersAndGroupsListSample>
        {
            private Validator()
            {
                // The When guard keeps RuleForEach from running over a null LocalUsers list.
                RuleForEach(s => s.LocalUsers)
                    .SetValidator(LocalUser.Validator.Instance)
                    .When(s => s.LocalUsers != null);

                // The When guard keeps RuleForEach from running over a null LocalGroups list.
                RuleForEach(s => s.LocalGroups)
                    .SetValidator(LocalGroup.Validator.Instance)
                    .When(s => s.LocalGroups != null);
            }

            /// <summary>
            /// A single shared instance of this validator.
            /// </summary>
            internal static Validator Instance { get; } = new Validator();
        }
    }
}
