/*
 * Extracts the file entries of a zip archive into a target folder with SharpZipLib. The archive is
 * read fully into memory, each entry name is resolved against the target folder, and entries that
 * resolve outside it are skipped.
 */
using System.IO;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;

namespace Installer.Control
{
    static class ZipController
    {
        public static void UnzipToFolder(string zipFile, string targetFolder)
        {
            UnzipToFolder(File.ReadAllBytes(zipFile), targetFolder);
        }

        private static void UnzipToFolder(byte[] data, string targetFolder)
        {
            var memoryStream = new MemoryStream();
            memoryStream.Write(data, 0, data.Length);

            ZipFile zipFile = null;
            var baseFolder = GetFolderWithSeparator(targetFolder);
            try
            {
                zipFile = new ZipFile(memoryStream);

                foreach (ZipEntry zipEntry in zipFile)
                {
                    // Directory entries are skipped; needed folders are created from each file's
                    // path instead.
                    if (!zipEntry.IsFile) continue;

                    string entryName = zipEntry.Name;

                    string fullZipToPath = Path.GetFullPath(Path.Combine(baseFolder, entryName));
                    // Entries whose resolved path leaves the target are skipped silently: base
                    // C:\app\ with ..\x.dll resolves to C:\x.dll, which fails this prefix test.
                    if (!fullZipToPath.StartsWith(baseFolder, System.StringComparison.OrdinalIgnoreCase)) continue;

                    byte[] buffer = new byte[4096];

                    Stream zipStream = zipFile.GetInputStream(zipEntry);

                    string directoryName = Path.GetDirectoryName(fullZipToPath);
                    
                    if (!string.IsNullOrEmpty(directoryName) && !Directory.Exists(directoryName))
                        Directory.CreateDirectory(directoryName);

                    // File.Create overwrites any existing file at that path.
                    using (FileStream streamWriter = File.Create(fullZipToPath))
                    {
                        StreamUtils.Copy(zipStream, streamWriter, buffer);
                    }
                }
            }
            finally
            {
                // Closing in finally releases the archive and memory stream even when extraction
                // throws midway.
                if (zipFile != null)
                {
                    zipFile.Close();
                }

                memoryStream.Close();
            }
        }

        /// <summary>
        /// Returns the full path with a trailing separator so prefix checks match whole folder
        /// names: C:\app becomes C:\app\, which C:\app2\f does not start with. Null or empty means
        /// the current directory.
        /// </summary>
        private static string GetFolderWithSeparator(string folder)
        {
            var fullFolder = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            if (!fullFolder.EndsWith(Path.DirectorySeparatorChar.ToString()) && !fullFolder.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
            {
                fullFolder += Path.DirectorySeparatorChar;
            }
            return fullFolder;
        }
    }
}
