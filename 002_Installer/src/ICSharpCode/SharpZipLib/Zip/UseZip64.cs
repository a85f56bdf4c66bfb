namespace ICSharpCode.SharpZipLib.Zip
{
    /// <summary>
    /// The options for creating Zip64 extended information.
    /// </summary>
    public enum UseZip64
    {
        /// <summary>
        /// Zip64 extended information is not placed in the header.
        /// This allows writing of uncompressed and compressed data sizes
        /// greater than 0xffffffff.
        /// </summary>
        Off, 

        /// <summary>
        /// Zip64 extended information is always placed in the header;
        /// </summary>
        On,

        /// <summary>
        /// Zip64 extended information will be placed if the size of the entry exceeds 0xffffffff or
        /// -1 is specified as the size and the stream is not seekable.
        /// </summary>
        Dynamic,
    }
}
