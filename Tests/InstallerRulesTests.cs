/*
 * Checks the rules that the installer's jobs rely on. Some run Installer.exe through InstallerRun
 * and look at the error box, the registry, the config file and the API log. Others call
 * ZipController, EmbeddedFileController and ConfigFileGenerator directly against the run's folder.
 * Each test gets its own InstallerRun, and Dispose deletes its folder.
 */
using System;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using Installer.Control;
using Installer.Model;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The rules the installer's jobs rest on: the argument, the zip, the embedded files' folders
    /// and the config file.
    /// </summary>
    public class InstallerRulesTests : IDisposable
    {
        private readonly InstallerRun _run = new InstallerRun();

        /// <summary>
        /// The cases: no argument at all, a NAME without an ID, an ID without folders, and an
        /// UNINSTALL of an ID that was never installed.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("NAME=No_Identifier|/tmp/addon|/tmp/client/AddOnInstallAPI.dll")]
        [InlineData("ID=NoFolders")]
        [InlineData("ID=NothingInstalled|UNINSTALL")]
        public void ArgumentErrorsAreShownInAMessageBox(string argument)
        {
            using (var installer = _run.Start(argument))
            {
                // Return closes the error box; the process must end after that.
                Programs.Press(Programs.Window("Error"), "Return");
                Assert.True(installer.WaitForExit(60000));
            }

            // No call reaches the API log, so an argument error stops before the client's install
            // DLL is called.
            Assert.Empty(_run.ApiCalls);
        }

        [Fact]
        public void ArgumentKeysIgnoreCaseAndTheLastTwoEntriesArePositional()
        {
            // Lowercase keys and flags are used, and an empty entry sits before the two positional
            // ones: the add-on folder and then the DLL path.
            _run.Run("id=MixedCase|silent|ctype=2||" + _run.AddonFolder + "|" + _run.DllFile);

            // ctype=2 is honoured in lowercase, just as CTYPE=2 is in the Danish window test.
            Assert.Contains("CrystalDecisions", File.ReadAllText(Path.Combine(_run.AddonFolder, "MixedCase.exe.config")));
            Assert.Equal(_run.DllFile, _run.RegistryValue("MixedCase", "AddonInstallDllPath"));
            Assert.Equal("SetAddOnFolder(\"" + _run.AddonFolder + "\")", _run.ApiCalls[0]);
        }

        [Fact]
        public void UnzipSkipsEntriesThatLandOutsideTheFolder()
        {
            var zip = Path.Combine(_run.Folder, "package.zip");
            using (var zipStream = new ZipOutputStream(File.Create(zip)))
            {
                // The second entry resolves to the run's folder, and the third to a sibling
                // folder, addon2, whose name begins with the target's name.
                foreach (var name in new[] { "sub/inside.txt", "../outside.txt", "../addon2/sibling.txt" })
                {
                    var text = Encoding.UTF8.GetBytes(name);
                    zipStream.PutNextEntry(new ZipEntry(name));
                    zipStream.Write(text, 0, text.Length);
                }
            }

            ZipController.UnzipToFolder(zip, _run.AddonFolder);

            // An entry inside the folder keeps its subfolder and its content.
            Assert.Equal("sub/inside.txt", File.ReadAllText(Path.Combine(_run.AddonFolder, "sub", "inside.txt")));
            Assert.False(File.Exists(Path.Combine(_run.Folder, "outside.txt")));
            Assert.False(Directory.Exists(Path.Combine(_run.Folder, "addon2")));
        }

        /// <summary>
        /// The InstallParts prefix is dropped, a culture folder's underscore becomes a hyphen, e.g.
        /// pt_br gives pt-br, and any other first part is kept as a folder name.
        /// </summary>
        [Theory]
        [InlineData("Installer.InstallParts.Addon.dll", "Addon.dll")]
        [InlineData("Installer.InstallParts.da.Addon.resources.dll", "da/Addon.resources.dll")]
        [InlineData("Installer.InstallParts.pt_br.Addon.resources.dll", "pt-br/Addon.resources.dll")]
        [InlineData("Installer.InstallParts.DocumentationFolder.Guide.pdf", "DocumentationFolder/Guide.pdf")]
        public void EmbeddedFilesGoToTheFolderThatTheirPrefixNames(string embeddedFile, string target)
        {
            Directory.CreateDirectory(_run.AddonFolder);

            var files = EmbeddedFileController.GetEmbeddedFileInfo(embeddedFile, _run.AddonFolder, true);

            Assert.Equal(Path.Combine(_run.AddonFolder, target), files.TargetPath);
            // The file is first written beside its target with .tmp appended.
            Assert.Equal(files.TargetPath + ".tmp", files.SourcePath);
            // With true, the target's folder is created, down to a culture or documentation
            // subfolder.
            Assert.True(Directory.Exists(Path.GetDirectoryName(files.TargetPath)));
        }

        [Fact]
        public void EmbeddedFileInfoCreatesNoFolderWhenNotAsked()
        {
            var files = EmbeddedFileController.GetEmbeddedFileInfo("Installer.InstallParts.zh_chs.Addon.resources.dll", _run.AddonFolder, false);

            Assert.Equal(Path.Combine(_run.AddonFolder, "zh-chs", "Addon.resources.dll"), files.TargetPath);
            // With false, nothing is created, not even the add-on folder itself.
            Assert.False(Directory.Exists(_run.AddonFolder));
        }

        [Fact]
        public void ConfigFileGeneratorRefusesAnUndefinedTypeAndWritesNothing()
        {
            // 3 is cast to the enum without being one of its defined values.
            Assert.Throws<ArgumentException>(() => ConfigFileGenerator.Generate((ConfigFileGeneratorType)3, "Addon", _run.Folder));

            // The throw comes before any file is written in the folder.
            Assert.Empty(Directory.GetFiles(_run.Folder));
        }

        public void Dispose()
        {
            _run.Dispose();
        }
    }
}
