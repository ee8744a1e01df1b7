/*
 * Lists the two DEM feature kinds, privilege elevation and privilege management.
 */
namespace Core.Model.Dem
{
    public enum DemFeatureType
    {
        PrivilegeElevation,
        PrivilegeManagement
    }
}
