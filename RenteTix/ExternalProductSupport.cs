/*
 * Finds where known external programs are installed and builds full paths to their executables. A
 * static table, keyed by short name, holds each program's registry subkey, value name and
 * executable file name. GetProductExeFullPath takes an entry from it, asks
 * GetProductInstallationPath for the folder, and joins the folder and the file name. The folder is
 * read from the per-user registry hive first and from the machine-wide hive second. A name missing
 * from the table makes the dictionary indexer throw KeyNotFoundException.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace RenteTix
{
    internal class ExternalProductData
    {
        public string Name { get; set; }
        public string ProductName { get; set; }
        public string ConfigurationPath { get; set; }
        public string InstallPathKey { get; set; }
        public string Executable { get; set; }
    }

    internal static class ExternalProductSupport
    {
        /// <summary>
        /// Each key equals its entry's Name. ConfigurationPath is the subkey under the vendor's
        /// Software key, and InstallPathKey is the value read there.
        /// </summary>
        public static Dictionary<string, ExternalProductData> Products
            = new Dictionary<string, ExternalProductData>()
            {
                {
                    "EtSurface",
                    new ExternalProductData() {Name = "EtSurface", ConfigurationPath = "ETSurface", ProductName="Et Surface", InstallPathKey = "InstallPath", Executable = "EtSurfaceWin.exe"}
                },
                {
                    "EtGeoWizards",
                    new ExternalProductData() {Name = "EtGeoWizards", ConfigurationPath = "ETGeoWizards", ProductName="Et GeoWizards", InstallPathKey = "InstallPath", Executable = "EtGeoWizardsWin.exe"}
                },
                {
                    "DummyExtAppWinForms",
                    new ExternalProductData() {Name = "DummyExtAppWinForms", ConfigurationPath = "DummyExtAppWinForms", ProductName="DummyExtAppWinForms", InstallPathKey = "InstallPath", Executable = "DummyExtAppWinForms.exe"}
                }
            };

        /// <summary>
        /// These strings match two Products keys, so callers can pass them straight to the lookup
        /// methods.
        /// </summary>
        public static string EtSurfaceProductName = "EtSurface";
        public static string EtGeoWizardsProductName = "EtGeoWizards";

        public static string GetProductInstallationPath(string productName)
        {
            var productData = Products[productName];

            // The path is relative to a hive root, so the same subkey is tried under both
            // CurrentUser and LocalMachine.
            var configurationPath = string.Format(@"Software\PrivaLinTechniques\{0}", productData.ConfigurationPath);

            string result;

            // Check current user first
            var currentUserKey   = Registry.CurrentUser.OpenSubKey(configurationPath);
            // A missing subkey leaves currentUserKey null, so ?. skips both the read and the
            // dispose and result stays null.
            result = (string)currentUserKey?.GetValue(productData.InstallPathKey, null);
            currentUserKey?.Dispose();

            // An empty string also counts as not found, so the machine-wide value is used in that
            // case.
            if (string.IsNullOrEmpty(result))
            {
                // Check all users if none found for current user
                var allUsersKey     = Registry.LocalMachine.OpenSubKey(configurationPath);
                result = (string)allUsersKey?.GetValue(productData.InstallPathKey, null);
                allUsersKey?.Dispose();
            }

            // The dummy test application uses a fixed development path
            if (productName == "DummyExtAppWinForms")
            {
                // This runs after both registry reads and replaces their result. The path has no
                // drive letter, so it resolves against the current drive.
                result = @"\Projects\PrivaLinTechniques\RenteTix\DummyExtAppWinForms\bin\Debug";
            }

            return result;
        }

        public static string GetProductExeFullPath(string productName)
        {
            ExternalProductData productData = Products[productName];

            var installPath = GetProductInstallationPath(productName);
            // An uninstalled product has no path and gives null. "C:\Et" becomes
            // "C:\Et\EtSurfaceWin.exe".
            if (string.IsNullOrEmpty(installPath)) return null;
            // A path that already ends in a backslash is left as it is, so the separator is not
            // doubled.
            if (installPath.Last() != '\\') installPath = installPath + @"\";

            return installPath + productData.Executable;
        }

    }
}
