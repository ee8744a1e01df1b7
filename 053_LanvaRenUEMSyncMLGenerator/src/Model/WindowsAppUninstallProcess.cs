/*
 * Uninstall settings holding a command string alongside custom script fields: a UseCustomScript
 * flag, script type id, blob id and file entity.
 */
namespace LanvaRen.UEM.SyncML.Generator.Model
{
    public class WindowsAppUninstallProcess
    {
        public WindowsAppUninstallProcess( )
        { }

        public int UninstallProcessCustomScriptTypeId { get; set; }

        public int UninstallScriptBlobId { get; set; }

        public bool UseCustomScript { get; set; }

        public string UninstallCommand { get; set; }

        public WindowsAppFile CustomScriptFileEntity { get; set; }
    }
}
