/*
 * Kinds of DEM privilege elevation; Default is the zero value, so an unset field reads as Default.
 */
namespace Core.Model.Dem
{
    public enum DemPrivilegeElevationType
    {
        Default,
        Path,
        Hash,
        Publisher,
        Arguments,
        PathUserInstalled,
        UserInterfaceAccess
    }
}
