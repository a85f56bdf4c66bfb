/*
 * Runs the graphical install and uninstall of an add-on and reports each outcome to the host
 * through the native install API. Install registers the target folder with that API, prepares
 * folders, offers to stop running instances, extracts every embedded resource while raising Notify
 * progress events, writes a config file, a timestamp and registry values, then calls EndInstallEx
 * and always ends the process. Uninstall reads the install path back from the registry, deletes
 * its subfolders and the files not on a keep list with per-item retry prompts, removes the
 * timestamp and calls EndUninstall. Cancel and CancelUninstall exit the process when the user
 * confirms.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Installer.Model;

namespace Installer.Control
{
    internal class InstallControllerGui : InstallController
    {
        private readonly Translation _translation;
        private readonly CommandLineParameters _commandLineParameters;
        private readonly RegistryController _registryController;
        private readonly ProcessControllerGui _processControllerGui;
        private readonly EmbeddedFileController _embeddedFileController;

        public delegate void InstallNotificationDelegate(object sender, InstallNotificationEventArgs args);
        /// <summary>
        /// Raised with Begin, then one InProgress per embedded resource carrying its 1-based
        /// position and the total, then End; Begin and End carry zeros.
        /// </summary>
        public event InstallNotificationDelegate Notify;

        /// <summary>
        /// All helper controllers share the same command-line parameters, so the registry key and
        /// the process names they use follow those parameters.
        /// </summary>
        public InstallControllerGui(Translation translation, CommandLineParameters commandLineParameters)
        {
            _translation = translation;
            _commandLineParameters = commandLineParameters;
            _registryController = new RegistryController(_commandLineParameters);
            _processControllerGui = new ProcessControllerGui(_commandLineParameters, translation);
            _embeddedFileController = new EmbeddedFileController();
        }

        internal void Install(string installPath)
        {
            try
            {
                DoNotification(InstallState.Begin, 0, 0);
                // The host is told the target folder before any directory is created or file
                // written.
                DllImports.SetAddOnFolder(installPath);
                if (!Directory.Exists(_commandLineParameters.InstallDllPath)) Directory.CreateDirectory(_commandLineParameters.InstallDllPath);
                // The folder is created first because setting the current directory to a missing
                // path throws.
                Environment.CurrentDirectory = _commandLineParameters.InstallDllPath;
                if (!Directory.Exists(installPath)) Directory.CreateDirectory(installPath);
                _processControllerGui.CheckAndKillRunningProcessesThatPreventInstallation();
                MoveFiles(installPath);
                ConfigFileGenerator.Generate(_commandLineParameters.ConfigType, _commandLineParameters.ProductIdentifier, installPath);
                try
                {
                    // A timestamp failure is only shown to the user; installation continues with
                    // the registry step.
                    FolderController.CreateTimestamp(installPath);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(string.Format(_translation.TheInstallerCouldNotAddTimeStamp, ex.Message));
                }
                // Uninstall later reads this value back to find what to delete; the DLL path value
                // is written only when one was supplied.
                _registryController.SetRegistryPath(installPath);
                if (!string.IsNullOrEmpty(_commandLineParameters.InstallDllFile)) _registryController.SetRegistryAddonInstallDllPath(_commandLineParameters.InstallDllFile);
                // A nonzero result means the host refused the install, and the URL is then not
                // opened; it opens only on a zero result with a non-empty URL.
                var endInstallationResult = DllImports.EndInstallEx(string.Empty, true);
                if (endInstallationResult != 0)
                {
                    MessageBox.Show(string.Format("SAP Business One informed installer that it was unable to install (Errorcode: {0})", endInstallationResult), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else if (!string.IsNullOrEmpty(_commandLineParameters.UrlToOpen))
                {
                    Process.Start(_commandLineParameters.UrlToOpen);
                }
            }
            catch (Exception ex)
            {
                // The missing native library case is recognised only by this exact upper-cased
                // exception message; any other text falls to the generic error box.
                if (ex.Message.ToUpperInvariant().Contains("UNABLE TO LOAD DLL 'ADDONINSTALLAPI.DLL': THE SPECIFIED MODULE COULD NOT BE FOUND."))
                {
                    var result = MessageBox.Show("The installer detected that it had trouble conneting to the SAP part of the installation. This is normally an indication that you either did not run the installer as a windows administrator or that there are incorrect system environment variables. Press 'Yes' to see a video that explains the error or 'No' if you wish to see the detailed error message", "Error detected", MessageBoxButtons.YesNo);
                    switch (result)
                    {
                        case DialogResult.Yes:
                            Process.Start("http://youtu.be/k49AYpWX04U");
                            break;
                        case DialogResult.No:
                            MessageBox.Show(string.Format("Detailed error: {0}", ex), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                    }
                    
                }
                else
                {
                    MessageBox.Show(string.Format("Unexpected error: {0}", ex), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                // Every caught failure is reported back to the host with the exception message and
                // a false success flag.
                DllImports.EndInstallEx(ex.Message, false);
            }
            finally
            {
                // Runs after success and failure alike: End is always raised and the process then
                // exits with code -1, so no caller code after Install runs.
                DoNotification(InstallState.End, 0, 0);
                Environment.Exit(-1);
            }
        }

        /// <summary>
        /// Extracts each manifest resource of the running assembly into the install folder,
        /// notifying before each one. A failure offers Retry or Cancel; stepping i and progress
        /// back repeats the same resource, so it is retried until it succeeds or the user confirms
        /// cancel, which exits. Example: with 5 resources, a retried failure at i=2 reports 3 of 5
        /// again.
        /// </summary>
        private void MoveFiles(string installFolder)
        {
            var executingAssembly = Assembly.GetExecutingAssembly();
            var resourceNames = executingAssembly.GetManifestResourceNames();
            var progress = 1;
            var total = resourceNames.Length;

            for (var i = 0; i < resourceNames.Length; i++)
            {
                try
                {
                    DoNotification(InstallState.InProgress, progress, total);
                    progress++;
                    _embeddedFileController.MoveEmbeddedFile(executingAssembly, resourceNames[i], installFolder);
                }
                catch (Exception ex)
                {
                    // The target path is resolved here only to name it in the error prompt.
                    var fileInfo = EmbeddedFileController.GetEmbeddedFileInfo(resourceNames[i], installFolder, false);
                    var r = (MessageBox.Show(string.Format(_translation.CouldNotAddFile, fileInfo.TargetPath, Environment.NewLine, ex.Message), _translation.Error, MessageBoxButtons.RetryCancel));
                    switch (r)
                    {
                        case DialogResult.Cancel:
                            // Cancel exits the process on Yes; on No the same resource is retried.
                            if(Cancel() == DialogResult.No)
                            {
                                i--;
                                progress--;
                            }
                            break;
                        case DialogResult.Retry:
                            i--;
                            progress--;
                            break;
                    }
                }
            }
        }

        private void DoNotification(InstallState state, int progress, int total)
        {
            if (Notify != null)
            {
                Notify(this, new InstallNotificationEventArgs(state, progress, total));
            }
        }

        internal void Uninstall()
        {
            // An empty result means no InstallPath value was found, which leads to the exception
            // in the else branch.
            var installFolder = _registryController.GetRegistryPath();

            if (!string.IsNullOrEmpty(installFolder))
            {
                // Running instances are stopped before any deletion starts.
                _processControllerGui.KillRunningInstancesToEnsureSuccessfulDeletion();

                //We want to remove all folders.
                var folders = Directory.GetDirectories(installFolder);
                for (var i = 0; i < folders.Length; i++)
                {
                    try
                    {
                        Directory.Delete(folders[i], true);
                    }
                    catch (Exception ex)
                    {
                        // Abort asks for confirmation, exiting on Yes and retrying on No; Ignore
                        // skips this folder; Retry steps i back to delete it again.
                        var r = MessageBox.Show(string.Format(_translation.CouldNotRemoveFolder, folders[i], Environment.NewLine, ex.Message), _translation.Error, MessageBoxButtons.AbortRetryIgnore);
                        switch (r)
                        {
                            case DialogResult.Abort:
                                if (CancelUninstall() == DialogResult.No)
                                {
                                    i--;
                                }
                                break;
                            case DialogResult.Ignore:
                                continue;
                            case DialogResult.Retry:
                                i--;
                                break;
                        }
                    }
                }

                //We want to remove only specific files
                var filesThatShouldNotBeRemoved = GetListOfFilesThatShouldNotBeRemoved();
                var files = Directory.GetFiles(installFolder);
                for (var i = 0; i < files.Length; i++)
                {
                    try
                    {
                        // File names are upper-cased before the keep-list lookup; kept files are
                        // skipped without a prompt.
                        if (filesThatShouldNotBeRemoved.Contains(Path.GetFileName(files[i]).ToUpper())) continue;
                        File.Delete(files[i]);
                    }
                    catch (Exception ex)
                    {
                        // Same three choices as for folders, applied to this file.
                        var r = (MessageBox.Show(string.Format(_translation.CouldNotRemoveFile, Path.GetFileName(files[i]), Environment.NewLine, ex.Message), _translation.Error, MessageBoxButtons.AbortRetryIgnore));
                        switch (r)
                        {
                            case DialogResult.Abort:
                                if (CancelUninstall() == DialogResult.No)
                                {
                                    i--;
                                }
                                break;
                            case DialogResult.Ignore:
                                continue;
                            case DialogResult.Retry:
                                i--;
                                break;
                        }
                    }
                }
            }
            else
            {
                // With no registered path nothing is deleted and EndUninstall is not called.
                throw new ApplicationException("Unable to get the install path for the registry. Uninstall will proceed but you need to remove installed files manually");
            }
            FolderController.RemoveTimestamp(installFolder); //We want to remove the timestamp last, so that in case of errors, and the uninstaller is re-ran - it doesn't exit immediately
            // Success is reported even when some folders or files were skipped with Ignore.
            DllImports.EndUninstall(string.Empty, true);
        }

        /// <summary>
        /// Asks for confirmation; on Yes it reports an aborted install to the host, ignoring any
        /// error from that call, and exits with -1, so it returns only when the answer is No.
        /// </summary>
        internal DialogResult Cancel()
        {   
            var r = (MessageBox.Show(_translation.AreYouSureYouWantToCancel, _translation.ConfirmCancel, MessageBoxButtons.YesNo));
            if (r == DialogResult.Yes)
            {
                try
                {
                    DllImports.EndInstallEx(_translation.AbortedByUser, false);
                }
// ReSharper disable once EmptyGeneralCatchClause
                catch //I don't care if this fails
                {}
                Environment.Exit(-1);
            }
            return r;
        }

        /// <summary>
        /// Same as Cancel but reports an aborted uninstall instead.
        /// </summary>
        private DialogResult CancelUninstall()
        {
            var r = (MessageBox.Show(_translation.AreYouSureYouWantToCancel, _translation.ConfirmCancel, MessageBoxButtons.YesNo));
            if (r == DialogResult.Yes)
            {
                try
                {
                    DllImports.EndUninstall(_translation.AbortedByUser, false);
                }
// ReSharper disable once EmptyGeneralCatchClause
                catch //I don't care if this fails
                {}
                Environment.Exit(-1);
            }
            return r;
        }
    }
}
