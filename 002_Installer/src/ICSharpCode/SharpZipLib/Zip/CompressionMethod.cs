namespace ICSharpCode.SharpZipLib.Zip
{
    /// <summary>
    /// Identifies the compression method used for an archive entry.
    /// </summary>
    public enum CompressionMethod
    {
        /// <summary>
        /// The entry is stored (no compression)
        /// </summary>
        Stored = 0,

        /// <summary>
        /// The entry is Deflated
        /// </summary>
        Deflated = 8,

        /// <summary>
        /// Deflate64(tm)
        /// </summary>
        Deflate64 = 9,

        /// <summary>
        /// The entry is bzip2ed
        /// </summary>
        BZip2 = 11,

        /// <summary>
        /// Special compression method for use with AES encryption
        /// </summary>
        WinZipAES = 99,
    }
}
