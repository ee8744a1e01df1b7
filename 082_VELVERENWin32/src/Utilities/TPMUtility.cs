/*
 * Reads and changes the state of the machine's TPM through the Win32_Tpm class in the
 * root/CIMv2/Security/MicrosoftTpm WMI namespace. Each public check first asks IsTPMPresent, then
 * fetches an instance through TPMInstance and calls a WMI method on it. These WMI methods return a
 * uint status where 0 means success, and they hand their results back by writing into the object
 * array passed in. ActivateTPM, InitializeTPM and EnableTpm build on the read-only checks in a
 * fixed order: presence first, then current state, then the change. IsTPMActivated, EnableTpm and
 * IsTpmEnabled catch and log every exception, while the other methods let some or all WMI
 * exceptions reach the caller.
 */
using System;
using System.Diagnostics;
using System.Management;
using Microsoft.Extensions.Logging;
using EvviNo.Hub.Logging;

namespace VELVEREN.Win32.Utilities
{
    public class TPMUtility
    {
        /// <summary>
        /// Runs a new WMI query on every access and returns the first Win32_Tpm instance;
        /// InitializeTPM and IsTPMInitialized keep the result in a local and reuse it for several
        /// calls.
        /// </summary>
        private static ManagementObject TPMInstance
        {
            get
            {
                using (ManagementClass managementClass = new ManagementClass("/root/CIMv2/Security/MicrosoftTpm:Win32_Tpm"))
                using (ManagementObjectCollection instances = managementClass.GetInstances())
                using (ManagementObjectCollection.ManagementObjectEnumerator enumerator = instances.GetEnumerator())
                {
                    enumerator.MoveNext();
                    return (ManagementObject)enumerator.Current;
                }
            }
        }

        public static bool IsTPMPresent()
        {
            bool isPresent = false;
            // True when the WMI class has at least one instance; any exception from the query
            // propagates to the caller.
            using (ManagementClass managementClass = new ManagementClass("/root/CIMv2/Security/MicrosoftTpm:Win32_Tpm"))
            using (ManagementObjectCollection instances = managementClass.GetInstances())
            if (instances.Count > 0)
            {
                isPresent = true;
            }

            return isPresent;
        }

        public static bool IsTPMActivated()
        {
            bool isActivated = false;
            try
            {
                if (IsTPMPresent())
                {
                    uint isActivatedSuccessCode = 0;
                    // The single slot is both input and output: InvokeMethod writes the activation
                    // flag back into inParams[0], which is read only when the status is 0.
                    var inParams = new object[] { false };
                    // Status 0 means success; any other value is logged and the result stays
                    // false.
                    isActivatedSuccessCode = (uint)TPMInstance.InvokeMethod("IsActivated", inParams);
                    if (isActivatedSuccessCode != 0)
                    {
                        Log.Logger.LogError("InvokeMethod for IsActivated failed with error code = {status}", isActivatedSuccessCode);
                    }
                    else
                    {
                        isActivated = (bool)inParams[0];
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception is logged and the method returns false instead of throwing.
                Log.Logger.LogError(e, "Some exception occured in IsTPMActivated.");
            }

            return isActivated;
        }

        /// <summary>
        /// Activates the TPM only when it is present and not yet active. It first tries the WMI
        /// Provision method, and if WMI throws a ManagementException it falls back to starting
        /// manage-bde with the -tpm -t arguments. A nonzero Provision status is only logged, with
        /// no fallback.
        /// </summary>
        public static void ActivateTPM()
        {
            if (IsTPMPresent())
            {
                // Because IsTPMActivated also returns false on errors, a failed check leads to a
                // provisioning attempt.
                if (IsTPMActivated())
                {
                    Log.Logger.LogDebug("The TPM is already activated.");
                    return;
                }

                try
                {
                    // The three arguments are passed to the WMI method by position; the returned
                    // object is the uint status.
                    var provisionSuccessCode = TPMInstance.InvokeMethod("Provision", new object[] { false, true, null });
                    if ((uint)provisionSuccessCode != 0)
                    {
                        Log.Logger.LogError("Provision of TPM failed. Error code = {status} ", provisionSuccessCode);
                    }
                }
                catch (ManagementException)
                {
                    // Turns off WOW64 file system redirection so the System32 path below reaches
                    // the native directory when running as a 32-bit process; the returned flag
                    // records whether redirection must be restored.
                    bool IsWow64Redired = Wow64Interop.EnableWow64FSRedirection(false);
                    if (IsWow64Redired)
                    {
                        Log.Logger.LogDebug("EnableWow64FSRedirection succeeded.");
                    }
                    else
                    {
                        Log.Logger.LogDebug("EnableWow64FSRedirection failed.");
                    }

                    try
                    {
                        Process process = new Process();
                        process.StartInfo.FileName = @"C:\Windows\System32\manage-bde.exe";
                        process.StartInfo.Arguments = "-tpm -t";
                        // Start does not wait for the process, so the following log line means
                        // only that it launched, not that activation completed.
                        process.Start();
                        Log.Logger.LogDebug("TPM activation command executed successfully");
                    }
                    finally
                    {
                        // Redirection is turned back on only if it was turned off, and the finally
                        // block restores it even when Start throws.
                        if (IsWow64Redired)
                        {
                            Wow64Interop.EnableWow64FSRedirection(true);
                        }
                    }
                }
            }
            else
            {
                Log.Logger.LogError("TPM is not present on the device.");
            }
        }

        /// <summary>
        /// Takes ownership of an unowned TPM. It checks that ownership is allowed, creates the
        /// endorsement key pair when missing, derives the owner authorization value from an empty
        /// string and passes it to TakeOwnership. No exceptions are caught here, so WMI failures
        /// reach the caller.
        /// </summary>
        public static void InitializeTPM()
        {
            if (IsTPMPresent() == false)
            {
                Log.Logger.LogDebug("TPM is not present on the device.");
            }
            else if (IsTPMInitialized() == false)
            {
                ManagementObject TPM = TPMInstance;

                var isOwnershipAllowed = new object[] { false };
                // The allowed flag is written back into isOwnershipAllowed[0].
                TPM.InvokeMethod("IsOwnershipAllowed", isOwnershipAllowed);

                if ((bool)isOwnershipAllowed[0] == true)
                {
                    var isEKpresent = new object[] { false };
                    TPM.InvokeMethod("IsEndorsementKeyPairPresent", isEKpresent);
                    // An endorsement key pair is created only when the TPM reports none.
                    if ((bool)isEKpresent[0] == false)
                    {
                        TPM.InvokeMethod("CreateEndorsementKeyPair", null);
                    }

                    ////don't replace blank with your own string or strong password, if user forgets the string and the key will be lost.
                    ////do not store the string anywhere.
                    var newOwner = new object[2];
                    newOwner[0] = string.Empty;
                    // ConvertToOwnerAuth reads newOwner[0] and writes the derived authorization
                    // string into newOwner[1].
                    TPM.InvokeMethod("ConvertToOwnerAuth", newOwner);
                    string ownerAuth = (string)newOwner[1];

                    var takeOwn = new object[] { ownerAuth };
                    var takeOwnership = TPM.InvokeMethod("TakeOwnership", takeOwn);
                    // Only a status of 0 counts as success; both outcomes are logged at debug
                    // level.
                    if ((uint)takeOwnership != 0)
                    {
                        Log.Logger.LogDebug("TakeOwnership failed with the error code = {status}.", (uint)takeOwnership);
                    }
                    else
                    {
                        Log.Logger.LogDebug("The ownership of the TPM is successfully set.");
                    }
                }
                else
                {
                    Log.Logger.LogDebug("The ownership for the TPM cannot be taken.");
                }
            }
            else
            {
                Log.Logger.LogDebug("The owner is already set for the TPM.");
            }
        }

        /// <summary>
        /// Returns the TPM's owned flag, or false when no TPM is present; InitializeTPM uses it to
        /// skip devices that already have an owner.
        /// </summary>
        public static bool IsTPMInitialized()
        {
            bool isOwned = false;
            if (IsTPMPresent())
            {
                ManagementObject TPM = TPMInstance;
                var owned = new object[] { false };
                TPM.InvokeMethod("IsOwned", owned);
                isOwned = (bool)owned[0];
            }

            return isOwned;
        }

        public static void EnableTpm()
        {
            // try/catch to prevent race condition between IsTpmPresent and TPMInstance query resulting in ambiguous status query
            // another reason to catch all exceptions; can't imagine a situation where we'd want EnableTpm to prevent node from getting to a good end state
            try
            {
                if (IsTPMPresent())
                {
                    // This instance is used for Enable, while IsTpmEnabled runs its own query.
                    ManagementObject TPM = TPMInstance;

                    if (IsTpmEnabled())
                    {
                        Log.Logger.LogDebug("The TPM is already enabled.");
                    }
                    else
                    {
                        uint TPMEnableReturnCode = 0;

                        Log.Logger.LogDebug("The TPM is currently disabled. Enabling the TPM now.");
                        // Enable takes no input, so null is passed; the uint result is the status.
                        TPMEnableReturnCode = (uint)TPM.InvokeMethod("Enable", null);

                        if (TPMEnableReturnCode != 0)
                        {
                            Log.Logger.LogError("Could not enable the TPM, error code = {status}", TPMEnableReturnCode);
                        }
                        else
                        {
                            Log.Logger.LogDebug("The TPM is enabled now.");
                        }
                    }
                }
                else
                {
                    Log.Logger.LogInformation("TPM is not present on the device.");
                }
            }
            catch (Exception e)
            {
                Log.Logger.LogError(e, "Exception");
            }
        }

        /// <summary>
        /// Queries the enabled flag on a fresh instance and returns false on a nonzero status or
        /// any exception, which makes EnableTpm try to enable the TPM in those cases.
        /// </summary>
        private static bool IsTpmEnabled()
        {
            bool isEnabled = false;

            try
            {
                ManagementObject TPM = TPMInstance;

                uint isEnabledSuccessCode = 0;

                //Determine state of TPM
                var inParams = new object[] { false };
                isEnabledSuccessCode = (uint)TPM.InvokeMethod("IsEnabled", inParams);

                if (isEnabledSuccessCode != 0)
                {
                    Log.Logger.LogError("InvokeMethod for IsEnabled failed with error code = {status} ", isEnabledSuccessCode);
                }
                else
                {
                    isEnabled = (bool)inParams[0];
                }
            }
            catch (Exception e)
            {
                Log.Logger.LogError(e, "Exception");
            }

            return isEnabled;
        }
    }
}
