using System.Linq;
using EvviNo.Hub.HubApi.Enrollment;
using EvviNo.Hub.Sdk.ClientPlatform.Api;
using EvviNo.IntelligentHub.App.Logic.ViewModels.Enrollment;
using EvviNo.IntelligentHub.Modules.Infra.Contract.HubClientPlatformCommunication;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using Xunit;

namespace Hub.Tests.AppLogic
{
    public class EnrollmentScreenTests
    {
        /// <summary>
        /// The agent's enrollment step as the page reads it from the message queue, and the
        /// answers the page puts back on it.
        /// </summary>
        private static Fake<IHubMessageQueue> QueueWith(EnrollmentRequest request)
        {
            return Fake<IHubMessageQueue>.Create()
                .On(nameof(IHubMessageQueue.TryGetRequest), a =>
                {
                    a[1] = new HubMessage { Content = request.ToHubData() };
                    return true;
                })
                .On(nameof(IHubMessageQueue.SendResponse), _ => true);
        }

        private static EnrollmentResponse Answer(Fake<IHubMessageQueue> queue)
        {
            var sent = (HubResponse)queue.CallsTo(nameof(IHubMessageQueue.SendResponse)).Single()[1];
            return sent.Content.ExtractValue<EnrollmentResponse>(null);
        }

        [Fact]
        public void NativeLogin_RejectsAMalformedEmail_AndSendsTheFilledFieldsOnSignIn()
        {
            var queue = QueueWith(new EnrollmentRequest { Step = EnrollmentStep.EvviNoUemLogin });
            var resources = Fake<IResourceLoader>.Create().On(nameof(IResourceLoader.GetLocalizedString), a => "text:" + a[0]);
            var page = new AppLogicHost(queue, resources).Get<NativeLoginPageViewModel>();
            page.SendMessageToView("request-1");

            page.EmailAddress = "not-an-address";
            page.SignInClicked.Execute(null);
            Assert.True(page.ErrorTextVisible);
            Assert.Equal("text:InvalidEmail", page.ErrorText);
            Assert.Empty(queue.CallsTo(nameof(IHubMessageQueue.SendResponse)));

            page.UserName = "jdoe";
            page.Password = "secret";
            page.EmailAddress = "jdoe@corp.test";
            page.SignInClicked.Execute(null);

            var answer = Answer(queue);
            Assert.Equal(EnrollmentStep.EvviNoUemLogin, answer.Step);
            Assert.Equal(StepAction.Next, answer.Action);
            Assert.Equal(new[] { EnrollmentField.EnrollmentUsername, EnrollmentField.EnrollmentPassword, EnrollmentField.EnrollmentEmailAddress },
                answer.DataField.Select(f => f.Field));
            Assert.Equal("jdoe@corp.test", answer.DataField.Last().FieldValue);
        }
    }
}
