/*
 * One class mixes profile status values, profile field names and sort direction strings.
 */
namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Constants;

public static class DeviceProfileStatus
{
    /// <summary>
    /// Install and removal states use upper snake case.
    /// </summary>
    public const string ConfirmedInstall = "CONFIRMED_INSTALL";
    public const string UnConfirmedInstall = "UNCONFIRMED_INSTALL";
    public const string PendingRemoval = "PENDING_REMOVAL";
    public const string PendingInstall = "PENDING_INSTALL";
    public const string UnConfirmedRemoval = "UNCONFIRMED_REMOVAL";
    public const string ConfirmedRemoval = "CONFIRMED_REMOVAL";
    /// <summary>
    /// OutOfDate and Remove break the upper-case pattern, so case-sensitive matching must use these
    /// exact spellings.
    /// </summary>
    public const string OutOfDate = "OutOfDate";
    public const string Unknown = "UNKNOWN";
    public const string Remove = "Remove";
    /// <summary>
    /// From here the entries are a field name and sort directions, not statuses.
    /// </summary>
    public const string ProfileName = "profileName";
    public const string ProfileStatus = "profileStatus";
    public const string SortingAscending = "ascending";
    public const string SortingDescending = "descending";
}
