namespace EvviNo.Sdk.Security.KeyManagement
{
    /// <summary>
    /// This enumeration defines the authentication methods.
    /// </summary>
    public enum AuthenticationMethod
    {
        /// <summary>
        /// The primary UEM access authentication method.
        /// </summary>
        App,

        /// <summary>
        /// The password access authentication method.
        /// </summary>
        Password,

        /// <summary>
        /// The passcode access authentication method.
        /// </summary>
        Passcode,

        /// <summary>
        /// The biometric finger scan access authentication method.
        /// </summary>
        BioFinger,

        /// <summary>
        /// The biometric face scan access authentication method.
        /// </summary>
        BioFace,

        /// <summary>
        /// The passport access authentication method.
        /// </summary>
        Passport,

        /// <summary>
        /// No user authentication: the device-bound method the key manager adds itself.
        /// </summary>
        None
    }
}
