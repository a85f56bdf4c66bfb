namespace ICSharpCode.SharpZipLib.Zip.Compression
{
    /// <summary>
    /// Deflate strategy
    /// </summary>
    public enum DeflateStrategy
    {
        /// <summary>
        /// The default strategy
        /// </summary>
        Default = 0,

        /// <summary>
        /// The filtered strategy is used for more filtered data
        /// </summary>
        Filtered = 1,

        /// <summary>
        /// The Huffman only strategy
        /// </summary>
        HuffmanOnly = 2,
    }
}
