/*
 * Optional file tracing; both methods carry Conditional attributes, so calls to them are removed
 * unless the calling code is compiled with DEBUG or TRACE defined.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Installer.Control
{
    public static class TraceHelper
    {
        [Conditional("DEBUG"), Conditional("TRACE")]
// ReSharper disable once UnusedMember.Global
        public static void CreateTraceListener()
        {
            //We want to write the trace to e.g. C:\ElderixInstallerLog.txt
            var drive = Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.System));
            // The log file sits at the root of the drive holding the system folder; AutoFlush
            // writes each entry out immediately.
            Trace.Listeners.Add(new TextWriterTraceListener(drive + "ElderixInstallerLog.txt"));
            Trace.AutoFlush = true;
        }

        [Conditional("DEBUG"), Conditional("TRACE")]
        public static void WriteTraceEntry(string message)
        {
            Trace.Write(string.Format("{0}: {1}{2}", DateTime.Now.ToString("yyyy-MM-dd-HH:mm:ss"), message, Environment.NewLine));
        }
    }
}
