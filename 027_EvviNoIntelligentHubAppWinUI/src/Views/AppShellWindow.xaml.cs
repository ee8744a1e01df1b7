/*
 * Main application window: the constructor binds the shell view model to the layout, extends
 * content into a custom title bar whose caption buttons follow the current theme, and hands the
 * content frame to the navigation service and the dialog helper. Three messenger events from the
 * view model then drive the window at runtime: switching full screen on or off, stacking
 * notification bars, and reapplying the stored theme. The full-screen and notification handlers
 * look up IUIDispatcher on each call and run their UI work through its SafeAction. Closing the
 * window is forwarded to the view model.
 */
using System;

using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.Messaging;
using Microsoft.UI;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Animation;

using Windows.UI;

using WinRT.Interop;
using EvviNo.Hub.Sdk.Navigation;
using EvviNo.IntelligentHub.App.Logic.Utils;
using EvviNo.IntelligentHub.App.WinUI.Helper;
using EvviNo.IntelligentHub.App.WinUI.Resolver;
using EvviNo.IntelligentHub.App.WinUI.Services;
using EvviNo.IntelligentHub.App.WinUI.ViewModels;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Extensions;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;

namespace EvviNo.IntelligentHub.App.WinUI.Views


{
    public sealed partial class AppShellWindow : Window
    {
        /// <summary>
        /// Kept so AddInfoBar and SwitchFullScreen can resolve IUIDispatcher at call time rather
        /// than once at construction.
        /// </summary>
        private readonly IServiceProvider serviceProvider;

        public AppShellWindow(IDialogHelper dialogHelper, IServiceProvider serviceProvider)
        {
            InitializeComponent();

            // Resolved before the messenger registrations, which use ViewModel both as the
            // recipient and as the source of Messenger; if Messenger is null, none of the three
            // handlers is registered.
            ViewModel = ViewModelResolver.GetViewModel<AppShellPageViewModel>();
            MainGrid.DataContext = ViewModel;

            this.serviceProvider = serviceProvider;

            // Register for full screen mode event to swith to full screen mode and back
            ViewModel.Messenger?.TryRegister<AppShellPageViewModel, SwitchFullScreenModeEvent>(  
                ViewModel,  
                (_, @event) => SwitchFullScreen(@event.Value));  
                       
            // Register for InfoBar notify event
            ViewModel.Messenger?.TryRegister<AppShellPageViewModel, InfoBarNotifyEvent>(  
                ViewModel,  
                (_, @event) => AddInfoBar(@event.Value.msg, @event.Value.shouldShow));  

            // Register for theme change event to apply the theme the preferences stored
            ViewModel.Messenger?.TryRegister<AppShellPageViewModel, ChangeThemeEvent>(
                ViewModel,
                (_, @event) => ApplyStoredTheme());
    
            ExtendsContentIntoTitleBar = true;
            SetTitleBar(AppTitleBar);
            // Called after SetTitleBar so the caption buttons match the theme from the first
            // frame, not only after a ChangeThemeEvent.
            SetThemeTitleBarColors();


            WindowHelper.RegisterWindowMinMax(this);


            // The cast result is used without a null check, so the registered INavigationService
            // must be the concrete NavigationService or Init throws.
            var service = this.serviceProvider.GetService<INavigationService>() as NavigationService;
            service.Init(ContentFrame, new SuppressNavigationTransitionInfo());



            // setup dialog helper instance
            dialogHelper.Element = ContentFrame;

        }

        /// <summary>
        /// Caption-button colors are set explicitly rather than inherited from RequestedTheme, so
        /// they are recomputed here after every theme switch.
        /// </summary>
        private void ApplyStoredTheme()
        {
            ((FrameworkElement)Content).RequestedTheme = global::EvviNo.IntelligentHub.App.Logic.Utils.Helper.IsCurrentThemeDark() ? ElementTheme.Dark : ElementTheme.Light;
            SetThemeTitleBarColors();
        }

        private void SetThemeTitleBarColors()
        {
            bool isDarkMode = global::EvviNo.IntelligentHub.App.Logic.Utils.Helper.IsCurrentThemeDark();
            // Opaque colors; the same background is used for active and inactive buttons so the
            // title bar does not change when the window loses focus.
            Color color = isDarkMode
                ? Color.FromArgb(255, 40, 40, 41)
                : Color.FromArgb(255, 239, 244, 249);

            Color foregroundColor = isDarkMode
                ? Microsoft.UI.Colors.White
                : Microsoft.UI.Colors.Black;

            var title = AppWindow.TitleBar;
            // When AppWindow has no title bar object, coloring is skipped and the theme still
            // applies to the content.
            if (title != null)
            {

                title.ButtonBackgroundColor =
                   title.ButtonInactiveBackgroundColor = color;

                title.ButtonForegroundColor =
                title.ButtonInactiveForegroundColor = foregroundColor;
            }
        }

            public AppShellPageViewModel ViewModel { get; set; }

        /// <summary>
        /// A true flag gives Error severity and false gives Success. At most three bars are kept:
        /// with three already shown, the oldest at index 0 is removed before the new one is
        /// appended. Nothing happens if no IUIDispatcher is registered, and errors are only logged.
        /// </summary>
        public void AddInfoBar(string message, bool isError)
        {
            serviceProvider.GetService<IUIDispatcher>()
              ?.SafeAction(() =>
              {
                  try
                  {
                      InfoBar bar = new()
                      {
                          Message = message,
                          Severity = isError ? InfoBarSeverity.Error : InfoBarSeverity.Success,
                          IsOpen = true,
                      };
                      bar.CloseButtonClick += InfoBar_CloseButtonClick;

                      // to avoid the number of messages to grow, we can at most show 3
                      if (InfoBarContainer.Children.Count >= 3)
                      { InfoBarContainer.Children.RemoveAt(0); }
                      InfoBarContainer.Children.Add(bar);
                  }
                  catch (Exception ex)
                  {
                      ViewModel?.Logger.LogError(ex, "Error adding InfoBar");
                  }
              });
        }

        /// <summary>
        /// Removing the closed bar frees its slot, so it no longer counts toward the three-bar
        /// limit.
        /// </summary>
        private void InfoBar_CloseButtonClick(InfoBar sender, object args)
        {
            InfoBarContainer.Children.Remove(sender);
        }

        private void SwitchFullScreen(bool fullMode)
        {
            serviceProvider.GetService<IUIDispatcher>()
                ?.SafeAction(() =>
                {
                    // Exceptions from the presenter switch are caught and discarded without
                    // logging.
                    try
                    {
                        // The raw window handle is converted to a WindowId so the AppWindow
                        // presenter can be read and changed.
                        var window = WindowNative.GetWindowHandle(this);
                        var windowId = Win32Interop.GetWindowIdFromWindow(window);
                        var appWindow = AppWindow.GetFromWindowId(windowId);

                        // Requests that match the current presenter return early; a non-full
                        // request from any presenter other than Default still resets to Default.
                        if (fullMode && appWindow.Presenter.Kind == AppWindowPresenterKind.FullScreen
                            || !fullMode && appWindow.Presenter.Kind == AppWindowPresenterKind.Default)
                        {
                            // nothing to do already switched
                            return;
                        }

                        if (fullMode)
                        {
                            appWindow.SetPresenter(AppWindowPresenterKind.FullScreen);
                            // disable extending the content into the title bar,
                            // which allows us to show the content above the status bar
                            ExtendsContentIntoTitleBar = false;
                            ViewModel.Logger.LogInformation("Window in Full Mode");
                        }
                        else
                        {
                            appWindow.SetPresenter(AppWindowPresenterKind.Default);
                            // Restores the constructor's title-bar setup, which full screen had
                            // turned off.
                            ExtendsContentIntoTitleBar = true;
                            SetTitleBar(AppTitleBar);
                        }
                    }
                    catch
                    {
                    }

                }, DispatcherPriority.High);
        }

        private void Window_Closed(object sender, WindowEventArgs args)
        {
            // The close event args are passed unchanged to the view model.
            ViewModel.Window_Closed(args);
        }
    }
}
