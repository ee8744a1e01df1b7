/*
 * Declares no members of its own, carrying only base provision fields.
 */
namespace VELVEREN.Win32.AppManagerBusiness.ProvisionEntity
{
    public class RenameFileEntity : BaseProvisionEntity
    {
    }
}
