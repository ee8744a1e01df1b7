namespace EvviNo.IntelligentHub.Modules.Infra.Contract.Navigation
{
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Defines a reference to all the Experience in the app.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public static class HubExperiences
    {
        /// <summary>
        /// About
        /// </summary>
        public static Experience About { get; set; }

        /// <summary>
        /// AccountsPage
        /// </summary>
        public static Experience AccountsPage { get; set; }

        /// <summary>
        /// AdvancedSettingsPage
        /// </summary>
        public static Experience AdvancedSettingsPage { get; set; }

        /// <summary>
        /// AgentErrorPage
        /// </summary>
        public static Experience AgentErrorPage { get; set; }

        /// <summary>
        /// CheckoutErrorPage
        /// </summary>
        public static Experience CheckoutErrorPage { get; set; }

        /// <summary>
        /// AppCatalogPage
        /// </summary>
        public static Experience AppCatalogPage { get; set; }

        /// <summary>
        /// AppSearchPage
        /// </summary>
        public static Experience AppSearchPage { get; set; }

        /// <summary>
        /// AppDetailPage
        /// </summary>
        public static Experience AppDetailPage { get; set; }

        /// <summary>
        /// AppCategoryPage
        /// </summary>
        public static Experience AppCategoryPage { get; set; }

        /// <summary>
        /// ViewActivity
        /// </summary>
        public static Experience ViewActivity { get; set; }

        /// <summary>
        /// AuthenticationTokenPage
        /// </summary>
        public static Experience AuthenticationTokenPage { get; set; }

        /// <summary>
        /// BitLockerEncryptionPage
        /// </summary>
        public static Experience BitLockerEncryptionPage { get; set; }

        /// <summary>
        /// BlackListedPage
        /// </summary>
        public static Experience BlackListedPage { get; set; }

        /// <summary>
        /// CheckoutPage
        /// </summary>
        public static Experience CheckoutPage { get; set; }

        /// <summary>
        /// EnrollmentBlockedPage
        /// </summary>
        public static Experience EnrollmentBlockedPage { get; set; }

        /// <summary>
        /// EnrollmentCompletePage
        /// </summary>
        public static Experience EnrollmentCompletePage { get; set; }

        /// <summary>
        /// EnrollmentGdprPage
        /// </summary>
        public static Experience EnrollmentGdprPage { get; set; }

        /// <summary>
        /// EnrollmentOwnershipPage
        /// </summary>
        public static Experience EnrollmentOwnershipPage { get; set; }

        /// <summary>
        /// EoboConfirmUserPage
        /// </summary>
        public static Experience EoboConfirmUserPage { get; set; }

        /// <summary>
        /// EoboUsernamePage
        /// </summary>
        public static Experience EoboUsernamePage { get; set; }

        /// <summary>
        /// EnrollmentWelcomePage
        /// </summary>
        public static Experience EnrollmentWelcomePage { get; set; }

        /// <summary>
        /// EulaManualPage
        /// </summary>
        public static Experience EulaManualPage { get; set; }

        /// <summary>
        /// ExtendedSplash
        /// </summary>
        public static Experience ExtendedSplash { get; set; }

        /// <summary>
        /// GbAppCatalogPage
        /// </summary>
        public static Experience GbAppCatalogPage { get; set; }

        /// <summary>
        /// VidmLoginPage
        /// </summary>
        public static Experience VidmLoginPage { get; set; }

        /// <summary>
        /// VidmAuthPage
        /// </summary>
        public static Experience VidmAuthPage { get; set; }

        /// <summary>
        /// CheckoutVidmPage
        /// </summary>
        public static Experience CheckoutVidmPage { get; set; }

        /// <summary>
        /// GbNotificationsPage
        /// </summary>
        public static Experience GbNotificationsPage { get; set; }

        /// <summary>
        /// GbPeoplePage
        /// </summary>
        public static Experience GbPeoplePage { get; set; }

        /// <summary>
        /// GbFavoritesPage
        /// </summary>
        public static Experience GbFavoritesPage { get; set; }

        /// <summary>
        /// FavoritesPage
        /// </summary>
        public static Experience FavoritesPage { get; set; }

        /// <summary>
        /// GbSupportPage
        /// </summary>
        public static Experience GbSupportPage { get; set; }

        /// <summary>
        /// SupportPage
        /// </summary>
        public static Experience SupportPage { get; set; }

        /// <summary>
        /// DeviceDetailPage
        /// </summary>
        public static Experience DeviceDetailPage { get; set; }

        /// <summary>
        /// GdprPage
        /// </summary>
        public static Experience GdprPage { get; set; }

        /// <summary>
        /// GdprPendingPage
        /// </summary>
        public static Experience GdprPendingPage { get; set; }

        /// <summary>
        /// HMACAuthenticationPage
        /// </summary>
        public static Experience HMACAuthenticationPage { get; set; }

        /// <summary>
        /// HomePage.
        /// </summary>
        public static Experience HomePage { get; set; }

        /// <summary>
        /// ManualCheckoutPage
        /// </summary>
        public static Experience ManualCheckoutPage { get; set; }

        /// <summary>
        /// MultipleGroupIdSelectionPage
        /// </summary>
        public static Experience MultipleGroupIdSelectionPage { get; set; }

        /// <summary>
        /// NativeLoginPage
        /// </summary>
        public static Experience NativeLoginPage { get; set; }

        /// <summary>
        /// NotificationsPage
        /// </summary>
        public static Experience NotificationsPage { get; set; }

        /// <summary>
        /// PeoplePage
        /// </summary>
        public static Experience PeoplePage { get; set; }

        /// <summary>
        /// Privacy
        /// </summary>
        public static Experience Privacy { get; set; }

        /// <summary>
        /// SAMLAuthenticationLoginPage
        /// </summary>
        public static Experience SAMLAuthenticationLoginPage { get; set; }

        /// <summary>
        /// ServerDetailsPage
        /// </summary>
        public static Experience ServerDetailsPage { get; set; }

        /// <summary>
        /// TermsAndConditionsPage
        /// </summary>
        public static Experience TermsAndConditionsPage { get; set; }

        /// <summary>
        /// TermsAndConditionsStagingPage
        /// </summary>
        public static Experience TermsAndConditionsStagingPage { get; set; }

        /// <summary>
        /// WelcomePage
        /// </summary>
        public static Experience WelcomePage { get; set; }

        /// <summary>
        /// HubStatusPage.
        /// </summary>
        public static Experience HubStatusPage { get; set; }

        /// <summary>
        /// Gets or sets the post enrollment onboarding page (in-app rating)
        /// </summary>
        public static Experience PostEnrollmentOnboardingPage { get; set; }
    }
}
