/*
 * Works out which user SID a deployment step should run under and opens that user's deployment
 * records from the state store. GetUserSid picks the SID. GetDeploymentRecord opens a record keyed
 * by SID and record ID, falling back to the system SID when no SID is given. The app-name overload
 * first reads "Name" from the matching "AppManifests" record and then opens the deployment record.
 * GetDependencyAppRecord looks under the system SID on behalf of a non-system user. Failures are
 * logged and returned as false rather than thrown.
 */
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Configuration;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Security;
using System;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    public class StateUtils
    {
        private readonly IStateStore stateStore;
        private readonly Sids sids;

        public StateUtils(IStateStore stateStore, Sids sids)
        {
            this.stateStore = stateStore;
            this.sids = sids;
        }

        /// <summary>
        /// isParentApp is true only when appId is the context's ManifestId. A non-empty context SID
        /// is returned unchanged, whichever branch applies.
        /// </summary>
        public string GetUserSid(OperationContext context, Guid appId, out bool isParentApp)
        {
            isParentApp = context.ManifestId == appId;

            // When logged in user SID is empty then it is a system deployment.
            // Except when it is dependency application and not a system deployment
            // In that case we need impersonated user SID to check if dependency is deployed
            string userSid = context.UserSid;
            if (string.IsNullOrEmpty(userSid))
            {
                if (isParentApp)
                {
                    userSid = Sids.GetSystemSid();
                }
                else if (!this.sids.GetTargetedUserSid(out userSid))
                {
                    // Falls back to the system SID, so a dependency check still runs when no
                    // targeted user can be found.
                    Logger.TraceSource.Warning("GetTargetedUserSid failed. Using System.");
                    userSid = Sids.System.ToString();
                }
            }

            return userSid;
        }

        public bool GetDependencyAppRecord(
            Guid dmId,
            string userSid,
            bool isParentState,
            out IStateRecord appRecord)
        {
            // Short-circuit order matters: the system-SID lookup runs only for a dependency of a
            // real, non-system user. For example, a parent state or a system userSid returns false
            // without touching the store.
            if (isParentState || string.IsNullOrEmpty(userSid) || Sids.IsSystemSid(userSid) ||
                !GetDeploymentRecord(Sids.GetSystemSid(), dmId, out appRecord))
            {
                // Assigned here because the short-circuit can skip the call that would have set
                // the out value. This also guarantees null on every false return.
                appRecord = null;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Defaults to read-only and never creating a missing record.
        /// </summary>
        public bool GetDeploymentRecord(string userSid, Guid recordId, out IStateRecord userAppRecord)
        {
            return GetDeploymentRecord(userSid, recordId, true, false, out userAppRecord);
        }

        public bool GetDeploymentRecord(string userSid, Guid recordId, bool readOnly, bool create, out IStateRecord userAppRecord)
        {
            userAppRecord = null;
            try
            {
                // A null or empty userSid reads from the system SID's records.
                string deploymentSid = string.IsNullOrEmpty(userSid) ? Sids.GetSystemSid() : userSid;
                if (!this.stateStore.OpenRecord(deploymentSid, recordId.AsString(false), readOnly, create, out userAppRecord))
                {
                    Logger.TraceSource.Warning($"OpenRecord('{userSid}', {recordId}) failed.");
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Critical(ex);
                return false;
            }
        }

        public bool GetDeploymentRecord(string userSid, Guid recordId, bool readOnly, bool create, out string appName, out IStateRecord userAppRecord)
        {
            appName = null;
            userAppRecord = null;
            try
            {
                // The manifest is opened with the same record ID and the same readOnly/create
                // flags as the deployment record.
                if (!this.stateStore.OpenRecord("AppManifests", recordId.AsString(false), readOnly, create, out IStateRecord appManifestRecord))
                {
                    return false;
                }

                // The manifest record is disposed here, but the returned deployment record is not,
                // so the caller must dispose it.
                using (appManifestRecord)
                {
                    if (!appManifestRecord.GetValue("Name", out appName))
                    {
                        Logger.TraceSource.Error("ReadString('Name') failed.");
                        return false;
                    }
                }

                // appName stays set even if opening the deployment record fails.
                return this.GetDeploymentRecord(userSid, recordId, readOnly, create, out userAppRecord);
            }
            catch (Exception ex)
            {
                Logger.TraceSource.Critical(ex);
                return false;
            }
        }
    }
}
