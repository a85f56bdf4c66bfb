using System;

namespace ICSharpCode.SharpZipLib.Core
{
    using System;

    /// <summary>
    /// Delegate for handling errors during directory processing.
    /// </summary>
    public delegate void DirectoryFailureHandler(object sender, ScanFailureEventArgs e);
}
