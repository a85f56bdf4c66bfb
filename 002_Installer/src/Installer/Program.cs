/*
 * Entry point that reads the one argument, picks the translation and sends the run to one of three
 * jobs: upgrade, uninstall or install. Upgrade always runs without a window. Uninstall and install
 * use the silent controller when SILENT is set, and otherwise InstallControllerGui or
 * InstallerForm. Any exception from parsing or from a job ends in one error box titled "Error",
 * the box the argument tests close with Return.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Installer.Control;
using Installer.Model;
using Installer.View;

namespace Installer
{
    internal static class Program
    {
        /// <summary>
        /// Started by SAP Business One with one argument of '|'-separated settings (see
        /// CommandLineParameterController); UPGRADE and SILENT run without a window.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            // The catch wraps the silent jobs too, so a failing SILENT or UPGRADE run still shows
            // a box and blocks until it is closed.
            try
            {
                var commandLineParameters = CommandLineParameterController.GetCommandLineParameters();
                var translation = commandLineParameters.GetTranslation();

                // Upgrade is tested first, so an argument with both UPGRADE and SILENT still takes
                // this branch.
                if (commandLineParameters.InstallerAction == InstallerAction.Upgrade)
                {
                    new InstallControllerSilent(translation, commandLineParameters).Upgrade();
                }
                else if (commandLineParameters.InstallerAction == InstallerAction.Uninstall)
                {
                    // As install does, work from the folder of the client's install DLL, here the
                    // one that install stored.
                    var installDllFile = new RegistryController(commandLineParameters).GetRegistryAddonInstallPath();
                    // An empty or missing registry value leaves the current folder as it was.
                    if (!String.IsNullOrEmpty(installDllFile)) Environment.CurrentDirectory = Path.GetDirectoryName(installDllFile);

                    if (commandLineParameters.Silent) new InstallControllerSilent(translation, commandLineParameters).Uninstall();
                    else new InstallControllerGui(translation, commandLineParameters).Uninstall();
                }
                else
                {
                    var installPath = commandLineParameters.DefaultInstallPath;
                    // The folder is passed by ref so the install params can replace the argument's
                    // default; when they don't, the default stays.
                    InstallParamsController.OverrideInstallPathFromInstallParams(ref installPath);

                    if (commandLineParameters.Silent)
                    {
                        new InstallControllerSilent(translation, commandLineParameters).Install(installPath);
                    }
                    else
                    {
                        // Visual styles are turned on before the form is built, because they only
                        // affect controls created afterwards.
                        Application.EnableVisualStyles();
                        Application.Run(new InstallerForm(translation, commandLineParameters, installPath));
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
    }
}
