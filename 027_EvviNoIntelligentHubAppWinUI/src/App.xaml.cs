using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Messaging;
using Microsoft.UI.Xaml;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Serilog.Extensions.Logging;
using Windows.Storage;
using Windows.System;
using EvviNo.Hub.Sdk.Navigation;
using EvviNo.IntelligentHub.App.Logic.Constants;
using EvviNo.IntelligentHub.App.Logic.DI;
using EvviNo.IntelligentHub.App.Logic.Events;
using EvviNo.IntelligentHub.App.Logic.Helpers;
using EvviNo.IntelligentHub.App.Logic.Interfaces;
using EvviNo.IntelligentHub.App.Logic.Services;
using EvviNo.IntelligentHub.App.Logic.ViewModels;
using EvviNo.IntelligentHub.App.WinUI.Resolver;
using EvviNo.IntelligentHub.App.WinUI.Services;
using EvviNo.IntelligentHub.App.WinUI.TypeRegistration;
using EvviNo.IntelligentHub.App.WinUI.ViewModels;
using EvviNo.IntelligentHub.App.WinUI.Views;
using EvviNo.IntelligentHub.Modules.HubClientCommunicationPlatform.Logic.DI;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Resources;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using EvviNo.IntelligentHub.Modules.Infra.Logic.DI;
using EvviNo.IntelligentHub.Modules.Infra.Logic.Navigation;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace EvviNo.IntelligentHub.App.WinUI
{
    /// <summary>
    /// The app's start: builds the container from the type registrations, opens the shell window
    /// on the splash experience and tells the application controller the app was launched. It
    /// also holds the keyboard block that KeyInterceptionService switches.
    /// </summary>
    public partial class App : Application
    {
        private static Microsoft.UI.Dispatching.DispatcherQueue uiDispatcherQueue;

        private readonly LoggingLevelSwitch loggingLevelSwitch = new LoggingLevelSwitch(LogEventLevel.Debug);

        private ILogger<App> logger;

        private Window mainWindow;

        public App()
        {
            InitializeComponent();
            UnhandledException += App_UnhandledException;
        }

        protected override void OnLaunched(LaunchActivatedEventArgs args)
        {
            uiDispatcherQueue = Microsoft.UI.Dispatching.DispatcherQueue.GetForCurrentThread();

            ConfigureLogging();
            var serilogLoggerFactory = new SerilogLoggerFactory(Log.Logger);
            logger = serilogLoggerFactory.CreateLogger<App>();

            var provider = BuildServiceProvider(serilogLoggerFactory.CreateLogger("TypeRegistration"));
            ViewModelResolver.ServiceProvider = provider;

            // UIDispatcherService takes the dispatcher of the thread that first resolves it, so it
            // is resolved here, on the UI thread, before anything else can.
            provider.GetService<IUIDispatcher>();

            // The startup experiences come first: they set Experience.ExperienceManager.
            AppStartupModule.RegisterServiceBehaviors(provider, logger);
            EnrollmentModule.RegisterServiceBehaviors(provider);
            AppCatalogModule.RegisterServiceBehaviors(provider);
            NotificationsModule.RegisterServiceBehaviors(provider, logger);
            SupportAndPreferencesModule.RegisterServiceBehaviors(provider);
            ExtensibilityAdaptersModule.RegisterServiceBehaviors(provider);

            var messenger = provider.GetService<IMessenger>();
            messenger.Register<App, LoggingLevelEvent>(this, (app, @event) => app.ApplyLoggingLevel(provider.GetService<ILocalSettingsService>()));
            // The agent's service asks the app to close (Evteto.Hub.CloseApp); the message comes on the pipe's thread.
            messenger.Register<App, InvokeCloseAppEvent>(this, (app, @event) => RunOnUiThread(app.Exit));

            // The controller subscribes to the launch events in its constructor, so it must exist
            // before the launch is announced.
            provider.GetService<ApplicationController>();

            mainWindow = new AppShellWindow(provider.GetService<IDialogHelper>(), provider);
            mainWindow.Activate();

            // The window has set up the navigation frame; the splash shows until the agent's
            // messages move the app on.
            HubExperiences.ExtendedSplash.Navigate();

            messenger.Send(new ApplicationLaunchedEvent());
        }

        private static IServiceProvider BuildServiceProvider(ILogger registrationLogger)
        {
            var services = new ServiceCollection();
            services.AddLogging(builder => builder.AddSerilog(dispose: true));
            // The security services take an untyped logger.
            services.AddSingleton<ILogger>(p => p.GetService<ILoggerFactory>().CreateLogger("EvviNo.IntelligentHub"));

            // App-wide services the registration modules expect the app to provide.
            services.AddSingleton<IMessenger>(WeakReferenceMessenger.Default);
            services.AddSingleton<IUIDispatcher, UIDispatcherService>();
            services.AddSingleton<IDialogHelper, DialogHelper>();
            services.AddSingleton<INavigationService, NavigationService>();
            services.AddSingleton<IExperienceManager, ExperienceManager>();
            services.AddSingleton<IResourceLoader, ResourceLoaderService>();
            services.AddSingleton<IKeyInterceptionService, KeyInterceptionService>();
            services.AddSingleton<IMenuViewModel, MenuViewModel>();
            services.AddSingleton<AppShellPageViewModel>();
            services.AddTransient<IHubImageControlViewModel, HubImageControlViewModel>();

            services.RegisterDBConfigurationServices(registrationLogger);
            services.RegisterAppStartupModuleTypes(registrationLogger);
            services.RegisterInfraLogicTypes();
            services.RegisterInfraModuleTypes();
            services.RegisterHubClientCommunicationPlatformModuleType();
            services.RegisterEnrollmentLogicModuleType();
            services.RegisterEnrollmentModuleType();
            services.RegisterAppCatalogLogicModuleType();
            services.RegisterAppCatalogModuleType();
            services.RegisterNotificationsLogicModuleTypes();
            services.RegisterNotificationsModuleTypes();
            services.RegisterSupportAndPreferencesLogicTypes();
            services.RegisterSupportAndPreferencesModuleType();
            services.RegisterExtensibilityAdaptersLogicTypes();
            services.RegisterExtensibilityAdaptersTypes();
            services.RegisterWebViewModuleType();

            return services.BuildServiceProvider();
        }

        /// <summary>
        /// Logs go to daily files in the app's local folder, at the level last chosen on the
        /// accounts page (Debug when none was chosen).
        /// </summary>
        private void ConfigureLogging()
        {
            ApplyLoggingLevel(new LocalSettingsService());
            Log.Logger = new LoggerConfiguration()
                .MinimumLevel.ControlledBy(loggingLevelSwitch)
                .WriteTo.File(Path.Combine(ApplicationData.Current.LocalFolder.Path, "Logs", "IntelligentHub-.log"), rollingInterval: RollingInterval.Day, retainedFileCountLimit: 7)
                .CreateLogger();
        }

        private void ApplyLoggingLevel(ILocalSettingsService localSettingsService)
        {
            if (Enum.TryParse(localSettingsService.GetValue(AppConstants.LOGGING_LEVEL), out LogEventLevel level))
            {
                loggingLevelSwitch.MinimumLevel = level;
            }
        }

        private void App_UnhandledException(object sender, Microsoft.UI.Xaml.UnhandledExceptionEventArgs e)
        {
            logger?.LogCritical(e.Exception, "Unhandled exception");
        }

        #region Keyboard interception

        private const int WH_KEYBOARD_LL = 13;
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_SYSKEYDOWN = 0x0104;

        private delegate IntPtr LowLevelKeyboardProc(int nCode, IntPtr wParam, IntPtr lParam);

        private enum KeyInterceptionMode
        {
            None,
            AllowedComboOnly,
            NumericOnly,
        }

        /// <summary>
        /// Held in a field so the delegate handed to Windows is not collected while the hook lives.
        /// </summary>
        private static readonly LowLevelKeyboardProc KeyboardHookProc = KeyboardHookCallback;

        private static IntPtr keyboardHook;

        private static KeyInterceptionMode keyInterceptionMode;

        private static bool hasAllowedCombo;

        private static FocusedEnrollmentKeyStrokeHelper.ParsedKeyStroke allowedCombo;

        private static Action comboDetectedCallback;

        /// <summary>
        /// Blocks every key system-wide except the given combination (e.g. "CTRL + SHIFT + A"); the
        /// combination still reaches the app and calls the combo callback. A combination that does
        /// not parse lets nothing through.
        /// </summary>
        public static void EnableKeyInterceptionWithAllowedCombo(string allowedKeyCombo)
        {
            hasAllowedCombo = FocusedEnrollmentKeyStrokeHelper.TryParse(allowedKeyCombo, out allowedCombo);
            keyInterceptionMode = KeyInterceptionMode.AllowedComboOnly;
            InstallKeyboardHook();
        }

        public static void DisableKeyInterception()
        {
            keyInterceptionMode = KeyInterceptionMode.None;
            RunOnUiThread(() =>
            {
                if (keyboardHook != IntPtr.Zero)
                {
                    UnhookWindowsHookEx(keyboardHook);
                    keyboardHook = IntPtr.Zero;
                }
            });
        }

        public static void SetComboDetectedCallback(Action comboDetectedCallback)
        {
            App.comboDetectedCallback = comboDetectedCallback;
        }

        /// <summary>
        /// Lets only digits through, and Backspace and Enter, which the PIN dialog uses to edit and
        /// submit the PIN.
        /// </summary>
        public static void EnableNumericOnlyInput()
        {
            keyInterceptionMode = KeyInterceptionMode.NumericOnly;
            InstallKeyboardHook();
        }

        /// <summary>
        /// A low-level hook runs on the thread that set it, which must pump messages: the UI thread.
        /// </summary>
        private static void InstallKeyboardHook()
        {
            RunOnUiThread(() =>
            {
                if (keyboardHook == IntPtr.Zero)
                {
                    keyboardHook = SetWindowsHookEx(WH_KEYBOARD_LL, KeyboardHookProc, GetModuleHandle(null), 0);
                }
            });
        }

        private static void RunOnUiThread(Action action)
        {
            if (uiDispatcherQueue == null || uiDispatcherQueue.HasThreadAccess)
            {
                action();
            }
            else
            {
                uiDispatcherQueue.TryEnqueue(() => action());
            }
        }

        private static IntPtr KeyboardHookCallback(int nCode, IntPtr wParam, IntPtr lParam)
        {
            if (nCode >= 0 && keyInterceptionMode != KeyInterceptionMode.None)
            {
                var key = (VirtualKey)Marshal.ReadInt32(lParam);
                var isKeyDown = wParam == (IntPtr)WM_KEYDOWN || wParam == (IntPtr)WM_SYSKEYDOWN;
                if (IsKeySwallowed(key, isKeyDown))
                {
                    return (IntPtr)1;
                }
            }

            return CallNextHookEx(keyboardHook, nCode, wParam, lParam);
        }

        private static bool IsKeySwallowed(VirtualKey key, bool isKeyDown)
        {
            if (keyInterceptionMode == KeyInterceptionMode.NumericOnly)
            {
                return !(key is >= VirtualKey.Number0 and <= VirtualKey.Number9
                    || key is >= VirtualKey.NumberPad0 and <= VirtualKey.NumberPad9
                    || key == VirtualKey.Back
                    || key == VirtualKey.Enter);
            }

            // Modifiers pass so the combination can be held; a modifier alone does nothing.
            if (key is VirtualKey.Control or VirtualKey.LeftControl or VirtualKey.RightControl
                or VirtualKey.Shift or VirtualKey.LeftShift or VirtualKey.RightShift
                or VirtualKey.Menu or VirtualKey.LeftMenu or VirtualKey.RightMenu)
            {
                return false;
            }

            if (hasAllowedCombo && key == allowedCombo.Key
                && allowedCombo.Ctrl == IsKeyDown(VirtualKey.Control)
                && allowedCombo.Shift == IsKeyDown(VirtualKey.Shift)
                && allowedCombo.Alt == IsKeyDown(VirtualKey.Menu))
            {
                if (isKeyDown)
                {
                    // Queued so the hook returns at once; Windows drops hooks that answer slowly.
                    uiDispatcherQueue?.TryEnqueue(() => comboDetectedCallback?.Invoke());
                }

                return false;
            }

            return true;
        }

        private static bool IsKeyDown(VirtualKey key)
        {
            return (GetAsyncKeyState((int)key) & 0x8000) != 0;
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern IntPtr SetWindowsHookEx(int idHook, LowLevelKeyboardProc lpfn, IntPtr hMod, uint dwThreadId);

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool UnhookWindowsHookEx(IntPtr hhk);

        [DllImport("user32.dll")]
        private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern short GetAsyncKeyState(int vKey);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr GetModuleHandle(string lpModuleName);

        #endregion
    }
}
