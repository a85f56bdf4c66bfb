/*
 * Builds the install window in code by stacking controls down from the top with a running y
 * offset, so the optional license block pushes everything below it down and the client size
 * follows the last row. The folder text box feeds InstallClick, which checks acceptance, shows the
 * wait label and bar, and hands the folder to InstallControllerGui. That controller's Notify
 * events drive the progress bar, and Cancel goes to the same controller.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Installer.Control;
using Installer.Model;

namespace Installer.View
{
    /// <summary>
    /// The installer window: the install folder, the end user license agreement when EULA is given,
    /// and Install and Cancel. Install ends the process (see InstallControllerGui.Install).
    /// </summary>
    public class InstallerForm : Form
    {
        /// <summary>
        /// Margin in pixels around the content and the left edge of every row.
        /// </summary>
        private const int Spacing = 12;
        /// <summary>
        /// Width of every full-width row; the form's client width is this plus two margins, 480 +
        /// 24 = 504.
        /// </summary>
        private const int ContentWidth = 480;

        private readonly Translation _translation;
        private readonly CommandLineParameters _commandLineParameters;
        /// <summary>
        /// One controller serves Install, Cancel and the progress events, so Notify is subscribed
        /// once, in the constructor.
        /// </summary>
        private readonly InstallControllerGui _installController;
        private readonly TextBox _installationFolder;
        /// <summary>
        /// Stays null when EULA is not given, which InstallClick relies on by testing
        /// ShowEndUserLicenseAgreement first.
        /// </summary>
        private readonly RadioButton _accept;
        private readonly Button _install;
        private readonly Label _installingPleaseWait;
        private readonly ProgressBar _progressBar;

        public InstallerForm(Translation translation, CommandLineParameters commandLineParameters, string installPath)
        {
            _translation = translation;
            _commandLineParameters = commandLineParameters;
            _installController = new InstallControllerGui(translation, commandLineParameters);
            _installController.Notify += InstallNotification;

            Text = commandLineParameters.ProductName;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen;

            // Layout trace with EULA: instructions at 12, folder label at 50, folder row at 70,
            // license label at 106, license box at 126, radio buttons at 312 and 336, wait label
            // at 368, buttons at 416. Without EULA, the wait label sits at 106 and the buttons at
            // 154.
            var top = Spacing;
            AddLabel(commandLineParameters.ShowEndUserLicenseAgreement ? translation.Instructions : translation.InstructionsWithOutEndUserLicenseAgreement, ref top, 36);
            AddLabel(translation.InstallationFolder, ref top, 18);
            _installationFolder = new TextBox { Text = installPath, Bounds = new Rectangle(Spacing, top, ContentWidth - 100, 24) };
            // The Browse button is right-aligned with the content edge: 480 + 12 - 88 = 404, one
            // pixel higher and two taller than the text box.
            var browse = new Button { Text = translation.Browse, Bounds = new Rectangle(ContentWidth + Spacing - 88, top - 1, 88, 26) };
            browse.Click += BrowseClick;
            Controls.Add(_installationFolder);
            Controls.Add(browse);
            // Skips the 24-pixel text box plus a 12-pixel gap.
            top += 36;

            if (commandLineParameters.ShowEndUserLicenseAgreement)
            {
                AddLabel(translation.EndUserLicenseAgreement, ref top, 18);
                var licence = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Bounds = new Rectangle(Spacing, top, ContentWidth, 180) };
                // The license text is read from an embedded resource of this assembly, not from a
                // file beside the program.
                using (var reader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("Installer.EndUserLicenseAgreement.txt")))
                {
                    licence.Text = reader.ReadToEnd();
                }
                Controls.Add(licence);
                // Moves past the 180-pixel license box and a 6-pixel gap.
                top += 186;
                _accept = new RadioButton { Text = translation.AcceptEndUserLicenseAgreement, Bounds = new Rectangle(Spacing, top, ContentWidth, 24) };
                // Both radio buttons sit directly on the form, so they form one group, and the
                // window opens with "do not accept" chosen.
                var doNotAccept = new RadioButton { Text = translation.DoNotAcceptEndUserLicenseAgreement, Bounds = new Rectangle(Spacing, top + 24, ContentWidth, 24), Checked = true };
                Controls.Add(_accept);
                Controls.Add(doNotAccept);
                // Two 24-pixel radio rows plus an 8-pixel gap.
                top += 56;
            }

            _installingPleaseWait = new Label { Text = translation.InstallingPleaseWait, Bounds = new Rectangle(Spacing, top, ContentWidth, 18), Visible = false };
            _progressBar = new ProgressBar { Bounds = new Rectangle(Spacing, top + 20, ContentWidth, 20), Visible = false };
            Controls.Add(_installingPleaseWait);
            Controls.Add(_progressBar);
            // The wait label and the bar start hidden but keep their space, so the buttons don't
            // move when they appear.
            top += 48;

            // Install sits one button width, plus an 8-pixel gap, left of Cancel: 480 + 12 - 184 =
            // 308.
            _install = new Button { Text = translation.Install, Bounds = new Rectangle(ContentWidth + Spacing - 184, top, 88, 26) };
            var cancel = new Button { Text = translation.Cancel, Bounds = new Rectangle(ContentWidth + Spacing - 88, top, 88, 26) };
            _install.Click += InstallClick;
            cancel.Click += CancelClick;
            Controls.Add(_install);
            Controls.Add(cancel);
            // The client height ends 12 pixels below the 26-pixel buttons, e.g. 416 + 26 + 12 =
            // 454 with EULA.
            ClientSize = new Size(ContentWidth + 2 * Spacing, top + 26 + Spacing);
        }

        /// <summary>
        /// Adds a full-width label at top and advances top by its height plus a 2-pixel gap, e.g.
        /// 36 takes top from 12 to 50.
        /// </summary>
        private void AddLabel(string text, ref int top, int height)
        {
            Controls.Add(new Label { Text = text, Bounds = new Rectangle(Spacing, top, ContentWidth, height) });
            top += height + 2;
        }

        private void BrowseClick(object sender, EventArgs e)
        {
            // The dialog starts at the folder typed so far, and only OK replaces the text box.
            using (var dialog = new FolderBrowserDialog { Description = _translation.ChooseInstallationFolder, SelectedPath = _installationFolder.Text })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK) _installationFolder.Text = dialog.SelectedPath;
            }
        }

        private void InstallClick(object sender, EventArgs e)
        {
            // The && keeps _accept from being read when no agreement was shown, since it is null
            // then.
            if (_commandLineParameters.ShowEndUserLicenseAgreement && !_accept.Checked)
            {
                MessageBox.Show(_translation.YouNeedToAcceptTheEndUserLicenseAgreementBeforeProceeding, Text);
                return;
            }
            _install.Enabled = false;
            _installingPleaseWait.Visible = true;
            _progressBar.Visible = true;
            // Paints the disabled button, label and bar at once, before Install is called in this
            // same handler.
            Refresh();
            _installController.Install(_installationFolder.Text);
        }

        private void CancelClick(object sender, EventArgs e)
        {
            _installController.Cancel();
        }

        private void InstallNotification(object sender, InstallNotificationEventArgs args)
        {
            // Only InProgress carries counts; Begin and End arrive with zeros and are ignored.
            if (args.State != InstallState.InProgress) return;
            // Maximum is set before Value, because a ProgressBar throws when Value is outside
            // Minimum..Maximum; with 3 of 10 done, Maximum becomes 10 and then Value 3.
            _progressBar.Maximum = args.Total;
            _progressBar.Value = args.Progress;
            _progressBar.Refresh();
        }
    }
}
