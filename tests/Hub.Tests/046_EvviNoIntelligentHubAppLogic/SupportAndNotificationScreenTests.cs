using System.Collections.Generic;
using System.Threading.Tasks;
using EvviNo.IntelligentHub.App.Logic.Apis;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.Logic.Models.Support;
using EvviNo.IntelligentHub.App.Logic.Services;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Native;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract;
using EvviNo.IntelligentHub.Modules.Infra.Contract.DataContract.EnrollmentEula;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Support;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Models;
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Services;
using Microsoft.Toolkit.Mvvm.Messaging;
using Xunit;

namespace Hub.Tests.AppLogic
{
    public class SupportAndNotificationScreenTests
    {
        [Fact]
        public void PreferenceTab_StoresTheChosenThemeByName_AndAnnouncesIt()
        {
            var stored = new Dictionary<string, object> { ["currentTheme"] = "Dark" };
            var settings = Fake<ILocalSettingsService>.Create()
                .On(nameof(ILocalSettingsService.GetValue), a => stored.TryGetValue((string)a[0], out var v) ? v?.ToString() : null)
                .On(nameof(ILocalSettingsService.SetValue), a => stored[(string)a[0]] = a[1]);
            var messenger = new WeakReferenceMessenger();
            var announced = 0;
            messenger.Register<SupportAndNotificationScreenTests, ChangeThemeEvent>(this, (_, _) => announced++);

            var viewModel = new PreferenceTabViewModel(Log.For<PreferenceTabViewModel>(), Fake<IUIDispatcher>.Create().Object, messenger, settings.Object);
            Assert.True(viewModel.IsInDarkMode);
            Assert.False(viewModel.IsInLightMode);

            viewModel.IsInLightMode = true;
            viewModel.ThemeSelectedCommand.Execute(null);

            Assert.Equal(HubSupportedThemes.Light.ToString(), stored["currentTheme"]);
            Assert.Equal(1, announced);
        }

        [Fact]
        public async Task NotificationDirectAction_RunsOnlyAfterConfirmation_AndMarksTheCardRead()
        {
            var dialogAnswer = ContentMessageDialogResult.Secondary;
            var dialogs = Fake<IContentMessageDialogService>.Create().On(nameof(IContentMessageDialogService.ShowAsync), _ => dialogAnswer);
            var notifications = Fake<INotificationService>.Create()
                .On(nameof(INotificationService.HandleNotificationUserActionAsync), _ => true)
                .On(nameof(INotificationService.MarkNotificationAsReadAsync), _ => true);
            var handler = new AppLogicHost(dialogs, notifications).Get<INotificationActionHandler>();
            var action = new ButtonActions { Id = "approve", HttpType = "POST", Url = new Url { Href = "https://tenant.test/action" } };

            Assert.Equal(UserActionResult.Cancelled, await handler.HandleDirectUserActionAsync("n1", action));
            Assert.Empty(notifications.CallsTo(nameof(INotificationService.HandleNotificationUserActionAsync)));

            dialogAnswer = ContentMessageDialogResult.Primary;
            Assert.Equal(UserActionResult.Failed, await handler.HandleDirectUserActionAsync("n1", new ButtonActions()));
            Assert.Equal(UserActionResult.Success, await handler.HandleDirectUserActionAsync("n1", action));
            var read = Assert.Single(notifications.CallsTo(nameof(INotificationService.MarkNotificationAsReadAsync)));
            Assert.Equal(new object[] { "n1", true, "approve" }, read);
        }

        [Fact]
        public async Task DeviceTermsOfUse_PendingOnesAreAcceptedOrDeclinedOnlyAfterTheUserConfirms()
        {
            var pending = new EnrollmentEulaContent { EulaUUID = "eula-1", Status = "PENDING", RevisionNumber = 2 };
            var eulas = Fake<IEnrollmentEulaApi>.Create()
                .On(nameof(IEnrollmentEulaApi.GetEnrollmentEulasListAsync), _ => new EnrollmentEulasResponse { Eulas = new List<EnrollmentEulaContent> { pending } })
                .On(nameof(IEnrollmentEulaApi.GetEnrollmentEulaContentAsync), _ => pending)
                .On(nameof(IEnrollmentEulaApi.AcceptEnrollmentEulaAsync), _ => true)
                .On(nameof(IEnrollmentEulaApi.DeclineEnrollmentEulaAsync), _ => true);
            var choice = ContentMessageDialogResult.Primary;
            var confirmation = ContentMessageDialogResult.Primary;
            var flow = new AppLogicHost(eulas,
                Fake<IDeviceEulasDialogService>.Create().On(nameof(IDeviceEulasDialogService.ShowAsync), _ => pending),
                Fake<IPendingDeviceEulaDialogService>.Create().On(nameof(IPendingDeviceEulaDialogService.ShowAsync), _ => choice),
                Fake<IContentMessageDialogService>.Create().On(nameof(IContentMessageDialogService.ShowAsync), _ => confirmation)).Get<IDeviceEulaOrchestrationService>();
            var device = new MyDeviceTile { DeviceUdid = "udid-1", DeviceName = "Laptop" };

            var status = await flow.ExecuteViewEulaFlowAsync(device);
            Assert.Equal(new object[] { "udid-1", "eula-1" }, Assert.Single(eulas.CallsTo(nameof(IEnrollmentEulaApi.AcceptEnrollmentEulaAsync))));
            Assert.Equal("PendingTermsOfUse", status.StatusText);

            choice = ContentMessageDialogResult.Secondary;
            Assert.Null(await flow.ExecuteViewEulaFlowAsync(device));
            Assert.Empty(eulas.CallsTo(nameof(IEnrollmentEulaApi.DeclineEnrollmentEulaAsync)));

            confirmation = ContentMessageDialogResult.Secondary;
            await flow.ExecuteViewEulaFlowAsync(device);
            Assert.Equal(new object[] { "udid-1", "eula-1" }, Assert.Single(eulas.CallsTo(nameof(IEnrollmentEulaApi.DeclineEnrollmentEulaAsync))));
        }

        [Fact]
        public void AddDevice_AQRCodeRequestThatReturnsNothing_ShowsNoImage()
        {
            QRCodeData answer = new QRCodeData { QRCodeImageUri = "data:image/png;base64,AAAA" };
            var api = Fake<IDeviceSupportApi>.Create().On(nameof(IDeviceSupportApi.PostQRCodeRegisterDeviceAsync), _ => answer);
            var resources = Fake<IResourceLoader>.Create().On(nameof(IResourceLoader.GetString), _ => "{0}");
            var dialog = new AppLogicHost(api, resources).Get<AddNewDeviceContentDialogViewModel>();

            dialog.QRCodeRegisterDeviceCommand.Execute(null);
            Assert.True(dialog.IsQRCodeImageVisible);
            Assert.Equal("AAAA", dialog.QRCodeBase64ImageString);

            answer = null;
            dialog.QRCodeRegisterDeviceCommand.Execute(null);
            Assert.False(dialog.IsQRCodeImageVisible);
        }

        [Fact]
        public async Task SupportPage_AcceptingTheLastPendingEula_ClearsTheDevicesBadge()
        {
            var pendingList = new PendingEnrollmentEulaRootResponse { Eulas = new List<PendingEnrollmentEula> { new() { EulaUUID = "eula-1", Devices = new List<PendingEnrollmentEulaDevice> { new() { DeviceUdid = "udid-1" } } } } };
            var eulas = Fake<IEnrollmentEulaApi>.Create()
                .On(nameof(IEnrollmentEulaApi.GetPendingEnrollmentEulaAsync), _ => pendingList)
                .On(nameof(IEnrollmentEulaApi.GetEnrollmentEulaContentAsync), _ => new EnrollmentEulaContent { EulaUUID = "eula-1" })
                .On(nameof(IEnrollmentEulaApi.AcceptEnrollmentEulaAsync), _ => true);
            var devices = Fake<IDeviceSupportApi>.Create().On(nameof(IDeviceSupportApi.GetMyDevicesAsync),
                _ => new List<MyDevice> { new() { DeviceUdid = "udid-1", DeviceName = "Laptop", EnrollmentStatus = "Enrolled" } });
            var settings = Fake<IAppSettings>.Create()
                .On(nameof(IAppSettings.TenantCustomizationResponse), _ => new FeatureCustomizationResponse())
                .On(nameof(IAppSettings.MdmUdid), _ => "udid-1");
            var resources = Fake<IResourceLoader>.Create().On(nameof(IResourceLoader.GetString), _ => "{0}");
            var page = new AppLogicHost(eulas, devices, settings, resources).Get<SupportPageViewModel>();

            await page.LoadSupportPageDataAsync();
            Assert.True(Assert.Single(page.MyDevices).HasPendingEula);
            Assert.True(page.EulaOverlayViewModel.IsVisible);

            pendingList = new PendingEnrollmentEulaRootResponse { Eulas = new List<PendingEnrollmentEula>() };
            page.EulaOverlayViewModel.AcceptCommand.Execute(null);

            Assert.False(page.MyDevices[0].HasPendingEula);
            Assert.False(page.IsDeviceNeedActionSectionVisible);
            Assert.Empty(page.DevicesNeedAction);
        }
    }
}
