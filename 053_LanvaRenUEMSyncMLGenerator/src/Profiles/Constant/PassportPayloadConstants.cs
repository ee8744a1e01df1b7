namespace LanvaRen.UEM.SyncML.Generator.Profiles.Constant
{
    /// <summary>
    /// Contains all the constants related to Windows Passport profile
    /// </summary>
    public static class PassportPayloadConstants
    {
        /// <summary>
        /// These keys are read from the passport payload, and each one pairs with one of the node
        /// URI formats below.
        /// </summary>
        public const string USEPASSPORT = "UsePassport";

        public const string TPM = "Tpm";

        public const string MINPINLENGTH = "MinPinLength";

        public const string MAXPINLENGTH = "MaxPinLength";

        public const string DIGITS = "Digits";

        public const string USEBIOMETRIC = "UseBiometric";

        public const string UPPERCASE = "UppercaseLetters";

        public const string LOWERCASE = "LowercaseLetters";

        public const string SPECIALCHARACTERS = "SpecialCharacters";

        /// <summary>
        /// The DOMAIN constant holds the key "TenantId", and that value fills the {1} slot of the
        /// PassportForWork URIs.
        /// </summary>
        public const string DOMAIN = "TenantId";

        public const string ENABLEPINRECOVERY = "EnablePinRecovery";

        /// <summary>
        /// The user and device prefixes end with a slash because they fill {0}, which is followed
        /// directly by "Vendor".
        /// </summary>
        public const string PrefixForUserContext = "./User/";

        public const string PrefixForDeviceContext = "./Device/";

        // {0} = User or Device Context
        // {1} = User Id.
        public const string PrefixForPassport = "{0}Vendor/MSFT/PassportForWork/{1}/Policies";

        // {0} = User or Device Context
        // {1} = User Id        
        public const string PrefixToUsePassportForWork = "{0}Vendor/MSFT/PassportForWork/{1}/Policies/UsePassportForWork";

        //Prefix to the UseBiometric Node for Windows 
        public const string PrefixToUseBiometric = @"./Vendor/MSFT/PassportForWork/UseBiometrics";

        //Prefix to the UseBiometric Node for Windows Windows 10
        public const string PrefixToUseNewBiometric = @" ./Device/Vendor/MSFT/PassportForWork/Biometrics/UseBiometrics";

        //Prefix of Minimum PIN Length
        public const string PrefixToUseMinPinLength = "{0}Vendor/MSFT/PassportForWork/{1}/Policies/PINComplexity/MinimumPINLength";

        //Prefix of Maximum PIN Length
        public const string PrefixToUseMaxPinLength = "{0}Vendor/MSFT/PassportForWork/{1}/Policies/PINComplexity/MaximumPINLength";

        //Prefix of Uppercase Letters
        public const string PrefixToUseUpperCaseLetters = "{0}Vendor/MSFT/PassportForWork/{1}/Policies/PINComplexity/UppercaseLetters";

        //Prefix of Lowercase letters
        public const string PrefixToUseLowerCaseLetters = "{0}Vendor/MSFT/PassportForWork/{1}/Policies/PINComplexity/LowercaseLetters";

        //Prefix of Special Characters
        public const string PrefixToUseSpecialCharacters = "{0}Vendor/MSFT/PassportForWork/{1}/Policies/PINComplexity/SpecialCharacters";

        //Prefix of Digits
        public const string PrefixToUseDigits = "{0}Vendor/MSFT/PassportForWork/{1}/Policies/PINComplexity/Digits";

        //Prefix of UseTpm
        public const string PrefixToUseTpm = "{0}Vendor/MSFT/PassportForWork/{1}/Policies/RequireSecurityDevice";

        //Prefix of PIN Recovery
        public const string PrefixToUsePinRecovery = "{0}Vendor/MSFT/PassportForWork/{1}/Policies/EnablePinRecovery";

        /// <summary>
        /// This path sits under RemoteFind rather than PassportForWork.
        /// </summary>
        public const string Age = @"./Vendor/MSFT/RemoteFind/Location/Age";
    }
}
