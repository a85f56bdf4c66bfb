using System;

namespace Installer.Model
{
    /// <summary>
    /// Where an embedded file is written first (SourcePath) and where it ends up (TargetPath).
    /// </summary>
    public class EmbeddedFileInfo
    {
        public EmbeddedFileInfo(String sourcePath, String targetPath)
        {
            SourcePath = sourcePath;
            TargetPath = targetPath;
        }

        public String SourcePath { get; private set; }
        public String TargetPath { get; private set; }
    }
}
