/*
 * Tests the client agent from outside, by running BeasClientAgent.exe under mono-service for
 * signals, or through ServiceControlManager.exe for control codes. Both runs share an environment
 * that points Mono's event log at files in a per-test folder. Entries parses those files back in
 * order. Scripts put in the shared beas Temp folder record each run as a line in marks.txt, so a
 * test can check both what the agent ran and what it logged. Dispose removes the scripts and the
 * test folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using BeasClientAgent;
using Xunit;
using Agent = BeasClientAgent.BeasClientAgent;

namespace Tests
{
    /// <summary>
    /// Runs BeasClientAgent.exe under mono-service, or under the control manager's stand-in for
    /// control codes, and reads the event log entries and the marks of the scripts it runs.
    /// </summary>
    public class BeasClientAgentTests : IDisposable
    {
        /// <summary>
        /// These three match System.Diagnostics.EventLogEntryType's values for Error, Information
        /// and SuccessAudit, as written in each entry's "EntryType: N" line.
        /// </summary>
        private const int Error = 1;
        private const int Information = 4;
        private const int SuccessAudit = 8;

        private static readonly string AgentExe = Path.Combine(Programs.Output, "BeasClientAgent.exe");
        /// <summary>
        /// The agent's Temp folder under common application data is shared by every test, which is
        /// one reason Programs turns off parallel tests.
        /// </summary>
        private static readonly string BeasTemp = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "beas", "Temp");

        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder, event log
        /// and marks.
        /// </summary>
        private readonly string _folder = Programs.NewFolder();
        /// <summary>
        /// Scripts live outside _folder, so Dispose deletes them one by one.
        /// </summary>
        private readonly List<string> _scripts = new List<string>();

        private string EventLogFolder => Path.Combine(_folder, "eventlog");
        private string Marks => Path.Combine(_folder, "marks.txt");
        /// <summary>
        /// MONO_EVENTLOG_TYPE local:&lt;folder&gt; makes Mono write event log entries as files
        /// under that folder; MONO_IOMAP=all lets Windows-style paths resolve on Linux. A new
        /// dictionary is built on each read.
        /// </summary>
        private Dictionary<string, string> MonoEnvironment => new Dictionary<string, string> { { "MONO_EVENTLOG_TYPE", "local:" + EventLogFolder }, { "MONO_IOMAP", "all" } };

        [Fact]
        public void RunsAsAServiceThatPausesContinuesAndStopsBySignal()
        {
            var lockFile = Path.Combine(_folder, "agent.lock");
            // --no-daemon keeps mono-service in the foreground, so the started process is the one
            // the signals reach.
            using (var service = Programs.Start("mono-service", "--no-daemon -l:" + lockFile + " \"" + AgentExe + "\"", MonoEnvironment))
            {
                Programs.WaitFor(() => CatchesServiceSignals(service.Id), "mono-service's signal handlers");
                // The event source's folder appears once the agent has logged, so the service is
                // running when the signals arrive.
                Programs.WaitFor(() => Directory.Exists(Path.Combine(EventLogFolder, "Application", "beas Client Agent")), "the event source");
                Programs.Run("kill", "-USR1 " + service.Id);
                Programs.Run("kill", "-USR2 " + service.Id);
                // Still running a second after SIGUSR1 and SIGUSR2 shows that pause and continue
                // did not end the service.
                Assert.False(service.WaitForExit(1000));
                // kill without a signal name sends SIGTERM, which stops the service.
                Programs.Run("kill", service.Id.ToString());
                Assert.True(service.WaitForExit(30000));
            }
        }

        [Fact]
        public void ControlCode200RunsClientSetupSilently()
        {
            PutScript("ClientSetup.exe");

            Control(200);

            // The script writes its name and arguments, so this line proves code 200 ran
            // ClientSetup.exe with /SILENT.
            Assert.Equal(new[] { "ClientSetup.exe /SILENT" }, File.ReadAllLines(Marks));
            var entries = Entries();
            Assert.Contains(entries, entry => entry.Type == Information && entry.Message.StartsWith("Start Update Process."));
            Assert.Equal((SuccessAudit, "Update Process finished"), entries.Last());
        }

        [Fact]
        public void ControlCodes201To205RunTheirBatchFileAndOtherCodesAreOnlyLogged()
        {
            PutScript("beas_201.bat");

            Control(201, 7);

            // The trailing space comes from the script's "$*" being empty: the batch file gets no
            // arguments.
            Assert.Equal(new[] { "beas_201.bat " }, File.ReadAllLines(Marks));
            // Split('.')[0] keeps each message up to its first period, so only the headings are
            // compared; code 7 logs its receipt and nothing more.
            Assert.Equal(new[] { "Command Received: 201", "Start execute batch file (201)", "End execute batch file (201)", "Command Received: 7" }, Entries().Select(entry => entry.Message.Split('.')[0]));
        }

        [Fact]
        public void ServiceInstallerInstallsTheServiceThatMainRuns()
        {
            var installer = new BeasServiceInstaller();
            var serviceInstaller = installer.Installers.OfType<ServiceInstaller>().Single();

            using (var service = new Agent())
            {
                Assert.Equal(service.ServiceName, serviceInstaller.ServiceName);
            }
            Assert.Equal(ServiceStartMode.Automatic, serviceInstaller.StartType);
            Assert.Equal(ServiceAccount.LocalSystem, installer.Installers.OfType<ServiceProcessInstaller>().Single().Account);
        }

        [Fact]
        public void MissingBatchFileIsLoggedAsAnError()
        {
            // No script was put in Temp, so the batch file for 203 is missing.
            Control(203);

            var last = Entries().Last();
            Assert.Equal(Error, last.Type);
            Assert.StartsWith("Error execute batch file (203).", last.Message);
        }

        [Fact]
        public void UpdateWaitsForBeasToCloseAndGivesUpWhileItRuns()
        {
            PutScript("ClientSetup.exe");
            var beas = Path.Combine(_folder, "beas");
            // A copy of sleep named beas gives the agent a running process with that name.
            File.Copy("/bin/sleep", beas);
            Programs.Run("chmod", "+x " + beas);
            // 120 seconds outlasts the agent's waiting, so beas is still open when the agent gives
            // up.
            using (var process = Programs.Start(beas, "120"))
            {
                try
                {
                    Control(200);
                }
                finally
                {
                    // The kill sits in finally because Control asserts, so sleep does not outlive
                    // a failed test.
                    process.Kill();
                }
            }

            Assert.False(File.Exists(Marks));
            var entries = Entries();
            // Four waiting entries before the final error show that the agent checks several times
            // before giving up.
            Assert.Equal(4, entries.Count(entry => entry.Message.StartsWith("Waiting for beas to close")));
            Assert.Equal((Error, "Installation not possible, beas still open."), entries.Last());
        }

        /// <summary>
        /// mono-service catches SIGUSR1, SIGUSR2 and SIGTERM once it runs the service; until then they
        /// would end the process.
        /// </summary>
        private static bool CatchesServiceSignals(int processId)
        {
            // In /proc status masks, bit n-1 stands for signal n; the three bits give 0x200 |
            // 0x800 | 0x4000 = 0x4A00, so SigCgt must hold all of 0x4A00.
            const long signals = (1 << 9) | (1 << 11) | (1 << 14);
            // Substring(7) drops "SigCgt:", leaving a hex mask such as "0000000000004a00".
            var caught = File.ReadAllLines("/proc/" + processId + "/status").First(line => line.StartsWith("SigCgt:")).Substring(7).Trim();
            return (Convert.ToInt64(caught, 16) & signals) == signals;
        }

        /// <summary>
        /// Puts a script in the agent's Temp folder that writes its name and arguments to the marks.
        /// </summary>
        private void PutScript(string name)
        {
            var script = Path.Combine(BeasTemp, name);
            Directory.CreateDirectory(BeasTemp);
            // The script appends with >>, so each run adds one line of "name arguments" to the
            // marks.
            File.WriteAllText(script, "#!/bin/sh\necho \"$(basename \"$0\") $*\" >> \"" + Marks + "\"\n");
            Programs.Run("chmod", "+x " + script);
            _scripts.Add(script);
        }

        private void Control(params int[] controlCodes)
        {
            // Runs ServiceControlManager.exe with the agent's path and the codes, in the same Mono
            // environment, so entries land in this test's event log.
            Programs.Run("mono", "\"" + Path.Combine(Programs.Output, "ServiceControlManager.exe") + "\" \"" + AgentExe + "\" " + string.Join(" ", controlCodes), MonoEnvironment);
        }

        /// <summary>
        /// The Application log's entries in order, as Mono's local event log writes them: one
        /// numbered file each, with an "EntryType: N" line and the message last.
        /// </summary>
        private (int Type, string Message)[] Entries()
        {
            // File names are sorted as numbers, so 10.log comes after 9.log rather than before
            // 2.log as a string sort would put it.
            return Directory.GetFiles(Path.Combine(EventLogFolder, "Application"), "*.log")
                .OrderBy(file => int.Parse(Path.GetFileNameWithoutExtension(file)))
                .Select(file => File.ReadAllText(file))
                .Select(text => (int.Parse(text.Split('\n').First(line => line.StartsWith("EntryType: ")).Substring(11)), text.Substring(text.IndexOf('\n', text.IndexOf("ReplacementStrings: ")) + 1).Trim().TrimEnd((char)0)))
                .ToArray();
        }

        public void Dispose()
        {
            // The scripts go first because they sit outside the test folder.
            _scripts.ForEach(File.Delete);
            Directory.Delete(_folder, true);
        }
    }
}
