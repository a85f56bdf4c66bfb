namespace ICSharpCode.SharpZipLib.Core
{
    /// <summary>
    /// A delegate invoked during processing of files or directories
    /// </summary>
    public delegate void ProcessFileHandler(object sender, ScanEventArgs e);
}
