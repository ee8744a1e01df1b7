/*
 * Finishes device-management enrollment from local state instead of calling the server. It reads
 * the enrollment certificate subject and extracts a host name from it, which is used to build
 * ServerStepData when none exists. Through dmEnrollmentHandler it then records the server
 * authority and reads the device Udid from the registry. That Udid becomes the shared device
 * identifier, the cached value in unifiedHandler is invalidated, and Udid, GroupId and the
 * enrollment token are saved as agent settings. Finally a success EnrollmentResponse is built
 * locally and serialized into the string form PrepareNextStepAsync takes, just as the other steps
 * pass a response body.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using VELVEREN.Win32.Unified.Handlers;
using VELVEREN.Win32.Utilities.MDMRegistration;
using Core.Business;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Win32Agent.Common.Error;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using EvviNo.Hub.Win32Agent.Common.Serializer;
using EvviNo.Hub.Win32Agent.Common.Util;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Entity.ServerData;
using EvviNo.Hub.Win32Agent.Enrollment.Business.Execution.Abstract;
using EvviNo.Hub.Win32Agent.Enrollment.Business.ResponseModels;
using VELVEREN.Win32.Utilities.EnrollmentStatusManager;
using Core.Model;

namespace EvviNo.Hub.Win32Agent.Enrollment.Business.Execution.Implementation
{
    public class DmReadCertificateStep : EnrollmentStepHandler
    {
        private readonly IAgentSettingBusiness agentSettingBusiness;
        private readonly IDmEnrollmentHandler dmEnrollmentHandler;
        private readonly IUnifiedHandler unifiedHandler;
        
        private readonly ILogger<DmReadCertificateStep> logger;

        public DmReadCertificateStep(
            ISerializer serializer,
            IAgentSettingBusiness agentSettingBusiness,
            IDmEnrollmentHandler dmEnrollmentHandler,
            ILogger<DmReadCertificateStep> logger,
            IEnrollmentStepFactory enrollmentStepFactory,
            IUnifiedHandler unifiedHandler,
            IEnrollmentStatusManager enrollmentStatusManager) : base(logger, serializer, enrollmentStepFactory,
            enrollmentStatusManager)
        {
            Enforce.NotNull(agentSettingBusiness, nameof(agentSettingBusiness));
            Enforce.NotNull(dmEnrollmentHandler, nameof(dmEnrollmentHandler));
            Enforce.NotNull(unifiedHandler, nameof(unifiedHandler));
            Enforce.NotNull(logger, nameof(logger));
            this.agentSettingBusiness = agentSettingBusiness;
            this.dmEnrollmentHandler = dmEnrollmentHandler;
            this.unifiedHandler = unifiedHandler;
            
            this.logger = logger;
        }

        public override async Task<Result> Execute()
        {            
            var dmReadCertificatePageStep = EnrollmentStep.DmReadCertificatePage.GetName();
            logger.LogInformation("{stepName}: STARTED Executing", dmReadCertificatePageStep);
            try
            {
                var certSubject = dmEnrollmentHandler.GetEnrollmentCertificateSubject();
                // Each Enforce.NotNull in the try throws on a missing value and the catch turns
                // that into a failed Result, so later lines can rely on the checked values being
                // present.
                Enforce.NotNull(certSubject, "Enrollment Certificate Subject");
                logger.LogDebug("Fetching UDID from Server");
                var udidKey = dmEnrollmentHandler.DecodeUdidKey(certSubject);
                var hostname = dmEnrollmentHandler.GetHostName(certSubject);                  
                Enforce.NotNull(udidKey, nameof(udidKey));
                Enforce.NotNull(hostname, nameof(hostname));
                // The ??= operator builds ServerStepData only when it is null, so data from an
                // earlier step is kept. A new instance gets only ServerUrl, with trailing slashes
                // trimmed so URLs built as ServerUrl plus a path do not get a double slash.
                ServerStepData ??= new ServerStepData { ServerUrl = Common.Util.UrlHelper.GetBaseUrl(hostname, true).TrimEnd('/') };               
                // Authority is the host plus any non-default port of the server URL; new Uri
                // throws on a malformed URL, which the catch handles.
                dmEnrollmentHandler.UpdateServerNameRegistry(new Uri(ServerStepData.ServerUrl).Authority);
                var groupid = string.Empty;
                var deviceDMUdid = dmEnrollmentHandler.GetUdidFromRegistry();
                logger.LogDebug("Device Udid on device is: {Udid}", deviceDMUdid);
                Enforce.NotNull(deviceDMUdid, "udid");
                // The registry Udid replaces the shared device identifier, and the cached copy in
                // unifiedHandler is invalidated right after so it is not read stale.
                EnrollmentContext.DeviceData.Identifier = deviceDMUdid;
                unifiedHandler.InvalidateCachedDeviceUDID();
                //Save Udid and group id in agent settings
                await agentSettingBusiness.SaveAgentSettingAsync(new List<AgentSettingModel>()
                    { new (){Key = "Udid" , Value = deviceDMUdid},
                      new () { Key = "GroupId" , Value = groupid },
                      new() { Key = "DmEnrollmentToken", Value = dmEnrollmentHandler.GetEnrollmentToken()} }).ConfigureAwait(false);
                var response = new EnrollmentResponse()
                {
                    Header = new EnrollmentHeader {SessionId = ServerStepData.SessionId},
                    Status = new EnrollmentStatus() {Code = EnrollmentStepStatus.Success},
                    NextStep = new EnrollmentNextStep() 
                    { 
                        Type = EnrollmentContext.SideLoadFlow ? Entity.EnrollmentStep.None : Entity.EnrollmentStep.Home,
                    },
                    EnrollUrl = EnrollmentContext.SideLoadFlow ? string.Empty : ServerStepData.ServerResponse?.EnrollUrl
                }; 
                return await PrepareNextStepAsync(Serializer.Serialize(response)).ConfigureAwait(false);               
            }
            catch (Exception ex)
            {
                return LogErrorInformation(dmReadCertificatePageStep, ex);
            }
            finally
            {
                 logger.LogInformation("{stepName}: ENDED Executing", dmReadCertificatePageStep);

            }
        }
    }
}
