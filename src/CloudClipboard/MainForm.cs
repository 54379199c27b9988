/*
 * Runs the program's window and tray icon. On load it applies the start-with-Windows choice,
 * checks the licence, reconnects a cloud if licensed and none is connected, then starts the sync
 * timer. The licence result gates the rest: UpdateCloudView shows the connect buttons and enables
 * the clipboard group from _licensed and the current cloud, and a tick does nothing unless
 * licensed and connected. Each tick reads the local clipboard on the window's thread, sends and
 * receives through ClipboardManager on a worker task, and applies the outcome back on the window's
 * thread.
 */
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using CloudClipboard.Infrastructure;
using CloudClipboard.Properties;
using RenleNo;
using RenleNo.BLTypes;
using RenleNo.Library;
using RenleNo.Utils;
using RenleNo.Utils.Logging;

namespace CloudClipboard
{
    /// <summary>
    /// The main window: the licence, the connected cloud and the clipboard's state. Closing it
    /// hides it to the tray; Exit in the tray menu ends the program.
    /// </summary>
    public partial class MainForm : Form, IAppTrayControlledForm
    {
        /// <summary>
        /// Set only by CloseFromTray; while false, a user's close just hides the window to the
        /// tray.
        /// </summary>
        private bool _okToCloseFromTrayIcon;
        /// <summary>
        /// The result of the last licence check; with the connected cloud it decides which controls
        /// show and whether ticks sync.
        /// </summary>
        private bool _licensed;
        private string _licenseStatus;
        /// <summary>
        /// Stops syncs from overlapping. It is set before the task starts and cleared in its
        /// continuation, so a tick that comes while a slow upload is running returns at once.
        /// </summary>
        private bool _syncing;
        /// <summary>
        /// True only while the checkbox is set from the saved choice on load, so the change handler
        /// doesn't write the same choice back to the registry and config.
        /// </summary>
        private bool _loading;

        public MainForm()
        {
            InitializeComponent();
            Icon = Icon.FromHandle(Resources.logo_cc_32.GetHicon());
            notifyIcon.Icon = Icon.FromHandle(Resources.logo_cc_16.GetHicon());
            pictureBoxLogo.Image = Resources.logo_cc_64;
            buttonGoogleDrive.Image = Resources.google_drive_small;
            buttonOneDrive.Image = Resources.sky_drive_small;
            buttonDropbox.Image = Resources.drop_box_small;

            ThreadManager.Instance.UIControl = this;
            // One sign-in form serves both authenticator roles of the cloud manager.
            var signInForm = new SignInForm();
            CloudManager.Instance.WebBrowserAuthenticator = signInForm;
            CloudManager.Instance.SkyDriveAuthentificator = signInForm;
        }

        public bool OkToCloseFromTrayIcon
        {
            get { return _okToCloseFromTrayIcon; }
        }

        public bool CloseFromTray()
        {
            // The flag must be set before Close, or MainForm_FormClosing would cancel the close
            // and hide the window.
            _okToCloseFromTrayIcon = true;
            Close();
            return true;
        }

        /// <summary>
        /// Runs the licence check. Only a trial that has not expired, or a licence that has not,
        /// lets the cloud and clipboard parts work; a check that fails keeps them shut.
        /// </summary>
        internal static bool CheckLicense(out string status)
        {
            LicensingContext context;
            try
            {
                context = LicensingManager.Instance.CheckLicense();
            }
            catch (Exception ex)
            {
                LogManager.Logger.Log("MainForm.CheckLicense: the licence could not be checked:");
                LogManager.Logger.Log(ex);
                status = "The licence could not be checked; the log tells why.";
                return false;
            }

            // An expired context returns before any days-left figure is worked out.
            if (context.IsExpired)
            {
                status = context.IsTrial ? "The trial has expired." : "The licence has expired.";
                return false;
            }

            // Days left round up: a trial ending in 2.3 days shows "3 days left", and one with 0.1
            // day left shows 1.
            status = context.IsTrial
                ? string.Format("Trial: {0} days left.", Math.Ceiling((context.ExpiredOn - DateTime.Now).TotalDays))
                : "Licensed to " + context.LicensedTo + ".";
            return true;
        }

        /// <summary>
        /// An empty key is refused before anything is sent.
        /// </summary>
        internal static bool ActivateLicense(string licenseKey, out string message)
        {
            message = null;
            if (string.IsNullOrWhiteSpace(licenseKey))
            {
                message = "Enter a licence key.";
                return false;
            }
            // The key is trimmed, so spaces pasted around it don't count; a refusal becomes a
            // message for the caller to show.
            if (!LicensingManager.Instance.ActivateLicense(licenseKey.Trim()))
            {
                message = "The key could not be activated.";
                return false;
            }
            return true;
        }

        private void CheckLicenseAndReconnect()
        {
            // A cloud is reconnected only when licensed and none is held, so a working connection
            // is kept. The view is refreshed even when the check fails, so the cloud and clipboard
            // parts shut.
            _licensed = CheckLicense(out _licenseStatus);
            labelLicenseStatus.Text = _licenseStatus;
            if (_licensed && CloudManager.Instance.Cloud == null)
            {
                AppOrCloudInitializationResult result;
                CloudManager.Instance.Reconnect(out result);
                ShowCloudResult(result);
            }
            UpdateCloudView();
        }

        private void UpdateCloudView()
        {
            var cloud = CloudManager.Instance.Cloud;
            // A cloud still held after the licence fails counts as not connected, so its controls
            // stay shut too.
            var connected = _licensed && cloud != null;
            buttonGoogleDrive.Visible = buttonOneDrive.Visible = buttonDropbox.Visible = _licensed && !connected;
            buttonSignOut.Visible = connected;
            groupBoxClipboard.Enabled = connected;

            // Without a licence the licence status fills both status labels and the cloud is not
            // read.
            if (!_licensed)
            {
                labelCloud.Text = "";
                labelCloudStatus.Text = "Disabled: " + _licenseStatus;
                labelSyncStatus.Text = "Disabled: " + _licenseStatus;
                return;
            }

            var space = connected ? cloud.CloudSpaceInfo : null;
            labelCloud.Text = !connected ? "Not connected."
                : CloudManager.Instance.CloudType.ToDisplayString() + (space != null ? ": " + space.ToString() : "");
            // While connected, the label keeps what the last tick wrote.
            labelSyncStatus.Text = connected ? labelSyncStatus.Text : "Connect a cloud to keep the clipboard in step.";
        }

        private void ShowCloudResult(AppOrCloudInitializationResult result)
        {
            // Any result but Ok is shown by its enum name.
            labelCloudStatus.Text = result == AppOrCloudInitializationResult.Ok ? "" : "Could not connect: " + result;
        }

        private void Connect(CloudType cloudType)
        {
            AppOrCloudInitializationResult result;
            // The cursor is restored in finally even when Connect throws; the exception is logged
            // and turned into InternalError so the label still reports the failure.
            Cursor = Cursors.WaitCursor;
            try
            {
                CloudManager.Instance.Connect(cloudType, out result);
            }
            catch (Exception ex)
            {
                LogManager.Logger.Log("MainForm.Connect: connecting to {0} failed:", cloudType);
                LogManager.Logger.Log(ex);
                result = AppOrCloudInitializationResult.InternalError;
            }
            finally
            {
                Cursor = Cursors.Default;
            }
            ShowCloudResult(result);
            UpdateCloudView();
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            _loading = true;
            checkBoxAutoStart.Checked = AutoStartManager.Instance.ApplyOnStart();
            _loading = false;
            CheckLicenseAndReconnect();
            // The timer starts after the licence check, so the first tick already sees _licensed.
            timerSync.Start();
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a user's close is turned into hiding; other reasons, such as Windows shutting
            // down, close the form, and the tray icon is then hidden.
            if (e.CloseReason == CloseReason.UserClosing && !_okToCloseFromTrayIcon)
            {
                e.Cancel = true;
                Hide();
                return;
            }
            notifyIcon.Visible = false;
        }

        private void buttonActivate_Click(object sender, EventArgs e)
        {
            string message;
            if (ActivateLicense(textBoxLicenseKey.Text, out message))
            {
                CheckLicenseAndReconnect();
            }
            else
            {
                MessageBox.Show(this, message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void buttonGoogleDrive_Click(object sender, EventArgs e)
        {
            Connect(CloudType.GoogleDrive);
        }

        private void buttonOneDrive_Click(object sender, EventArgs e)
        {
            Connect(CloudType.OneDrive);
        }

        private void buttonDropbox_Click(object sender, EventArgs e)
        {
            Connect(CloudType.Dropbox);
        }

        private void buttonSignOut_Click(object sender, EventArgs e)
        {
            CloudManager.Instance.SignOut();
            labelCloudStatus.Text = "";
            UpdateCloudView();
        }

        /// <summary>
        /// Sends the local clipboard when it holds new text, then takes up what another computer
        /// sent; the cloud work runs off the window's thread.
        /// </summary>
        private void timerSync_Tick(object sender, EventArgs e)
        {
            var cloud = CloudManager.Instance.Cloud;
            // Runs every three seconds but returns unless licensed, connected and no earlier tick
            // is still syncing.
            if (!_licensed || cloud == null || _syncing)
            {
                return;
            }

            string text = null;
            try
            {
                // Read here rather than in the task, as the Windows Forms clipboard wants the
                // window's thread. A failed read leaves text null, so the tick only receives.
                text = Clipboard.ContainsText() ? Clipboard.GetText() : null;
            }
            catch (Exception ex)
            {
                // Another program's clipboard may hold what Mono can't read.
                LogManager.Logger.Log("MainForm: the clipboard could not be read: {0}", ex.Message);
            }

            // The cloud taken at the tick's start is the one the task uses, even if the user signs
            // out while it runs.
            _syncing = true;
            var clipboardManager = ClipboardManager.Instance;
            var sendResult = AppOrCloudInitializationResult.Ok;
            var receiveResult = AppOrCloudInitializationResult.Ok;
            Task.Run(() =>
            {
                if (!string.IsNullOrEmpty(text))
                {
                    // After a send the manager's last hash is that text's, so the receive below
                    // returns null for the same file instead of handing the text back.
                    clipboardManager.Send(cloud, text, out sendResult);
                }
                return clipboardManager.Receive(cloud, out receiveResult);
            }).ContinueWith(task =>
            {
                _syncing = false;
                if (task.IsFaulted)
                {
                    // An exception from send or receive is shown as a receive failure.
                    LogManager.Logger.Log(task.Exception);
                    receiveResult = AppOrCloudInitializationResult.InternalError;
                }
                else if (task.Result != null)
                {
                    // On the next tick this text is read back; its hash matches the last one
                    // received, so it is not sent again.
                    Clipboard.SetText((string)task.Result.Data);
                }

                labelLastSent.Text = "Last sent: " + (clipboardManager.LastSent.HasValue ? clipboardManager.LastSent.Value.ToString("G") : "never");
                labelLastReceived.Text = "Last received: " + (clipboardManager.LastReceived.HasValue ? clipboardManager.LastReceived.Value.ToString("G") : "never");
                // A send failure wins over a receive failure; both Ok clears the label.
                labelSyncStatus.Text = sendResult != AppOrCloudInitializationResult.Ok ? "Sending failed: " + sendResult
                    : receiveResult != AppOrCloudInitializationResult.Ok ? "Receiving failed: " + receiveResult : "";
                UpdateCloudView();
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private void checkBoxAutoStart_CheckedChanged(object sender, EventArgs e)
        {
            if (!_loading)
            {
                // Writes the Run key and saves the choice in the config.
                AutoStartManager.Instance.SetAutoStart(checkBoxAutoStart.Checked);
            }
        }

        private void checkForUpdates_Click(object sender, EventArgs e)
        {
            var updatingManager = UpdatingManager.Instance;
            string message;
            if (updatingManager.CheckNewVersion())
            {
                message = "A new version is available: " + updatingManager.GetLatestVersion().Trim() + ".";
            }
            else if (string.IsNullOrEmpty(updatingManager.GetLatestVersion()))
            {
                message = "The update server could not be reached.";
            }
            else
            {
                message = "CloudClipboard is up to date (" + updatingManager.GetCurrentVersion() + ").";
            }

            labelUpdateStatus.Text = message;
            // When the check comes from the tray while the window is hidden, the message also
            // shows as a five-second balloon.
            if (!Visible)
            {
                notifyIcon.ShowBalloonTip(5000, Text, message, ToolTipIcon.Info);
            }
        }

        private void menuItemOpen_Click(object sender, EventArgs e)
        {
            // Show, then restore, then activate, so a hidden or minimised window comes to the
            // front.
            Show();
            WindowState = FormWindowState.Normal;
            Activate();
        }

        private void menuItemExit_Click(object sender, EventArgs e)
        {
            // Goes through CloseFromTray so the close is not turned into hiding.
            CloseFromTray();
        }
    }
}
