using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace ICSharpCode.SharpZipLib.Zip
{
    using System;
    using System.IO;
    using ICSharpCode.SharpZipLib.Zip;

    /// <summary>
    /// An interface for obtaining information about an archive and how its
    /// contents are laid out.
    /// </summary>
    public interface IArchiveStorage
    {
        /// <summary>
        /// Get a value indicating how Zip files are updated.
        /// </summary>
        FileUpdateMode UpdateMode { get; }

        /// <summary>
        /// Get a stream to use for writing to the archive.
        /// </summary>
        Stream GetTemporaryOutput();

        /// <summary>
        /// Convert a temporary output stream to its final form.
        /// </summary>
        Stream ConvertTemporaryToFinal();

        /// <summary>
        /// Make a temporary copy of a stream.
        /// </summary>
        /// <param name="stream">The <see cref="Stream"/> to copy.</param>
        Stream MakeTemporaryCopy(Stream stream);

        /// <summary>
        /// Return a stream suitable for performing direct updates on the original source.
        /// </summary>
        /// <param name="stream">The <see cref="Stream"/> returned should be used rather than the original source stream.</param>
        /// <returns>Return the <see cref="Stream"/> to use for updating or null if direct updating is not supported.</returns>
        /// <exception cref="ZipException">The stream could not be opened successfully.</exception>
        Stream OpenForDirectUpdate(Stream stream);

        /// <summary>
        /// Disposes the storage.
        /// </summary>
        void Dispose();
    }
}
