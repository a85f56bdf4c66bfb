/*
 * Holds the user-facing texts for the language chosen on the command line, and the parsed
 * command-line settings. Translation picks a complete set of strings in its constructor
 * (Norwegian, Danish or, for any other Language, English) and exposes them through read-only
 * properties. CommandLineParameters is an immutable carrier built by
 * CommandLineParameterController. It keeps the language private and hands out a Translation
 * through GetTranslation, while the controllers read paths, identifiers and flags from it.
 */
using System;
using System.Windows.Forms;
using Installer.Control;

namespace Installer.Model
{
    public class Translation
    {
        /// <summary>
        /// Every branch assigns every property, so no text is left null whatever language is
        /// passed; a new text has to be added to all three branches.
        /// </summary>
        public Translation(Language language)
        {
            switch (language)
            {
                // An '&' marks the next letter as the Windows Forms access key, so "A&vbryt"
                // responds to Alt+V; this set uses I, V, M, S, A and P.
                case Language.Norwegian:
                    Install = "&Installer";
                    Cancel = "A&vbryt";
                    AreYouSureYouWantToCancel = "Er du sikker på du vil avbryte?";
                    AbortedByUser = "Avbrutt av bruker";
                    Instructions = "For å installere skal du velge en installasjonsmappe, lese og akseptere Lisensavtalen og trykke på installer-knappen.";
                    InstructionsWithOutEndUserLicenseAgreement = "For å installere skal du velge en installasjonsmappe og trykke på installer-knappen.";
                    ChooseInstallationFolder = "Velg mappe for installasjon";
                    InstallingPleaseWait = "Installerer. Vennligst vent...";
                    EndUserLicenseAgreement = "Sluttbruker lisensavtale";
                    InstallationFolder = "Installasjons&mappe";
                    Browse = "&Søk";
                    ConfirmCancel = "Bekreft avbryt";
                    AcceptEndUserLicenseAgreement = "Jeg &aksepterer sluttbruker lisenseavtalen";
                    DoNotAcceptEndUserLicenseAgreement = "Jeg akse&pterer ikke sluttbruker lisensavtalen";
                    YouNeedToAcceptTheEndUserLicenseAgreementBeforeProceeding = "Du må akseptere før du kan fortsette.";
                    // {0} receives the exception message when the timestamp cannot be written, as
                    // formatted by the silent installer.
                    TheInstallerCouldNotAddTimeStamp = "Installajonsprogrammet kunne ikke tilføye et timestamp til installasjonen. Dette betyr at for at add-on'en skal virke må den startes av en Windows administrator minst én gang slik at et timestamp kan bli opprettet ({0}).";
                    // {0} is the path, {2} the details, and the single value passed for {1} is
                    // placed three times between them.
                    CouldNotRemoveFile = "Kunne ikke fjerne filen: {0} (Kontroller at filen ikke er i bruk og prøv igjen){1}{1}Detaljer:{1}{2}";
                    CouldNotRemoveFolder = "Kunne ikke fjerne mappe: {0} eller en av filene i mappen (Kontroller at mappen ikke er i bruk og prøv igjen){1}{1}Detaljer:{1}{2}";
                    CouldNotAddFile = "Kunne ikke tilføje fil: {0} (Kontroller at en eldre versjon av filen ikke er i bruk og prøv igjen){1}{1}Detaljer:{1}{2}";
                    AddonRunningCloseItNow = "{0} er i bruk. Lukk den nå?";
                    Confirm = "Bekreft";
                    Error = "Feil";
                    break;
                // The Danish set uses the same properties and placeholders, but its access keys
                // differ: Cancel uses N and Browse uses G.
                case Language.Danish:
                    Install = "&Installer";
                    Cancel = "A&nnuller";
                    AreYouSureYouWantToCancel = "Er du sikker på du vil annullere?";
                    AbortedByUser = "Annulleret af bruger";
                    Instructions = "For at installere skal du vælge en installationsmappe, læse og acceptere Licensaftalen og trykke på installer knappen.";
                    InstructionsWithOutEndUserLicenseAgreement = "For at installere skal du vælge en installationsmappe og trykke på installer knappen.";
                    ChooseInstallationFolder = "Vælg mappe at installere i";
                    InstallingPleaseWait = "Installerer. Vent venligst...";
                    EndUserLicenseAgreement = "Slutbrugerlicensaftale";
                    InstallationFolder = "Installations&mappe";
                    Browse = "&Gennemse";
                    ConfirmCancel = "Bekræft annullering";
                    AcceptEndUserLicenseAgreement = "Jeg &acceptere slutbrugerlicenseaftalen";
                    DoNotAcceptEndUserLicenseAgreement = "Jeg acce&ptere ikke slutbrugerlicensaftalen";
                    YouNeedToAcceptTheEndUserLicenseAgreementBeforeProceeding = "Du skal acceptere før du kan fortsætte.";
                    TheInstallerCouldNotAddTimeStamp = "Installeringsprogrammet kunne ikke tilføje et timestamp til installationen. Dette betyder at for at add-on'en kan virke skal den startes af en Windows administrator mindst én gang så timestamp kan blive oprettet ({0}).";
                    CouldNotRemoveFile = "Kunne ikke fjerne filen: {0} (Kontroller at filen ikke er i brug og prøv igen){1}{1}Detaljer:{1}{2}";
                    CouldNotRemoveFolder = "Kunne ikke fjerne mappe: {0} eller en af dens filer (Kontroller at mappen ikke er i brug og prøv igen){1}{1}Detaljer:{1}{2}";
                    CouldNotAddFile = "Kunne ikke tilføje fil: {0} (Kontroller at ældre version af filen ikke er i brug og prøv igen){1}{1}Detaljer:{1}{2}";
                    AddonRunningCloseItNow = "{0} er i brug. Luk den nu?";
                    Confirm = "Bekræft";
                    Error = "Fejl";
                    break;
                // English covers Language.English and any other value, since only Norwegian and
                // Danish have their own cases.
                default:
                    Install = "&Install";
                    Cancel = "&Cancel";
                    AreYouSureYouWantToCancel = "Are you sure you want to cancel?";
                    AbortedByUser = "Aborted by user";
                    Instructions = "To complete the installation please choose an Installation folder, read and accept the License Agreement and press the Install button.";
                    InstructionsWithOutEndUserLicenseAgreement = "To complete the installation please choose an Installation folder and press the Install button.";
                    ChooseInstallationFolder = "Choose folder to install to";
                    InstallingPleaseWait = "Installing. Please wait...";
                    EndUserLicenseAgreement = "End User License Agreement";
                    InstallationFolder = "Installation &folder";
                    Browse = "&Browse";
                    ConfirmCancel = "Confirm cancel";
                    AcceptEndUserLicenseAgreement = "I &accept the terms in the License Agreement";
                    // Here Accept uses A and its negation D, while Install, Cancel, the folder
                    // label and Browse use I, C, F and B.
                    DoNotAcceptEndUserLicenseAgreement = "I &do not accept the terms in the License Agreement";
                    YouNeedToAcceptTheEndUserLicenseAgreementBeforeProceeding = "You need to accept before you can proceed.";
                    TheInstallerCouldNotAddTimeStamp = "The installer was unable to add a timestamp to the installation. This means that in order for the add-on to work properly you will need to run the add-on as a Windows administrator at least once in order to create this timestamp ({0}).";
                    CouldNotRemoveFile = "Could not remove file: {0} (Make sure it is not in use and try again){1}{1}Details:{1}{2}";
                    CouldNotRemoveFolder = "Could not remove folder: {0} or one of it's files (Make sure it is not in use and try again){1}{1}Details:{1}{2}";
                    CouldNotAddFile = "Could not add file: {0} (Make sure previous version of the file is not in use and try again){1}{1}Details:{1}{2}";
                    AddonRunningCloseItNow = "{0} is currently running. Close it now?";
                    Confirm = "Confirm";
                    Error = "Error";
                    break;
            }
        }


        /// <summary>
        /// Setters are private, so the texts are fixed once the constructor has run.
        /// </summary>
        public String YouNeedToAcceptTheEndUserLicenseAgreementBeforeProceeding { get; private set; }
        public String DoNotAcceptEndUserLicenseAgreement { get; private set; }
        public String AcceptEndUserLicenseAgreement { get; private set; }
        public String InstructionsWithOutEndUserLicenseAgreement { get; private set; }
        public String Cancel { get; private set; }
        public String Install { get; private set; }
        public String AreYouSureYouWantToCancel { get; private set; }
        public String AbortedByUser { get; private set; }
        public String Instructions { get; private set; }
        public String ChooseInstallationFolder { get; private set; }
        public String InstallingPleaseWait { get; private set; }
        public String EndUserLicenseAgreement { get; private set; }
        public String InstallationFolder { get; private set; }
        public String Browse { get; private set; }
        public String ConfirmCancel { get; private set; }
        public String TheInstallerCouldNotAddTimeStamp { get; private set; }
        public String CouldNotRemoveFile { get; private set; }
        public String CouldNotRemoveFolder { get; private set; }
        public String CouldNotAddFile { get; private set; }
        public String AddonRunningCloseItNow { get; private set; }
        public String Confirm { get; private set; }
        public String Error { get; private set; }
    }
    /// <summary>
    /// All settings are fixed at construction; InstallDllPath, DefaultInstallPath and
    /// InstallDllFile stay null for Uninstall because the parser fills them only for Install and
    /// Upgrade.
    /// </summary>
    public class CommandLineParameters
    {
        /// <summary>
        /// Kept private, so callers reach it only through GetTranslation.
        /// </summary>
        private readonly Language _language;

        /// <summary>
        /// Several parameters are plain strings in a fixed order (installDllPath,
        /// defaultInstallPath, installDllFile), so swapping two at a call site still compiles; the
        /// parser passes them in exactly this order.
        /// </summary>
        public CommandLineParameters(InstallerAction installerAction, string productIdentifier, string productName, Language language, string urlToOpenAfterInstallation, bool showEndUserLicenseAgreement, string installDllPath, string defaultInstallPath, string installDllFile, bool x64, ConfigFileGeneratorType configType, bool silent)
        {
            InstallerAction = installerAction;

            DefaultInstallPath = defaultInstallPath;
            InstallDllFile = installDllFile;
            InstallDllPath = installDllPath;
            ShowEndUserLicenseAgreement = showEndUserLicenseAgreement;
            ProductIdentifier = productIdentifier;
            ProductName = productName;
            UrlToOpen = urlToOpenAfterInstallation;
            _language = language;
            X64 = x64;
            ConfigType = configType;
            Silent = silent;
        }

        /// <summary>
        /// Set when any entry starts with X64, and it selects the _X64 registry identifier.
        /// </summary>
        public Boolean X64 { get; private set; }
        /// <summary>
        /// Never assigned, so this stays null.
        /// </summary>
        public String VersionString { get; private set; }
        public String DefaultInstallPath { get; private set; }
        /// <summary>
        /// Set by the parser by dropping the last 19 characters of the final positional entry.
        /// </summary>
        public String InstallDllPath { get; private set; }
        /// <summary>
        /// Holds the whole final positional entry; the silent installer writes it to the registry
        /// only when it is not empty.
        /// </summary>
        public String InstallDllFile { get; private set; }
        public InstallerAction InstallerAction { get; private set; }
        /// <summary>
        /// The parser guarantees it is non-empty; it also names the process to kill and gives the
        /// .exe.config its base name.
        /// </summary>
        public String ProductIdentifier { get; private set; }
        public String RegistryProductIdentifier 
        { 
            get 
            {
                // ID=MyAddon with X64 gives MyAddon_X64; without X64 the identifier is returned
                // unchanged.
                if (X64) return ProductIdentifier + "_X64";
                return ProductIdentifier;
            }
        } 
        /// <summary>
        /// Defaults to "Add-on"; a NAME= entry replaces it, with underscores turned into spaces.
        /// </summary>
        public String ProductName { get; private set; }
        /// <summary>
        /// Empty when no URL= entry was given.
        /// </summary>
        public String UrlToOpen { get; private set; }
        public Boolean ShowEndUserLicenseAgreement { get; private set; }
        /// <summary>
        /// Comes from CTYPE=, defaulting to DotNet4Support.
        /// </summary>
        public ConfigFileGeneratorType ConfigType { get; private set; }
        public Boolean Silent { get; private set; }

        /// <summary>
        /// Each call builds a fresh Translation from the stored language; the object holds nothing
        /// but its texts.
        /// </summary>
        public Translation GetTranslation()
        {
            return new Translation(_language);
        }
    }
}
