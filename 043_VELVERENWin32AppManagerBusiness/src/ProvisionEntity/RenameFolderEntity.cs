/*
 * Reuses CopyFilesEntity's Source and Target properties and declares nothing new.
 */
namespace VELVEREN.Win32.AppManagerBusiness.ProvisionEntity
{
    public class RenameFolderEntity : CopyFilesEntity
    {
    }
}
