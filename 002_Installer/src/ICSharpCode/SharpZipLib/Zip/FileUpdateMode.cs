namespace ICSharpCode.SharpZipLib.Zip
{
    /// <summary>
    /// Enumeration defining File update mode for <see cref="WindowsNameTransform">WindowsNameTransform</see>.
    /// </summary>
    public enum FileUpdateMode
    {
        /// <summary>
        /// Use safe file updating where an old file is renamed to allow
        /// the new file to be read then the old file is removed.
        /// </summary>
        Safe,

        /// <summary>
        /// Directly read and update a file.
        /// </summary>
        Direct,
    }
}
