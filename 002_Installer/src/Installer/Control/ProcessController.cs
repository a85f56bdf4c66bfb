/*
 * Force-kills, by process name, the add-on (named by its product identifier) plus SENDFEEDBACK and
 * HH before uninstall deletes files. Each name is handled in its own try block, so a failure with
 * one name does not stop the others.
 */
using System;
using System.Diagnostics;
using Installer.Model;

namespace Installer.Control
{
    public class ProcessController
    {
        protected readonly CommandLineParameters _commandLineParameters;


        public ProcessController(CommandLineParameters commandLineParameters)
        {
            _commandLineParameters = commandLineParameters;
        }


        public void KillRunningInstancesToEnsureSuccessfulDeletion()
        {
            // Handle the add-on.
            try
            {
                // GetProcessesByName takes a name without the .exe extension; an exception while
                // killing one process skips the rest of that name's processes.
                var process = Process.GetProcessesByName(_commandLineParameters.ProductIdentifier.ToUpperInvariant());
                foreach (var p in process)
                {
                    p.Kill();
                }
            }
            catch { /* Do nothing */ }

            // Send feedback.
            try
            {
                var process = Process.GetProcessesByName("SENDFEEDBACK");
                foreach (var p in process)
                {
                    p.Kill();
                }
            }
            catch { /* Do nothing */ }

            // Help
            try
            {
                var process = Process.GetProcessesByName("HH");
                foreach (var p in process)
                {
                    p.Kill();
                }
            }
            catch { /* Do nothing */ }
        }
    }
}
