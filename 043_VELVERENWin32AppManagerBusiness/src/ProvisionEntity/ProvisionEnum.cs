/*
 * Lists fifteen provisioning kinds numbered from zero in declaration order, so reordering members
 * changes their integer values.
 */
namespace VELVEREN.Win32.AppManagerBusiness.ProvisionEntity
{
    public enum ProvisionEnum
    {
        CopyFiles,
        CreateFolder,
        DeleteFiles,
        Download,
        Install,
        MoveFiles,
        Provision,
        RemoveFolder,
        RenameFile,
        RenameFolder,
        Run,
        Terminate,
        Uninstall,
        WarmBoot,
        FileAction,
    }
}
