/*
 * Inherits only the Path property from CreateFolderEntity, adding nothing further.
 */
namespace VELVEREN.Win32.AppManagerBusiness.ProvisionEntity
{
    public class RemoveFolderEntity : CreateFolderEntity
    {
    }
}
