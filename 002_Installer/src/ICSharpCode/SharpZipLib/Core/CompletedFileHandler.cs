using System;

namespace ICSharpCode.SharpZipLib.Core
{
    using System;

    /// <summary>
    /// Delegate invoked when a file has been completely scanned.
    /// </summary>
    public delegate void CompletedFileHandler(object sender, ScanEventArgs e);
}
