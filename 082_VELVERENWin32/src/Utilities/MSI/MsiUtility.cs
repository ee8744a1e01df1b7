/*
 * Reads a product version either from a package file's Property table or, for installed products,
 * from msi.dll. For installed products it enumerates the products related to an upgrade code and
 * returns the VersionString of the first one that can be read. Package files go through the
 * Deployment Tools Foundation Database wrapper, and installed products through two P/Invoke
 * declarations in the nested NativeMethods class. The methods share no state apart from the
 * logger.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Deployment.WindowsInstaller;
using Microsoft.Extensions.Logging;

namespace VELVEREN.Win32.Utilities.MSI
{
    /// <summary> Reads product versions from Windows Installer packages and installed products. </summary>
    [ExcludeFromCodeCoverage]
    public class MsiUtility : IMsiUtility
    {
        /// <summary>
        /// Used only by GetMsiProductVersion, and it is not null-checked, so a null logger fails
        /// only when that method runs.
        /// </summary>
        private readonly ILogger<MsiUtility> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="MsiUtility"/> class.
        /// </summary>
        /// <param name="logger">The logger</param>
        public MsiUtility(ILogger<MsiUtility> logger)
        {
            this.logger = logger;
        }

        /// <inheritdoc/>
        public string GetMsiProductVersion(string filePath)
        {
            // Opening or querying the package is not wrapped in a catch, so a bad path or an
            // invalid file throws to the caller; the using closes the database handle on either
            // outcome.
            using (Database database = new(filePath))
            {
                // The "as string" cast on the scalar below yields null, not an exception, when the
                // returned value is not a string.
                this.logger.LogDebug("Msi file path={filePath}", filePath);

                // Example: Get Property Value in Installer
                return database.ExecuteScalar("SELECT Value FROM Property WHERE Property = 'ProductVersion'") as string;
            }
        }

        /// <inheritdoc/>
        public bool TryGetInstalledProductVersionByUpgradeCode(string upgradeCode, out string productVersion)
        {
            // Set before any return so every false result leaves the out value as an empty string
            // rather than unassigned.
            productVersion = string.Empty;
            if (string.IsNullOrWhiteSpace(upgradeCode))
            {
                return false;
            }

            // TryParse accepts several GUID layouts, and the ToString("B") call below normalizes
            // any of them to the braced form passed to msi.dll.
            if (!Guid.TryParse(upgradeCode, out var parsedUpgradeCode))
            {
                return false;
            }

            // The braced GUID form is 38 characters; the 39th slot holds the terminating null that
            // the native call writes.
            var productCodeBuffer = new StringBuilder(39);
            var productIndex = 0;
            while (true)
            {
                productCodeBuffer.Clear();
                // Indexes 0, 1, 2 and so on each ask for one related product code; the reserved
                // argument is passed as 0.
                var enumResult = NativeMethods.MsiEnumRelatedProducts(parsedUpgradeCode.ToString("B"), 0, productIndex, productCodeBuffer);
                // 259 is the normal end of the enumeration, for example after index 0 when only
                // one product shares the upgrade code.
                if (enumResult == NativeMethods.ERROR_NO_MORE_ITEMS)
                {
                    break;
                }

                // Any other failure also stops the loop, so the method returns false even if later
                // indexes might have succeeded.
                if (enumResult != NativeMethods.ERROR_SUCCESS)
                {
                    break;
                }

                var productCode = productCodeBuffer.ToString();
                // The size goes in as the 256-character capacity; any non-success result,
                // including a value that does not fit, moves on to the next related product
                // instead of failing.
                var buffer = new StringBuilder(256);
                var size = buffer.Capacity;
                var infoResult = NativeMethods.MsiGetProductInfo(productCode, "VersionString", buffer, ref size);
                if (infoResult == NativeMethods.ERROR_SUCCESS)
                {
                    // The first related product whose version can be read wins, in msi.dll's
                    // enumeration order.
                    productVersion = buffer.ToString();
                    return true;
                }

                productIndex++;
            }

            return false;
        }

        /// <summary>
        /// Provides native methods of msi.dll.
        /// </summary>
        private static class NativeMethods
        {
            /// <summary>
            /// Win32 error codes returned by the two msi.dll functions below.
            /// </summary>
            public const int ERROR_SUCCESS = 0;
            public const int ERROR_NO_MORE_ITEMS = 259;

            /// <summary>
            /// CharSet.Unicode makes the runtime bind to the wide-character export, so the strings
            /// and StringBuilder buffers are marshaled as UTF-16.
            /// </summary>
            [DllImport("msi.dll", CharSet = CharSet.Unicode, EntryPoint = "MsiEnumRelatedProducts")]
            public static extern int MsiEnumRelatedProducts(string lpUpgradeCode, int dwReserved, int iProductIndex, StringBuilder lpProductBuf);

            [DllImport("msi.dll", CharSet = CharSet.Unicode, EntryPoint = "MsiGetProductInfo")]
            public static extern int MsiGetProductInfo(string productCode, string property, StringBuilder valueBuffer, ref int bufferChars);
        }
    }
}
