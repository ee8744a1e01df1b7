using System.Collections.Generic;
using EvviNo.IntelligentHub.Storage.Contract.Enums;
using EvviNo.IntelligentHub.Storage.Contract.Models;
using Xunit;

namespace Hub.Tests.Storage.Contract
{
    public class EntitlementTests
    {
        private static Entitlement Native(ApplicationInstallStatus status) =>
            new Entitlement { AppId = "a1", Name = "App", Type = Entitlement.NativeAppType, SubType = Entitlement.InternalAppSubType, Status = status };

        [Fact]
        public void Equals_ComparesCatalogFieldsOnly_AndAdditionalInfoByJsonText()
        {
            var stored = Native(ApplicationInstallStatus.Installed);
            stored.Id = 7;
            stored.MdmAdditionalInfo = new Dictionary<string, object> { ["a"] = 1, ["b"] = "x" };
            var fetched = Native(ApplicationInstallStatus.Downloading);
            fetched.DownloadProgress = 40;
            fetched.MdmAdditionalInfo = new Dictionary<string, object> { ["a"] = 1, ["b"] = "x" };

            Assert.True(stored.Equals(fetched));

            fetched.MdmAdditionalInfo = new Dictionary<string, object> { ["b"] = "x", ["a"] = 1 };
            Assert.False(stored.Equals(fetched));

            fetched.MdmAdditionalInfo = stored.MdmAdditionalInfo;
            fetched.Version = "2.0";
            Assert.False(stored.Equals(fetched));
        }

        [Fact]
        public void CompletedAndLaunchable_FollowTheInstallStatus()
        {
            Assert.True(Native(ApplicationInstallStatus.Deferred).Completed());
            Assert.True(Native(ApplicationInstallStatus.InstallFailed).Completed());
            Assert.False(Native(ApplicationInstallStatus.Installing).Completed());
            Assert.True(new MissingEntitlement { Status = ApplicationInstallStatus.PendingReboot }.Completed());

            Assert.True(Native(ApplicationInstallStatus.Installed).IsLaunchable);
            Assert.True(Native(ApplicationInstallStatus.UninstallFailed).IsLaunchable);
            Assert.False(Native(ApplicationInstallStatus.Uninstalled).IsLaunchable);
            var web = Native(ApplicationInstallStatus.Installed);
            web.Type = "native";
            Assert.False(web.IsLaunchable);
        }
    }
}
