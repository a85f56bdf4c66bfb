using System.IO;

namespace ICSharpCode.SharpZipLib.Zip
{
    using System.IO;

    /// <summary>
    /// Represents a source of data that can't be evaluated more than once.
    /// </summary>
    public interface IStaticDataSource
    {
        /// <summary>
        /// Get a source stream that can be used for static data.
        /// </summary>
        Stream GetSource();
    }
}
