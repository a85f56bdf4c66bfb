/*
 * Helpers that start the built programs with extra environment variables and wait with timeouts
 * that fail the test. They also find X windows by exact title and send keys and clicks with
 * xdotool. InstallerRun gives each Installer.exe run its own folder for the Mono registry, the
 * add-on and the API log, reads values back from the registry's XML files, and checks the
 * installed file set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Xunit;

// The tests share the display, the agent's Temp folder and the installer's InstallPath.txt.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Starts the built programs as the README does, and drives windows with xdotool.
    /// </summary>
    internal static class Programs
    {
        /// <summary>
        /// The tests' own output folder, where Installer.exe, BeasClientAgent.exe and
        /// ServiceControlManager.exe are looked up.
        /// </summary>
        internal static readonly string Output = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Four levels above Output, e.g. /w/a/b/c/d/ gives /w.
        /// </summary>
        internal static readonly string Root = Path.GetFullPath(Path.Combine(Output, "..", "..", "..", ".."));

        internal static string NewFolder()
        {
            // A GUID in "N" form, 32 hex digits, keeps every folder distinct.
            var folder = Path.Combine(Path.GetTempPath(), "programs-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        internal static Process Start(string fileName, string arguments, IDictionary<string, string> environment = null)
        {
            // UseShellExecute must be false for EnvironmentVariables to apply.
            var startInfo = new ProcessStartInfo(fileName, arguments) { UseShellExecute = false };
            foreach (var variable in environment ?? new Dictionary<string, string>())
            {
                // The given variables override inherited ones, and everything else is inherited.
                startInfo.EnvironmentVariables[variable.Key] = variable.Value;
            }
            return Process.Start(startInfo);
        }

        internal static void Run(string fileName, string arguments, IDictionary<string, string> environment = null)
        {
            using (var process = Start(fileName, arguments, environment))
            {
                // Fails after 120 seconds; the exit code is not checked.
                Assert.True(process.WaitForExit(120000), fileName + " " + arguments + " did not end");
            }
        }

        internal static void WaitFor(Func<bool> condition, string what)
        {
            // Polls every 200 ms for up to 30 seconds, then fails the test with what it was
            // waiting for.
            var end = DateTime.Now.AddSeconds(30);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "Timed out waiting for " + what);
                Thread.Sleep(200);
            }
        }

        internal static string[] Windows(string title)
        {
            // ^ and $ anchor the pattern, so only windows with exactly this title match.
            var startInfo = new ProcessStartInfo("xdotool", "search --name \"^" + title + "$\"") { UseShellExecute = false, RedirectStandardOutput = true };
            using (var xdotool = Process.Start(startInfo))
            {
                var output = xdotool.StandardOutput.ReadToEnd();
                xdotool.WaitForExit();
                // One window id per line; no match gives an empty array.
                return output.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);
            }
        }

        /// <summary>
        /// Waits for the window and gives it a moment to take keys.
        /// </summary>
        internal static string Window(string title)
        {
            WaitFor(() => Windows(title).Length > 0, "the window " + title);
            Thread.Sleep(1000);
            // With several matches the first is taken, which is why the agreement test picks its
            // message through Windows instead.
            return Windows(title)[0];
        }

        internal static void Press(string window, string keys)
        {
            // Sends the keys to that window by its id.
            Run("xdotool", "key --window " + window + " " + keys);
            Thread.Sleep(300);
        }

        /// <summary>
        /// Clicks at x, y inside the window.
        /// </summary>
        internal static void Click(string window, int x, int y)
        {
            // The coordinates are relative to the window, and click 1 is the left button.
            Run("xdotool", "mousemove --window " + window + " " + x + " " + y + " click 1");
            Thread.Sleep(300);
        }
    }

    /// <summary>
    /// One run of Installer.exe with its own registry, add-on folder and AddOnInstallAPI log.
    /// </summary>
    internal class InstallerRun : IDisposable
    {
        internal readonly string Folder = Programs.NewFolder();

        internal string AddonFolder => Path.Combine(Folder, "addon");
        internal string DllFile => Path.Combine(Folder, "client", "AddOnInstallAPI.dll");
        /// <summary>
        /// Before any API call there is no log, so an empty array stands for no calls.
        /// </summary>
        internal string[] ApiCalls => File.Exists(ApiLog) ? File.ReadAllLines(ApiLog) : new string[0];
        private string ApiLog => Path.Combine(Folder, "api.log");

        internal Process Start(string argument)
        {
            // The argument is quoted as one, and null passes none; the environment gives the run
            // its own Mono registry and API log, and LD_LIBRARY_PATH points at the AddOnInstallAPI
            // build under the root.
            return Programs.Start("mono", "\"" + Path.Combine(Programs.Output, "Installer.exe") + "\"" + (argument == null ? "" : " \"" + argument + "\""), new Dictionary<string, string>
            {
                { "MONO_IOMAP", "all" },
                { "MONO_REGISTRY_PATH", Path.Combine(Folder, "registry") },
                { "LD_LIBRARY_PATH", Path.Combine(Programs.Root, "stubs", "AddOnInstallAPI", "bin") },
                { "ADDON_INSTALL_API_LOG", ApiLog },
            });
        }

        internal void Run(string argument)
        {
            using (var installer = Start(argument))
            {
                Assert.True(installer.WaitForExit(60000), "Installer.exe did not end");
            }
        }

        /// <summary>
        /// Reads HKLM\SOFTWARE\SAP\AddOn\key as Mono keeps it under MONO_REGISTRY_PATH.
        /// </summary>
        internal string RegistryValue(string key, string name)
        {
            // The path is in lowercase, as are the key's folders under the registry path.
            var values = XDocument.Load(Path.Combine(Folder, "registry", "LocalMachine", "software", "sap", "addon", key.ToLowerInvariant(), "values.xml"));
            // Single requires exactly one value with that name.
            return values.Root.Elements("value").Single(value => (string)value.Attribute("name") == name).Value;
        }

        internal static void AssertInstalled(string folder, string identifier)
        {
            // The expected files, including one embedded file in a culture folder, one in a
            // documentation folder, and the config file named after the ID.
            foreach (var file in new[] { "Addon.txt", "Settings.txt", "Templates/Report.txt", "AddonReadme.txt", "da/Addon.resources.txt", "DocumentationFolder/UserGuide.txt", identifier + ".exe.config", "Timestamp.ini" })
            {
                Assert.True(File.Exists(Path.Combine(folder, file)), file + " is not installed");
            }
        }

        public void Dispose()
        {
            // Deleting recursively removes the registry, the add-on and the log together.
            Directory.Delete(Folder, true);
        }
    }
}
