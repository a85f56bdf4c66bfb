/*
 * Stops running copies of the add-on, whose process name is the upper-cased product identifier,
 * before installation, after asking the user once.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using Installer.Model;

namespace Installer.Control
{
    public class ProcessControllerGui : ProcessController
    {
        private readonly Translation _translation;
        public ProcessControllerGui(CommandLineParameters commandLineParameters, Translation translation) : base(commandLineParameters)
        {
            _translation = translation;
        }

        public void CheckAndKillRunningProcessesThatPreventInstallation()
        {
            // Any exception, from the process lookup, the prompt or Kill, ends the loop silently
            // and installation proceeds.
            try
            {
                var isFirstRun = true;
                var killProcess = false;
                var instanceName = _commandLineParameters.ProductIdentifier.ToUpperInvariant();
// ReSharper disable once LoopCanBeConvertedToQuery - eh.. it's more readable this way. Sure, it shouldn't be but hell.
                foreach (var process in Process.GetProcessesByName(instanceName))
                {
                    // Only the first matching process triggers the prompt; that answer applies to
                    // every remaining match, so answering No leaves all instances running.
                    if (isFirstRun)
                    {
                        if (MessageBox.Show(string.Format(_translation.AddonRunningCloseItNow, _commandLineParameters.ProductName), _translation.Confirm, MessageBoxButtons.YesNo) == DialogResult.Yes)
                        {
                            killProcess = true;
                        }
                        isFirstRun = false;
                    }
                    if (killProcess) process.Kill();
                    
                }

            }
// ReSharper disable once EmptyGeneralCatchClause
            catch { }
        }

    }
}
