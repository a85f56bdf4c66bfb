/*
 * Installs, uninstalls and upgrades the add-on, reporting each outcome through
 * DllImports.EndInstallEx or EndUninstall. Install registers the folder, stops the running add-on,
 * copies every embedded resource, writes the .exe.config, stamps the folder and records paths
 * through RegistryController. Uninstall empties the folder read from the registry, except a few
 * protected files. Upgrade runs Uninstall, then Install, possibly into a path from
 * InstallPath.txt. Install and Uninstall catch every exception and report it as a failure instead
 * of rethrowing.
 */
using System;
using System.IO;
using System.Reflection;
using Installer.Model;

namespace Installer.Control
{
    internal class InstallControllerSilent : InstallController
    {
        private readonly Translation _translation;
        private readonly CommandLineParameters _commandLineParameters;
        private readonly RegistryController _registryController;
        private readonly ProcessControllerSilent _processController;
        private readonly EmbeddedFileController _embeddedFileController;

        public InstallControllerSilent(Translation translation, CommandLineParameters commandLineParameters)
        {
            _translation = translation;
            _commandLineParameters = commandLineParameters;
            _registryController = new RegistryController(_commandLineParameters);
            _processController = new ProcessControllerSilent(_commandLineParameters);
            _embeddedFileController = new EmbeddedFileController();
        }

        internal void Install(String installPath)
        {
            try
            {
                // Stays null unless the timestamp write fails; a non-null message later turns the
                // final report into a failure while the install itself carries on.
                String timestampExceptionMessage = null;

                DllImports.SetAddOnFolder(installPath);

                if (!Directory.Exists(_commandLineParameters.InstallDllPath))
                {
                    Directory.CreateDirectory(_commandLineParameters.InstallDllPath);
                }

                // The working directory moves to the install DLL folder, which the parser fills
                // only for Install and Upgrade actions.
                Environment.CurrentDirectory = _commandLineParameters.InstallDllPath;
                if (!Directory.Exists(installPath))
                    Directory.CreateDirectory(installPath);

                // If the add-on is running --> Kill main process, so files can be overridden
                _processController.CheckAndKillRunningProcessesThatPreventInstallation();
                // A failure on any resource aborts here, so the config, timestamp and registry
                // steps are skipped and the outer catch reports the error.
                MoveFiles(installPath);
                // ConfigType comes from CTYPE=; an unknown value throws ArgumentException and is
                // reported as an install failure.
                ConfigFileGenerator.Generate(_commandLineParameters.ConfigType, _commandLineParameters.ProductIdentifier, installPath);

                try
                {
                    FolderController.CreateTimestamp(installPath);
                }
                catch (Exception exc)
                {
                    timestampExceptionMessage = string.Format(_translation.TheInstallerCouldNotAddTimeStamp, exc.Message);
                }

                _registryController.SetRegistryPath(installPath);

                if (!String.IsNullOrEmpty(_commandLineParameters.InstallDllFile))
                {
                    _registryController.SetRegistryAddonInstallDllPath(_commandLineParameters.InstallDllFile);
                }

                // EndInstallEx receives an empty message and true on success, or the timestamp
                // message and false; a non-zero return is only traced.
                var returnValue = timestampExceptionMessage == null ? DllImports.EndInstallEx(String.Empty, true) : DllImports.EndInstallEx(timestampExceptionMessage, false);
                if (returnValue != 0) TraceHelper.WriteTraceEntry(string.Format("SAP Business One informed installer that it was unable to install (Errorcode: {0} - Error: {1})", returnValue, timestampExceptionMessage));
            }
            catch (Exception exception)
            {
                TraceHelper.WriteTraceEntry(string.Format("Unexpected error during install ({0})", exception));
                // Unexpected errors are traced with the full exception but reported with only its
                // message.
                var returnValue = DllImports.EndInstallEx(exception.Message, false);
                if (returnValue != 0) TraceHelper.WriteTraceEntry(string.Format("SAP Business One informed installer that it was unable to install (Errorcode: {0} - Error: {1})", returnValue, exception));
            }
        }

        private void MoveFiles(String installFolder)
        {
            var assembly = Assembly.GetExecutingAssembly();
            var allEmbeddedFiles = assembly.GetManifestResourceNames();

            // Resources are processed in manifest order, and the first failure ends the loop.
            for (var i = 0; i < allEmbeddedFiles.Length; i++)
            {
                try
                {
                    _embeddedFileController.MoveEmbeddedFile(assembly, allEmbeddedFiles[i], installFolder);
                }
                catch (Exception exception)
                {
                    // The target path is recomputed without creating folders, only so the new
                    // exception can carry the path alongside the original message.
                    var embeddedFileInfo = EmbeddedFileController.GetEmbeddedFileInfo(allEmbeddedFiles[i], installFolder, false);
                    throw new Exception(String.Format("Could not move file {0} - {1}", embeddedFileInfo.TargetPath, exception.Message));
                }
            }
        }

        internal void Uninstall()
        {
            try
            {
                // An empty registry value throws below, and the catch turns that into a failed
                // EndUninstall carrying the message.
                var installPath = _registryController.GetRegistryPath();

                if (!String.IsNullOrEmpty(installPath))
                {
                    _processController.KillRunningInstancesToEnsureSuccessfulDeletion();

                    // Subfolders go first, each deleted recursively; a locked one is skipped
                    // silently and the rest continue.
                    var directoryNames = Directory.GetDirectories(installPath);
                    for (var i = 0; i < directoryNames.Length; i++)
                    {
                        try
                        {
                            Directory.Delete(directoryNames[i], true);
                        }
                        catch {/* Do nothing */}

                    }

                    var filesThatShouldNotBeRemoved = GetListOfFilesThatShouldNotBeRemoved();
                    var fileNames = Directory.GetFiles(installPath);
                    for (var i = 0; i < fileNames.Length; i++)
                    {
                        try
                        {
                            // The name is upper-cased and the protected list is all upper-case, so
                            // "use_ado.txt" is kept just like "USE_ADO.TXT".
                            if (filesThatShouldNotBeRemoved.Contains(Path.GetFileName(fileNames[i]).ToUpper()))
                                continue;

                            File.Delete(fileNames[i]);
                        }
                        catch {/* Do nothing */}
                    }
                }
                else
                {
                    throw new ApplicationException("Unable to get the install path for the registry. Uninstall will proceed but you need to remove installed files manually");
                }

                // Timestamp.ini is not protected, so the loop above normally removes it already
                // and this call finds nothing left to delete.
                FolderController.RemoveTimestamp(installPath);
                var returnValue = DllImports.EndUninstall(String.Empty, true);
                if (returnValue != 0) TraceHelper.WriteTraceEntry(string.Format("SAP Business One informed installer that it was unable to uninstall (Errorcode: {0})", returnValue));
            }
            catch (Exception exception)
            {
                TraceHelper.WriteTraceEntry(string.Format("Unexpected error during uninstall ({0})", exception));
                var returnValue = DllImports.EndUninstall(exception.Message, false);
                if (returnValue != 0) TraceHelper.WriteTraceEntry(string.Format("SAP Business One informed installer that it was unable to uninstall (Errorcode: {0})", returnValue));
            }
        }

        public void Upgrade()
        {
            // Upgrade checks the registry path itself and, unlike Install and Uninstall, lets its
            // exception escape to the caller.
            var installPath = _registryController.GetRegistryPath();

            if (!String.IsNullOrEmpty(installPath))
            {
                // Uninstall reports its own outcome and swallows its errors, so Install below runs
                // even after a failed uninstall.
                Uninstall();

                TraceHelper.WriteTraceEntry("Old Install path is: " + installPath);

                InstallParamsController.OverrideInstallPathFromInstallParams(ref installPath);

                // Logging the path before and after lets the trace show whether InstallPath.txt
                // changed it.
                TraceHelper.WriteTraceEntry("Actual new Install path is: " + installPath);

                Install(installPath);
            }
            else
            {
                throw new ApplicationException("Unable to get the install path for the registry. Uninstall will proceed but you need to remove installed files manually");
            }
        }
    }
}
