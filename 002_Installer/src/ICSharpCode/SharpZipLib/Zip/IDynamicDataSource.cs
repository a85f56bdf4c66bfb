using System.IO;

namespace ICSharpCode.SharpZipLib.Zip
{
    using System.IO;

    /// <summary>
    /// Represents a source of date that can be evaluated multiple times.
    /// </summary>
    public interface IDynamicDataSource
    {
        /// <summary>
        /// Return a <see cref="Stream"/> suitable for reading raw entry data
        /// </summary>
        /// <param name="entry">The <see cref="ZipEntry"/> to open for reading.</param>
        /// <param name="name">The file name for the source.</param>
        /// <returns>Returns a <see cref="Stream"/> suitable for reading raw (un compressed) data.</returns>
        Stream GetSource(ZipEntry entry, string name);
    }
}
