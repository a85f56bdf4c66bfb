/*
 * Runs as a Windows service that does work only when it receives custom control commands. Command
 * 200 starts a silent installer from a temp folder under the common application data directory.
 * Commands 201 to 205 each run a matching batch file from the same folder. Before the installer
 * starts, UpdateBeas polls IsProcessOpen until the target application has closed. Every step
 * writes to the Application event log under a fixed source, which the constructor creates if it is
 * missing. The installer class registers the service to run as LocalSystem with automatic start,
 * and starts it as soon as installation finishes.
 */
using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.ServiceProcess;
using System.Threading;

namespace BeasClientAgent
{
    /// <summary>
    /// Essential beas Client Agent
    /// This services does the update for beas enterprise client.
    /// </summary>
    class BeasClientAgent : ServiceBase
    {
        /// <summary>
        /// The service name and event log source set here must match the names used by the
        /// installer and by every WriteEntry call. Creating an event source needs administrative
        /// rights.
        /// </summary>
        public BeasClientAgent()
        {
            this.ServiceName = "beas Client Agent";
            //Eventlog
            this.EventLog.Source = "beas Client Agent";
            this.EventLog.Log = "Application";
            //Possible Service commands
            this.CanHandlePowerEvent = true;
            this.CanHandleSessionChangeEvent = true;
            this.CanPauseAndContinue = true;
            this.CanShutdown = true;
            this.CanStop = true;
            //Create Eventlog-Source
            if (!EventLog.SourceExists("beas Client Agent"))
            {
                EventLog.CreateEventSource("beas Client Agent", "Application");
            }
        }

        /// <summary>
        /// Hands control to the Service Control Manager and returns only when the service stops.
        /// </summary>
        static void Main()
        {
            ServiceBase.Run(new BeasClientAgent());
        }
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
        protected override void OnStart(string[] args)
        {
            base.OnStart(args);
        }
        protected override void OnStop()
        {
            base.OnStop();
        }
        protected override void OnPause()
        {
            base.OnPause();
        }
        protected override void OnContinue()
        {
            base.OnContinue();
        }
        protected override void OnShutdown()
        {
            base.OnShutdown();
        }
        //CustomCommands 200-205
        protected override void OnCustomCommand(int command)
        {
            // Commands 200 to 205 are handled and every other number is only logged. For example,
            // command 203 runs the batch file whose name ends in _203.bat.
            base.OnCustomCommand(command);
            EventLog.WriteEntry("beas Client Agent", "Command Received: " + command, EventLogEntryType.Information);
            if (command == 200)
            {
                // This call blocks the handler until the installer exits or the wait gives up.
                UpdateBeas();
            }
            else if (command >= 201 && command <= 205)
            {
                ExecuteBatch(command);
            }
        }
        protected override bool OnPowerEvent(PowerBroadcastStatus powerStatus)
        {
            return base.OnPowerEvent(powerStatus);
        }
        protected override void OnSessionChange(SessionChangeDescription changeDescription)
        {
            base.OnSessionChange(changeDescription);
        }
        public static void UpdateBeas()
        {
            try
            {
                //Define path
                String InstallerFile = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\beas\\Temp\\ClientSetup.exe";

                EventLog.WriteEntry("beas Client Agent", "Start Update Process. Start Installer in Temp folder. File:" + InstallerFile, EventLogEntryType.Information);
                //Try only 4*5 seconds to close beas
                int i = 1;
                // Polls at most four times with a 5-second sleep each, so the wait is about 20
                // seconds at most. Setting i to 5 ends the loop as soon as the process is gone.
                while (i <= 4)
                {
                    //Check if beas is still open
                    if (IsProcessOpen("beas"))
                    {
                        Thread.Sleep(5000);
                        EventLog.WriteEntry("beas Client Agent", "Waiting for beas to close: " + i, EventLogEntryType.Information);
                        i++;
                    }
                    else
                    {
                        i = 5;
                    }
                }
                // Checked again because the application may still be open after the fourth wait.
                // If it is open on all four polls, the error entry is written instead.
                if (!IsProcessOpen("beas"))
                {
                    ProcessStartInfo PInfo = new ProcessStartInfo();
                    Process Setup = new Process();

                    // With UseShellExecute false the executable is started directly, and /SILENT
                    // is passed to it as its argument.
                    PInfo.UseShellExecute = false;
                    PInfo.FileName = InstallerFile;
                    PInfo.Arguments = "/SILENT";
                    PInfo.WindowStyle = ProcessWindowStyle.Normal;
                    Setup.StartInfo = PInfo;
                    Setup.Start();

                    // Waiting here keeps the finished entry from being logged before the installer
                    // has exited.
                    Setup.WaitForExit();
                    Setup.Dispose();

                    EventLog.WriteEntry("beas Client Agent", "Update Process finished", EventLogEntryType.SuccessAudit);
                }
                else
                {
                    EventLog.WriteEntry("beas Client Agent", "Installation not possible, beas still open.", EventLogEntryType.Error);
                }
            }
            catch (Exception e)
            {
                // Failures, such as a missing installer file, are logged instead of thrown, so the
                // service keeps running.
                EventLog.WriteEntry("beas Client Agent", e.Message, EventLogEntryType.Error);
            }
        }
        public static void ExecuteBatch(int command)
        {
            try
            {
                // The command number is part of the file name, so each of 201 to 205 maps to its
                // own batch file.
                String BatchFile = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\beas\\Temp\\beas_" + command + ".bat";
                EventLog.WriteEntry("beas Client Agent", "Start execute batch file (" + command + "). File:" + BatchFile, EventLogEntryType.Information);
                var process = Process.Start(BatchFile);
                // Waiting for the process means the end entry is written only after the batch file
                // completes.
                process.WaitForExit();
                process.Dispose();
                EventLog.WriteEntry("beas Client Agent", "End execute batch file (" + command + "). File:" + BatchFile, EventLogEntryType.Information);
            }
            catch (Exception e)
            {
                EventLog.WriteEntry("beas Client Agent", "Error execute batch file (" + command + "). Error: " + e.Message, EventLogEntryType.Error);
            }
        }
        public static bool IsProcessOpen(string name)
        {
            // Both sides are lowercased, so the match ignores case. ProcessName carries no .exe
            // extension, so callers pass the bare name.
            name = name.ToLower();
            foreach (Process clsProcess in Process.GetProcesses())
            {
                if (clsProcess.ProcessName.ToLower() == name)
                {
                    // Every match is logged, so each poll in UpdateBeas that finds the application
                    // adds one entry. The first match returns at once.
                    EventLog.WriteEntry("beas Client Agent", "Process found: " + clsProcess.ProcessName, EventLogEntryType.Information);
                    return true;
                }
            }
            return false;
        }
    }


#region Service Installer
    /// <summary>
    /// RunInstaller lets installation tools find this class and register the service with the
    /// settings below.
    /// </summary>
    [RunInstaller(true)]
    public class BeasServiceInstaller : Installer
    {
        public BeasServiceInstaller()
        {
            ServiceProcessInstaller ServiceProcessInstaller = new ServiceProcessInstaller();
            ServiceInstaller ServiceInstaller = new ServiceInstaller();

            //Service should be run as local system
            ServiceProcessInstaller.Account = ServiceAccount.LocalSystem;
            // With the LocalSystem account, no username or password is needed.
            ServiceProcessInstaller.Username = null;
            ServiceProcessInstaller.Password = null;

            //Servicename and properties
            ServiceInstaller.DisplayName = "beas Client Agent";
            ServiceInstaller.Description = "This service manage updates for beas Manufacturing Application";
            ServiceInstaller.StartType = ServiceStartMode.Automatic;
            ServiceInstaller.DelayedAutoStart = false;
            // Must equal the name set in the service constructor and the name used by the
            // controller in the AfterInstall handler.
            ServiceInstaller.ServiceName = "beas Client Agent";

            Installers.Add(ServiceProcessInstaller);
            Installers.Add(ServiceInstaller);

            // This handler starts the service right after installation instead of waiting for the
            // next boot.
            AfterInstall += new InstallEventHandler(BeasServiceInstaller_AfterInstall);
        }


        private void BeasServiceInstaller_AfterInstall(object sender, InstallEventArgs e)
        {
            // Looks up the service by name. Start only sends the start request and does not wait
            // for the service to reach the running state.
            using (ServiceController service = new ServiceController("beas Client Agent"))
            {
                service.Start();
            }
        }
    }
        #endregion
}
