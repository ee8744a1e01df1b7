/*
 * Forwards policy reads, writes, checks and clears to the state store, keyed by policy name and
 * app id. Each overload without an app id passes Guid.Empty, so those calls all address the same
 * slot as an explicit Guid.Empty. The class holds no state beyond the store reference.
 */
using System;
using EvviNo.Hub.SfdAgent.Common;
using EvviNo.Hub.SfdAgent.Diagnostics;
using EvviNo.Hub.SfdAgent.Security;
using static EvviNo.Hub.SfdAgent.Common.SfdConstants.PolicyNames;

namespace EvviNo.Hub.SfdAgent.Configuration
{
    public class SfdPolicies
    {
        private readonly IStateStore stateStore;

        public SfdPolicies(IStateStore stateStore)
        {
            this.stateStore = stateStore;
        }

        /// <summary>
        /// Set a platform policy.
        /// </summary>
        /// <typeparam name="T">Data type of policy to set. Ex string</typeparam>
        /// <param name="policyName">Policy to set.</param>
        /// <param name="value">Value/setting of policy to be enforced.</param>
        /// <returns>true if the operation succeeded; false otherwise.</returns>
        public bool SetPolicyValue<T>(SfdConstants.PolicyNames policyName, T value) => stateStore.SetPolicyValue(policyName, Guid.Empty, value);

        public bool SetPolicyValue<T>(SfdConstants.PolicyNames policyName, Guid appId, T value) => stateStore.SetPolicyValue(policyName, appId, value);

        public T GetPolicyValue<T>(SfdConstants.PolicyNames policyName) => stateStore.GetPolicyValue<T>(policyName, Guid.Empty);

        public T GetPolicyValue<T>(SfdConstants.PolicyNames policyName, Guid appId) => stateStore.GetPolicyValue<T>(policyName, appId);

        /// <summary>
        /// IsPolicySet and ClearPolicy reach Guid.Empty through their own app-id overload, while
        /// the short SetPolicyValue and GetPolicyValue forms pass Guid.Empty to the store directly.
        /// Both routes end at the same store call.
        /// </summary>
        public bool IsPolicySet(SfdConstants.PolicyNames policy) => IsPolicySet(policy, Guid.Empty);

        public bool IsPolicySet(SfdConstants.PolicyNames policyName, Guid appId) => stateStore.IsPolicySet(policyName, appId);

        public bool ClearPolicy(SfdConstants.PolicyNames policy) => ClearPolicy(policy, Guid.Empty);

        public bool ClearPolicy(SfdConstants.PolicyNames policyName, Guid appId) => stateStore.ClearPolicy(policyName, appId);
    }
}
