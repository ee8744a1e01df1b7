namespace EvviNo.Hub.Win32Agent.Enrollment.Business.Entity
{
    /// <summary>
    /// Enrollment step types: the step the server names in its response (NextStep.Type) and the
    /// steps the agent moves to on its own. Each registered step handler has its own value; the
    /// other names the steps use for the same handler share its value (the step factory looks a
    /// handler up by the value's name, as the registration does).
    /// </summary>
    public enum EnrollmentStep
    {
        PreparationStep = 0,
        ValidateGroupIdentifier = 1,
        EnrollmentCheckStep = ValidateGroupIdentifier,
        ValidateGroupIdentifierSelector = 2,
        DoSamlAuthentication = 3,
        ValidateLoginCredentials = 4,
        ValidateOnBehalfOfUsername = 5,
        ConfirmOnBehalfOfUsername = 6,
        CreateNewEnrollmentUser = 7,
        ValidateAuthenticationToken = 8,
        ValidateDeviceDetails = 9,
        ValidateEulaAcceptance = 10,
        CreateMdmInstallUrl = 11,
        RedirectToMdmInstallUrl = 12,
        EnrollmentBlocked = 13,
        DisplayWelcomeMessage = 14,
        ValidateStagingModeSelector = 15,
        ValidateUserName = 16,
        GDPRStep = 17,
        DmReadCertificatePage = 18,
        EnrollmentSideLoadStep = DmReadCertificatePage,
        RegisterMDM = DmReadCertificatePage,
        EnrollMDM = DmReadCertificatePage,
        ChallengeNonChallengeStep = 19,
        Home = ChallengeNonChallengeStep,
        AgentSideLoad = 20,
        None = AgentSideLoad,
        ValidateServerConnectivityStep = 21,
        FetchAgentAndSharedDeviceSettingsStep = 22,
        UpdateEnrollmentStatusStep = 23,
        CheckoutToLoggedInUser = 24,
        CheckoutStart = CheckoutToLoggedInUser,
        EnrollmentComplete = 25,
        Finish = EnrollmentComplete,
        AutoDiscovery = 26,
        PostSamlAuthentication = 27,
    }
}
