/*
 * Reuses CreateFolderEntity's Path property unchanged and declares no members.
 */
namespace VELVEREN.Win32.AppManagerBusiness.ProvisionEntity
{
    public class DeleteFileEntity : CreateFolderEntity
    {
    }
}
