using System;
using System.IO;
using System.Windows.Forms;

namespace Installer.Control
{
    public static class InstallParamsController
    {
        const string OverridePathFileName = "InstallPath.txt";

        /// <summary>
        /// A non-empty InstallPath.txt beside the installer executable replaces the given path; its
        /// text is used without surrounding white space, such as a trailing newline.
        /// </summary>
        public static void OverrideInstallPathFromInstallParams(ref string installPath)
        {
            var overridePath = Application.StartupPath + "\\" + OverridePathFileName;

            if (!File.Exists(overridePath))
                return;

            var newPath = File.ReadAllText(overridePath).Trim();
            
            if (!String.IsNullOrEmpty(newPath))
                installPath = newPath;
        }
    }
}
