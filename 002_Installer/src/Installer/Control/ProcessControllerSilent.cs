/*
 * Adds an install-time variant of the base class's process killing that stops only the add-on's
 * own processes, leaving SENDFEEDBACK and HH running.
 */
using System;
using Installer.Model;
using System.Diagnostics;

namespace Installer.Control
{
    public class ProcessControllerSilent : ProcessController
    {
        public ProcessControllerSilent(CommandLineParameters commandLineParameters) : base(commandLineParameters) { }

        public void CheckAndKillRunningProcessesThatPreventInstallation()
        {
           // Kill the add-on if it is running.
            try
            {
                // Any error, such as being refused permission to kill, is swallowed, so
                // installation proceeds even if the add-on is still running.
                var process = Process.GetProcessesByName(_commandLineParameters.ProductIdentifier.ToUpperInvariant());
                foreach (var p in process)
                {
                    p.Kill();
                }
            }
            catch { /* Do nothing */}
        }
    }
}
