using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using System.Threading.Tasks;
using EvviNo.Hub.DeviceCommands.DI;
using EvviNo.Hub.DeviceCommands.Interfaces;
using EvviNo.Hub.DeviceCommands.Utils;
using EvviNo.Hub.Win32Agent.Common.FuncResult;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using VELVEREN.Win32.Agent.Entity.Notification;
using Xunit;

namespace Agent.Tests.DeviceCommands
{
    /// <summary>
    /// The toast command of the user process, as the user process registers it.
    /// </summary>
    public class NotificationCommandTests
    {
        private readonly ToastRecorder toasts = new ToastRecorder();

        [Fact]
        public async Task Toast_WithoutButtons_CompletesWhenItIsShown_AndFailsWhenTheUserTurnedToastsOff()
        {
            var shown = await ExecuteAsync("{\"Toast\":{\"Header\":\"IT\",\"Text\":\"Please save your work\"}}");
            toasts.Result = ResultErrorCode.UserSetting;
            var refused = await ExecuteAsync("{\"Toast\":{\"Header\":\"IT\",\"Text\":\"Please save your work\"}}");

            Assert.Equal((CommandState.Completed, "DCMD-1202"), (shown.State, shown.StatusCode.Code));
            Assert.Equal((CommandState.Failed, "DCMD-1203", "UserSetting"), (refused.State, refused.StatusCode.Code, refused.StatusCode.Details));
            Assert.Equal("Please save your work", toasts.Shown[0].Text);
        }

        [Fact]
        public async Task Toast_WithButtons_ReportsTheClickedButton_OrWhyItWentAway()
        {
            const string WithButtons = "{\"Toast\":{\"Header\":\"IT\",\"Text\":\"Restart?\",\"Buttons\":[{\"Content\":\"Later\",\"Argument\":\"snooze\"}]}}";

            toasts.Answer = (clicked, dismissed, failed) => clicked("snooze");
            var clickedResult = await ExecuteAsync(WithButtons);
            toasts.Answer = (clicked, dismissed, failed) => dismissed(ToastResult.TimedOut);
            var dismissedResult = await ExecuteAsync(WithButtons);
            toasts.Answer = (clicked, dismissed, failed) => failed();
            var failedResult = await ExecuteAsync(WithButtons);

            Assert.Equal((CommandState.Completed, "snooze"), (clickedResult.State, clickedResult.StatusCode.Details));
            Assert.Equal((CommandState.Completed, "TimedOut"), (dismissedResult.State, dismissedResult.StatusCode.Details));
            Assert.Equal((CommandState.Failed, "DCMD-1203"), (failedResult.State, failedResult.StatusCode.Code));
        }

        [Fact]
        public async Task Toast_WithoutTextOrWithMoreThanThreeButtons_IsNotShown()
        {
            const string Button = "{\"Content\":\"OK\",\"Argument\":\"ok\"}";

            await Assert.ThrowsAsync<ValidationFailedException>(() => ExecuteAsync("{\"Toast\":{\"Header\":\"IT\"}}"));
            await Assert.ThrowsAsync<ValidationFailedException>(() =>
                ExecuteAsync("{\"Toast\":{\"Header\":\"IT\",\"Text\":\"Hi\",\"Buttons\":[" + string.Join(",", Button, Button, Button, Button) + "]}}"));

            Assert.Empty(toasts.Shown);
        }

        private Task<CommandResult> ExecuteAsync(string data)
        {
            var services = new ServiceCollection().AddLogging();
            services.AddSingleton<ICreateToastHandler>(toasts);
            services.AddUserProcessDeviceCommandRegistrations();
            var handler = services.BuildServiceProvider().GetRequiredService<ICommandRegistry>().Resolve("urn:device:notification.toast");

            return handler.Execute(new CommandContext
            {
                CommandId = Guid.NewGuid(),
                CommandIdentifierString = "urn:device:notification.toast",
                Data = JObject.Parse(data),
                TimeoutInMs = 10000,
            }).LastAsync().ToTask();
        }

        /// <summary>
        /// Shows toasts by recording them; the user's answer to a toast with buttons is played by <see cref="Answer"/>.
        /// </summary>
        private sealed class ToastRecorder : ICreateToastHandler
        {
            public List<Toast> Shown { get; } = new List<Toast>();

            public ResultErrorCode Result { get; set; } = ResultErrorCode.Success;

            public Action<Func<string, Task>, Func<ToastResult, Task>, Func<Task>> Answer { get; set; }

            public bool IsGeneralActivation { get; set; }

            public ResultErrorCode CreateActionCenterNotification(Toast toast)
            {
                Shown.Add(toast);
                return Result;
            }

            public void CreateActionCenterNotification(Toast toast, Func<string, Task> onButtonClicked, Func<ToastResult, Task> onDismissed, Func<Task> onFailed)
            {
                Shown.Add(toast);
                Answer(onButtonClicked, onDismissed, onFailed);
            }

            public void CreateLogCollectionNotification(Toast toast, string logFileSelected = "") => throw new NotSupportedException();
        }
    }
}
