/*
 * Copies resources embedded in an assembly into an add-on install folder. MoveEmbeddedFile hands
 * the package zip to extraction and routes every other resource under Installer.InstallParts.
 * through GetEmbeddedFileInfo. That method strips the namespace and, when the rest begins with a
 * known culture or folder prefix, points the target into a matching subfolder. Each file is first
 * written as a .tmp beside its target and then moved into place over any existing file. Resources
 * outside that namespace are ignored.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using Installer.Model;

namespace Installer.Control
{
    public class EmbeddedFileController
    {
        // Some files need to be moved to specifik folders. When a file is embedded it needs the following prefix in order to make the installer move the file
        // to the correct folder.
        // Neutral culture (References: http://msdn.microsoft.com/en-us/library/bd19904d.aspx and http://msdn.microsoft.com/en-us/library/ee825488.aspx) 
        // ar, bg, ca, zh, cs, da, nl, et, fi, fr, de, el, he, hu, it, ja, ko, ms, nn, pl, pt, ro, ru, sr, sk, es, sv, th, tr, uk

        public void MoveEmbeddedFile(Assembly assembly, String embeddedFile, String installFolder)
        {
            // The package is recognised by its full resource name and is unzipped rather than
            // copied as one file.
            if (embeddedFile == "Installer.InstallParts.AddonFilesPackage.zip")
            {
                ExtractZipFile(assembly, embeddedFile, installFolder);
                return;
            }

            if (embeddedFile.StartsWith("Installer.InstallParts."))
            {
                var files = GetEmbeddedFileInfo(embeddedFile, installFolder, true);
                MoveFile(embeddedFile, files.TargetPath, files.SourcePath, assembly);
            }
        }

        private void ExtractZipFile(Assembly assembly, string embeddedFile, string installFolder)
        {
            // The zip is staged in the install folder itself and deleted after extraction; if
            // unzipping throws, that deletion is skipped and the exception reaches the caller.
            const String zipFileName = @"AddonFilesPackage.zip";
            var tempFullPath = installFolder + "\\" + zipFileName;

            if (File.Exists(tempFullPath)) File.Delete(tempFullPath);
            using (var sourceStream = assembly.GetManifestResourceStream(embeddedFile))
            using (var targetFileStream = File.Create(tempFullPath))
            {
                var srcBytes = new byte[sourceStream.Length];
                sourceStream.Read(srcBytes, 0, (int)sourceStream.Length);
                targetFileStream.Write(srcBytes, 0, (int)sourceStream.Length);
            }

            // Perform the unzip operation.
            ZipController.UnzipToFolder(tempFullPath, installFolder);

            // Delete the zip file.
            if (File.Exists(tempFullPath)) File.Delete(tempFullPath);
        }


        private static void MoveFile(string embeddedFile, string targetPath, string sourcePath, Assembly assembly)
        {
            // The resource goes to the .tmp path first, and the old target is deleted and replaced
            // only after that write succeeds, so a failed read leaves the previous file in place.
            if (File.Exists(sourcePath))
                File.Delete(sourcePath);

            using (var sourceStream = assembly.GetManifestResourceStream(embeddedFile))
            using (var targetFileStream = File.Create(sourcePath))
            {
                var srcBytes = new byte[sourceStream.Length];
                sourceStream.Read(srcBytes, 0, (int)sourceStream.Length);
                targetFileStream.Write(srcBytes, 0, (int)sourceStream.Length);
            }


            if (File.Exists(targetPath))
                File.Delete(targetPath);

            // Move file 
            File.Move(sourcePath, targetPath);
        }


        private static void CreateSubfolderAndAdjustPaths(String installFolder, String filename, ref String targetPath, ref String sourcePath, Boolean createFolderIfItDoesNotExist)
        {
            // Every prefix is tried in turn, and a later match overwrites the paths set by an
            // earlier one; names with no known prefix keep the paths built in GetEmbeddedFileInfo.
            foreach (var aCulture in CultureInfo.GetCultures(CultureTypes.NeutralCultures))
            {
                var languageCode = aCulture.Name;
                AdjustPath(filename, languageCode, installFolder, ref targetPath, ref sourcePath, createFolderIfItDoesNotExist, null);
            }

            // These names use an underscore in the resource but a hyphen on disk: "pt_br.X.dll"
            // lands in the pt-br folder.
            AdjustPath(filename, "pt_br", installFolder, ref targetPath, ref sourcePath, createFolderIfItDoesNotExist, "pt-br");
            AdjustPath(filename, "zh_chs", installFolder, ref targetPath, ref sourcePath, createFolderIfItDoesNotExist, "zh-chs");

            AdjustPath(filename, "DocumentationFolder", installFolder, ref targetPath, ref sourcePath, createFolderIfItDoesNotExist, null);
            AdjustPath(filename, "ResourceFolder", installFolder, ref targetPath, ref sourcePath, createFolderIfItDoesNotExist, null);
        }

        private static void AdjustPath(string filename, string prefix, string installFolder, ref string targetPath, ref string sourcePath, bool createFolderIfItDoesNotExist, string realSubFolderName)
        {
            // The match is case-sensitive and requires the dot, so "da.Foo.dll" matches prefix da
            // while "data.txt" does not.
            if (filename.StartsWith(prefix + "."))
            {
                // With no real folder name, the folder is the text before the first dot, which
                // equals the prefix: "da.Foo.dll" gives installFolder\da.
                var subfolder = String.IsNullOrEmpty(realSubFolderName) ? installFolder + Path.DirectorySeparatorChar + filename.Substring(0, filename.IndexOf('.')) : installFolder + Path.DirectorySeparatorChar + realSubFolderName;

                if (createFolderIfItDoesNotExist && !Directory.Exists(subfolder))
                    Directory.CreateDirectory(subfolder);

                // Only the prefix and its dot are removed, so "da.Foo.dll" becomes target
                // da\Foo.dll with temporary file da\Foo.dll.tmp in the same folder.
                targetPath = subfolder + Path.DirectorySeparatorChar + filename.Substring(prefix.Length + 1);
                sourcePath = subfolder + Path.DirectorySeparatorChar + filename.Substring(prefix.Length + 1) + ".tmp";
            }
        }

        /// <summary>
        /// With createFolderIfItDoesNotExist false the paths are only computed, which lets the
        /// install error path name a failing file without creating folders.
        /// </summary>
        public static EmbeddedFileInfo GetEmbeddedFileInfo(string embeddedFile, string installFolder, Boolean createFolderIfItDoesNotExist)
        {
            var filename = embeddedFile.Replace("Installer.InstallParts.", "");
            var targetPath = installFolder + Path.DirectorySeparatorChar + filename;
            var sourcePath = targetPath + ".tmp";
            CreateSubfolderAndAdjustPaths(installFolder, filename, ref targetPath, ref sourcePath, createFolderIfItDoesNotExist);
            return new EmbeddedFileInfo(sourcePath, targetPath);
        }
    }
}
