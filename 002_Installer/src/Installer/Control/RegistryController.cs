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
           // CreateSubKey opens the key or creates it, so reading also creates an empty product
           // key when none exists. A missing value gives an empty string.
           var value = AddonRegistryKey.CreateSubKey(_commandLineParameters.RegistryProductIdentifier).GetValue("InstallPath");
           if (value == null) return string.Empty;
            return value.ToString();
        }

        public void SetRegistryPath(string installPath)
        {
            using (var key = AddonRegistryKey.CreateSubKey(_commandLineParameters.RegistryProductIdentifier))
                key.SetValue("InstallPath", installPath);
        }

        public void SetRegistryAddonInstallDllPath(string addonInstallDllPath)
        {
            using (var key = AddonRegistryKey.CreateSubKey(_commandLineParameters.RegistryProductIdentifier))
                key.SetValue("AddonInstallDllPath", addonInstallDllPath);
        }
  
        private RegistryKey AddonRegistryKey
        {
            // Under HKLM, so writing needs administrator rights.
            get { return Registry.LocalMachine.CreateSubKey("SOFTWARE").CreateSubKey("SAP").CreateSubKey("AddOn"); }
        }

        public string GetRegistryAddonInstallPath()
        {
            var value = AddonRegistryKey.CreateSubKey(_commandLineParameters.RegistryProductIdentifier).GetValue("AddonInstallDllPath");
            if (value == null) return string.Empty;
            return value.ToString();
        }
    }
}
