/*
 * Writes and removes a Timestamp.ini marker file in an install folder.
 */
using System;
using System.IO;

namespace Installer.Control
{
    public class FolderController
    {
        private const string TimestampFileName = "Timestamp.ini";
        private const string TimestampFormat = "yyyyMMdd_HHmmss";

        public static void CreateTimestamp(string path)
        {
            // UTC time is written as yyyyMMdd_HHmmss (15 characters), and the file is overwritten
            // rather than appended to.
            var timestamp = DateTime.UtcNow;
            using (StreamWriter sw = new StreamWriter(path + Path.DirectorySeparatorChar + TimestampFileName, false))
            {
                sw.WriteLine(timestamp.ToString(TimestampFormat));
            }
        }

        public static void RemoveTimestamp(string path)
        {
            var fullPath = path + Path.DirectorySeparatorChar + TimestampFileName;
            // Removal is a no-op when the file does not exist.
            if (File.Exists(fullPath))
                File.Delete(fullPath);
        }
    }
}
