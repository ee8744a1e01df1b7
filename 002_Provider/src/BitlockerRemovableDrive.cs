/*
 * Data row for one removable drive: identifiers, lock and protection flags, encryption progress
 * and method, conversion status, version, size and recovery key.
 */
namespace Provider
	{
		public partial class BitlockerRemovableDrive
		{

        public long id { get; set; }

        public string friendlyName { get; set; }

        public string volumeIdentifier { get; set; }

        public string keyProtectorId { get; set; }

        public bool lockStatus { get; set; }

        public bool protectionStatus { get; set; }

        /// <summary>
        /// A plain numeric progress value; nothing here limits it to a range.
        /// </summary>
        public long percentageEncrypted { get; set; }

        public string encryptionMethod { get; set; }

        public string conversionStatus { get; set; }

        public string bitlockerVersion { get; set; }

        public long sizeInBytes { get; set; }

        public string identificationField { get; set; }

        public string recoveryKey { get; set; }

	}

}
