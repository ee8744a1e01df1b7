using System.Linq;
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Notifications.Contract.Models;
using Newtonsoft.Json;
using Xunit;

namespace Hub.Tests.Notifications.Contract
{
    public class NotificationContractTests
    {
        [Fact]
        public void WireFormat_ReadsNotificationsByType_AndLeavesOutAnEmptyAnalyticsAction()
        {
            const string response = @"{ ""notificationsByType"": { ""PRIORITY"": [ { ""id"": ""n1"", ""ntf_correlation_id"": ""c1"",
                ""notification_card"": { ""importance"": ""Blocking"", ""header"": { ""title"": ""Update"", ""subtitle"": [ ""now"" ] },
                  ""actions"": [ { ""id"": ""a1"", ""action_key"": ""USER_INPUT"", ""primary"": true, ""url"": { ""href"": ""https://x/act"" },
                                  ""user_input"": [ { ""id"": ""u1"", ""min_length"": 2 } ] } ] } } ] } }";

            var byType = JsonConvert.DeserializeObject<NotificationType>(response).NotificationsByType;

            Assert.Null(byType.Informational);
            var card = Assert.Single(byType.Priority).NotificationCard;
            Assert.Equal(Priority.Blocking, card.Priority);
            Assert.Equal("now", card.Header.Subtitle.Single());
            var action = Assert.Single(card.Actions);
            Assert.Equal(UserActionKey.USER_INPUT, action.ActionKey);
            Assert.True(action.IsPrimaryKey);
            Assert.Equal("https://x/act", action.Url.Href);
            Assert.Equal(2, action.UserInput.Single().Minlength);

            var viewed = JsonConvert.SerializeObject(new NotificationEngagementAnalyticsPayload { ActionType = NotificationEngagementAnalyticsPayload.ActionTypeViewed, NotificationCorrelationId = "c1" });
            Assert.Contains(@"""action_type"":""viewed""", viewed);
            Assert.DoesNotContain(@"""action""", viewed);
        }

        [Fact]
        public void RemoveNotificationById_RemovesTheFirstMatchOnly_AndSkipsMissingCollections()
        {
            var collections = new NotificationCollections { InformationalNotifications = null };
            collections.ActionableNotifications.Add(new Notification { NotificationId = "n1" });
            collections.PriorityNotifications.Add(new Notification { NotificationId = "n1" });

            Assert.True(collections.RemoveNotificationById("n1"));
            Assert.Empty(collections.ActionableNotifications);
            Assert.Single(collections.PriorityNotifications);
            Assert.False(collections.RemoveNotificationById("n2"));
        }
    }
}
