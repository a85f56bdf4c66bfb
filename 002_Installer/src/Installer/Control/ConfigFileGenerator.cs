/*
 * Builds an application configuration file for the add-on executable and writes it as
 * "<identifier>.exe.config" in the installation folder. Every variant declares the .NET Framework
 * v4.0 runtime under <startup>, and the ConfigFileGeneratorType decides whether a <runtime>
 * section of assembly binding redirects follows. The XML is assembled line by line in a
 * StringBuilder and written in a single call at the end.
 */
using System;
using System.IO;
using System.Text;
using Installer.Model;

namespace Installer.Control
{
    public static class ConfigFileGenerator
    {
        public static void Generate(ConfigFileGeneratorType type, string identifier, string installationFolder)
        {
            // Elements are not indented; each AppendLine simply ends its line with
            // Environment.NewLine.
            var configFile = new StringBuilder();
            configFile.AppendLine("<?xml version=\"1.0\"?>");
            configFile.AppendLine("<configuration>");

            // The supportedRuntime entry is written for every type, so a DotNet4Support file
            // contains only this block inside <configuration>.
            configFile.AppendLine("<startup>");
            configFile.AppendLine("<supportedRuntime version=\"v4.0\" sku=\".NETFramework,Version=v4.0\"/>");
            configFile.AppendLine("</startup>");

            switch (type)
            {
                case ConfigFileGeneratorType.DotNet4Support:
                    break;
                case ConfigFileGeneratorType.DotNet4Support_Crystal2008:
                    // In the Crystal variant, each dependentAssembly below redirects version
                    // 13.0.2000.0 of one CrystalDecisions assembly to an older build: five go to
                    // 12.0.2000.0 and the two Enterprise assemblies to 12.0.1100.0. Adding an
                    // assembly means adding another dependentAssembly block with the same public
                    // key token inside assemblyBinding.
                    configFile.AppendLine("<runtime>");
                    configFile.AppendLine("<assemblyBinding xmlns=\"urn:schemas-microsoft-com:asm.v1\">");
                    configFile.AppendLine("<dependentAssembly>");
                    configFile.AppendLine("<assemblyIdentity name=\"CrystalDecisions.CrystalReports.Engine\" publicKeyToken=\"692fbea5521e1304\" culture=\"\"/>");
                    configFile.AppendLine("<bindingRedirect oldVersion=\"13.0.2000.0\" newVersion=\"12.0.2000.0\"/>");
                    configFile.AppendLine("</dependentAssembly>");

                    configFile.AppendLine("<dependentAssembly>");
                    configFile.AppendLine("<assemblyIdentity name=\"CrystalDecisions.Windows.Forms\" publicKeyToken=\"692fbea5521e1304\" culture=\"\"/>");
                    configFile.AppendLine("<bindingRedirect oldVersion=\"13.0.2000.0\" newVersion=\"12.0.2000.0\"/>");
                    configFile.AppendLine("</dependentAssembly>");

                    configFile.AppendLine("<dependentAssembly>");
                    configFile.AppendLine("<assemblyIdentity name=\"CrystalDecisions.Shared\" publicKeyToken=\"692fbea5521e1304\" culture=\"\"/>");
                    configFile.AppendLine("<bindingRedirect oldVersion=\"13.0.2000.0\" newVersion=\"12.0.2000.0\"/>");
                    configFile.AppendLine("</dependentAssembly>");

                    configFile.AppendLine("<dependentAssembly>");
                    configFile.AppendLine("<assemblyIdentity name=\"CrystalDecisions.ReportSource\" publicKeyToken=\"692fbea5521e1304\" culture=\"\"/>");
                    configFile.AppendLine("<bindingRedirect oldVersion=\"13.0.2000.0\" newVersion=\"12.0.2000.0\"/>");
                    configFile.AppendLine("</dependentAssembly>");

                    configFile.AppendLine("<dependentAssembly>");
                    configFile.AppendLine("<assemblyIdentity name=\"CrystalDecisions.Web\" publicKeyToken=\"692fbea5521e1304\" culture=\"\"/>");
                    configFile.AppendLine("<bindingRedirect oldVersion=\"13.0.2000.0\" newVersion=\"12.0.2000.0\"/>");
                    configFile.AppendLine("</dependentAssembly>");

                    configFile.AppendLine("<dependentAssembly>");
                    configFile.AppendLine("<assemblyIdentity name=\"CrystalDecisions.Enterprise.Framework\" publicKeyToken=\"692fbea5521e1304\" culture=\"\"/>");
                    configFile.AppendLine("<bindingRedirect oldVersion=\"13.0.2000.0\" newVersion=\"12.0.1100.0\"/>");
                    configFile.AppendLine("</dependentAssembly>");

                    configFile.AppendLine("<dependentAssembly>");
                    configFile.AppendLine("<assemblyIdentity name=\"CrystalDecisions.Enterprise.InfoStore\" publicKeyToken=\"692fbea5521e1304\" culture=\"\"/>");
                    configFile.AppendLine("<bindingRedirect oldVersion=\"13.0.2000.0\" newVersion=\"12.0.1100.0\"/>");
                    configFile.AppendLine("</dependentAssembly>");

                    configFile.AppendLine("</assemblyBinding>");
                    configFile.AppendLine("</runtime>");
                    break;
                // Any other value, such as an unchecked integer cast from the CTYPE= argument,
                // throws here before anything is written to disk.
                default:
                    throw new ArgumentException("type");
            }

            configFile.AppendLine("</configuration>");
            // File.WriteAllText replaces an existing file, and the identifier becomes the
            // executable's base name: identifier MyAddon gives MyAddon.exe.config.
            File.WriteAllText(Path.Combine(installationFolder, String.Format("{0}.exe.config", identifier)),configFile.ToString());
        }
    }
}
