/*
 * Backs the theme preference tab, mapping one stored setting to two bound flags, IsInLightMode and
 * IsInDarkMode. On construction it reads "currentTheme" from local settings, falling back to
 * Light, and sets both flags from the parsed value. ThemeSelectedCommand does the reverse: it
 * derives the theme from IsInLightMode alone, writes its enum name back to the same key, and then
 * sends a ChangeThemeEvent through the messenger. Flag setters run SetProperty through the UI
 * dispatcher.
 */
using System;
using Microsoft.Extensions.Logging;
using Microsoft.Toolkit.Mvvm.ComponentModel;
using Microsoft.Toolkit.Mvvm.Input;
using Microsoft.Toolkit.Mvvm.Messaging;
using EvviNo.Hub.Sdk.Validation;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Enums;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Events;
using EvviNo.IntelligentHub.Modules.Infra.Contract.Services;
using ApplicationTheme = EvviNo.IntelligentHub.Modules.Infra.Contract.Enums.HubSupportedThemes;


namespace EvviNo.IntelligentHub.App.Logic.ViewModels.Support
{
    public class PreferenceTabViewModel : ObservableObject
    {

        public PreferenceTabViewModel(ILogger<PreferenceTabViewModel> logger, IUIDispatcher uiDispatcher,
                                        IMessenger messenger, ILocalSettingsService localSettingsService)
        {
            Validator.ValidateObject(logger, nameof(logger));
            Validator.ValidateObject(uiDispatcher, nameof(uiDispatcher));
            Validator.ValidateObject(messenger, nameof(messenger));
            Validator.ValidateObject(localSettingsService, nameof(localSettingsService));

            this.logger = logger;
            UiDispatcher = uiDispatcher;
            Messenger = messenger;
            LocalSettingsService = localSettingsService;

            // The command only forwards to SelectTheme, which reads the flags the view has already
            // updated.
            ThemeSelectedCommand = new RelayCommand(() => SelectTheme());

            // Runs last so the settings service and dispatcher it relies on are already assigned.
            SetApplicationTheme();
        }

        /// <summary>
        /// Verifies theme for complete intelligent hub and save it
        /// </summary>
        private void SelectTheme()
        {
            // Only IsInLightMode decides the theme, so false maps to Dark whatever IsInDarkMode
            // holds.
            var themeType = IsInLightMode ? ApplicationTheme.Light : ApplicationTheme.Dark;
            logger.LogInformation("Theme changed to {theme}", themeType);
            // Storing the enum name keeps the value readable by the Enum.TryParse call in
            // SetApplicationTheme.
            LocalSettingsService.SetValue("currentTheme", themeType.ToString());
            // The event is sent after the setting is saved, so a receiver that reads
            // "currentTheme" sees the new value.
            Messenger.Send(new ChangeThemeEvent());
        }

        private void SetApplicationTheme()
        {
            // A missing setting becomes "Light"; a value that doesn't parse leaves both flags at
            // their defaults.
            var theme = LocalSettingsService.GetValue("currentTheme") ?? ApplicationTheme.Light.ToString();
            if (Enum.TryParse(theme, out ApplicationTheme currentTheme))
            {
                IsInLightMode = currentTheme == ApplicationTheme.Light;
                // Whenever the value parses, the two flags are set as opposites.
                IsInDarkMode = !IsInLightMode;
            }
        }

        // Relay command for selecting the application theme.
        public RelayCommand ThemeSelectedCommand { get; set; }

        private ILogger<PreferenceTabViewModel> logger { get; }
        private IUIDispatcher UiDispatcher { get; }
        private IMessenger Messenger { get; }
        private ILocalSettingsService LocalSettingsService { get; }

        /// <summary>
        ///  Property that detects if Light mode for application theme is selected.
        /// </summary>
        private bool isInLightMode;

        public bool IsInLightMode
        {
            get => isInLightMode;
            set => UiDispatcher.SafeAction(() => SetProperty(ref isInLightMode, value));
        }

        /// <summary>
        /// Property that detects if Dark mode for application theme is selected.
        /// </summary>
        private bool isInDarkMode;

        public bool IsInDarkMode
        {
            get => isInDarkMode;
            set => UiDispatcher.SafeAction(() => SetProperty(ref isInDarkMode, value));
        }
    }
}
