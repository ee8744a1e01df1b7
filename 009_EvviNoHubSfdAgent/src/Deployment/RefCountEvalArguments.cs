/*
 * Packs six install options into one uint bit mask and reads them back. Allow-user-install,
 * required-app and hide-notifications use bits 0 to 2, while install action, dependency counting
 * and has-dependencies use bits 8, 16 and 24. GetArgument only sets bits, so options that are not
 * given stay zero, and each reader tests exactly one bit.
 */
using EvviNo.Hub.SfdAgent.Common;

namespace EvviNo.Hub.SfdAgent.Deployment
{
    public static class RefCountEvalArguments
    {
        /// <summary>
        /// These constants are bit positions, not masks; each becomes a mask through 1u &lt;&lt;
        /// index, and every position fits inside a uint.
        /// </summary>
        private const int AllowUserInstallIndex = 0;
        private const int IsRequiredAppIndex = 1;
        private const int HideNotificationsIndex = 2;        
        private const int IsInstallActionIndex = 8;
        private const int AllowDependencyCountingIndex = 16;
        private const int HasDependenciesIndex = 24;

        /// <summary>
        /// With hideNotifications false this sets bits 0, 8 and 16, giving 0x10101 (65793); true
        /// adds bit 2, giving 0x10105.
        /// </summary>
        public static uint GetDependencyRollbackArgument(bool hideNotifications) => GetArgument(true, true, false, true, false, hideNotifications);
        
        public static uint GetArgument(bool isInstallAction, bool allowUserInstall, bool hasDependencies, bool isDependencyCountingAllowed, bool isRequiredApp, bool hideNotifications)
        {
            uint refArg = 0;
            
            if (isInstallAction)
                refArg |= (1u << IsInstallActionIndex);
            if (allowUserInstall)
                refArg |= (1u << AllowUserInstallIndex);
            if (hasDependencies)
                refArg |= (1u << HasDependenciesIndex);
            if (isDependencyCountingAllowed)
                refArg |= (1u << AllowDependencyCountingIndex);
            if (isRequiredApp)
                refArg |= (1u << IsRequiredAppIndex);
            if (hideNotifications)
                refArg |= (1u << HideNotificationsIndex);

            return refArg;
        }

        public static bool IsInstallAction(uint arg) => (arg & (1u << IsInstallActionIndex)) != 0;
        public static bool AllowUserInstall(uint arg) => (arg & (1u << AllowUserInstallIndex)) != 0;
        public static bool HasDependencies(uint arg) => (arg & (1u << HasDependenciesIndex)) != 0;
        public static bool AllowDependencyCounting(uint arg) => (arg & (1u << AllowDependencyCountingIndex)) != 0;
        public static bool IsRequiredApp(uint arg) => (arg & (1u << IsRequiredAppIndex)) != 0;
        public static bool HideNotifications(uint arg) => (arg & (1u << HideNotificationsIndex)) != 0;
    }
}
