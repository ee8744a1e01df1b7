using System.Runtime.InteropServices;
using System.Text;

namespace EvviNo.Hub.SfdAgent.Interop.Windows
{
    /// <summary>
    /// msi.dll: installed Windows Installer products.
    /// </summary>
    public static class Msi
    {
        private const string Dll = "msi.dll";
        private const uint ErrorSuccess = 0;
        private const uint ErrorMoreData = 234;

        [DllImport(Dll, CharSet = CharSet.Unicode, EntryPoint = "MsiEnumRelatedProductsW")]
        private static extern uint MsiEnumRelatedProducts(string upgradeCode, uint reserved, uint productIndex, StringBuilder productCode);

        [DllImport(Dll, CharSet = CharSet.Unicode, EntryPoint = "MsiGetProductInfoW")]
        private static extern uint MsiGetProductInfo(string product, string property, StringBuilder value, ref uint valueLength);

        /// <summary>
        /// The product code of the <paramref name="productIndex"/>th installed product with the upgrade code.
        /// </summary>
        public static bool EnumRelatedProducts(string upgradeCode, int productIndex, out string productCode)
        {
            var buffer = new StringBuilder(39);
            var ok = MsiEnumRelatedProducts(upgradeCode, 0, (uint)productIndex, buffer) == ErrorSuccess;
            productCode = ok ? buffer.ToString() : null;
            return ok;
        }

        /// <summary>
        /// The installed product's version string.
        /// </summary>
        public static bool GetMsiProductVersion(string productCode, out string version)
        {
            var length = 64u;
            var buffer = new StringBuilder((int)length);
            var result = MsiGetProductInfo(productCode, "VersionString", buffer, ref length);
            if (result == ErrorMoreData)
            {
                buffer = new StringBuilder((int)++length);
                result = MsiGetProductInfo(productCode, "VersionString", buffer, ref length);
            }

            version = result == ErrorSuccess ? buffer.ToString() : null;
            return result == ErrorSuccess;
        }
    }
}
