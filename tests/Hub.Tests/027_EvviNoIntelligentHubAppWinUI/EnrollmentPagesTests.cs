using System;
using System.Linq;
using EvviNo.Hub.HubApi.Enrollment;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Enrollment;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using LanvaRen.UEM.Microsoft.DependencyInjection.Extensions;
using Hub.Tests.AppLogic;
using Xunit;

namespace Hub.Tests.App
{
    /// <summary>
    /// The enrollment pages the app's type registration names (AgentErrorPage, AdvancedSettingsPage,
    /// AuthenticationPage), through the view models they resolve from the app logic's container.
    /// </summary>
    public class EnrollmentPagesTests
    {
        private static Fake<IHubMessageQueue> QueueWith(EnrollmentStep step)
        {
            return Fake<IHubMessageQueue>.Create()
                .On(nameof(IHubMessageQueue.TryGetRequest), a =>
                {
                    a[1] = new HubMessage { Content = new EnrollmentRequest { Step = step }.ToHubData() };
                    return true;
                })
                .On(nameof(IHubMessageQueue.SendResponse), _ => true);
        }

        private static EnrollmentResponse[] Answers(Fake<IHubMessageQueue> queue)
        {
            return queue.CallsTo(nameof(IHubMessageQueue.SendResponse))
                .Select(c => ((HubResponse)c[1]).Content.ExtractValue<EnrollmentResponse>(null)).ToArray();
        }

        [Fact]
        public void AgentError_OkAsksTheAgentToCancel_AndKeepsTheErrorShown()
        {
            var queue = QueueWith(EnrollmentStep.AgentErrorStep);
            var page = new AppLogicHost(queue).Get<AgentErrorPageViewModel>();
            page.SendMessageToView("request-1");
            page.ErrorText = "The agent stopped";

            page.OkClicked.Execute(null);

            var answer = Answers(queue).Single();
            Assert.Equal(EnrollmentStep.AgentErrorStep, answer.Step);
            Assert.Equal(StepAction.Cancel, answer.Action);
            Assert.True(page.ErrorTextVisible);
            Assert.Equal("The agent stopped", page.ErrorText);
        }

        [Fact]
        public void AdvancedSettings_InImageMode_RejectsABadPort_ThenSendsAndStoresTheManualProxy()
        {
            var queue = QueueWith(EnrollmentStep.AdvanceSettingsCompleted);
            var settings = Fake<IAppSettings>.Create();
            var resources = Fake<IResourceLoader>.Create().On(nameof(IResourceLoader.GetLocalizedString), a => "text:" + a[0]);
            var page = new AppLogicHost(queue, settings, resources).Get<AdvanceSettingsContentDialogViewModel>();
            page.SendMessageToView("request-1");
            page.IsImageMode = true;
            page.IsAutoDetectProxy = false;
            page.ServerAddress = "proxy.corp.test";
            page.ServerPort = "80a";

            page.SaveCommand.Execute(null);
            Assert.True(page.ErrorTextVisible);
            Assert.Equal("text:InvalidPortUri", page.ErrorText);
            Assert.Empty(Answers(queue));

            page.ServerPort = "8080";
            page.SaveCommand.Execute(null);

            var answer = Answers(queue).Single();
            Assert.Equal((EnrollmentStep.AdvanceSettingsCompleted, StepAction.Next), (answer.Step, answer.Action));
            Assert.Equal(
                new[] { (EnrollmentField.AdvanceSettingsCompleted, "true"), (EnrollmentField.ProxyField, "manual"), (EnrollmentField.ProxyType, "HTTP"), (EnrollmentField.ProxyServerAddress, "proxy.corp.test"), (EnrollmentField.ProxyServerPort, "8080") },
                answer.DataField.Select(f => (f.Field, f.FieldValue)));
            var stored = (AdvanceSettings)settings.CallsTo("set_AdvanceSettings").Last()[0];
            Assert.Equal(("manual", "8080", true), (stored.ProxySettingField, stored.ProxyServerPort, stored.IsImageMode));
        }

        [Theory]
        [InlineData("CheckoutPageViewModel", typeof(CheckoutPageViewModel))]
        [InlineData("ManualCheckoutPageViewModel", typeof(ManualCheckoutPageViewModel))]
        [InlineData("HmacAuthPageViewModel", typeof(HmacAuthPageViewModel))]
        public void Authentication_TheViewModelNameItIsOpenedWith_PicksItsViewModel(string viewModelName, Type expected)
        {
            var provider = new AppLogicHost().Get<IServiceProvider>();

            Assert.IsType(expected, provider.GetService<IAuthContentDialogViewModel>(viewModelName));
        }
    }
}
