/*
 * Runs each job of Installer.exe through InstallerRun with the argument SAP Business One would
 * pass: settings and flags first, then the add-on folder and the client's DLL path. Window tests
 * find the form by its title and press its mnemonics or click at fixed points. Each test then
 * checks the installed files, the registry values under the add-on's ID and the order of calls in
 * the API log.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Each job of Installer.exe, started as SAP Business One starts it; the window is driven by
    /// its mnemonics under Xvfb.
    /// </summary>
    public class InstallerTests : IDisposable
    {
        private readonly InstallerRun _run = new InstallerRun();

        [Fact]
        public void WindowInstallInDanishInstallsEverythingOnceAccepted()
        {
            // NAME's underscore shows as a space in the title the test waits for.
            using (var installer = _run.Start("ID=DanishAddon|NAME=Dansk_Addon|LANGUAGE=DA|EULA|CTYPE=2|" + _run.AddonFolder + "|" + _run.DllFile))
            {
                var window = Programs.Window("Dansk Addon");
                // alt+a picks the accept radio button and alt+i presses Install.
                Programs.Press(window, "alt+a");
                Programs.Press(window, "alt+i");
                // Installing ends the process, so waiting for the exit also waits for the install.
                Assert.True(installer.WaitForExit(60000));
            }

            InstallerRun.AssertInstalled(_run.AddonFolder, "DanishAddon");
            Assert.Contains("CrystalDecisions", File.ReadAllText(Path.Combine(_run.AddonFolder, "DanishAddon.exe.config")));
            Assert.Equal(_run.AddonFolder, _run.RegistryValue("DanishAddon", "InstallPath"));
            Assert.Equal(_run.DllFile, _run.RegistryValue("DanishAddon", "AddonInstallDllPath"));
            // A window install calls SetAddOnFolder first and EndInstallEx with an empty message
            // and true last.
            Assert.Equal(new[] { "SetAddOnFolder(\"" + _run.AddonFolder + "\")", "EndInstallEx(\"\", true)" }, _run.ApiCalls);
        }

        [Fact]
        public void WindowInstallAsksForTheAgreementAndKeepsTheRegistryAfterTheMessage()
        {
            using (var installer = _run.Start("ID=RefusedAddon|NAME=Refused|EULA|" + _run.AddonFolder + "|" + _run.DllFile))
            {
                var window = Programs.Window("Refused");
                // Install without accepting opens a message box that carries the form's title, so
                // two windows now share it.
                Programs.Press(window, "alt+i");
                Programs.WaitFor(() => Programs.Windows("Refused").Length == 2, "the message");
                // Nothing is installed while the message is shown.
                Assert.False(Directory.Exists(_run.AddonFolder));
                // The message is the window that isn't the form.
                Programs.Press(Programs.Windows("Refused").Single(message => message != window), "Return");
                // Without a window manager the window takes no keys after the message, but clicks: accept, then Install.
                Programs.Click(window, 40, 324);
                // The points follow the form's layout: the accept button's row spans y 312 to 336,
                // and Install spans x 308 to 396 and y 416 to 442, so (40, 324) and (352, 429) hit
                // their middles.
                Programs.Click(window, 352, 429);
                Assert.True(installer.WaitForExit(60000));
            }

            InstallerRun.AssertInstalled(_run.AddonFolder, "RefusedAddon");
            Assert.Equal(_run.AddonFolder, _run.RegistryValue("RefusedAddon", "InstallPath"));
            Assert.Equal(_run.DllFile, _run.RegistryValue("RefusedAddon", "AddonInstallDllPath"));
            // Only the last call is checked, since the refused attempt comes before it.
            Assert.Equal("EndInstallEx(\"\", true)", _run.ApiCalls.Last());
        }

        [Fact]
        public void CancelConfirmedReportsAbortedByUser()
        {
            using (var installer = _run.Start("ID=CancelledAddon|NAME=Cancelled|" + _run.AddonFolder + "|" + _run.DllFile))
            {
                Programs.Press(Programs.Window("Cancelled"), "alt+c");
                // Return confirms the cancel question.
                Programs.Press(Programs.Window("Confirm cancel"), "Return");
                Assert.True(installer.WaitForExit(60000));
            }

            // Cancelling before any install leaves one call, with "Aborted by user" and false.
            Assert.Equal(new[] { "EndInstallEx(\"Aborted by user\", false)" }, _run.ApiCalls);
        }

        [Fact]
        public void WindowUninstallRemovesAllButTheKeptFiles()
        {
            // A silent install first gives the uninstall a registry entry to find.
            _run.Run("ID=RemovedAddon|SILENT|" + _run.AddonFolder + "|" + _run.DllFile);
            File.WriteAllText(Path.Combine(_run.AddonFolder, "Use_Ado.txt"), "kept");

            // The uninstall argument carries only the ID; no key is pressed, so this run must end
            // without input.
            _run.Run("ID=RemovedAddon|UNINSTALL");

            // The folder itself remains, holding only Use_Ado.txt.
            Assert.Equal(new[] { "Use_Ado.txt" }, Directory.GetFileSystemEntries(_run.AddonFolder).Select(Path.GetFileName));
            Assert.Equal("EndUninstall(\"\", true)", _run.ApiCalls.Last());
        }

        [Fact]
        public void SilentInstallAndUninstallNeedNoWindow()
        {
            // X64 adds _X64 to the registry key, and CTYPE=1 leaves CrystalDecisions out of the
            // config file.
            _run.Run("ID=SilentAddon|SILENT|X64|CTYPE=1|" + _run.AddonFolder + "|" + _run.DllFile);

            InstallerRun.AssertInstalled(_run.AddonFolder, "SilentAddon");
            Assert.DoesNotContain("CrystalDecisions", File.ReadAllText(Path.Combine(_run.AddonFolder, "SilentAddon.exe.config")));
            Assert.Equal(_run.AddonFolder, _run.RegistryValue("SilentAddon_X64", "InstallPath"));
            Assert.Equal(new[] { "SetAddOnFolder(\"" + _run.AddonFolder + "\")", "EndInstallEx(\"\", true)" }, _run.ApiCalls);

            // The uninstall needs X64 as well to find the _X64 key.
            _run.Run("ID=SilentAddon|SILENT|UNINSTALL|X64");

            // The folder remains, but empty.
            Assert.Empty(Directory.GetFileSystemEntries(_run.AddonFolder));
            Assert.Equal("EndUninstall(\"\", true)", _run.ApiCalls.Last());
        }

        [Fact]
        public void UpgradeReinstallsIntoTheRegistryFolderOrTheOneInInstallPathTxt()
        {
            var defaultFolder = Path.Combine(_run.Folder, "default");
            var overrideFolder = Path.Combine(_run.Folder, "override");
            var installPathTxt = Path.Combine(Programs.Output, "InstallPath.txt");
            // The upgrade names defaultFolder, yet the install is expected to go to the registry's
            // folder.
            var upgrade = "ID=UpgradedAddon|UPGRADE|" + defaultFolder + "|" + _run.DllFile;
            _run.Run("ID=UpgradedAddon|SILENT|" + _run.AddonFolder + "|" + _run.DllFile);
            File.WriteAllText(Path.Combine(_run.AddonFolder, "Old.txt"), "from the old version");

            _run.Run(upgrade);

            // Old.txt being gone shows that the old install is removed before the new one.
            Assert.False(File.Exists(Path.Combine(_run.AddonFolder, "Old.txt")));
            InstallerRun.AssertInstalled(_run.AddonFolder, "UpgradedAddon");
            Assert.False(Directory.Exists(defaultFolder));

            // InstallPath.txt sits beside Installer.exe in the shared output folder.
            File.WriteAllText(installPathTxt, overrideFolder + Environment.NewLine);
            try
            {
                _run.Run(upgrade);
            }
            finally
            {
                // Deleted in finally because every test's runs would read the file.
                File.Delete(installPathTxt);
            }

            InstallerRun.AssertInstalled(overrideFolder, "UpgradedAddon");
            // The previous folder is emptied when the override folder is used.
            Assert.Empty(Directory.GetFileSystemEntries(_run.AddonFolder));
            Assert.Equal(overrideFolder, _run.RegistryValue("UpgradedAddon", "InstallPath"));
            var installed = "SetAddOnFolder(\"" + _run.AddonFolder + "\")";
            var uninstalled = "EndUninstall(\"\", true)";
            var ended = "EndInstallEx(\"\", true)";
            // The trace: the silent install gives installed and ended; the first upgrade adds
            // uninstalled, installed and ended; the second adds uninstalled, SetAddOnFolder of the
            // override folder, and ended.
            Assert.Equal(new[] { installed, ended, uninstalled, installed, ended, uninstalled, "SetAddOnFolder(\"" + overrideFolder + "\")", ended }, _run.ApiCalls);
        }

        public void Dispose()
        {
            _run.Dispose();
        }
    }
}
