using System;

namespace ICSharpCode.SharpZipLib.Core
{
    using System;

    /// <summary>
    /// Delegate for handling errors during file processing.
    /// </summary>
    public delegate void FileFailureHandler(object sender, ScanFailureEventArgs e);
}
