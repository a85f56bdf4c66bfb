using System;

namespace Installer.Model
{
    /// <summary>
    /// Progress of an install: Progress of Total files while InProgress, both zero at Begin and End.
    /// </summary>
    public class InstallNotificationEventArgs : EventArgs
    {
        public InstallNotificationEventArgs(InstallState state, int progress, int total)
        {
            State = state;
            Progress = progress;
            Total = total;
        }

        public InstallState State { get; private set; }
        public int Progress { get; private set; }
        public int Total { get; private set; }
    }
}
