namespace ICSharpCode.SharpZipLib.Zip
{
    /// <summary>
    /// Defines factory methods for creating new tagged data instances.
    /// </summary>
    internal interface ITaggedDataFactory
    {
        /// <summary>
        /// Get data for a specified tag value.
        /// </summary>
        /// <param name="tag">The tag ID to find.</param>
        /// <param name="data">The buffer containing the data.</param>
        /// <param name="offset">The offset of the first byte in the buffer.</param>
        /// <param name="count">The number of bytes in the buffer to used.</param>
        /// <returns></returns>
        ITaggedData Create(short tag, byte[] data, int offset, int count);
    }
}
