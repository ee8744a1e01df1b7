using System.Collections.Generic;
using EvviNo.Hub.HubApi.Enrollment;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.IntelligentHub.GDPR;
using EvviNo.IntelligentHub.GDPR.Enums;
using EvviNo.IntelligentHub.GDPR.Events;
using EvviNo.IntelligentHub.GDPR.Services;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Models;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Settings;
using EvviNo.IntelligentHub.Modules.Infra.Logic.Navigation;
using Hub.Tests.InfraLogic;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Toolkit.Mvvm.Messaging;
using Xunit;

namespace Hub.Tests.Gdpr
{
    [Collection(nameof(InfraHost))]
    public class GdprNavigationTests
    {
        private readonly Dictionary<string, HubMessage> requests = new Dictionary<string, HubMessage>();
        private readonly Dictionary<string, EnrollmentResponse> responses = new Dictionary<string, EnrollmentResponse>();

        [Fact]
        public void EnrollmentStep_WithNothingToShow_IsBypassed()
        {
            using var host = Host();
            Request("r1", showPrivacy: false, showAnalytics: false, employerPolicy: "https://policy.example");
            var page = new Experience(typeof(GdprViewConfig), host.Get<IGdprNavigationService>());

            host.Get<IGdprNavigationService>().NavigateToNextPage(page, new NavigationParameters { { "REQUEST_ID", "r1" } });

            Assert.Equal(StepAction.Bypass, responses["r1"].Action);
            Assert.Equal(EnrollmentStep.ShowGdpr, responses["r1"].Step);
            Assert.Equal("https://policy.example", host.Get<IAppSettings>().EmployerPrivacyPolicyUrl);
            Assert.Null(page.NavigationParameters);
        }

        [Fact]
        public void EnrollmentStep_ShowsTheAskedPages_AndLeavingCompletesItWithTheUsersChoices()
        {
            using var host = Host();
            Request("r2", showPrivacy: true, showAnalytics: false, employerPolicy: string.Empty);
            var privacy = host.Get<IPrivacySettings>();
            privacy.PrivacyDetailsAccepted = true;
            privacy.DataAnalyticsPreference = DataAnalyticsStates.Enabled;
            var page = new Experience(typeof(GdprViewConfig), host.Get<IGdprNavigationService>());
            Experience.ExperienceManager = new ExperienceManager();
            Experience.ExperienceManager.RegisterExperience(page);
            try
            {
                host.Get<IGdprNavigationService>().NavigateToNextPage(page, new NavigationParameters { { "REQUEST_ID", "r2" } });

                var config = Assert.IsType<GdprViewConfig>(page.NavigationParameters);
                Assert.False(config.ShowCoverPage);
                Assert.True(config.ShowPrivacyDetailsPage);
                Assert.False(config.ShowDataAnalyticsPage);
                Assert.Empty(responses);

                host.Get<IMessenger>().Send(new NavigateOutOfGdprEvent());

                var response = responses["r2"];
                Assert.Equal(StepAction.Completed, response.Action);
                Assert.Equal(new[] { "True", "True" }, new[] { response.DataField[0].FieldValue, response.DataField[1].FieldValue });
                Assert.Equal(EnrollmentField.PrivacyPolicyAccepted, response.DataField[0].Field);
                Assert.Equal(EnrollmentField.IntelAnalyticsEnabled, response.DataField[1].Field);
            }
            finally
            {
                Experience.CurrentPage = null;
                Experience.ExperienceManager = null;
            }
        }

        [Fact]
        public void AgreeingOnTheDataAnalyticsPage_IsReportedAsAnalyticsEnabled()
        {
            using var host = Host();
            Request("r3", showPrivacy: false, showAnalytics: true, employerPolicy: string.Empty);
            var page = new Experience(typeof(GdprViewConfig), host.Get<IGdprNavigationService>());
            Experience.ExperienceManager = new ExperienceManager();
            Experience.ExperienceManager.RegisterExperience(page);
            try
            {
                host.Get<IGdprNavigationService>().NavigateToNextPage(page, new NavigationParameters { { "REQUEST_ID", "r3" } });

                // What the page's Agree does when there is no cover page.
                host.Get<IPrivacySettings>().DataAnalyticsPreference = DataAnalyticsStates.Optin;
                host.Get<IMessenger>().Send(new NavigateOutOfGdprEvent());

                var analytics = responses["r3"].DataField[1];
                Assert.Equal(EnrollmentField.IntelAnalyticsEnabled, analytics.Field);
                Assert.Equal("True", analytics.FieldValue);
            }
            finally
            {
                Experience.CurrentPage = null;
                Experience.ExperienceManager = null;
            }
        }

        [Fact]
        public void ConfigurationHash_FollowsTheEmployerPolicy()
        {
            using var host = Host();
            var config = host.Get<IPrivacyDetailsPageConfig>();

            var first = config.GetVersionHash();
            Assert.Matches("^[0-9A-F]{64}$", first);
            Assert.Equal(first, config.GetVersionHash());
            config.EmployerPrivacyPolicyUrl = "https://policy.example";
            Assert.NotEqual(first, config.GetVersionHash());
        }

        // The GDPR types as the Hub app registers them (its ExtensibilityAdaptersLogicModule), over
        // an agent queue that holds the given requests and keeps the answers.
        private InfraHost Host() => new InfraHost(configure: s =>
        {
            s.AddSingleton<IPrivacyDetailsPageConfig, PrivacyDetailsPageConfig>();
            s.AddSingleton<IPrivacySettings, PrivacySettings>();
            s.AddSingleton<IGdprNavigationService, GdprNavigationService>();
            s.AddSingleton(Fake<IHubMessageQueue>.With((m, a) =>
            {
                switch (m.Name)
                {
                    case "TryGetRequest":
                        a[1] = requests.GetValueOrDefault((string)a[0]);
                        return a[1] != null;
                    case "SendResponse":
                        responses[(string)a[0]] = ((HubResponse)a[1]).Content.ExtractValue<EnrollmentResponse>();
                        return true;
                    default:
                        return null;
                }
            }));
        });

        private void Request(string id, bool showPrivacy, bool showAnalytics, string employerPolicy)
        {
            var request = new EnrollmentRequest { Step = EnrollmentStep.ShowGdpr };
            request.DataField.Add(new EnrollmentDataField { Field = EnrollmentField.ShowPrivacyPolicyPage, FieldValue = showPrivacy.ToString() });
            request.DataField.Add(new EnrollmentDataField { Field = EnrollmentField.ShowIntelAnalyticsPage, FieldValue = showAnalytics.ToString() });
            request.DataField.Add(new EnrollmentDataField { Field = EnrollmentField.EmployerPrivacyPolicy, FieldValue = employerPolicy });
            var content = new HubData();
            content.Set(request);
            requests[id] = new HubMessage { Content = content };
        }
    }
}
