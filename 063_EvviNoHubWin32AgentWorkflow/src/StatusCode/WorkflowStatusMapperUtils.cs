/*
 * Translates error codes from four resource areas (scripts, PowerShell, apps and profiles) into
 * one WorkflowStepStatusCode vocabulary. It does this through overloads of the extension method
 * MapResourceCodeToWorkflow, picked by the enum type of the value. Each overload is a stateless
 * switch, and any value without a case falls to a default that differs by overload: script and
 * PowerShell codes become Script_block_execution_failed, while app and profile codes become
 * UNKNOWN_ERROR. An enum member added later without a case gets that default with no warning.
 */
using LanvaRen.UEM.WorkflowEngine.Enums;
using VELVEREN.Win32.Agent.Entity;
using VELVEREN.Win32.Agent.Entity.Script.Enums;
using EvviNo.Hub.DeviceManagementResources.Apps.Entities;
using EvviNo.Hub.DeviceManagementResources.Profiles.Entities;

namespace EvviNo.Hub.Win32Agent.Workflow.StatusCode
{
    public static class WorkflowStatusMapperUtils
    {
        #region Extension Methods 
        /// <summary>
        /// Script codes map one-to-one for the listed members. For example, ScriptMapSave_Failed
        /// from ScriptProcessor becomes Script_Workflow_Map_Save_Failed.
        /// </summary>
        public static WorkflowStepStatusCode MapResourceCodeToWorkflow(this ScriptErrorCode scriptErrorCode)
        {
            switch (scriptErrorCode)
            {
                // The only mapping in this file that yields NO_ERROR; no other overload returns
                // it.
                case ScriptErrorCode.None:
                    return WorkflowStepStatusCode.NO_ERROR;
                case ScriptErrorCode.SignatureMismatch:
                    return WorkflowStepStatusCode.Script_File_Signature_check_Failed;
                case ScriptErrorCode.FailedToStartProcess:
                    return WorkflowStepStatusCode.Create_Process_Failed;
                case ScriptErrorCode.InvalidOutputFilePath:
                    return WorkflowStepStatusCode.Verify_output_path_for_redirection_failed;
                case ScriptErrorCode.ExecutionContextFailed:
                    return WorkflowStepStatusCode.Script_block_execution_context_failure;
                case ScriptErrorCode.InvalidOutputFileHeader:
                    return WorkflowStepStatusCode.Invalid_Script_Output_File_Format;
                case ScriptErrorCode.ScriptBlockExecutionFailed:
                    return WorkflowStepStatusCode.Script_block_execution_failed;
                case ScriptErrorCode.ParameterUpdating_InTemplateFailed:
                    return WorkflowStepStatusCode.Update_Parameter_In_Temp_file_failed;
                // ScriptProcessor sets this code both for a false map-save result and for any
                // exception it catches, so both end up as this workflow status.
                case ScriptErrorCode.ScriptMapSave_Failed:
                    return WorkflowStepStatusCode.Script_Workflow_Map_Save_Failed;
                // Unlisted script codes are reported as a block execution failure, not as
                // UNKNOWN_ERROR.
                default:
                    return WorkflowStepStatusCode.Script_block_execution_failed;
            }
        }

        /// <summary>
        /// PowerShell codes: Unknown maps to a specific undefined-variable status, not to
        /// UNKNOWN_ERROR.
        /// </summary>
        public static WorkflowStepStatusCode MapResourceCodeToWorkflow(this PowershellErrorCode powershellErrorCode)
        {
            switch (powershellErrorCode)
            {
                case PowershellErrorCode.Unknown:
                    return WorkflowStepStatusCode.Variable_from_powershell_file_to_process_not_defined;
                case PowershellErrorCode.SignatureNotFound:
                    return WorkflowStepStatusCode.PowerShell_File_Signature_Missing;
                case PowershellErrorCode.SignatureMismatch:
                    return WorkflowStepStatusCode.Powershell_file_signature_verification_failed;
                case PowershellErrorCode.InvalidPowerShellFile:
                    return WorkflowStepStatusCode.PowerShell_File_is_not_in_proper_format;
                case PowershellErrorCode.PostInstallationExecutionFailed:
                    return WorkflowStepStatusCode.PowerShell_File_Post_Execution_Failed;
                // Shares Script_block_execution_failed with the default case, so an installation
                // execution failure and an unlisted PowerShell code cannot be told apart after
                // mapping.
                case PowershellErrorCode.InstallationExecutionFailed:
                    return WorkflowStepStatusCode.Script_block_execution_failed;
                default:
                    return WorkflowStepStatusCode.Script_block_execution_failed;
            }
        }

        /// <summary>
        /// Each of the sixteen listed app codes gets its own workflow status; anything else becomes
        /// UNKNOWN_ERROR.
        /// </summary>
        public static WorkflowStepStatusCode MapResourceCodeToWorkflow(this AppErrorCode appErrorCode)
        {
            switch (appErrorCode)
            {
                // A duplicate-file manifest error maps to the general invalid-manifest status, not
                // to a duplicate-specific one.
                case AppErrorCode.FileManifestDuplicateFileError:
                    return WorkflowStepStatusCode.Invalid_File_Manifest_Failed;
                case AppErrorCode.FileManifestMissingFileError:
                    return WorkflowStepStatusCode.File_Manifest_Missing_File_Failed;
                case AppErrorCode.FileManifestFilePathNotFoundFileError:
                    return WorkflowStepStatusCode.File_Manifest_File_Path_Not_Found_Failed;
                case AppErrorCode.CommandExecutionError:
                    return WorkflowStepStatusCode.Command_Execution_Failed;
                case AppErrorCode.CreateProcessCommandError:
                    return WorkflowStepStatusCode.Command_Process_Creation_Failed;
                case AppErrorCode.CommandExecutionInputError:
                    return WorkflowStepStatusCode.Command_Input_Failed;
                case AppErrorCode.AppLockInstanceAlreadyRunning:
                    return WorkflowStepStatusCode.Another_instance_running;
                // A missing decryption key is reported as a manifest decryption failure.
                case AppErrorCode.FileManifestMissingDecryptionKey:
                    return WorkflowStepStatusCode.File_manifest_decryption_failed;
                case AppErrorCode.AppExecutionUnhandledException:
                    return WorkflowStepStatusCode.App_execution_unhandled_exception;
                case AppErrorCode.AppExecutionTimedOutError:
                    return WorkflowStepStatusCode.App_execution_timeout;
                case AppErrorCode.CopyToCacheFailed:
                    return WorkflowStepStatusCode.Copy_To_Cache_Failed;
                // The app download failure maps to the shared DOWNLOAD_FAILED status instead of an
                // app-specific one.
                case AppErrorCode.AppDownloadFailed:
                    return WorkflowStepStatusCode.DOWNLOAD_FAILED;
                case AppErrorCode.AppHashValidationFailed:
                    return WorkflowStepStatusCode.App_Hash_Validation_Failed;
                case AppErrorCode.AppDependencyInstallationFailed:
                    return WorkflowStepStatusCode.App_Dependency_Installation_Failed;
                case AppErrorCode.AppUninstallFailed:
                    return WorkflowStepStatusCode.APP_UNINSTALL_FAILED;
                case AppErrorCode.InsufficientDiskSpace:
                    return WorkflowStepStatusCode.Insufficient_Disk_Space;
                default:
                    return WorkflowStepStatusCode.UNKNOWN_ERROR;
            }
        }

        /// <summary>
        /// Profile codes: Success is not treated as success here and maps to UNKNOWN_ERROR, the
        /// same as an unlisted code.
        /// </summary>
        public static WorkflowStepStatusCode MapResourceCodeToWorkflow(this ProfileErrorCode profileErrorCode)
        {
            switch (profileErrorCode)
            {
                case ProfileErrorCode.Success:
                    return WorkflowStepStatusCode.UNKNOWN_ERROR;
                case ProfileErrorCode.CommandShellExecutionError:
                    return WorkflowStepStatusCode.Command_shell_execution_failed;
                case ProfileErrorCode.MdmEnrollmentError:
                    return WorkflowStepStatusCode.MDM_Enrollment_Failed;
                case ProfileErrorCode.MDMProfileInstallationError:
                    return WorkflowStepStatusCode.MDM_Profile_Installation_Failed;
                // Reboot-required keeps its own status, separate from the GPO installation failure
                // below.
                case ProfileErrorCode.GPOProfileInstallationRebootRequired:
                    return WorkflowStepStatusCode.GPO_Profile_Installation_Device_Reboot_Required;
                case ProfileErrorCode.GPOProfileInstallationError:
                    return WorkflowStepStatusCode.GPO_Profile_Installation_Failed;
                case ProfileErrorCode.ScriptLetProfileInstallationError:
                    return WorkflowStepStatusCode.ScriptLet_Profile_Installation_Failed;
                case ProfileErrorCode.WifiInstallationError:
                    return WorkflowStepStatusCode.Wifi_Profile_Installation_Failed;
                // A failed apply-profile execution is reported as ProfileCallBackFailed.
                case ProfileErrorCode.ApplyProfileExecutionError:
                    return WorkflowStepStatusCode.ProfileCallBackFailed;
                // Unlisted profile codes become UNKNOWN_ERROR.
                default:
                    return WorkflowStepStatusCode.UNKNOWN_ERROR;
            }
        }
        #endregion
    }
}
