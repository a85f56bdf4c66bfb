namespace ICSharpCode.SharpZipLib.Core
{
    /// <summary>
    /// Directory processing progress delegate.
    /// </summary>
    public delegate void ProgressHandler(object sender, ProgressEventArgs e);
}
