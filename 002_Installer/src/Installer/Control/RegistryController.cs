/*
 * Stores and reads the add-on's install path and install DLL path as values of a per-product key
 * under HKEY_LOCAL_MACHINE. Each call opens the key chain afresh and disposes it after a single
 * read or write.
 */
using Installer.Model;
using Microsoft.Win32;

namespace Installer.Control
{
    public class RegistryController
    {
        private readonly CommandLineParameters _commandLineParameters;
        public RegistryController(CommandLineParameters commandLineParameters)
        {
            _commandLineParameters = commandLineParameters;
        }

        public string GetRegistryPath()
        {
           // A missing value yields an empty string rather than null.
           using (var key = ProductRegistryKey)
           {
               var value = key.GetValue("InstallPath");
               if (value == null) return string.Empty;
               return value.ToString();
           }
        }

        public void SetRegistryPath(string installPath)
        {
            using (var key = ProductRegistryKey)
                key.SetValue("InstallPath", installPath);
        }

        public void SetRegistryAddonInstallDllPath(string addonInstallDllPath)
        {
            using (var key = ProductRegistryKey)
                key.SetValue("AddonInstallDllPath", addonInstallDllPath);
        }
  
        /// <summary>
        /// CreateSubKey opens or creates each level with write access, so even a read creates the
        /// chain when absent; intermediate keys are disposed and only the AddOn key is returned,
        /// for the caller to dispose.
        /// </summary>
        private RegistryKey AddonRegistryKey
        {
            get
            {
                using (var softwareKey = Registry.LocalMachine.CreateSubKey("SOFTWARE"))
                using (var sapKey = softwareKey.CreateSubKey("SAP"))
                    return sapKey.CreateSubKey("AddOn");
            }
        }

        /// <summary>
        /// The product key is named by RegistryProductIdentifier under the AddOn key and is owned
        /// and disposed by the caller.
        /// </summary>
        private RegistryKey ProductRegistryKey
        {
            get
            {
                using (var addOnKey = AddonRegistryKey)
                    return addOnKey.CreateSubKey(_commandLineParameters.RegistryProductIdentifier);
            }
        }

        public string GetRegistryAddonInstallPath()
        {
            using (var key = ProductRegistryKey)
            {
                var value = key.GetValue("AddonInstallDllPath");
                if (value == null) return string.Empty;
                return value.ToString();
            }
        }
    }
}
