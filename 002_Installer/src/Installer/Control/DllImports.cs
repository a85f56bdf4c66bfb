/*
 * Declares native entry points in the add-on install library that report install and uninstall
 * outcomes to the host and set the add-on target folder.
 */
using System.Runtime.InteropServices;

namespace Installer.Control
{
    internal static class DllImports
    {
        [DllImport("AddOnInstallAPI.dll")]
        internal static extern int EndInstallEx(string info, bool installSucess);

        [DllImport("AddOnInstallAPI.dll")]
        internal static extern int EndUninstall(string info, bool unInstallSucess);

        [DllImport("AddOnInstallAPI.dll")]
        internal static extern int SetAddOnFolder(string path);
    }
}
