/*
 * Turns the single command-line argument into a CommandLineParameters object. The argument is
 * split on '|', and each entry is matched case-insensitively against keyword flags and KEY=value
 * pairs. Later entries override earlier ones, and unknown entries are ignored. For Install and
 * Upgrade the last two entries are also read by position. A wrong argument count or a missing ID=
 * value throws ApplicationException.
 */
using System;
using Installer.Model;

namespace Installer.Control
{
    internal static class CommandLineParameterController
    {
        internal static CommandLineParameters GetCommandLineParameters()
        {
            // GetCommandLineArgs puts the program path at index 0, so a count of 2 means exactly
            // one user argument; zero or several user arguments are both rejected.
            var count = Environment.GetCommandLineArgs().Length;
            if (count != 2)
                throw new ApplicationException( string.Format("SAP Business One Installer must be run in the SAP Business One Client. See installation Guide for more information (Expected 2+ Commandline aguments but received {0})", count)) ;

            // RemoveEmptyEntries drops blanks, so "ID=A||SILENT|" yields just two entries.
            var parameters = Environment.GetCommandLineArgs()[1].Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
            var installerAction = InstallerAction.Install;
            var productIdentifier = String.Empty;
            var urlToOpen = String.Empty;
            var showEndUserLicenseAgreement = false;
            var silent = false;
            var language = Language.English;
            var x64 = false;
            var productName = "Add-on";
            string installDllPath = null;
            string installDllFile = null;
            string defaultInstallPath = null;
            ConfigFileGeneratorType type = ConfigFileGeneratorType.DotNet4Support;

            for (var i = 0; i < parameters.Length; i++)
            {
                var parameter = parameters[i];
                // Matching uses an upper-cased, trimmed copy, but values are cut from the original
                // text so their case survives: " id=MyAddon" yields "MyAddon".
                var parameterUpper = parameter.ToUpper().Trim();

                if (parameterUpper.StartsWith("ID="))
                {
                    productIdentifier = parameter.Trim().Substring(3).Trim();
                }
                else if (parameterUpper.StartsWith("X64"))
                {
                    // Any entry that merely begins with X64 sets this, and the flag later appends
                    // "_X64" to the registry identifier.
                    x64 = true;
                }
                else if (parameterUpper.StartsWith("NAME="))
                {
                    productName = parameter.Trim().Substring(5).Replace("_", " ");
                }
                else if (parameterUpper.StartsWith("LANGUAGE="))
                {
                    // Only DA and NO change the language; any other code leaves English in place.
                    switch (parameter.Trim().Substring(9).ToUpper().Trim())
                    {
                        case "DA":
                            language = Language.Danish;
                            break;
                        case "NO":
                            language = Language.Norwegian;
                            break;
                    }
                }
                else if (parameterUpper.StartsWith("URL="))
                {
                    urlToOpen = parameter.Trim().Substring(4).Trim();
                }
                else if (parameterUpper.StartsWith("CTYPE="))
                {
                    // A non-numeric value makes Convert.ToInt32 throw FormatException; an integer
                    // outside the enum is cast unchecked and later rejected by ConfigFileGenerator
                    // with ArgumentException.
                    type = (ConfigFileGeneratorType)Convert.ToInt32(parameter.Trim().Substring(6).Trim());
                }
                else if (parameterUpper == "UNINSTALL")
                {
                    // UNINSTALL and UPGRADE write the same variable, so whichever appears last
                    // wins.
                    installerAction = InstallerAction.Uninstall;
                }
                else if (parameterUpper == "EULA")
                {
                    showEndUserLicenseAgreement = true;
                }
                else if (parameterUpper == "SILENT")
                {
                    silent = true;
                }
                else if (parameterUpper == "UPGRADE")
                {
                    installerAction = InstallerAction.Upgrade;
                }
            }

            // Install and Upgrade both install, so both read the positional entries.
            if (installerAction == InstallerAction.Install || installerAction == InstallerAction.Upgrade)
            {
                // The positional entries also pass through the keyword loop above; at least two
                // entries are needed here, or the index goes negative and throws.
                int positionOfDefaultInstallPathParameter = parameters.Length - 2;
                int positionOfInstallDllFileParameter = parameters.Length - 1;

                defaultInstallPath = parameters[positionOfDefaultInstallPathParameter];
                // The folder is the last entry minus its final 19 characters, so that entry must
                // be at least 19 characters long or Substring throws.
                installDllPath = parameters[positionOfInstallDllFileParameter].Substring(0, parameters[positionOfInstallDllFileParameter].Length - 19);
                installDllFile = parameters[positionOfInstallDllFileParameter];
            }

            if (String.IsNullOrEmpty(productIdentifier))
                throw new ApplicationException("Installers CommandLine arguments are incomplete (No add-on identifier was provided)");

            return new CommandLineParameters(installerAction, productIdentifier, productName, language, urlToOpen, showEndUserLicenseAgreement, installDllPath, defaultInstallPath, installDllFile, x64, type, silent);
        }
    }
}
