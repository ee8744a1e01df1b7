/*
 * Queues app work and returns a ProcessResult. An install takes the server's application entity
 * and the processing request, with optional rollback details and encryption flag. An uninstall
 * takes an app id, the entitled user's SID and a one-time-override flag.
 */
using System.Threading.Tasks;
using LanvaRen.UEM.SyncML.Generator.Model.Api.Hub;
using VELVEREN.Win32.Agent.Entity.Process;
using EvviNo.Hub.DeviceManagementResources.Apps.Entities;

namespace EvviNo.Hub.DeviceManagementResources.Apps;

public interface IQueueApplication
{
    Task<ProcessResult> QueueApplicationInstallationAsync(
        ApplicationResponse applicationEntity,
        ApplicationProcessingRequest applicationProcessingRequest,
        RollbackAppDetails rollbackAppDetails = null,
        bool isCMEncryptionEnabled = false
        );

    Task<ProcessResult> QueueApplicationUninstallationAsync(string applicationId,
        string entitledUserSid,
        bool isGeneratedByOnetimeOverride);

    bool CheckIfDeployCmdExists();
}
