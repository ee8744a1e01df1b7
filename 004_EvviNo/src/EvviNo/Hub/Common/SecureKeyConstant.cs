namespace EvviNo.Hub.Common
{
    /// <summary>
    ///     Holds all contat values used for Secure key transfer via ipc mechanism
    /// </summary>
    public static class SecureKeyConstant
    {
        /// <summary>
        ///     Element that holds Unencrypted Data
        /// </summary>
        public const string UnencryptedDataElement = "UnencryptedData";

        /// <summary>
        ///     Element that holds Encrypted Symmetric Key as Base64 string
        /// </summary>
        public const string EncryptedSymmetricKeyElement = "EncryptedSymmetricKey";

        /// <summary>
        ///     Element that holds Encrypted Initialization Vector as Base64 string
        /// </summary>
        public const string EncryptedInitializationVectorElement = "EncryptedInitializationVector";

        /// <summary>
        ///     Element that holds Encrypted Data as Base64 string
        /// </summary>
        public const string EncryptedDataElementName = "EncryptedData";

        /// <summary>
        ///     Element that holds action type for Encryption
        /// </summary>
        public const string ActionElement = "Action";

        /// <summary>
        /// Action name to get EncryptedData/EncryptedAesKey/Encrypted initialization vector
        /// </summary>
        public const string ActionName = "SecureTransfer";

        /// <summary>
        /// Name Token element
        /// </summary>
        public const string PublicKeyElement = "PublicKey";

        /// <summary>
        /// Root attribute.
        /// </summary>
        public const string RootElementName = "Root";

        /// <summary>
        ///     Holds Request and respose payload
        /// </summary>
        public const string PayloadElement = "Payload";

        /// <summary>
        ///  Holds Crpto Data
        /// </summary>
        public const string DataElement = "CrptoData";

        /// <summary>
        /// Key length
        /// </summary>
        public const int KeyByteSize = 32;

        /// <summary>
        /// IV length
        /// </summary>
        public const int InitializationVectorByteSize = 16;

        /// <summary>
        /// CRPTO Key Size. 
        /// </summary>
        public const int CrptoKeySize = 2048;

        /// <summary>
        /// The iterations for key generation
        /// </summary>
        public const int IterationsForKeyGeneration = 10000;
    }
}
