/*
 * Carries the single folder path that a folder action works on.
 */
namespace VELVEREN.Win32.AppManagerBusiness.ProvisionEntity
{
    public class CreateFolderEntity : BaseProvisionEntity
    {
        /// <summary>
        /// Folder Path
        /// </summary>
        public string Path { get; set; }
    }
}
