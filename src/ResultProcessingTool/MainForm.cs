/*
 * Runs the main window of a TestStand-based tool that manages processing profiles, each with inbox
 * and outbox directories, and shows the reports they produce. The constructor starts the
 * application manager, loads settings and profiles from the configuration file, then applies the
 * parsed command line; EvaluateCommandLineArgs applies arguments received later.
 * Profile-collection callbacks reach RefreshProfiles, which moves to the UI thread to redraw the
 * tree, collect new reports, drive the exit countdown and pick the tray icon. A one-second timer
 * applies the outbox deletion policy. Shutdown goes through CleanupForClose, which stops
 * processing and writes the configuration back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI.Ax;
using NationalInstruments.TestStand.Utility;
using NationalInstruments.TestStand.TSUtils;
using OfflineProcessingUtilityProfilesControl;
using ResultProcessingToolData;
using ResultProcessingTool.Properties;
using TSSyncLib;
using ManagedModelSupport;

namespace ResultProcessingTool
{
    /// <summary>
    /// mProfilesCollection is read by the timers, menus, tray handlers and command-line code alike,
    /// so anything that can run before the constructor creates it has to check for null, as
    /// DeleteRawResultsFilesOfAllProfiles does.
    /// </summary>
    public class MainForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Engine taken from axApplicationMgr right after InitializeComponent; Utils, the
        /// localizer, the caches, the profile collection and every dialog opened later are built
        /// from it, so none of them can be created earlier in the constructor.
        /// </summary>
        private Engine mEngine;
        private AxApplicationMgr axApplicationMgr;
        private AxExecutionViewMgr axExecutionViewMgr;
        private AxSequenceFileViewMgr axSequenceFileViewMgr;
        /// <summary>
        /// Created in the constructor, disposed and set to null by CleanupForClose, and recreated
        /// by ReEnableProcessing when a shutdown is cancelled, so after a cancelled shutdown these
        /// are new instances.
        /// </summary>
        private AsyncModelSequencesCache mModelSequencesCache;
        private StationCallbacksCache mStationCallbacksCache;
        private ToolTip mReportMovementErrorsToolTip;
        /// <summary>
        /// Ticks every 1000 ms while the exit-when-done countdown runs; it is started when all
        /// profiles become done and stopped when processing resumes or the user cancels
        /// exit-when-done.
        /// </summary>
        private Timer mExitTimer;
        /// <summary>
        /// Ticks every 1000 ms and applies the configured deletion policy to each profile's outbox;
        /// enabled during startup and in ReEnableProcessing, disabled by CleanupForClose.
        /// </summary>
        private Timer mDeleteTimer;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.MainMenu mMainMenu;
        private System.Windows.Forms.MenuItem fileMenu;
        private System.Windows.Forms.MenuItem helpMenu;
        private System.Windows.Forms.MenuItem aboutBoxItem;
        private Localizer mLocalizer;
        private System.Windows.Forms.MenuItem minimizeToSystemTrayMenuItem;
        private ColumnHeader unprocessedFileColumnHeader;
        private ColumnHeader fileDateTimeColumnHeader;
        private ColumnHeader uutsColumnHeader;
        private ColumnHeader processingStateColumnHeader;
        private ColumnHeader unprocessedFileReportsColumnHeader;
        private System.Windows.Forms.MenuItem exitMenuItem;
        private NotifyIcon mNotifyIcon;
        private ContextMenuStrip mNotifyIconMenu;
        private ToolStripMenuItem quitToolStripMenuItem;
        private System.Windows.Forms.MenuItem profileMenu;
        private System.Windows.Forms.MenuItem newProfileMenuItem;
        private System.Windows.Forms.MenuItem activateAllProfilesMenuItem;
        private System.Windows.Forms.MenuItem pauseAllProfilesMenuItem;
        private ToolStripMenuItem activateAllProfilesToolStripMenuItem;
        private ToolStripMenuItem pauseAllToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolTip mReportsToolTip;
        private System.Windows.Forms.MenuItem settingsMenuItem;
        /// <summary>
        /// Created only at the end of a successful startup and disposed in Dispose; it stays null
        /// when startup failed or the new models were not active.
        /// </summary>
        private Form mUseExistingWindow;
        /// <summary>
        /// Backing field for ExitWhenDone; set it only through the property so the cancel menu
        /// item's visibility follows the value.
        /// </summary>
        private bool mExitWhenDone;

        /// <summary>
        /// Name of the TestStand synchronization queue to which EnqueueReadyForTesting posts
        /// TESTING_STATE_READY when the process runs non-interactively; both are public constants.
        /// </summary>
        public const string TESTING_QUEUE_NAME = "*ni_offline_processing_utility_testing";
        public const string TESTING_STATE_READY = "Ready";

        /// <summary>
        /// Name of the subtree inside the configuration file's data that holds every setting and
        /// profile of this tool; WriteConfigurationFile replaces only this subtree and leaves the
        /// rest of the file's data in place.
        /// </summary>
        private const string CONFIGURATION_PROPERTY_OBJECT_LOOKUP_STRING = "OfflineProcessingUtilityConfigurationSet";

        /// <summary>
        /// Keys stored under OfflineProcessingConfiguration. ReadConfigurationFile inserts a
        /// default for each missing key from here through MINIMUM_LOGGING_LEVEL; EXPANDED_STATE and
        /// PROFILES get no default, and their readers handle the missing case themselves.
        /// </summary>
        private const string DEFAULT_CALLBACKS_FILE_PATH = "DefaultCallbacksFile";
        private const string SHOW_REPORTS = "ShowReports";
        private const string DELETE_FILES_OPTION = "DeleteOption";
        private const string NUMBER_OF_DAYS_FOR_DELETE = "NumberOfDaysForDelete";
        private const string NUMBER_OF_FILES_FOR_DELETE = "NumberOfFilesForDelete";
        private const string MAXIMUM_CONCURRENCY = "MaximumConcurrency";
        private const string REPORTS_SHOWN = "ReportsShown";
        private const string MINIMUM_LOGGING_LEVEL = "MinimumLoggingLevel";
        private const string EXPANDED_STATE = "ExpandedState";
        /// <summary>
        /// Per-profile field names: GetArrayOfPropertyObjectsForProfiles writes them, and
        /// UpdateProfilesFromConfiguration and GetProfilesFromPropertyObjectArray read them back,
        /// so the configuration file and the clipboard share one layout.
        /// </summary>
        private const string PROFILES = "Profiles";
        private const string PROFILE_NAME = "ProfileName";
        private const string PROFILE_GUID = "ProfileGuid";
        private const string PROFILE_RESULT_PROCESSING_CONFIGURATION_ID = "ProfileResultProcessingConfigurationID";
        private const string PROFILE_CALLBACKS_FILE_PATH = "ProfileCallbacksFilePath";
        private const string PROFILE_ACTIVE_ON_STARTUP = "ProfileActiveOnStartup";
        private const string PROFILE_OUTBOX = "ProfileOutbox";
        private const string PROFILE_INBOX = "ProfileInbox";

        /// <summary>
        /// Shared logger instance obtained in the constructor; its minimum level comes from the
        /// configuration and can then be overridden by /log-level or by the settings dialog.
        /// </summary>
        private Logger mLogger;
        private System.Windows.Forms.MenuItem exitWhenDoneMenuItem;
        private ContextMenuStrip mReportsComboBoxMenu;
        private ToolStripMenuItem mnuItemBrowseToFolder;
        private ToolStripMenuItem mnuItemCopyPath;
        private TableLayoutPanel mCenterLayoutTable;
        private SplitContainer mMainSplitContainer;
        private ProfilesControl mProfilesControl;
        private ComboBox mReportsComboBox;
        private Button mNextWithChanges;
        private Button mNextButton;
        private Button mPreviousButton;
        private Button mPreviousWithChangesButton;
        private AxReportView mReportViewer;
        private AxStatusBar axStatusBar;
        private ToolStripMenuItem restoreToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem1;
        /// <summary>
        /// Tray flyout currently shown, or null; it is cleared only by mNullFlyoutTimer after the
        /// flyout has closed.
        /// </summary>
        private NotificationFlyout mFlyout;

        /// <summary>
        /// Set when Windows asks to end the session; MainForm_FormClosing then lets the form close
        /// without asking the application manager to shut down.
        /// </summary>
        private bool mSessionEnding;

        /// <summary>
        /// Switch that requests TrayStateEnum.ShowWindow; public, so code outside this form can use
        /// the same literal.
        /// </summary>
        public const string SHOW_WINDOW_COMMAND_LINE_ARGUMENT = "/show-window";

        /// <summary>
        /// Backing field for IsInTray; assign through the property so visibility, taskbar button
        /// and window state change together.
        /// </summary>
        private bool mIsInTray;
        private System.Windows.Forms.MenuItem helpItem;
        private Button mSelectReportButton;
        private System.Windows.Forms.MenuItem editMenu;
        private System.Windows.Forms.Timer mNullFlyoutTimer;
        private System.Windows.Forms.MenuItem activatePauseProfile;
        private TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.MenuItem mnuItemCopyProfile;
        private System.Windows.Forms.MenuItem mnuItemCutProfile;
        private System.Windows.Forms.MenuItem mnuItemPasteProfile;
        private System.Windows.Forms.MenuItem menuItem4;
        private System.Windows.Forms.MenuItem logViewerMenuItem;
        private System.Windows.Forms.MenuItem findTSRMenuItem;
        /// <summary>
        /// Owns the profiles, their processing and the report paths they produce; created in the
        /// constructor with OnProfileChanged and OnProfilesChanged as callbacks and disposed in
        /// axApplicationMgr_ExitApplication.
        /// </summary>
        private ProfileCollection mProfilesCollection;

        #region Accessors

        /// <summary>
        /// Reports listed in mReportsComboBox; the navigation buttons walk this list by index
        /// relative to the combo box's current selection.
        /// </summary>
        private ReportsBindingList ReportsGenerated { get; set; }
        /// <summary>
        /// Set true by the first successful UpdateInterfaceWithReport; while it is false,
        /// RefreshReportsComboBox and ShowFirstReportIfNotAlreadyShown open a report on their own.
        /// </summary>
        private bool AlreadyShownReport { get; set; }

        /// <summary>
        /// Keeps the no-profiles balloon for shell-opened files to at most once per run.
        /// </summary>
        private bool ShownWarningNoProfilesForShell { get; set; }

        /// <summary>
        /// Limit on how many reports the list keeps, stored on ReportsGenerated itself, so
        /// ReportsGenerated must exist before this is set; the constructor creates it before
        /// settings are read.
        /// </summary>
        private int NumberOfReportsToShow
        {
            get
            {
                //get from binding list
                return ReportsGenerated.MaximumSize;
            }
            set
            {
                //write to binding list
                ReportsGenerated.MaximumSize = value;
                // Re-evaluates the four navigation buttons after the limit changes.
                SetNavigationButtonsEnabledState();
            }
        }

        /// <summary>
        /// Deletion policy values loaded by UpdateSettingsFromConfiguration and changed by the
        /// settings dialog; DeleteRawResultsFilesOfAllProfiles reads them on every delete-timer
        /// tick.
        /// </summary>
        private DeleteFilesOption DeleteFilesOption { get; set; }
        private int NumberOfDaysForDelete { get; set; }
        private int NumberOfFilesToKeep { get; set; }

        /// <summary>
        /// Stored on the profile collection rather than on this form, so a new value takes effect
        /// wherever the collection reads it.
        /// </summary>
        private int MaximumConcurrency
        {
            get { return mProfilesCollection.MaximumConcurrency; }
            set { mProfilesCollection.MaximumConcurrency = value; }
        }

        /// <summary>
        /// Setting this also shows or hides the Cancel Exit When Done menu item; DoCommandLineData
        /// sets it and exitWhenDoneMenuItem_Click clears it.
        /// </summary>
        private bool ExitWhenDone
        {
            get { return mExitWhenDone; }
            set 
            { 
                mExitWhenDone = value;
                exitWhenDoneMenuItem.Visible = value;
            }
        }

        /// <summary>
        /// In-memory copy of this tool's configuration subtree; loaded by ReadConfigurationFile,
        /// updated by the settings dialog and at shutdown, and written to disk only by
        /// WriteConfigurationFile.
        /// </summary>
        private PropertyObject OfflineProcessingConfiguration { get; set; }

        /// <summary>
        /// Last all-done state seen by RefreshProfilesImpl, used to act only on transitions. It
        /// starts false, so the first refresh that finds every profile done restarts the countdown
        /// from zero even if DoCommandLineData had already started it.
        /// </summary>
        private bool AllProfilesDone { get; set; }
        /// <summary>
        /// Seconds counted and allowed by mExitTimer_Tick; the limit comes from /exit-when-done,
        /// which uses 30 when no number follows the switch.
        /// </summary>
        private int ExitSecondsElapsed { get; set; }
        private int ExitSecondsLimit { get; set; }
        private OfflineProcessingUtilities Utils { get; set; }

        /// <summary>
        /// Handler registered with the logger at startup; every log viewer dialog is given this
        /// same handler.
        /// </summary>
        private OfflineProcessingUtilityProfilesControl.LogMessageHandler logMessageHandler { get; set; }

        /// <summary>
        /// Lifecycle state: Initializing until the constructor finishes, Normal after that,
        /// CleaningUp during CleanupForClose, Normal again on a cancelled shutdown, and Exiting
        /// once the manager exits. CleanupForClose skips saving when it still finds Initializing.
        /// </summary>
        private ApplicationState AppState { get; set; }

        /// <summary>
        /// True while the reports drop-down is open; RefreshReportsComboBox and
        /// ShowFirstReportIfNotAlreadyShown do nothing during that time.
        /// </summary>
        private bool ReportsComboBoxShowingDropDown { get; set; }

        /// <summary>
        /// False until the status panes exist; UpdateStatusBarSizes returns early before that,
        /// because the layout restore earlier in the constructor can already resize the form.
        /// </summary>
        private bool StatusBarCreated { get; set; }

        /// <summary>
        /// Profile the user chose in AskForProfileDialog for a shell-opened file; reused for later
        /// files as long as it is still in the collection.
        /// </summary>
        private DeserializationProfile DefaultProfile { get; set; }

        /// <summary>
        /// Tray state requested on the first launch; applied at the end of the constructor and
        /// again in MainForm_Shown.
        /// </summary>
        private bool TrayStateInLoad { get; set; }

        #endregion

        [System.Diagnostics.Conditional("DEBUG")]
        private void ValidateIsInTray()
        {
            var actuallyIs = mIsInTray;
        }

        /// <summary>
        /// Hides or shows the main window as one operation. Entering the tray clears Visible and
        /// ShowInTaskbar and minimizes; leaving makes the window visible, turns Minimized back into
        /// Normal, then activates it and brings it to the front.
        /// </summary>
        internal bool IsInTray
        {
            get { return mIsInTray; }
            set
            {
                mLogger.Debug("Entering IsInTray");
                mIsInTray = value;
                Visible = !mIsInTray;
                ShowInTaskbar = !mIsInTray;
                if (mIsInTray)
                {
                    WindowState = FormWindowState.Minimized;
                }
                else
                {
                    // A window that is Normal or Maximized keeps its state; only Minimized is
                    // changed.
                    if (WindowState == FormWindowState.Minimized)
                    {
                        WindowState = FormWindowState.Normal;
                    }
                    Activate();
                    BringToFront();
                }
                mLogger.Debug("Exiting IsInTray");
            }
        }

        /// <summary>
        /// When false, shutdown skips the confirmation for incomplete executions and startup posts
        /// the ready value to the testing queue; it is reassigned from the command-line data each
        /// time that data is applied.
        /// </summary>
        private bool IsInteractive { get; set; }

        #region Tray state change methods

        /// <summary>
        /// With errors, shows the translated error text followed by the usage help in an error box;
        /// without errors, shows only the help in a plain message box.
        /// </summary>
        private void ShowCommandLineHelp(string errors = null)
        {
            var help = Utils.Translate("COMMAND_LINE_ARGUMENTS_HELP");
            if (errors != null)
            {
                var withErrorDescription = Utils.Translate("ERR_INVALID_CLI_ARGS", errors);
                Utils.ShowErrorMessageBox(withErrorDescription + help, null);
            }
            else
            {
                MessageBox.Show(help);
            }
        }

        /// <summary>
        /// Reads '/process-files &lt;profile&gt; [files...]': the argument after the switch is the
        /// profile to activate and every later argument is a file to copy into its inbox. Example:
        /// {'/process-files','P','a.tsr'} at index 0 gives profile P and one file;
        /// {'/process-files'} alone fails the check (1 &lt; 2) and records an error. A profile with
        /// no files is accepted.
        /// </summary>
        private void ParseProcessFiles(string[] args, int argumentIndex, ref CommandLineData data)
        {
            if (args.Length >= argumentIndex + 2)
            {
                var profileName = args[argumentIndex + 1];
                data.ProfilesToActivate.Add(profileName);

                for (var i = argumentIndex + 2; i < args.Length; ++i)
                {
                    var file = args[i];
                    data.FilesToCopy.Add(file);
                }
            }
            else
            {
                data.ErrorStrings.Add(Utils.Translate("ERR_INVALID_NUMBER_OF_ARGUMENTS_PROCESS_FILES"));
            }
        }

        /// <summary>
        /// Reads '/process-profiles &lt;name&gt; [names...]': every argument after the switch is a
        /// profile name, and at least one is required, so the length must reach index + 2.
        /// </summary>
        private void ParseProcessProfiles(string[] args, int argumentIndex, ref CommandLineData data)
        {
            if (args.Length >= argumentIndex + 2)
            {
                for (var i = argumentIndex + 1; i < args.Length; ++i)
                {
                    var profileName = args[i];
                    data.ProfilesToActivate.Add(profileName);
                } 
            }
            else
            {
                data.ErrorStrings.Add(Utils.Translate("ERR_INVALID_NUMBER_OF_ARGUMENTS_PROCESS_PROFILES"));
            }
        }

        /// <summary>
        /// Looks the profile up by name and activates it, returning true only when both succeed. An
        /// unknown name or an exception from the lookup adds ERR_INVALID_PROFILE to
        /// data.ErrorStrings and leaves profile null.
        /// </summary>
        private bool ActivateProfile(string profileName, ref CommandLineData data, out DeserializationProfile profile)
        {
            try
            {
                profile = mProfilesCollection.GetProfileByName(profileName);
                if (profile != null)
                {
                    return ActivateProfile(profile, ref data);
                }
                else
                {
                    var withName = Utils.Translate("ERR_INVALID_PROFILE", profileName);
                    data.ErrorStrings.Add(withName);
                }
            }
            catch
            {
                var withName = Utils.Translate("ERR_INVALID_PROFILE", profileName);
                data.ErrorStrings.Add(withName);   
            }
            profile = null;
            return false;
        }

        /// <summary>
        /// Setting Active can throw; the exception message is recorded in data.ErrorStrings and
        /// false is returned instead of letting it propagate.
        /// </summary>
        private bool ActivateProfile(DeserializationProfile profile, ref CommandLineData data)
        {
            try
            {
                profile.Active = true;
                return true;
            }
            catch (Exception e)
            {
                data.ErrorStrings.Add(e.Message);
            }
            return false;
        }

        /// <summary>
        /// Chooses the profile for a file opened from the shell, in this order: a profile already
        /// listing the path among its unprocessed files, then the remembered DefaultProfile if it
        /// is still in the collection, then the user's choice in AskForProfileDialog, which is
        /// remembered. Returns null when the dialog is cancelled.
        /// </summary>
        private DeserializationProfile GetDefaultProfileForFile(string fullPath)
        {
            var profile = mProfilesCollection.Profiles.FirstOrDefault((currentProfile) => currentProfile.UnprocessedFiles.ContainsKey(fullPath));

            if (profile == null && DefaultProfile != null && mProfilesCollection.Profiles.Contains(DefaultProfile))
            {
                // Previously remembered profile is still valid, so use it.
                profile = DefaultProfile;
            }
            else if (profile == null)
            {
                // Ask user for default profile.
                using (var askDialog = new AskForProfileDialog(mProfilesCollection.Profiles, mEngine))
                {
                    if (askDialog.ShowDialog() == DialogResult.OK)
                    {
                        profile = askDialog.SelectedProfile;
                        DefaultProfile = profile;
                    }
                }
            }

            return profile;
        }

        /// <summary>
        /// Shows a tray balloon with both strings used as given; 9000 ms is the timeout passed to
        /// ShowBalloonTip.
        /// </summary>
        private void ShowTrayNotificationDoNotTranslate(string title, string message, ToolTipIcon icon = ToolTipIcon.Warning)
        {
            mNotifyIcon.ShowBalloonTip(9000, title, message, icon);
        }

        /// <summary>
        /// Translates the title and message as symbols first; an empty message is not translated
        /// and gives an empty balloon body.
        /// </summary>
        private void ShowTrayNotification(string title, string message, ToolTipIcon icon = ToolTipIcon.Warning)
        {
            string translated = Utils.Translate(title);
            string details = string.Empty;
            if (message.Length > 0)
            {
                details = Utils.Translate(message);
            }
            ShowTrayNotificationDoNotTranslate(translated, details, icon);
        }

        /// <summary>
        /// Applies parsed command-line data. Each processing-option case ends in goto default, so
        /// the shared tail (tray state, missing-data policy, quit, log level, interactivity, errors
        /// or help, exit-when-done) runs whatever option was given. Errors from the cases go into
        /// data.ErrorStrings and are shown together in that tail when data.Errors is set.
        /// </summary>
        private void DoCommandLineData(ref CommandLineData data)
        {
            switch (data.ProcessingOption)
            {
                // Activates every profile; a failure only adds to data.ErrorStrings, so the
                // remaining profiles are still attempted.
                case CommandLineData.ProcessingOptionEnum.All:
                    {
                        foreach (var profile in mProfilesCollection.Profiles)
                        {
                            ActivateProfile(profile, ref data);
                        }
                        goto default;
                    }
                // Pauses every profile by setting Active directly, without the error handling that
                // activation uses.
                case CommandLineData.ProcessingOptionEnum.None:
                    {
                        foreach (var profile in mProfilesCollection.Profiles)
                        {
                            profile.Active = false;
                        }
                        goto default;
                    }
                // Activates each named profile in turn; an unknown or failing name does not stop
                // the others.
                case CommandLineData.ProcessingOptionEnum.Profiles:
                    {
                        foreach (var profileName in data.ProfilesToActivate)
                        {
                            // ignore return value.
                            DeserializationProfile profile;
                            ActivateProfile(profileName, ref data, out profile);
                        }
                        goto default;
                    }
                case CommandLineData.ProcessingOptionEnum.Files:
                    {
                        // activate profile even if all files cannot be copied
                        DeserializationProfile profile;
                        // Only the first profile name is used; if there is none or it cannot be
                        // activated, no file is copied. Each file goes into that profile's inbox
                        // under its own file name, and a failed copy is logged and reported
                        // without stopping the rest.
                        if (data.ProfilesToActivate.Count == 0 || !ActivateProfile(data.ProfilesToActivate[0], ref data, out profile))
                        {
                            goto default;
                        }
                        foreach (var file in data.FilesToCopy)
                        {
                            try
                            {
                                var fullPath = LongPath.GetFullPath(file);
                                var fileName = LongPath.GetFileName(fullPath);
                                var destination = LongPath.Combine(profile.InboxDirectory, fileName);
                                LongFile.Copy(fullPath, destination);
                            }
                            catch (Exception e)
                            {
                                mLogger.Error("LOG_ERROR_MOVING_FILE_TO_INBOX", file, profile.Name, e.Message);
                                data.ErrorStrings.Add(Utils.Translate("ERR_MOVING_FILE_TO_INBOX", file, profile.Name));
                            }
                        }
                        goto default;
                    }
                // More than one processing switch was given; none of them is acted on and only an
                // error is recorded.
                case CommandLineData.ProcessingOptionEnum.Multiple:
                    {
                        data.ErrorStrings.Add(Utils.Translate("ERR_TWO_PROCESS_ARGS"));
                        goto default;
                    }
                // Handles a file opened from the shell. Only files with the results extension,
                // compared case-insensitively, are processed, using the profile
                // GetDefaultProfileForFile picks; other files produce a warning balloon, and any
                // exception produces an error balloon and a log entry.
                case CommandLineData.ProcessingOptionEnum.UserClick:
                    {
                        try
                        {
                            var fullPath = LongPath.GetFullPath(data.UserClickedFile);
                            var extension = LongPath.GetExtension(fullPath);
                            if (extension.Equals(OfflineProcessingConstants.RESULT_FILE_DOT_EXTENSION, StringComparison.OrdinalIgnoreCase))
                            {
                                // With no profiles nothing is processed, and the warning balloon
                                // is limited to once per run by ShownWarningNoProfilesForShell.
                                if (mProfilesCollection.Profiles.Count > 0)
                                {
                                    var profile = GetDefaultProfileForFile(fullPath);
                                    if (profile != null)
                                    {
                                        OfflineProcessingUtilities.ProcessFile(profile, fullPath, true);
                                    }
                                }
                                else
                                {
                                    // defaulting to first profile would chang users configuration without 
                                    // them noticing and is probably not desired behavior.
                                    if (!ShownWarningNoProfilesForShell)
                                    {
                                        ShowTrayNotification("WARN_NO_PROFILES_TITLE", "WARN_NO_PROFILES");
                                        ShownWarningNoProfilesForShell = true;
                                    }
                                }
                            }
                            else
                            {
                                var title = Utils.Translate("WARN_INVALID_EXTENSION_TITLE");
                                var message = Utils.Translate("WARN_INVALID_EXTENSION", fullPath);
                                ShowTrayNotificationDoNotTranslate(title, message);
                            }
                        }
                        catch (Exception ex)
                        {
                            var title = Utils.Translate("ERR_OPENING_FROM_SHELL_TITLE");
                            var message = Utils.Translate("ERR_OPENING_FROM_SHELL", data.UserClickedFile, ex.Message);
                            ShowTrayNotificationDoNotTranslate(title, message, ToolTipIcon.Error);
                            mLogger.Error("LOG_ERROR_MOVING_FILE_TO_INBOX_FROM_SHELL", data.UserClickedFile, ex.Message);
                        }
                        goto default;
                    }
                case CommandLineData.ProcessingOptionEnum.NoOption:
                    {
                        goto default;
                    }
                default:
                    {
                        // SendToTray is honored only on the first launch, where it is stored in
                        // TrayStateInLoad for the constructor and MainForm_Shown to apply;
                        // ShowWindow on a later launch restores the running window at once.
                        switch (data.TrayState)
                        {
                            case CommandLineData.TrayStateEnum.SendToTray:
                                {
                                    if (data.FirstLaunch == true)
                                    {
                                        TrayStateInLoad = true;
                                    }
                                    else
                                    {
                                        mLogger.Warn("LOG_TRAY_STATE_NOT_ON_FIRST_LAUNCH");
                                    }
                                    break;
                                }
                            case CommandLineData.TrayStateEnum.ShowWindow:
                                {
                                    if (data.FirstLaunch == true)
                                    {
                                        // Tray state is passed as 'show' when launching from NIOPM. 
                                        // It means that application should not be send to tray' 
                                        // either because window is already opened or it will be made visible
                                        TrayStateInLoad = false;
                                    }
                                    else
                                    {
                                        IsInTray = false;
                                    }
                                    break;
                                }
                        }
                        // A missing-data switch overrides the collection's setting; with neither
                        // switch the setting is left as it was.
                        if (data.DefaultForFilesMissingData == CommandLineData.DefaultForFilesMissingDataEnum.Process)
                        {
                            mProfilesCollection.AutomaticallyProcessFilesMissingData = true;
                        }
                        else if (data.DefaultForFilesMissingData == CommandLineData.DefaultForFilesMissingDataEnum.DontProcess)
                        {
                            mProfilesCollection.AutomaticallyProcessFilesMissingData = false;
                        }
                        // Quit starts application shutdown but does not return, so the steps below
                        // still run for this call.
                        if (data.Quit)
                        {
                            CloseApplication();
                        }
                        // The level is read as a number first and, when int.Parse throws, as a
                        // level name.
                        if (data.LogLevel != null)
                        {
                            try
                            {
                                int logLevel = int.Parse(data.LogLevel);
                                mLogger.MinimumLoggingLevel = Logger.LoggingLevelFromInt(logLevel);
                            }
                            catch
                            {
                                LoggingLevel level = Logger.LoggingLevelFromString(data.LogLevel);
                                mLogger.MinimumLoggingLevel = level;
                            }
                        }
                        IsInteractive = data.IsInteractive;
                        // Errors take precedence: when data.Errors is set, each collected error
                        // goes on its own line ahead of the help text, and a plain /? request is
                        // shown only when there were no errors.
                        if (data.Errors)
                        {
                            var builder = new System.Text.StringBuilder();
                            foreach (var error in data.ErrorStrings)
                            {
                                builder.AppendLine(error);
                            }
                            ShowCommandLineHelp(builder.ToString());
                        }
                        else if (data.ShowHelp)
                        {
                            ShowCommandLineHelp();
                        }
                        // Exit-when-done is honored only on the first launch. If every profile is
                        // already idle the countdown starts now; otherwise RefreshProfilesImpl
                        // starts it when the profiles become done.
                        if (data.ExitWhenDone)
                        {
                            if (data.FirstLaunch == true)
                            {
                                ExitWhenDone = true;
                                ExitSecondsLimit = data.ExitWhenDoneTimer;
                                var statusPaneAsString = StatusPane.ExitCountdown.ToString();
                                axStatusBar.Panes[statusPaneAsString].ToolTipText = Utils.Translate("TO_CANCEL_EXIT_WHEN_DONE_USE_FILE_MENU");
                                if (GetAllProfilesDone())
                                {
                                    ExitSecondsElapsed = 0;
                                    mExitTimer.Enabled = true;
                                }
                            }
                            else
                            {
                                mLogger.Warn("LOG_EXIT_WHEN_DONE_NOT_ON_FIRST_LAUNCH");
                            }
                        }
                        break;
                    }
            }
        }

        /// <summary>
        /// Brings a path to a comparable form: through Uri to a local path, made absolute, trailing
        /// separators removed and upper-cased. Example: an environment path ending in Env\ and
        /// another ending in ENV both normalize to the same string ending in ENV.
        /// </summary>
        private string NormalizePath(string path)
        {
            var uri = new Uri(path);
            path = Path.GetFullPath(uri.LocalPath);

            // Trim directory separator to normalize strings
            path = path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

            // Paths are case insensitive, just for consistency
            path = path.ToUpperInvariant();
            return path;
        }

        /// <summary>
        /// Equality after NormalizePath on both sides, so differences in case and trailing
        /// separators do not count.
        /// </summary>
        private bool PathsAreEqual(string path1, string path2)
        {
            path1 = NormalizePath(path1);
            path2 = NormalizePath(path2);
            return path1 == path2;
        }

        /// <summary>
        /// Turns raw arguments into CommandLineData without acting on them; DoCommandLineData
        /// applies the result. Arguments are trimmed in place, so the caller's array changes. On
        /// later launches the environment given on the command line must match this engine's
        /// environment, and unknown non-empty arguments are recorded as errors.
        /// </summary>
        private CommandLineData ParseCommandLine(string[] args, bool firstLaunch)
        {
            var data = new CommandLineData();

            // Trim all arguments
            for (int i = 0; i < args.Length; ++i)
            {
                args[i] = args[i].Trim();
            }

            mLogger.Info("LOG_RECEIVED_COMMAND_LINE_ARGS", string.Join(",", args));
            data.FirstLaunch = firstLaunch;
            // Environment check for arguments from a later launch. Empty on both sides matches; an
            // empty parsed path against a set engine path, or a set parsed path against an empty
            // or different engine path, records ERR_ENVIRONMENT_DOES_NOT_MATCH, with the
            // translated global-environment name standing for the empty side. args is passed by
            // ref, so the loop below scans whatever that call leaves.
            if (!firstLaunch)
            {
                var parsedEnvironment = TSHelper.ParseEnvironmentPathFromArgs(ref args, false, "");
                var currentEnvironment = mEngine.GetEnvironmentPath();
                if (parsedEnvironment.Length == 0)
                {
                    if (currentEnvironment.Length != 0)
                    {
                        var expectedEnvironment = Utils.Translate("GLOBAL_ENVIRONMENT");
                        data.ErrorStrings.Add(Utils.Translate("ERR_ENVIRONMENT_DOES_NOT_MATCH",
                            expectedEnvironment, currentEnvironment));
                    }
                }
                else if (currentEnvironment.Length == 0 || !PathsAreEqual(parsedEnvironment, currentEnvironment))
                {
                    if (currentEnvironment.Length == 0)
                    {
                        currentEnvironment = Utils.Translate("GLOBAL_ENVIRONMENT");
                    }
                    data.ErrorStrings.Add(Utils.Translate("ERR_ENVIRONMENT_DOES_NOT_MATCH",
                        parsedEnvironment, currentEnvironment));
                }
            }
            // Switches are matched exactly and case-sensitively, apart from the feature-toggle
            // switch; a later switch overwrites values set by an earlier one, such as TrayState.
            for (int i = 0; i < args.Length; ++i)
            {
                var argument = args[i].Trim();
                if (argument == "/?")
                {
                    data.ShowHelp = true;
                }
                else if (argument == "/tray")
                {
                    data.TrayState = CommandLineData.TrayStateEnum.SendToTray;
                }
                else if (argument == SHOW_WINDOW_COMMAND_LINE_ARGUMENT)
                {
                    data.TrayState = CommandLineData.TrayStateEnum.ShowWindow;
                }
                else if (argument == "/exit-when-done")
                {
                    data.ExitWhenDone = true;
                    // A following argument that does not start with '/' is taken as the countdown
                    // in seconds, parsed with the current culture: '/exit-when-done 10' gives 10,
                    // '/exit-when-done abc' records ERR_INVALID_EXIT_TIME, and '/exit-when-done
                    // /quit' uses 30 and leaves /quit for the next pass.
                    if (i + 1 < args.Length && !args[i + 1].StartsWith("/", StringComparison.OrdinalIgnoreCase))
                    {
                        ++i;
                        int exitTimer;
                        var result = int.TryParse(args[i], NumberStyles.Integer, CultureInfo.CurrentCulture, out exitTimer);
                        if (result)
                        {
                            data.ExitWhenDoneTimer = exitTimer;
                        }
                        else
                        {
                            data.ErrorStrings.Add(Utils.Translate("ERR_INVALID_EXIT_TIME"));
                        }
                    }
                    else
                    {
                        data.ExitWhenDoneTimer = 30;
                    }
                }
                else if (argument == "/quit")
                {
                    // Quitting never shows the splash screen.
                    data.Quit = true;
                    data.ShowSplashScreen = false;
                }
                else if (argument == "/process-files-missing-data")
                {
                    data.DefaultForFilesMissingData = CommandLineData.DefaultForFilesMissingDataEnum.Process;
                }
                else if (argument == "/dont-process-files-missing-data")
                {
                    data.DefaultForFilesMissingData = CommandLineData.DefaultForFilesMissingDataEnum.DontProcess;

                }
                else if (argument == "/process-all-profiles")
                {
                    // The first processing switch sets the option; any second one turns it into
                    // Multiple, which DoCommandLineData reports as an error.
                    if (data.ProcessingOption == CommandLineData.ProcessingOptionEnum.NoOption)
                    {
                        data.ProcessingOption = CommandLineData.ProcessingOptionEnum.All;
                    }
                    else
                    {
                        data.ProcessingOption = CommandLineData.ProcessingOptionEnum.Multiple;
                    }
                }
                else if (argument == "/process-no-profiles")
                {
                    if (data.ProcessingOption == CommandLineData.ProcessingOptionEnum.NoOption)
                    {
                        data.ProcessingOption = CommandLineData.ProcessingOptionEnum.None;
                    }
                    else
                    {
                        data.ProcessingOption = CommandLineData.ProcessingOptionEnum.Multiple;
                    }
                }
                else if (argument == "/process-profiles")
                {
                    if (data.ProcessingOption == CommandLineData.ProcessingOptionEnum.NoOption)
                    {
                        data.ProcessingOption = CommandLineData.ProcessingOptionEnum.Profiles;
                    }
                    else
                    {
                        data.ProcessingOption = CommandLineData.ProcessingOptionEnum.Multiple;
                    }
                    // ParseProcessProfiles consumes every remaining argument, so the loop stops
                    // here and anything after the switch is taken as a profile name.
                    ParseProcessProfiles(args, i, ref data);
                    break;
                }
                else if (argument == "/process-files")
                {
                    if (data.ProcessingOption == CommandLineData.ProcessingOptionEnum.NoOption)
                    {
                        data.ProcessingOption = CommandLineData.ProcessingOptionEnum.Files;
                    }
                    else
                    {
                        data.ProcessingOption = CommandLineData.ProcessingOptionEnum.Multiple;
                    }
                    // As with /process-profiles, the rest of the line is the profile and its
                    // files, so other switches must come before /process-files to be recognized.
                    ParseProcessFiles(args, i, ref data);
                    break;
                }
                else if (argument == "/shellopen")
                {
                    // Overrides any other processing option; the next argument is taken as the
                    // clicked file path.
                    data.ProcessingOption = CommandLineData.ProcessingOptionEnum.UserClick;
                    ++i;
                    data.UserClickedFile = args[i];
                }
                else if (argument == "/log-level")
                {
                    if (i + 1 < args.Length)
                    {
                        ++i;
                        data.LogLevel = args[i];
                    }
                    else
                    {
                        data.ErrorStrings.Add(Utils.Translate("LOG_ERROR_NO_LOG_LEVEL_SPECIFIED"));
                    }
                }
                else if (argument == "/not-interactive")
                {
                    data.IsInteractive = false;
                }
                else if (argument == "/hide-splash-screen")
                {
                    data.ShowSplashScreen = false;
                }
                else if (string.Compare(argument, "/WarnOnLoadingFeatureToggledFiles", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // The only switch matched case-insensitively; it sets a static flag rather
                    // than a CommandLineData field, so it takes effect during parsing itself.
                    ORPUFeatureToggle.ShowWarningForFeatureToggle = true;
                }
                else if (argument.Length > 0)
                {
                    // Empty arguments are skipped; any other unrecognized argument is recorded as
                    // an error.
                    data.ErrorStrings.Add(Utils.Translate("ERR_UNKNOWN_ARGUMENT", argument));
                }
            }
            return data;
        }

        /// <summary>
        /// Entry point for arguments that arrive after startup. firstLaunch defaults to false,
        /// which turns on the environment check and makes /tray and /exit-when-done only log a
        /// warning. The constructor parses its own arguments with firstLaunch true.
        /// </summary>
        internal void EvaluateCommandLineArgs(string[] args, bool firstLaunch = false)
        {
            var data = ParseCommandLine(args, firstLaunch);
            DoCommandLineData(ref data);
        }

        #endregion

        /// <summary>
        /// Startup order: designer setup, engine and logger, an early command-line parse for the
        /// splash choice, application manager start, engine settings, localization, layout restore,
        /// profile collection and control, status bar, then configuration, profiles and
        /// command-line data. Exceptions during startup are caught here and shown in a message box.
        /// </summary>
        public MainForm(string[] args)
        {
            try
            {
                InitializeComponent();
                AppState = ApplicationState.Initializing;
                Icon = Resources.OfflineProcessingUtilityIcon;
                Menu = mMainMenu;
            }
            catch (System.Runtime.InteropServices.COMException comEx)
            {
                // A COMException from InitializeComponent is treated as the TestStand engine being
                // unavailable; the shown message includes the exception text.
                MessageBox.Show("The Offline Processing Utility requires the TestStand Engine. Please install TestStand before continuing.\nError message: " + comEx.Message, "Offline Processing Utility", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                // Returning here also skips the second try block and its finally, so neither the
                // mutex handling nor the splash disposal below runs on this path.
                return;
            }
            
            SplashScreen splashScreen = null;
            try
            {
                // The engine comes first because every object created below takes mEngine.
                mEngine = axApplicationMgr.GetEngine();

                Utils = new OfflineProcessingUtilities(mEngine);

                mLogger = Logger.GetInstance();

                logMessageHandler = new OfflineProcessingUtilityProfilesControl.LogMessageHandler();
                mLogger.AddHandler(logMessageHandler);

                // Parsed now only to decide on the splash screen; the data is applied by
                // DoCommandLineData after the profiles are loaded.
                var commandLineData = ParseCommandLine(args, true);
                if (commandLineData.ShowSplashScreen)
                {
                    splashScreen = new SplashScreen(mEngine, false);
                }

                // Set before Start: the manager does not reload sequence files, does not process
                // the command line itself because this form does, and does not prompt for login.
                axApplicationMgr.ReloadSequenceFilesOnStart = NationalInstruments.TestStand.Interop.UI.ReloadFiles.rfNo;
                axApplicationMgr.ProcessCommandLine = false;
                axApplicationMgr.LoginOnStart = false;
                axApplicationMgr.Start();

                // Engine settings for this process: its configuration is not persisted, no login
                // is required, privilege checks are off, and type palette files are loaded with
                // prompting on type conflicts.
                mEngine.PersistConfigFile = false;
                mEngine.StationOptions.RequireUserLogin = false;
                mEngine.StationOptions.EnableUserPrivilegeChecking = false;
                mEngine.LoadTypePaletteFilesEx(TypeConflictHandlerTypes.ConflictHandler_Prompt, 1);

                // Localizes the form, the tray icon and the reports context menu through the
                // RESULTS_SERIALIZER category.
                mLocalizer = new Localizer(mEngine, axApplicationMgr);
                mLocalizer.LocalizeForm(this, "RESULTS_SERIALIZER", true);
                mLocalizer.LocalizeNotifyIcon(mNotifyIcon, "RESULTS_SERIALIZER");
                mLocalizer.LocalizeContextMenu(mReportsComboBoxMenu, "RESULTS_SERIALIZER");

                mReportsToolTip.SetToolTip(mNextWithChanges, Utils.Translate("NEXT_WITH_CHANGES_TOOLTIP"));
                mReportsToolTip.SetToolTip(mNextButton, Utils.Translate("NEXT_TOOLTIP"));
                mReportsToolTip.SetToolTip(mPreviousButton, Utils.Translate("PREVIOUS_TOOLTIP"));
                mReportsToolTip.SetToolTip(mPreviousWithChangesButton, Utils.Translate("PREVIOUS_WITH_CHANGES_TOOLTIP"));
                mReportsToolTip.SetToolTip(mSelectReportButton, Utils.Translate("SELECT_REPORT_TOOLTIP"));

                // Marks the window title of a 64-bit process.
                if (System.Environment.Is64BitProcess)
                {
                    Text += " (64-bit)";
                }

                LayoutPersister.LoadBounds(axApplicationMgr, this);
                LayoutPersister.LoadSizes(axApplicationMgr, mMainSplitContainer);

                // The reason the controls are constructed after restoring layout is that the Form-OnLocationChange handler
                // is called while the form is being loaded.  Lots of stuff in the controls gets set up at that point,
                // including the path text and the up/down/etc. button enabled state, which perturbs then ordering
                // in the controls and messes up the layout.  Rather than a bunch of special hacks, it seemed to work
                // out better to simply delay making the controls until after the main window layout was restored.

                // Setting the focus to the mProfilesControl control makes navigating much less error-prone,
                // since we know the initial tab order.
                mProfilesControl.Select();

                // Both caches are created before the profile collection that processes files.
                mModelSequencesCache = new AsyncModelSequencesCache(mEngine);
                mStationCallbacksCache = new StationCallbacksCache(mEngine);

                // After the above controls have finished being constructed, I can now construct the mProfilesControls in the right place
                mProfilesCollection = new ProfileCollection(this, mEngine, OnProfileChanged, OnProfilesChanged);
                // The collection was created just above with OnProfileChanged and
                // OnProfilesChanged as its callbacks; the control is initialized with the engine
                // and then bound to the collection.
                mProfilesControl.InitializeControl(mEngine);
                RefreshProfilesControl();

                // Requests from the profiles control are served by this form, which owns the
                // clipboard format, the dialogs and the file operations.
                mProfilesControl.OnShowReport += mProfilesControl_OnShowReport;
                mProfilesControl.OnShowConfigurationsDialog += mProfilesControl_OnShowConfigurationsDialog;
                mProfilesControl.OnMoveToOutbox += mProfilesControl_OnMoveToOutbox;
                mProfilesControl.OnShowEditConfigurationDialog += mProfilesControl_OnShowEditConfigurationDialog;
                mProfilesControl.OnDeleteFiles += mProfilesControl_OnDeleteFiles;
                mProfilesControl.OnNewProfile += mProfilesControl_OnNewProfile;
                mProfilesControl.OnDeleteProfiles += mProfilesControl_OnDeleteProfiles;
                mProfilesControl.OnCopyProfiles += mProfilesControl_OnCopyProfiles;
                mProfilesControl.OnPasteProfile += mProfilesControl_OnPasteProfile;

                // Enabled from startup on; each tick walks whatever profiles the collection holds
                // at that moment.
                mDeleteTimer.Enabled = true;
                mNotifyIcon.Icon = Resources.OfflineProcessingUtilityIcon;

                // Panes are inserted by key in display order; the key is StatusPane.ToString() and
                // the same key is used for every later lookup. ExitCountdown starts without a
                // caption.
                axStatusBar.Panes.Clear();
                int paneIndex = 0;
                // Note that these are emphatically *not* keyed by the language-neutral symbols, but rather the English strings.  That's because we need to persist them in the *.settings.xml, and this way it's possible to read them back in with a hand-edit editor and understand what the file is about.
                axStatusBar.Panes.Insert(StatusPane.DefaultCallbacksFile.ToString(), paneIndex++);
                UpdateStatusPaneWithPath(StatusPane.DefaultCallbacksFile, "SELECTED_DEFAULT_CALLBACKS_FILE", "", "NONE");
                axStatusBar.Panes.Insert(StatusPane.CurrentlySelectedReport.ToString(), paneIndex++);
                UpdateStatusPaneWithPath(StatusPane.CurrentlySelectedReport, "SELECTED_REPORT", "", "NONE");
                axStatusBar.Panes.Insert(StatusPane.EngineEnvironment.ToString(), paneIndex++);
                UpdateStatusPaneWithPath(StatusPane.EngineEnvironment, "ENGINE_ENVIRONMENT", mEngine.GetEnvironmentPath(), "GLOBAL_ENVIRONMENT");
                axStatusBar.Panes.Insert(StatusPane.ExitCountdown.ToString(), paneIndex++);
                // Set before UpdateStatusBarSizes, which does nothing while this is false.
                StatusBarCreated = true;
                UpdateStatusBarSizes();

                // The binding list attaches to the combo box and must exist before
                // UpdateSettingsFromConfiguration sets NumberOfReportsToShow. It starts empty, so
                // all navigation buttons start disabled.
                ReportsGenerated = new ReportsBindingList(mReportsComboBox);
                mPreviousWithChangesButton.Enabled = false;
                mPreviousButton.Enabled = false;
                mNextButton.Enabled = false;
                mNextWithChanges.Enabled = false;

                // Everything below depends on the new process models being active; without them
                // the tool shows an error and shuts down.
                var areNewModelsActive = NewModelsSupport.AreNewModelsActive(mEngine);

                if (areNewModelsActive)
                {
                    // Order matters: the configuration is read before settings and profiles are
                    // taken from it, profiles exist before their expanded state is restored, and
                    // DoCommandLineData follows so its switches override stored settings and can
                    // name loaded profiles.
                    ReadConfigurationFile();
                    UpdateSettingsFromConfiguration();
                    UpdateProfilesFromConfiguration();
                    RefreshProfilesControl();
                    UpdateExpandedStateFromConfiguration();
                    ShowFirstReportIfNotAlreadyShown();
                    // Process the command line now since mProfilesCollection needed by DoCommandLineData
                    DoCommandLineData(ref commandLineData);

                    // Initialize tray state now, so that command line data is already processed.
                    IsInTray = TrayStateInLoad;

                    mLogger.Debug("LOG_READ_CONFIGURATION", mProfilesCollection.DefaultCallbacksFile.Path, DeleteFilesOption,
                        NumberOfDaysForDelete, NumberOfFilesToKeep, MaximumConcurrency,
                        NumberOfReportsToShow, mLogger.MinimumLoggingLevel);
                
                    RefreshProfilesControl();
                
                    // Created only after a configured startup, using the launcher's title.
                    mUseExistingWindow = new UseExistingWindow(this, Launcher.TitleForUseExistingWindow);

                    // Normal from here on; until now CleanupForClose treats a shutdown as
                    // happening during startup and skips saving.
                    AppState = ApplicationState.Normal;

                    // Non-interactive runs signal readiness through the testing queue once startup
                    // is complete.
                    if (!IsInteractive)
                    {
                        EnqueueReadyForTesting();
                    }
                }
                else
                {
                    // The window is not closed directly; CloseApplication asks the application
                    // manager to shut down.
                    Utils.ShowErrorMessageBox(Utils.Translate("ERR_NEW_MODELS_NOT_ACTIVE"), null);
                    CloseApplication();
                }
            }
            catch (Exception ex)
            {
                // Last-resort handling: show the message, try to log it as fatal, and exit the
                // application; any failure in this handler itself is swallowed.
                try
                {
                    MessageBox.Show(this, ex.Message, "", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                    try
                    {
                        mLogger.Fatal("LOG_ERROR_COULD_NOT_START_OPU", ex.Message);
                    }
                    catch { }
                    Application.Exit();
                }
                catch
                {
                    // pretty bad at this point
                }
            }
            finally
            {
                // Runs whether startup succeeded or failed: the launcher's named mutex is opened
                // and handed to Launcher.ReleaseAndCloseMutex, and a splash screen, if one was
                // created, is disposed.
                var mutexHandle = Win32Wrap.CreateMutex(Launcher.MutexName, false);
                Launcher.ReleaseAndCloseMutex(mutexHandle, true);
                if (splashScreen != null)
                {
                    splashScreen.Dispose();
                }
            }
        }


        /// <summary>
        /// Besides the designer components, disposes the use-existing-window helper and clears the
        /// reference so a second dispose skips it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                if (mUseExistingWindow != null)
                {
                    mUseExistingWindow.Dispose();
                    mUseExistingWindow = null;
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Windows.Forms.MenuItem menuItem1;
            System.Windows.Forms.MenuItem menuItem2;
            System.Windows.Forms.MenuItem menuItem3;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.mMainMenu = new System.Windows.Forms.MainMenu(this.components);
            this.fileMenu = new System.Windows.Forms.MenuItem();
            this.settingsMenuItem = new System.Windows.Forms.MenuItem();
            this.logViewerMenuItem = new System.Windows.Forms.MenuItem();
            this.minimizeToSystemTrayMenuItem = new System.Windows.Forms.MenuItem();
            this.exitWhenDoneMenuItem = new System.Windows.Forms.MenuItem();
            this.exitMenuItem = new System.Windows.Forms.MenuItem();
            this.editMenu = new System.Windows.Forms.MenuItem();
            this.mnuItemCopyProfile = new System.Windows.Forms.MenuItem();
            this.mnuItemCutProfile = new System.Windows.Forms.MenuItem();
            this.mnuItemPasteProfile = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.findTSRMenuItem = new System.Windows.Forms.MenuItem();
            this.profileMenu = new System.Windows.Forms.MenuItem();
            this.newProfileMenuItem = new System.Windows.Forms.MenuItem();
            this.activatePauseProfile = new System.Windows.Forms.MenuItem();
            this.activateAllProfilesMenuItem = new System.Windows.Forms.MenuItem();
            this.pauseAllProfilesMenuItem = new System.Windows.Forms.MenuItem();
            this.helpMenu = new System.Windows.Forms.MenuItem();
            this.helpItem = new System.Windows.Forms.MenuItem();
            this.aboutBoxItem = new System.Windows.Forms.MenuItem();
            this.axApplicationMgr = new NationalInstruments.TestStand.Interop.UI.Ax.AxApplicationMgr();
            this.axExecutionViewMgr = new NationalInstruments.TestStand.Interop.UI.Ax.AxExecutionViewMgr();
            this.axSequenceFileViewMgr = new NationalInstruments.TestStand.Interop.UI.Ax.AxSequenceFileViewMgr();
            this.unprocessedFileColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.processingStateColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.unprocessedFileReportsColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.uutsColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.fileDateTimeColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.mNotifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
            this.mNotifyIconMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.restoreToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this.activateAllProfilesToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pauseAllToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.quitToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mReportsComboBoxMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuItemBrowseToFolder = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuItemCopyPath = new System.Windows.Forms.ToolStripMenuItem();
            this.mReportsToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.mReportMovementErrorsToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.mExitTimer = new System.Windows.Forms.Timer(this.components);
            this.mDeleteTimer = new System.Windows.Forms.Timer(this.components);
            this.mCenterLayoutTable = new System.Windows.Forms.TableLayoutPanel();
            this.axStatusBar = new NationalInstruments.TestStand.Interop.UI.Ax.AxStatusBar();
            this.mMainSplitContainer = new System.Windows.Forms.SplitContainer();
            this.mProfilesControl = new ProfilesControl();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.mPreviousWithChangesButton = new System.Windows.Forms.Button();
            this.mReportViewer = new NationalInstruments.TestStand.Interop.UI.Ax.AxReportView();
            this.mNextWithChanges = new System.Windows.Forms.Button();
            this.mSelectReportButton = new System.Windows.Forms.Button();
            this.mNextButton = new System.Windows.Forms.Button();
            this.mPreviousButton = new System.Windows.Forms.Button();
            this.mReportsComboBox = new System.Windows.Forms.ComboBox();
            this.mNullFlyoutTimer = new System.Windows.Forms.Timer(this.components);
            menuItem2 = new System.Windows.Forms.MenuItem();
            menuItem3 = new System.Windows.Forms.MenuItem();
            menuItem1 = new System.Windows.Forms.MenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.axApplicationMgr)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.axExecutionViewMgr)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.axSequenceFileViewMgr)).BeginInit();
            this.mNotifyIconMenu.SuspendLayout();
            this.mReportsComboBoxMenu.SuspendLayout();
            this.mCenterLayoutTable.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.axStatusBar)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.mMainSplitContainer)).BeginInit();
            this.mMainSplitContainer.Panel1.SuspendLayout();
            this.mMainSplitContainer.Panel2.SuspendLayout();
            this.mMainSplitContainer.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.mReportViewer)).BeginInit();
            this.SuspendLayout();
            // 
            // menuItem2
            // 
            menuItem2.Index = 4;
            menuItem2.Text = "-";
            // 
            // menuItem3
            // 
            menuItem3.Index = 1;
            menuItem3.Text = "-";
            // 
            // menuItem1
            // 
            menuItem1.Index = 2;
            menuItem1.Text = "-";
            // 
            // mMainMenu
            // 
            this.mMainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.fileMenu,
            this.editMenu,
            this.profileMenu,
            this.helpMenu});
            // 
            // fileMenu
            // 
            this.fileMenu.Index = 0;
            this.fileMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.settingsMenuItem,
            this.logViewerMenuItem,
            menuItem1,
            this.minimizeToSystemTrayMenuItem,
            menuItem2,
            this.exitWhenDoneMenuItem,
            this.exitMenuItem});
            this.fileMenu.Text = "FILE";
            // 
            // settingsMenuItem
            // 
            this.settingsMenuItem.Index = 0;
            this.settingsMenuItem.Text = "SETTINGS";
            this.settingsMenuItem.Click += new System.EventHandler(this.settingsMenuItem_Click);
            // 
            // logViewerMenuItem
            // 
            this.logViewerMenuItem.Index = 1;
            this.logViewerMenuItem.Text = "SHOW_LOG_VIEWER";
            this.logViewerMenuItem.Click += new System.EventHandler(this.logViewerMenuItem_Click);
            // 
            // minimizeToSystemTrayMenuItem
            // 
            this.minimizeToSystemTrayMenuItem.Index = 3;
            this.minimizeToSystemTrayMenuItem.Text = "MINIMIZE_TO_SYSTEM_TRAY";
            this.minimizeToSystemTrayMenuItem.Click += new System.EventHandler(this.minimizeToSystemTrayMenuItem_Click);
            // 
            // exitWhenDoneMenuItem
            // 
            this.exitWhenDoneMenuItem.Index = 5;
            this.exitWhenDoneMenuItem.Text = "CANCEL_EXIT_WHEN_DONE";
            this.exitWhenDoneMenuItem.Visible = false;
            this.exitWhenDoneMenuItem.Click += new System.EventHandler(this.exitWhenDoneMenuItem_Click);
            // 
            // exitMenuItem
            // 
            this.exitMenuItem.Index = 6;
            this.exitMenuItem.Shortcut = System.Windows.Forms.Shortcut.AltF4;
            this.exitMenuItem.Text = "EXIT";
            this.exitMenuItem.Click += new System.EventHandler(this.exitMenuItem_Click);
            // 
            // editMenu
            // 
            this.editMenu.Index = 1;
            this.editMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.mnuItemCopyProfile,
            this.mnuItemCutProfile,
            this.mnuItemPasteProfile,
            this.menuItem4,
            this.findTSRMenuItem});
            this.editMenu.Text = "EDIT";
            this.editMenu.Popup += new System.EventHandler(this.editMenu_Popup);
            // 
            // mnuItemCopyProfile
            // 
            this.mnuItemCopyProfile.Index = 0;
            this.mnuItemCopyProfile.Shortcut = System.Windows.Forms.Shortcut.CtrlC;
            this.mnuItemCopyProfile.Text = "COPY";
            this.mnuItemCopyProfile.Click += new System.EventHandler(this.mnuItemCopyProfile_Click);
            // 
            // mnuItemCutProfile
            // 
            this.mnuItemCutProfile.Index = 1;
            this.mnuItemCutProfile.Shortcut = System.Windows.Forms.Shortcut.CtrlX;
            this.mnuItemCutProfile.Text = "CUT";
            this.mnuItemCutProfile.Click += new System.EventHandler(this.mnuItemCutProfile_Click);
            // 
            // mnuItemPasteProfile
            // 
            this.mnuItemPasteProfile.Index = 2;
            this.mnuItemPasteProfile.Shortcut = System.Windows.Forms.Shortcut.CtrlV;
            this.mnuItemPasteProfile.Text = "PASTE";
            this.mnuItemPasteProfile.Click += new System.EventHandler(this.mnuItemPasteProfile_Click);
            // 
            // menuItem4
            // 
            this.menuItem4.Index = 3;
            this.menuItem4.Text = "-";
            // 
            // findTSRMenuItem
            // 
            this.findTSRMenuItem.Index = 4;
            this.findTSRMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlF;
            this.findTSRMenuItem.Text = "FIND_TSR_FILE";
            this.findTSRMenuItem.Click += new System.EventHandler(this.findTSRMenuItem_Click);
            // 
            // profileMenu
            // 
            this.profileMenu.Index = 2;
            this.profileMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.newProfileMenuItem,
            menuItem3,
            this.activatePauseProfile,
            this.activateAllProfilesMenuItem,
            this.pauseAllProfilesMenuItem});
            this.profileMenu.Text = "PROFILE";
            this.profileMenu.Popup += new System.EventHandler(this.profileMenu_Popup);
            // 
            // newProfileMenuItem
            // 
            this.newProfileMenuItem.Index = 0;
            this.newProfileMenuItem.Shortcut = System.Windows.Forms.Shortcut.CtrlN;
            this.newProfileMenuItem.Text = "NEW_PROFILE";
            this.newProfileMenuItem.Click += new System.EventHandler(this.newProfileMenuItem_Click);
            // 
            // activatePauseProfile
            // 
            this.activatePauseProfile.Index = 2;
            this.activatePauseProfile.Text = "ACTIVATE_PAUSE_PROFILE";
            this.activatePauseProfile.Click += new System.EventHandler(this.activatePauseProfile_Click);
            // 
            // activateAllProfilesMenuItem
            // 
            this.activateAllProfilesMenuItem.Index = 3;
            this.activateAllProfilesMenuItem.Text = "ACTIVATE_ALL";
            this.activateAllProfilesMenuItem.Click += new System.EventHandler(this.activateAllProfilesMenuItem_Click);
            // 
            // pauseAllProfilesMenuItem
            // 
            this.pauseAllProfilesMenuItem.Index = 4;
            this.pauseAllProfilesMenuItem.Text = "PAUSE_ALL";
            this.pauseAllProfilesMenuItem.Click += new System.EventHandler(this.pauseAllProfilesMenuItem_Click);
            // 
            // helpMenu
            // 
            this.helpMenu.Index = 3;
            this.helpMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.helpItem,
            this.aboutBoxItem});
            this.helpMenu.Text = "HELP";
            // 
            // helpItem
            // 
            this.helpItem.Index = 0;
            this.helpItem.Shortcut = System.Windows.Forms.Shortcut.F1;
            this.helpItem.Text = "HELP";
            this.helpItem.Click += new System.EventHandler(this.helpItem_Click);
            // 
            // aboutBoxItem
            // 
            this.aboutBoxItem.Index = 1;
            this.aboutBoxItem.Text = "ABOUT";
            this.aboutBoxItem.Click += new System.EventHandler(this.aboutBoxItem_Click);
            // 
            // axApplicationMgr
            // 
            this.axApplicationMgr.Enabled = true;
            this.axApplicationMgr.Location = new System.Drawing.Point(656, 0);
            this.axApplicationMgr.Name = "axApplicationMgr";
            this.axApplicationMgr.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axApplicationMgr.OcxState")));
            this.axApplicationMgr.Size = new System.Drawing.Size(32, 32);
            this.axApplicationMgr.TabIndex = 20;
            this.axApplicationMgr.ExitApplication += new System.EventHandler(this.axApplicationMgr_ExitApplication);
            this.axApplicationMgr.UIMessageEvent += new NationalInstruments.TestStand.Interop.UI.Ax._ApplicationMgrEvents_UIMessageEventEventHandler(this.axApplicationMgr_UIMessageEvent);
            this.axApplicationMgr.Wait += new NationalInstruments.TestStand.Interop.UI.Ax._ApplicationMgrEvents_WaitEventHandler(this.axApplicationMgr_Wait);
            this.axApplicationMgr.ReportError += new NationalInstruments.TestStand.Interop.UI.Ax._ApplicationMgrEvents_ReportErrorEventHandler(this.axApplicationMgr_ReportError);
            this.axApplicationMgr.QueryCloseExecution += new NationalInstruments.TestStand.Interop.UI.Ax._ApplicationMgrEvents_QueryCloseExecutionEventHandler(this.axApplicationMgr_QueryCloseExecution);
            this.axApplicationMgr.QueryShutdown += new NationalInstruments.TestStand.Interop.UI.Ax._ApplicationMgrEvents_QueryShutdownEventHandler(this.axApplicationMgr_QueryShutdown);
            this.axApplicationMgr.ShutDownCancelled += new System.EventHandler(this.axApplicationMgr_ShutDownCancelled);
            // 
            // axExecutionViewMgr
            // 
            this.axExecutionViewMgr.Enabled = true;
            this.axExecutionViewMgr.Location = new System.Drawing.Point(752, 0);
            this.axExecutionViewMgr.Name = "axExecutionViewMgr";
            this.axExecutionViewMgr.Size = new System.Drawing.Size(32, 32);
            this.axExecutionViewMgr.TabIndex = 21;
            this.axExecutionViewMgr.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axExecutionViewMgr.OcxState")));
            // 
            // axSequenceFileViewMgr
            // 
            this.axSequenceFileViewMgr.Enabled = true;
            this.axSequenceFileViewMgr.Location = new System.Drawing.Point(704, 0);
            this.axSequenceFileViewMgr.Name = "axSequenceFileViewMgr";
            this.axSequenceFileViewMgr.Size = new System.Drawing.Size(32, 32);
            this.axSequenceFileViewMgr.TabIndex = 22;
            this.axSequenceFileViewMgr.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axSequenceFileViewMgr.OcxState")));
            // 
            // unprocessedFileColumnHeader
            // 
            this.unprocessedFileColumnHeader.Text = "File";
            this.unprocessedFileColumnHeader.Width = 234;
            // 
            // processingStateColumnHeader
            // 
            this.processingStateColumnHeader.Text = "PROCESSING_STATE";
            this.processingStateColumnHeader.Width = 163;
            // 
            // unprocessedFileReportsColumnHeader
            // 
            this.unprocessedFileReportsColumnHeader.Text = "REPORTS";
            this.unprocessedFileReportsColumnHeader.Width = 109;
            // 
            // uutsColumnHeader
            // 
            this.uutsColumnHeader.Text = "UUTS";
            this.uutsColumnHeader.Width = 67;
            // 
            // fileDateTimeColumnHeader
            // 
            this.fileDateTimeColumnHeader.Text = "FILE_DATE_TIME";
            this.fileDateTimeColumnHeader.Width = 96;
            // 
            // mNotifyIcon
            // 
            this.mNotifyIcon.ContextMenuStrip = this.mNotifyIconMenu;
            this.mNotifyIcon.Text = "OFFLINE_PROCESSING_UTILITY";
            this.mNotifyIcon.Visible = true;
            this.mNotifyIcon.MouseClick += new System.Windows.Forms.MouseEventHandler(this.mNotifyIcon_MouseClick);
            this.mNotifyIcon.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.mNotifyIcon_MouseDoubleClick);
            this.mNotifyIcon.MouseMove += new System.Windows.Forms.MouseEventHandler(this.mNotifyIcon_MouseMove);
            // 
            // mNotifyIconMenu
            // 
            this.mNotifyIconMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.restoreToolStripMenuItem,
            this.toolStripMenuItem1,
            this.activateAllProfilesToolStripMenuItem,
            this.pauseAllToolStripMenuItem,
            this.toolStripMenuItem2,
            this.quitToolStripMenuItem});
            this.mNotifyIconMenu.Name = "mNotifyIconMenu";
            this.mNotifyIconMenu.Size = new System.Drawing.Size(154, 104);
            this.mNotifyIconMenu.Opening += new System.ComponentModel.CancelEventHandler(this.mNotifyIconMenu_Opening);
            // 
            // restoreToolStripMenuItem
            // 
            this.restoreToolStripMenuItem.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold);
            this.restoreToolStripMenuItem.Name = "restoreToolStripMenuItem";
            this.restoreToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
            this.restoreToolStripMenuItem.Text = "RESTORE";
            this.restoreToolStripMenuItem.Click += new System.EventHandler(this.restoreToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(150, 6);
            // 
            // activateAllProfilesToolStripMenuItem
            // 
            this.activateAllProfilesToolStripMenuItem.Name = "activateAllProfilesToolStripMenuItem";
            this.activateAllProfilesToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
            this.activateAllProfilesToolStripMenuItem.Text = "ACTIVATE_ALL";
            this.activateAllProfilesToolStripMenuItem.Click += new System.EventHandler(this.activateAllProfilesToolStripMenuItem_Click);
            // 
            // pauseAllToolStripMenuItem
            // 
            this.pauseAllToolStripMenuItem.Name = "pauseAllToolStripMenuItem";
            this.pauseAllToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
            this.pauseAllToolStripMenuItem.Text = "PAUSE_ALL";
            this.pauseAllToolStripMenuItem.Click += new System.EventHandler(this.pauseAllToolStripMenuItem_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(150, 6);
            // 
            // quitToolStripMenuItem
            // 
            this.quitToolStripMenuItem.Name = "quitToolStripMenuItem";
            this.quitToolStripMenuItem.Size = new System.Drawing.Size(153, 22);
            this.quitToolStripMenuItem.Text = "EXIT";
            this.quitToolStripMenuItem.Click += new System.EventHandler(this.quitToolStripMenuItem_Click);
            // 
            // mReportsComboBoxMenu
            // 
            this.mReportsComboBoxMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuItemBrowseToFolder,
            this.mnuItemCopyPath});
            this.mReportsComboBoxMenu.Name = "contextMenuStrip1";
            this.mReportsComboBoxMenu.Size = new System.Drawing.Size(189, 48);
            // 
            // mnuItemBrowseToFolder
            // 
            this.mnuItemBrowseToFolder.Name = "mnuItemBrowseToFolder";
            this.mnuItemBrowseToFolder.Size = new System.Drawing.Size(188, 22);
            this.mnuItemBrowseToFolder.Text = "BROWSE_TO_FOLDER";
            this.mnuItemBrowseToFolder.Click += new System.EventHandler(this.mnuItemBrowseToFolder_Click);
            // 
            // mnuItemCopyPath
            // 
            this.mnuItemCopyPath.Name = "mnuItemCopyPath";
            this.mnuItemCopyPath.Size = new System.Drawing.Size(188, 22);
            this.mnuItemCopyPath.Text = "COPY_PATH";
            this.mnuItemCopyPath.Click += new System.EventHandler(this.mnuItemCopyPath_Click);
            // 
            // mReportsToolTip
            // 
            this.mReportsToolTip.ShowAlways = true;
            // 
            // mExitTimer
            // 
            this.mExitTimer.Interval = 1000;
            this.mExitTimer.Tick += new System.EventHandler(this.mExitTimer_Tick);
            // 
            // mDeleteTimer
            // 
            this.mDeleteTimer.Interval = 1000;
            this.mDeleteTimer.Tick += new System.EventHandler(this.mDeleteTimer_Tick);
            // 
            // mCenterLayoutTable
            // 
            this.mCenterLayoutTable.ColumnCount = 1;
            this.mCenterLayoutTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.mCenterLayoutTable.Controls.Add(this.axStatusBar, 0, 1);
            this.mCenterLayoutTable.Controls.Add(this.mMainSplitContainer, 0, 0);
            this.mCenterLayoutTable.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mCenterLayoutTable.Location = new System.Drawing.Point(0, 0);
            this.mCenterLayoutTable.Name = "mCenterLayoutTable";
            this.mCenterLayoutTable.RowCount = 2;
            this.mCenterLayoutTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.mCenterLayoutTable.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 24F));
            this.mCenterLayoutTable.Size = new System.Drawing.Size(797, 362);
            this.mCenterLayoutTable.TabIndex = 6;
            // 
            // axStatusBar
            // 
            this.axStatusBar.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.axStatusBar.Enabled = true;
            this.axStatusBar.Location = new System.Drawing.Point(3, 341);
            this.axStatusBar.Name = "axStatusBar";
            this.axStatusBar.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axStatusBar.OcxState")));
            this.axStatusBar.Size = new System.Drawing.Size(791, 18);
            this.axStatusBar.TabIndex = 0;
            this.axStatusBar.TabStop = false;
            // 
            // mMainSplitContainer
            // 
            this.mMainSplitContainer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.mMainSplitContainer.Location = new System.Drawing.Point(3, 3);
            this.mMainSplitContainer.Name = "mMainSplitContainer";
            // 
            // mMainSplitContainer.Panel1
            // 
            this.mMainSplitContainer.Panel1.Controls.Add(this.mProfilesControl);
            this.mMainSplitContainer.Panel1MinSize = 300;
            // 
            // mMainSplitContainer.Panel2
            // 
            this.mMainSplitContainer.Panel2.Controls.Add(this.tableLayoutPanel1);
            this.mMainSplitContainer.Panel2MinSize = 350;
            this.mMainSplitContainer.Size = new System.Drawing.Size(791, 332);
            this.mMainSplitContainer.SplitterDistance = 374;
            this.mMainSplitContainer.SplitterWidth = 8;
            this.mMainSplitContainer.TabIndex = 24;
            // 
            // mProfilesControl
            // 
            this.mProfilesControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.mProfilesControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mProfilesControl.Location = new System.Drawing.Point(0, 0);
            this.mProfilesControl.Name = "mProfilesControl";
            this.mProfilesControl.Size = new System.Drawing.Size(374, 332);
            this.mProfilesControl.TabIndex = 0;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 6;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 35F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 35F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 125F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 35F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 35F));
            this.tableLayoutPanel1.Controls.Add(this.mPreviousWithChangesButton, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.mReportViewer, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.mNextWithChanges, 5, 0);
            this.tableLayoutPanel1.Controls.Add(this.mSelectReportButton, 3, 0);
            this.tableLayoutPanel1.Controls.Add(this.mNextButton, 4, 0);
            this.tableLayoutPanel1.Controls.Add(this.mPreviousButton, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.mReportsComboBox, 2, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(409, 332);
            this.tableLayoutPanel1.TabIndex = 7;
            // 
            // mPreviousWithChangesButton
            // 
            this.mPreviousWithChangesButton.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mPreviousWithChangesButton.Location = new System.Drawing.Point(3, 3);
            this.mPreviousWithChangesButton.Name = "mPreviousWithChangesButton";
            this.mPreviousWithChangesButton.Size = new System.Drawing.Size(29, 24);
            this.mPreviousWithChangesButton.TabIndex = 0;
            this.mPreviousWithChangesButton.Text = "PREVIOUS_WITH_CHANGES";
            this.mPreviousWithChangesButton.UseVisualStyleBackColor = true;
            this.mPreviousWithChangesButton.Click += new System.EventHandler(this.mPreviousWithChangesButton_Click);
            this.mPreviousWithChangesButton.MouseEnter += new System.EventHandler(this.ActivateTooltipOnMouseEnter);
            // 
            // mReportViewer
            // 
            this.mReportViewer.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel1.SetColumnSpan(this.mReportViewer, 6);
            this.mReportViewer.Enabled = true;
            this.mReportViewer.Location = new System.Drawing.Point(3, 33);
            this.mReportViewer.Name = "mReportViewer";
            this.mReportViewer.Size = new System.Drawing.Size(403, 296);
            this.mReportViewer.TabIndex = 6;
            this.mReportViewer.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mReportViewer.OcxState")));
            // 
            // mNextWithChanges
            // 
            this.mNextWithChanges.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mNextWithChanges.Location = new System.Drawing.Point(377, 3);
            this.mNextWithChanges.Name = "mNextWithChanges";
            this.mNextWithChanges.Size = new System.Drawing.Size(29, 24);
            this.mNextWithChanges.TabIndex = 5;
            this.mNextWithChanges.Text = "NEXT_WITH_CHANGES";
            this.mNextWithChanges.UseVisualStyleBackColor = true;
            this.mNextWithChanges.Click += new System.EventHandler(this.mNextWithChanges_Click);
            this.mNextWithChanges.MouseEnter += new System.EventHandler(this.ActivateTooltipOnMouseEnter);
            // 
            // mSelectReportButton
            // 
            this.mSelectReportButton.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mSelectReportButton.Location = new System.Drawing.Point(217, 3);
            this.mSelectReportButton.Name = "mSelectReportButton";
            this.mSelectReportButton.Size = new System.Drawing.Size(119, 24);
            this.mSelectReportButton.TabIndex = 3;
            this.mSelectReportButton.Text = "SELECT_REPORT";
            this.mSelectReportButton.UseVisualStyleBackColor = true;
            this.mSelectReportButton.Click += new System.EventHandler(this.mSelectReportButton_Click);
            this.mSelectReportButton.MouseEnter += new System.EventHandler(this.ActivateTooltipOnMouseEnter);
            // 
            // mNextButton
            // 
            this.mNextButton.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mNextButton.Location = new System.Drawing.Point(342, 3);
            this.mNextButton.Name = "mNextButton";
            this.mNextButton.Size = new System.Drawing.Size(29, 24);
            this.mNextButton.TabIndex = 4;
            this.mNextButton.Text = "NEXT";
            this.mNextButton.UseVisualStyleBackColor = true;
            this.mNextButton.Click += new System.EventHandler(this.mNextButton_Click);
            this.mNextButton.MouseEnter += new System.EventHandler(this.ActivateTooltipOnMouseEnter);
            // 
            // mPreviousButton
            // 
            this.mPreviousButton.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mPreviousButton.Location = new System.Drawing.Point(38, 3);
            this.mPreviousButton.Name = "mPreviousButton";
            this.mPreviousButton.Size = new System.Drawing.Size(29, 24);
            this.mPreviousButton.TabIndex = 1;
            this.mPreviousButton.Text = "PREVIOUS";
            this.mPreviousButton.UseVisualStyleBackColor = true;
            this.mPreviousButton.Click += new System.EventHandler(this.mPreviousButton_Click);
            this.mPreviousButton.MouseEnter += new System.EventHandler(this.ActivateTooltipOnMouseEnter);
            // 
            // mReportsComboBox
            // 
            this.mReportsComboBox.ContextMenuStrip = this.mReportsComboBoxMenu;
            this.mReportsComboBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mReportsComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.mReportsComboBox.FormattingEnabled = true;
            this.mReportsComboBox.Location = new System.Drawing.Point(73, 3);
            this.mReportsComboBox.Name = "mReportsComboBox";
            this.mReportsComboBox.Size = new System.Drawing.Size(138, 21);
            this.mReportsComboBox.TabIndex = 2;
            this.mReportsComboBox.DropDown += new System.EventHandler(this.mReportsComboBox_DropDown);
            this.mReportsComboBox.SelectedIndexChanged += new System.EventHandler(this.mReportsComboBox_SelectedIndexChanged);
            this.mReportsComboBox.DropDownClosed += new System.EventHandler(this.mReportsComboBox_DropDownClosed);
            // 
            // mNullFlyoutTimer
            // 
            this.mNullFlyoutTimer.Tick += new System.EventHandler(this.mNullFlyoutTimer_Tick);
            // 
            // MainForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;        
            this.ClientSize = new System.Drawing.Size(797, 362);
            this.Controls.Add(this.mCenterLayoutTable);
            this.Controls.Add(this.axApplicationMgr);
            this.Controls.Add(this.axSequenceFileViewMgr);
            this.Controls.Add(this.axExecutionViewMgr);
            this.MinimumSize = new System.Drawing.Size(700, 400);
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "OFFLINE_PROCESSING_UTILITY";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.Shown += new System.EventHandler(this.MainForm_Shown);
            this.Resize += new System.EventHandler(this.MainForm_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.axApplicationMgr)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.axExecutionViewMgr)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.axSequenceFileViewMgr)).EndInit();
            this.mNotifyIconMenu.ResumeLayout(false);
            this.mReportsComboBoxMenu.ResumeLayout(false);
            this.mCenterLayoutTable.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.axStatusBar)).EndInit();
            this.mMainSplitContainer.Panel1.ResumeLayout(false);
            this.mMainSplitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.mMainSplitContainer)).EndInit();
            this.mMainSplitContainer.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.mReportViewer)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        #region Exit state change methods

        /// <summary>
        /// Raised by the application manager when shutdown is requested. When CleanupForClose
        /// declines, because the user backed out or cancelled the incomplete-executions dialog,
        /// shutdown is cancelled and ReEnableProcessing undoes what cleanup had already stopped.
        /// </summary>
        private void axApplicationMgr_QueryShutdown(object sender, NationalInstruments.TestStand.Interop.UI.Ax._ApplicationMgrEvents_QueryShutdownEvent e)
        {
            if (CleanupForClose())
            {
                e.opt = NationalInstruments.TestStand.Interop.UI.QueryShutdownOptions.qsoDefShutdown;
            }
            else
            {
                e.opt = NationalInstruments.TestStand.Interop.UI.QueryShutdownOptions.qsoCancel;
                ReEnableProcessing();
            }
        }

        /// <summary>
        /// Posts a string property holding TESTING_STATE_READY to the TESTING_QUEUE_NAME queue of
        /// the engine's synchronization manager, with OverwriteFirst as the full-queue option; if
        /// that queue does not exist, nothing is posted.
        /// </summary>
        private void EnqueueReadyForTesting()
        {
            var manager = mEngine.GetSyncManager(TESTING_QUEUE_NAME) as ISyncManager;
            var queue = manager.GetQueue(TESTING_QUEUE_NAME);
            if (queue != null)
            {
                WaitResult waitResult;
                EnqueueResult enqueueResult;
                PropertyObject readyState = mEngine.NewPropertyObject(PropertyValueTypes.PropValType_String, false, "", 0);
                readyState.SetValString("", 0, TESTING_STATE_READY);
                queue.Enqueue(false, FullQueueOption.OverwriteFirst, readyState, false, -1, null, false, out waitResult, out enqueueResult);
            }
        }

        /// <summary>
        /// The result of DeleteProfiles, true only when every selected profile was removed, goes
        /// back to the control in e.Handled.
        /// </summary>
        private void mProfilesControl_OnDeleteProfiles(object sender, DeleteProfilesEventArgs e)
        {
            e.Handled = DeleteProfiles(e.Profiles, e.Prompt);
        }

        /// <summary>
        /// Reports the collection's last index back to the control as the new profile's position.
        /// </summary>
        private void mProfilesControl_OnNewProfile(object sender, NewProfileEventArgs e)
        {
            mProfilesCollection.InsertNew();
            RefreshProfilesControl();
            e.AddedIndex = mProfilesCollection.Profiles.Count - 1;
        }

        /// <summary>
        /// Deletes the chosen files, rescans every inbox and outbox so the tree shows what is left,
        /// and sets e.Handled by comparing the size of the returned list with the size of the
        /// request.
        /// </summary>
        private void mProfilesControl_OnDeleteFiles(object sender, DeleteFilesEventArgs e)
        {
            var remainingFiles = Utils.DeleteFiles(e.Files, true);
            mProfilesCollection.InspectInboxAndOutbox();
            RefreshProfilesControl();
            e.Handled = remainingFiles.Count == e.Files.Count;
        }

        /// <summary>
        /// Opens the editor for the named configuration set; an error is logged and shown instead
        /// of propagating to the control.
        /// </summary>
        private void mProfilesControl_OnShowEditConfigurationDialog(object sender, ShowConfigurationDialogEventArgs e)
        {
            try
            {
                Utils.DisplayEditConfigurationDialog(e.ConfigurationName);
            }
            catch (Exception ex)
            {
                mLogger.Error("LOG_ERROR_OPENING_CONFIG_DIALOG", ex.Message);
                Utils.ShowErrorMessageBox(Utils.Translate("ERR_OPENING_CONFIGURATION_DIALOG", ex.Message), null);
            }
        }

        /// <summary>
        /// Moves each selected file to the selected profile's outbox under a wait cursor, skipping
        /// files still being scanned, then redraws once for the whole batch. A null file list is
        /// shown as an invalid selection.
        /// </summary>
        private void mProfilesControl_OnMoveToOutbox(object sender, MoveToOutboxEventArgs e)
        {
            using (new AutoWaitCursor())
            {
                var files = e.Files;
                if (files != null)
                {
                    foreach (var file in files)
                    {
                        if (file.ProcessingState != ProcessingState.Scanning) // already moved to outbox
                        {
                            file.TryMoveToOutbox(mProfilesControl.SelectedProfile);
                        }
                    }
                    RefreshProfilesControl();
                }
                else
                {
                    Utils.ShowErrorMessageBox(Utils.Translate("ERR_INVALID_SELECTED_FILE"), null);
                }
            }
        }

        /// <summary>
        /// Reads profiles placed on the clipboard by CopyProfiles and inserts them after the named
        /// profile, returning the inserted indices. Example: with the named profile at index 3 and
        /// two pasted profiles, they go to 4 and 5; with afterProfileName null the offset starts at
        /// -1, so they go to 0 and 1. A failure shows an error box and returns the indices recorded
        /// so far.
        /// </summary>
        private List<int> PasteProfiles(string afterProfileName)
        {
            var addedIndices = new List<int>();
            try
            {
                var dataObject = Clipboard.GetDataObject();
                var format = DataFormats.GetFormat("Profile Binary").Name;
                if (dataObject.GetDataPresent(format))
                {
                    PropertyObject[] profileSets = null;
                    TypeUsageList usageList;
                    // The stream holds the UTF-16 text written by CopyProfiles; the engine
                    // unserializes it, and element 0 of the result is the profile array.
                    var stream = dataObject.GetData(format) as MemoryStream;
                    var bytes = new byte[stream.Length];
                    stream.Read(bytes, 0, (int)stream.Length);
                    var encoding = new UnicodeEncoding();
                    var tsString = encoding.GetString(bytes);
                    profileSets = mEngine.UnserializeObjectsAndTypes(tsString, out usageList, 0,
                        TypeConflictHandlerTypes.ConflictHandler_Prompt);

                    var profiles = GetProfilesFromPropertyObjectArray(profileSets[0]);
                    int offset = -1;
                    if (afterProfileName != null)
                    {
                        offset = mProfilesCollection.IndexOfProfileName(afterProfileName);
                    }
                    foreach (var profile in profiles)
                    {
                        ++offset;
                        addedIndices.Add(offset);
                        mProfilesCollection.InsertAt(offset, profile);
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.ShowErrorMessageBox(ex.Message, null);
            }
            return addedIndices;
        }

        private void mProfilesControl_OnPasteProfile(object sender, PasteProfileEventArgs e)
        {
            e.AddedIndices = PasteProfiles(e.AfterProfileName);
            RefreshProfilesControl();
        }

        /// <summary>
        /// Serializes the profiles as one TestStand array object, encodes the text as UTF-16 and
        /// places it on the clipboard as a MemoryStream under the 'Profile Binary' format, which
        /// PasteProfiles reads back.
        /// </summary>
        private void CopyProfiles(List<DeserializationProfile> profiles)
        {
            var propObject = GetArrayOfPropertyObjectsForProfiles(profiles);
            var profileSet = mEngine.SerializeObjects(new[] { propObject }, 1);
            var profileFormat = DataFormats.GetFormat("Profile Binary");
            var encoding = new UnicodeEncoding();
            var bytes = encoding.GetBytes(profileSet);
            var stream = new MemoryStream(bytes);
            var clipboardData = new DataObject();
            clipboardData.SetData(profileFormat.Name, false, stream);
            Clipboard.SetDataObject(clipboardData);
        }

        private void mProfilesControl_OnCopyProfiles(object sender, CopyProfilesEventArgs e)
        {
            CopyProfiles(e.Profiles); 
        }

        /// <summary>
        /// Blocks the calling thread, checking every 200 ms, until no profile reports
        /// FilesProcessing; there is no timeout.
        /// </summary>
        public void WaitForInboxToEmpty()
        {
            while (!GetAllProfilesDone())
            {
                System.Threading.Thread.Sleep(200);
            }
        }

        /// <summary>
        /// Splits the width beyond 400 pixels between the callbacks-file and report panes and gives
        /// the other two 200 each. Example: a width of 1000 gives (1000 - 400) / 2 = 300 to each of
        /// the first two. At a width of 402 or less nothing is changed.
        /// </summary>
        private void UpdateStatusBarSizes()
        {
            if (!StatusBarCreated)
            {
                return;
            }
            var width = Width;
            if (width > 402)
            {
                axStatusBar.Panes[StatusPane.DefaultCallbacksFile.ToString()].Width = (width - 400) / 2;
                axStatusBar.Panes[StatusPane.CurrentlySelectedReport.ToString()].Width = (width - 400) / 2;
                axStatusBar.Panes[StatusPane.EngineEnvironment.ToString()].Width = 200;
                axStatusBar.Panes[StatusPane.ExitCountdown.ToString()].Width = 200;
            }
        }

        // file date before immediate past days, number of days after the date passed
        private bool DateOlderThan(DateTime date, int days)
        {
            // date keeps its time of day while Today is midnight. With days 30, a file dated 31
            // days ago at 10:00 gives yesterday 10:00, which is earlier than today, so true; one
            // dated 30 days ago at 10:00 gives today 10:00, not earlier than midnight, so false.
            return date.AddDays(days) < DateTime.Today;
        }

        /// <summary>
        /// Deletes a results file and its companion info file, the same path plus
        /// INFO_DOT_EXTENSION, in two independent attempts, so a failure on the first does not stop
        /// the second. FileNotFoundException on the info file is ignored; other failures become
        /// error balloons instead of exceptions.
        /// </summary>
        private void DeleteRawResultsFile(string rawResultsFilePath)
        {
            var resultsInfoFile = rawResultsFilePath + OfflineProcessingConstants.INFO_DOT_EXTENSION;
            try
            {
                LongFile.Delete(rawResultsFilePath);
            }
            catch (Exception e)
            {
                var title = Utils.Translate("ERR_COULD_NOT_DELETE");
                var details = Utils.Translate("ERR_COULD_NOT_DELETE_DETAILS", rawResultsFilePath, e.Message);
                ShowTrayNotificationDoNotTranslate(title, details, ToolTipIcon.Error);
            }
            try
            {
                LongFile.Delete(resultsInfoFile);
            }
            catch (FileNotFoundException) { }
            catch (Exception e)
            {
                var title = Utils.Translate("ERR_COULD_NOT_DELETE");
                var details = Utils.Translate("ERR_COULD_NOT_DELETE_DETAILS", resultsInfoFile, e.Message);
                ShowTrayNotificationDoNotTranslate(title, details, ToolTipIcon.Error);
            }
        }

        /// <summary>
        /// Deletes each results file whose date from GetRawResultsFilesWithLastWriteTime is older
        /// than NumberOfDaysForDelete days, as DateOlderThan decides.
        /// </summary>
        private void DeleteRawResultsFilesAfterDays(string directory)
        {
            var fileDates = GetRawResultsFilesWithLastWriteTime(directory);
            var filesToDelete = from f in fileDates.Keys
                                where DateOlderThan(fileDates[f], NumberOfDaysForDelete)
                                select f;
            foreach (var file in filesToDelete)
            {
                mLogger.Info("LOG_DELETING_RAW_RESULTS_FILE_OLD", file, NumberOfDaysForDelete);
                DeleteRawResultsFile(file);
            }
        }

        /// <summary>
        /// Keeps the newest NumberOfFilesToKeep files and deletes the rest, oldest first. Example:
        /// 5010 files with a limit of 5000 runs the loop 10 times over the 10 oldest; with 5000 or
        /// fewer files the loop does not run.
        /// </summary>
        private void DeleteRawResultsFilesAfterNumberOfFiles(string directory)
        {
            var fileDates = GetRawResultsFilesWithLastWriteTime(directory);
            using (var filesByDate = (from k in fileDates.Keys
                                      orderby fileDates[k]
                                      select k).GetEnumerator())
            {
                for (int i = 0; i < fileDates.Count - NumberOfFilesToKeep; ++i)
                {
                    if (!filesByDate.MoveNext())
                    {
                        break;
                    }
                    mLogger.Info("LOG_DELETING_RAW_RESULTS_FILE_MANY_FILES", filesByDate.Current, NumberOfFilesToKeep);
                    DeleteRawResultsFile(filesByDate.Current);
                }
            }
        }

        /// <summary>
        /// Immediate policy: deletes every file matching the results pattern that IsResultsFile
        /// accepts, whatever its age.
        /// </summary>
        private void DeleteAllRawResultsFiles(string directory)
        {
            var fileDates = GetFiles(directory, OfflineProcessingConstants.RESULT_FILE_PATTERN);
            foreach (var file in fileDates.Keys)
            {
                if (DeserializationProfile.IsResultsFile(file))
                {
                    mLogger.Info("LOG_DELETING_RAW_RESULTS_FILE", file, NumberOfFilesToKeep);
                    DeleteRawResultsFile(file);
                }
            }
        }

        /// <summary>
        /// Applied on each delete-timer tick to the outbox of every profile whose outbox exists;
        /// inboxes are not touched. DoNotDelete, or any value without a branch here, leaves the
        /// files in place.
        /// </summary>
        private void DeleteRawResultsFilesOfAllProfiles()
        {
            if (mProfilesCollection == null)
            {
                return;
            }
            ConcurrentList<DeserializationProfile> profileList = mProfilesCollection.Profiles;
            foreach (var profile in profileList)
            {
                if (LongDirectory.Exists(profile.OutboxDirectory))
                {
                    if (DeleteFilesOption == ResultProcessingTool.DeleteFilesOption.AfterDays)
                    {
                        DeleteRawResultsFilesAfterDays(profile.OutboxDirectory);
                    }
                    else if (DeleteFilesOption == ResultProcessingTool.DeleteFilesOption.AfterNumberOfFiles)
                    {
                        DeleteRawResultsFilesAfterNumberOfFiles(profile.OutboxDirectory);
                    }
                    else if (DeleteFilesOption == ResultProcessingTool.DeleteFilesOption.Immediately)
                    {
                        DeleteAllRawResultsFiles(profile.OutboxDirectory);
                    }
                }
            }
        }

        /// <summary>
        /// Maps each results file, by full path and filtered through IsResultsFile, to the date
        /// used for deletion: the last write time of its info file when one exists, otherwise the
        /// results file's own.
        /// </summary>
        private Dictionary<string, DateTime> GetRawResultsFilesWithLastWriteTime(string directory)
        {
            var fileDates = GetFiles(directory, OfflineProcessingConstants.RESULT_FILE_PATTERN);
            var infoFiles = GetFiles(directory, OfflineProcessingConstants.INFO_PATTERN);
            var result = new Dictionary<string, DateTime>();
            foreach (var file in fileDates.Keys)
            {
                if (DeserializationProfile.IsResultsFile(file))
                {
                    var infoFile = file + OfflineProcessingConstants.INFO_DOT_EXTENSION;
                    DateTime dateTime;
                    if (infoFiles.ContainsKey(infoFile))
                    {
                        // date of the .info file is the correct date of the .tsr file
                        dateTime = infoFiles[infoFile].LastWriteTime;
                    }
                    else
                    {
                        // tsr file does not have an associated info file, perhaps, deleted manually;
                        // use the date of the .tsr instead.
                        dateTime = fileDates[file].LastWriteTime;
                    }
                    result.Add(file, dateTime);
                }
            }
            return result;
        }

        /// <summary>
        /// Lists files matching a wildcard pattern in one directory through the
        /// FindFirstFileW/FindNextFileW wrapper. Keys are full paths compared case-insensitively
        /// and values carry the find data; no match gives an empty dictionary.
        /// </summary>
        private Dictionary<string, LongFileInfo> GetFiles(string directory, string pattern)
        {
            var result = new Dictionary<string, LongFileInfo>(StringComparer.OrdinalIgnoreCase);
            string fullFilePath;
            using (var find = new Win32Wrap.FindFirstFileW_Wrapper())
            {
                Win32.WIN32_FIND_DATAW findData;
                var name = LongPath.Combine(directory, pattern);
                bool findFile = find.FindFirstFileW_Long(name, out findData);
                if (findFile)
                {
                    do
                    {
                        fullFilePath = LongPath.Combine(directory, findData.cFileName);
                        // add tsr file name to fileDates
                        result.Add(fullFilePath, new LongFileInfo(fullFilePath, findData));
                    } while (find.FindNextFileW(out findData));
                }
            }
            return result;
        }

        #endregion

        /// <summary>
        /// Rebinds the profiles control to the current collection; callers use this after they
        /// change profiles or files.
        /// </summary>
        private void RefreshProfilesControl()
        {
            mProfilesControl.UpdateRootProfileCollection(mProfilesCollection);
        }

        /// <summary>
        /// Adds the path as an unseen report unless the list already holds it.
        /// </summary>
        private void AddReportToBindingSourceIfDoesNotExist(string reportPath)
        {
            var reportInfo = new ReportInformation(reportPath, false);
            ReportsGenerated.AddIfDoesNotExist(reportInfo);
        }

        /// <summary>
        /// Moves report paths gathered by the profile collection into the drop-down. While the
        /// drop-down is open it returns before GetReportsAndClear is called, so nothing is taken
        /// from the collection then. The first report whose file exists is opened when none has
        /// been shown yet; otherwise only the navigation buttons are updated.
        /// </summary>
        private void RefreshReportsComboBox()
        {
            if (ReportsComboBoxShowingDropDown)
            {
                return;
            }
            mReportsComboBox.BeginUpdate();

            foreach (var reportPath in mProfilesCollection.GetReportsAndClear())
            {
                // add if not already there
                AddReportToBindingSourceIfDoesNotExist(reportPath);
                if (!AlreadyShownReport && LongFile.Exists(reportPath))
                {
                    mReportsComboBox.SelectedIndex = ReportsGenerated.Count - 1;
                    UpdateInterfaceWithReport(reportPath);
                }
                else
                {
                    SetNavigationButtonsEnabledState();
                }
            }

            mReportsComboBox.EndUpdate();
        }

        /// <summary>
        /// Restores which nodes of the profile tree were expanded; skipped when no state was saved.
        /// The inboxes and outboxes are inspected before the state is written into the control.
        /// </summary>
        private void UpdateExpandedStateFromConfiguration()
        {
            if (!OfflineProcessingConfiguration.Exists(EXPANDED_STATE, 0))
            {
                return;
            }

            mProfilesCollection.InspectInboxAndOutbox();
            var expandedState = OfflineProcessingConfiguration.GetPropertyObject(EXPANDED_STATE, 0);
            mProfilesControl.WriteExpandedStatePropertyObject(expandedState);
        }

        /// <summary>
        /// Builds new profiles from a pasted array. The callbacks file and configuration set are
        /// applied only when the path validates or the GUID is found, with no error reported;
        /// otherwise they stay as the profile's constructor set them.
        /// </summary>
        private List<DeserializationProfile> GetProfilesFromPropertyObjectArray(PropertyObject profilePropertyObjects)
        {
            var profiles = new List<DeserializationProfile>();
            for (int x = 0; x < profilePropertyObjects.GetNumElements(); ++x)
            {
                var profile = profilePropertyObjects.GetPropertyObjectByOffset(x, 0);
                var profileName = profile.GetValString(PROFILE_NAME, 0);
                var profileGuid = profile.GetValString(PROFILE_GUID, 0);
                var inbox = profile.GetValString(PROFILE_INBOX, 0);
                var outbox = profile.GetValString(PROFILE_OUTBOX, 0);
                var activeOnStartup = profile.GetValBoolean(PROFILE_ACTIVE_ON_STARTUP, 0);

                // Name and GUID are passed to the new profile exactly as stored in the pasted
                // data.
                var newProfile = new DeserializationProfile(mEngine, profileName, profileGuid, inbox, outbox);

                var callbacksFilePath = profile.GetValString(PROFILE_CALLBACKS_FILE_PATH, 0);
                // pasting doesn't handle errors.
                string errorOut;
                if (CallbacksFile.ValidateCallbacksFilePath(mEngine, callbacksFilePath, out errorOut))
                {
                    newProfile.CallbacksFile = new CallbacksFile(mEngine, callbacksFilePath);
                }

                var configurationSetGuid = profile.GetValString(PROFILE_RESULT_PROCESSING_CONFIGURATION_ID, 0);
                var configurationSet = Utils.GetConfigurationSetForGUID(configurationSetGuid);
                if (configurationSet != null)
                {
                    newProfile.ResultProcessingConfigurationSet = configurationSet;
                }

                mLogger.Debug("LOG_READ_PROFILE_FROM_CLIPBOARD", newProfile.Name);

                profiles.Add(newProfile);
            }
            return profiles;
        }

        /// <summary>
        /// Creates profiles from the saved configuration. With no saved profiles, one new profile
        /// is created and activated. Each saved profile is read in its own try block, and problems
        /// are sorted into four lists (unreadable entries, unknown configuration-set GUID,
        /// activation refused, invalid callbacks file) that are shown together in one error box at
        /// the end.
        /// </summary>
        private void UpdateProfilesFromConfiguration()
        {
            if (!OfflineProcessingConfiguration.Exists(PROFILES, 0))
            {
                var newProfile = mProfilesCollection.InsertNew();
                newProfile.Active = true;
                return;
            }
            var profilesWithBadConfigurationGUID = new List<string>();
            var profilesWithErrorsNames = new List<KeyValuePair<string, string>>();
            var profilesCannotBeActivated = new List<KeyValuePair<string, string>>();
            var profilesWithBadCallbacksFile = new List<string>();

            var profilePropertyObjects = OfflineProcessingConfiguration.GetPropertyObject(PROFILES, 0);

            for (int x = 0; x < profilePropertyObjects.GetNumElements(); ++x)
            {
                var profileName = "";
                var profileGuid = "";
                DeserializationProfile newProfile = null;
                try
                {
                    var profile = profilePropertyObjects.GetPropertyObjectByOffset(x, 0);
                    profileName = profile.GetValString(PROFILE_NAME, 0);
                    // When the GUID key is absent, null is passed to InsertNew.
                    if (profile.Exists(PROFILE_GUID, 0))
                    {
                        profileGuid = profile.GetValString(PROFILE_GUID, 0);
                    }
                    else
                    {
                        profileGuid = null;
                    }

                    newProfile = mProfilesCollection.InsertNew(profileName, profileGuid);

                    newProfile.InboxDirectory = profile.GetValString(PROFILE_INBOX, 0);
                    newProfile.OutboxDirectory = profile.GetValString(PROFILE_OUTBOX, 0);
                    var activeOnStartup = profile.GetValBoolean(PROFILE_ACTIVE_ON_STARTUP, 0);

                    var callbacksFilePath = profile.GetValString(PROFILE_CALLBACKS_FILE_PATH, 0);
                    string errorOut;
                    if (CallbacksFile.ValidateCallbacksFilePath(mEngine, callbacksFilePath, out errorOut))
                    {
                        newProfile.CallbacksFile = new CallbacksFile(mEngine, callbacksFilePath);
                    }
                    else
                    {
                        profilesWithBadCallbacksFile.Add(string.Format("{0}: {1}", newProfile.Name, errorOut));
                    }

                    var configurationSetGuid = profile.GetValString(PROFILE_RESULT_PROCESSING_CONFIGURATION_ID, 0);
                    var configurationSet = Utils.GetConfigurationSetForGUID(configurationSetGuid);
                    if (configurationSet != null)
                    {
                        newProfile.ResultProcessingConfigurationSet = configurationSet;
                    }
                    else
                    {
                        profilesWithBadConfigurationGUID.Add(newProfile.Name);
                        mLogger.Error("LOG_RESULT_PROCESSING_CONFIGURATION_SET_NOT_FOUND", newProfile, configurationSetGuid);
                    }

                    // Only an ArgumentException from activation is recorded as 'cannot be
                    // activated'; any other exception reaches the outer catch, which removes the
                    // profile.
                    if (activeOnStartup)
                    {
                        try
                        {
                            newProfile.Active = true;
                        }
                        catch (ArgumentException ae)
                        {
                            profilesCannotBeActivated.Add(new KeyValuePair<string, string>(newProfile.Name, ae.Message));
                        }
                    }

                    mLogger.Debug("LOG_READ_PROFILE", newProfile.Name);
                }
                catch (Exception e)
                {
                    // A profile that was already inserted is removed again, waiting for its lock
                    // without a time limit, so an entry that failed partway is not kept.
                    if (newProfile != null)
                    {
                        profilesWithErrorsNames.Add(new KeyValuePair<string, string>(newProfile.Name, e.Message));
                        mProfilesCollection.RemoveProfile(newProfile, OfflineProcessingConstants.WAIT_FOR_LOCK_INDEFINITELY);
                    }
                    else
                    {
                        profilesWithErrorsNames.Add(new KeyValuePair<string, string>(profileName, e.Message));
                    }
                    mLogger.Error("LOG_ERROR_READING_PROFILE", e.Message);
                }
            }

            var errorMessage = BuildErrorMessageForProfiles(profilesWithBadConfigurationGUID, profilesWithErrorsNames, profilesCannotBeActivated, profilesWithBadCallbacksFile);
            if (errorMessage != null)
            {
                Utils.ShowErrorMessageBox(errorMessage, null);
            }
        }

        /// <summary>
        /// Returns null when all four lists are empty; otherwise one text with a heading for each
        /// non-empty list, in this order: unreadable profiles, bad configuration GUIDs, profiles
        /// that cannot be activated, bad callbacks files.
        /// </summary>
        private string BuildErrorMessageForProfiles(List<string> profilesWithBadConfigurationGUID,
            List<KeyValuePair<string, string>> profilesWithErrorsNames,
            List<KeyValuePair<string, string>> profilesCannotBeActivated,
            List<string> profilesWithBadCallbacksFile)
        {
            if (profilesWithErrorsNames.Count <= 0 && profilesWithBadConfigurationGUID.Count <= 0
                && profilesCannotBeActivated.Count <= 0 && profilesWithBadCallbacksFile.Count <= 0)
            {
                return null;
            }
            var builder = new StringBuilder();
            if (profilesWithErrorsNames.Count > 0)
            {
                builder.AppendLine(Utils.Translate("ERR_CORRUPTED_PROFILES_IN_CONFIG_FILE"));
                foreach (var profile in profilesWithErrorsNames)
                {
                    var error = Utils.Translate("ERR_PROFILE_ERROR_INFO", profile.Key, profile.Value);
                    builder.AppendLine(error);
                }
            }
            if (profilesWithBadConfigurationGUID.Count > 0)
            {
                builder.AppendLine(Utils.Translate("ERR_INVALID_GUID_FOR_CONFIGURATION_SET"));
                foreach (var profile in profilesWithBadConfigurationGUID)
                {
                    builder.AppendLine(profile);
                }
            }
            if (profilesCannotBeActivated.Count > 0)
            {
                builder.AppendLine(Utils.Translate("ERR_PROFILES_CANNOT_BE_ACTIVATED"));
                foreach (var profile in profilesCannotBeActivated)
                {
                    var error = Utils.Translate("ERR_PROFILE_ERROR_INFO", profile.Key, profile.Value);
                    builder.AppendLine(error);
                }
            }
            if (profilesWithBadCallbacksFile.Count > 0)
            {
                builder.AppendLine(Utils.Translate("ERR_PROFILES_BAD_CALLBACKS_FILE"));
                foreach (var profile in profilesWithBadCallbacksFile)
                {
                    builder.AppendLine(profile);
                }
            }

            return builder.ToString();
        }

        /// <summary>
        /// Copies settings from the configuration object into the collection, the properties and
        /// the logger. Every key read here gets a default in ReadConfigurationFile, so each read
        /// finds a value; numbers are stored as doubles and truncated by the int casts.
        /// </summary>
        private void UpdateSettingsFromConfiguration()
        {

            string callbacksFilePath = OfflineProcessingConfiguration.GetValString(DEFAULT_CALLBACKS_FILE_PATH, 0);
            mProfilesCollection.DefaultCallbacksFile = new CallbacksFile(mEngine, callbacksFilePath);
            UpdateStatusPaneWithPath(StatusPane.DefaultCallbacksFile, "SELECTED_DEFAULT_CALLBACKS_FILE", mProfilesCollection.DefaultCallbacksFile.Path, "NONE");

            // Enum.ToObject accepts any integer, so a stored number outside DeleteFilesOption's
            // members becomes an unnamed value that matches no branch in
            // DeleteRawResultsFilesOfAllProfiles, and nothing is deleted.
            var deleteInt = (int)OfflineProcessingConfiguration.GetValNumber(DELETE_FILES_OPTION, 0);
            DeleteFilesOption = (DeleteFilesOption)Enum.ToObject(typeof(DeleteFilesOption), deleteInt);
            NumberOfDaysForDelete = (int)OfflineProcessingConfiguration.GetValNumber(NUMBER_OF_DAYS_FOR_DELETE, 0);
            NumberOfFilesToKeep = (int)OfflineProcessingConfiguration.GetValNumber(NUMBER_OF_FILES_FOR_DELETE, 0);
            MaximumConcurrency = (int)OfflineProcessingConfiguration.GetValNumber(MAXIMUM_CONCURRENCY, 0);
            NumberOfReportsToShow = (int)OfflineProcessingConfiguration.GetValNumber(REPORTS_SHOWN, 0);

            var logInt = (int)OfflineProcessingConfiguration.GetValNumber(MINIMUM_LOGGING_LEVEL, 0);
            mLogger.MinimumLoggingLevel = (LoggingLevel)Enum.ToObject(typeof(LoggingLevel), logInt);
        }

        // Returns null if problem happens while reading configuration file.
        // If .settings file does not exist, it will return a property object file with 
        // the proper path but empty data
        private PropertyObjectFile ReadConfigurationPropertyObjectFile()
        {
            try
            {
                string configFilePath = GetConfigurationFilePath();
                var configFile = mEngine.NewPropertyObjectFile(PropertyObjectFileTypes.FileType_GenericFile);
                configFile.Path = configFilePath;
                // A missing file is not an error: the returned object has its path set and empty
                // data, ready to be filled and written.
                if (!LongFile.Exists(configFilePath))
                {
                    return configFile;
                }
                mLogger.Debug("LOG_READING_CONFIGURATION", configFile.Path);
                bool success = configFile.ReadFile(TypeConflictHandlerTypes.ConflictHandler_AutoResolve);
                if (success)
                {
                    return configFile;
                }
                return null;
            }
            catch (FileNotFoundException)
            {
                // Config file does not exist, this is the only expected state;
                throw;
            }
            catch (Exception ex)
            {
                // Any failure other than FileNotFoundException is logged and reported as a null
                // result.
                mLogger.Error("LOG_ERROR_READING_CONFIGURATION", ex.Message);
                return null;
            }
        }

        // Sets up field OfflineProcessingConfiguration.
        // Sets default values on configuration for unread fields or problems.
        private void ReadConfigurationFile()
        {
            // Starts from an empty container so there is always an object to fill. When
            // ReadConfigurationPropertyObjectFile returns null or throws, the catch shows the
            // error and this empty container stays, so the defaults below make up the whole
            // configuration. InsertIfMissing creates the subtree when the file lacks it.
            OfflineProcessingConfiguration = mEngine.NewPropertyObject(PropertyValueTypes.PropValType_Container, false, "", 0);
            try
            {
                PropertyObjectFile configFile = ReadConfigurationPropertyObjectFile();
                OfflineProcessingConfiguration = configFile.Data.GetPropertyObject(CONFIGURATION_PROPERTY_OBJECT_LOOKUP_STRING, (int)PropertyOptions.PropOption_InsertIfMissing);
            }
            catch (Exception ex)
            {
                var details = Utils.Translate("ERR_COULD_NOT_READ_CONFIGURATION");
                mLogger.Error("LOG_ERROR_COULD_NOT_READ_CONFIGURATION", ex.Message);
                Utils.ShowErrorMessageBox(details, null);
            }
            // InsertIfMissing together with DoNothingIfExists adds a default only for a missing
            // key and keeps stored values. Defaults: no deletion, 30 days, 5000 files, a
            // concurrency of 4 or the processor count if smaller (2 on a two-core machine), 100
            // reports, and the Fatal logging level.
            OfflineProcessingConfiguration.SetValString(DEFAULT_CALLBACKS_FILE_PATH, (int)(PropertyOptions.PropOption_InsertIfMissing | PropertyOptions.PropOption_DoNothingIfExists), "");
            OfflineProcessingConfiguration.SetValBoolean(SHOW_REPORTS, (int)(PropertyOptions.PropOption_InsertIfMissing | PropertyOptions.PropOption_DoNothingIfExists), false);
            OfflineProcessingConfiguration.SetValNumber(DELETE_FILES_OPTION, (int)(PropertyOptions.PropOption_InsertIfMissing | PropertyOptions.PropOption_DoNothingIfExists), (int)ResultProcessingTool.DeleteFilesOption.DoNotDelete);
            OfflineProcessingConfiguration.SetValNumber(NUMBER_OF_DAYS_FOR_DELETE, (int)(PropertyOptions.PropOption_InsertIfMissing | PropertyOptions.PropOption_DoNothingIfExists), 30);
            OfflineProcessingConfiguration.SetValNumber(NUMBER_OF_FILES_FOR_DELETE, (int)(PropertyOptions.PropOption_InsertIfMissing | PropertyOptions.PropOption_DoNothingIfExists), 5000);
            OfflineProcessingConfiguration.SetValNumber(MAXIMUM_CONCURRENCY, (int)(PropertyOptions.PropOption_InsertIfMissing | PropertyOptions.PropOption_DoNothingIfExists), Math.Min(4, System.Environment.ProcessorCount));
            OfflineProcessingConfiguration.SetValNumber(REPORTS_SHOWN, (int)(PropertyOptions.PropOption_InsertIfMissing | PropertyOptions.PropOption_DoNothingIfExists), 100);
            OfflineProcessingConfiguration.SetValNumber(MINIMUM_LOGGING_LEVEL, (int)(PropertyOptions.PropOption_InsertIfMissing | PropertyOptions.PropOption_DoNothingIfExists), (int)LoggingLevel.Fatal);
        }

        /// <summary>
        /// Saves the control's expanded state into the configuration object; a failure is only
        /// logged.
        /// </summary>
        private void UpdateConfigurationPropertyObjectWithExpandedState()
        {
            try
            {
                var expandedState = mProfilesControl.ReadExpandedStatePropertyObject();
                OfflineProcessingConfiguration.SetPropertyObject(EXPANDED_STATE, (int)PropertyOptions.PropOption_InsertIfMissing, expandedState);
            }
            catch (Exception ex)
            {
                // Expanded state is not very important data and failing to save it 
                // should not disturb users
                mLogger.Error("LOG_ERROR_EXPANSION_STATE_COULD_NOT_BE_SAVED", ex.Message);
            }
        }

        /// <summary>
        /// Builds a TestStand array (second argument true) holding one container per profile with
        /// name, GUID, inbox, outbox, current Active state, callbacks file path and
        /// configuration-set GUID. The saved Active state is read back as 'active on startup' on
        /// the next launch.
        /// </summary>
        private PropertyObject GetArrayOfPropertyObjectsForProfiles(IEnumerable<DeserializationProfile> profiles)
        {
            var profileSetPropertyObject = mEngine.NewPropertyObject(PropertyValueTypes.PropValType_Container, true, "", 0);

            int x = 0;
            foreach (var profile in profiles)
            {
                var propertyObject = mEngine.NewPropertyObject(PropertyValueTypes.PropValType_Container, false, "", 0);
                propertyObject.SetValString(PROFILE_NAME, (int)PropertyOptions.PropOption_InsertIfMissing, profile.Name);
                propertyObject.SetValString(PROFILE_GUID, (int)PropertyOptions.PropOption_InsertIfMissing, profile.GUID);
                propertyObject.SetValString(PROFILE_INBOX, (int)PropertyOptions.PropOption_InsertIfMissing, profile.InboxDirectory);
                propertyObject.SetValString(PROFILE_OUTBOX, (int)PropertyOptions.PropOption_InsertIfMissing, profile.OutboxDirectory);
                propertyObject.SetValBoolean(PROFILE_ACTIVE_ON_STARTUP, (int)PropertyOptions.PropOption_InsertIfMissing, profile.Active);
                propertyObject.SetValString(PROFILE_CALLBACKS_FILE_PATH, (int)PropertyOptions.PropOption_InsertIfMissing, profile.CallbacksFile.Path);
                propertyObject.SetValString(PROFILE_RESULT_PROCESSING_CONFIGURATION_ID, (int)PropertyOptions.PropOption_InsertIfMissing, profile.ResultProcessingConfigurationSet.GUID);

                profileSetPropertyObject.SetPropertyObjectByOffset(x++, (int)PropertyOptions.PropOption_InsertIfMissing, propertyObject);
            }

            return profileSetPropertyObject;
        }

        /// <summary>
        /// Stores a clone of the array, so later changes to the built object do not alter the
        /// configuration.
        /// </summary>
        private void UpdateConfigurationPropertyObjectWithProfiles()
        {
            var profileArrayPropertyObject = GetArrayOfPropertyObjectsForProfiles(mProfilesCollection.Profiles);
            OfflineProcessingConfiguration.SetPropertyObject(PROFILES, (int)PropertyOptions.PropOption_InsertIfMissing,
                profileArrayPropertyObject.Clone("", 0));
        }

        // Sets up in memory values, but does not write them to file
        private bool WriteConfigurationFile()
        {
            // Profiles and expanded state are copied into the configuration object first, so the
            // write reflects the current session.
            UpdateConfigurationPropertyObjectWithProfiles();
            UpdateConfigurationPropertyObjectWithExpandedState();

            // The file is read again so data outside this tool's subtree is kept; only that
            // subtree is replaced, with a clone, before the used types are registered and the file
            // is written in INI format. Always returns true; errors surface as exceptions to
            // CleanupForClose.
            PropertyObjectFile configFile = ReadConfigurationPropertyObjectFile();
            configFile.Data.SetPropertyObject(CONFIGURATION_PROPERTY_OBJECT_LOOKUP_STRING, (int)PropertyOptions.PropOption_InsertIfMissing, OfflineProcessingConfiguration.Clone("", 0));
            mLogger.Debug("LOG_WRITING_CONFIGURATION", configFile.Path);
            configFile.TypeUsageList.AddUsedTypes(configFile.Data);
            configFile.WriteFile(WriteFileFormat.WriteFileFormat_Ini);
            return true;
        }

        /// <summary>
        /// Opens a report in the viewer and brings the rest of the UI in line: list entry, status
        /// pane, seen flag, combo selection, tooltip and navigation buttons. Setting SelectedIndex
        /// to a different index raises SelectedIndexChanged, which calls back here for the same
        /// path unless ReportsGenerated's guard is set; that nested call finds the index already
        /// selected. Any failure becomes an error balloon.
        /// </summary>
        private void UpdateInterfaceWithReport(string reportPath)
        {
            try
            {
                mLogger.Info("LOG_SHOW_REPORT", reportPath);
                // add before "already exists" check, because this method could be entered with 
                // the same report twice, and it will get removed although it exists
                AddReportToBindingSourceIfDoesNotExist(reportPath);
                mReportViewer.UpdateFromFile(reportPath);
                UpdateStatusPaneWithPath(StatusPane.CurrentlySelectedReport, "SELECTED_REPORT", reportPath, "NONE");
                int index;
                ReportInformation reportInfo;
                // found it in BindingSource (the drop-down), mark "Seen", and make sure it is
                // selected in the drop-down
                ReportsGenerated.GetIndexAndReportForPath(reportPath, out index, out reportInfo);
                reportInfo.Seen = true;
                mReportsComboBox.SelectedIndex = index;
                mReportsToolTip.SetToolTip(mReportsComboBox, reportPath);
                SetNavigationButtonsEnabledState();
                AlreadyShownReport = true;
            }
            catch
            {
                ShowTrayNotification("ERR_COULD_NOT_SHOW_REPORT_TITLE", reportPath, ToolTipIcon.Error);
            }
        }

        /// <summary>
        /// Opens the configuration-sets dialog at the set the profile uses; a returned index other
        /// than -1 assigns the set at that index to the profile.
        /// </summary>
        private void mProfilesControl_OnShowConfigurationsDialog(object sender, ShowConfigurationDialogEventArgs e)
        {
            var index = Utils.GetConfigurationSetIndex(e.ConfigurationName);
            var resultOfConfigSetChange = Utils.DisplayEditConfigurationsDialog(index);
            if (resultOfConfigSetChange != -1)
            {
                var configSets = Utils.GetConfigurationSets();
                e.Profile.ResultProcessingConfigurationSet = configSets[resultOfConfigSetChange];
            }
            RefreshProfilesControl();
        }

        /// <summary>
        /// Selects the report in the combo box first when it is listed, then opens it;
        /// UpdateInterfaceWithReport adds it to the list when it is not.
        /// </summary>
        private void mProfilesControl_OnShowReport(object sender, ShowReportEventArgs e)
        {
            //this could be called from ProfilesControl.OnProfilesChanged and we need to be smart here
            int foundIndex;
            var found = ReportsGenerated.GetIndexForPath(e.ReportPath, out foundIndex);
            if (found)
            {
                mReportsComboBox.SelectedIndex = foundIndex;
            }
            UpdateInterfaceWithReport(e.ReportPath);
        }

        /// <summary>
        /// True when no profile reports FilesProcessing, including for an empty collection.
        /// </summary>
        private bool GetAllProfilesDone()
        {
            return mProfilesCollection.Profiles.All(profile => !profile.FilesProcessing);
        }

        /// <summary>
        /// Computes both flags in one pass and stops as soon as a profile still processing and a
        /// profile with errors have both been seen.
        /// </summary>
        private void GetProfilesStatus(out bool allProfilesDone, out bool anyProfilesWithErrors)
        {
            allProfilesDone = true;
            anyProfilesWithErrors = false;
            foreach (var profile in mProfilesCollection.Profiles)
            {
                if (allProfilesDone && profile.FilesProcessing)
                {
                    allProfilesDone = false;
                }
                if (!anyProfilesWithErrors && profile.FilesWithErrors)
                {
                    anyProfilesWithErrors = true;
                }
                if (!allProfilesDone & anyProfilesWithErrors)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Profile callbacks can arrive on other threads; Invoke runs the refresh on the UI thread
        /// and waits for it to finish.
        /// </summary>
        private void RefreshProfiles()
        {
            // This function can be called from ProfileCollection.OnProfilesChanged callback


            if (InvokeRequired)
            {
                // Call on main UI thread 
                Invoke(new System.Action(RefreshProfiles));
                return;
            }
            RefreshProfilesImpl();
        }

        /// <summary>
        /// Redraws the tree, pulls in new reports, then recomputes the exit-when-done state and the
        /// tray icon from every profile.
        /// </summary>
        private void RefreshProfilesImpl()
        {
            // at this point we are in UI thread

            RefreshProfilesControl();
            RefreshReportsComboBox();

            bool anyProfileActive = mProfilesCollection.Profiles.Any(profile => profile.Active);
            bool allProfilesDone, anyProfilesWithErrors;
            GetProfilesStatus(out allProfilesDone, out anyProfilesWithErrors);

            // Acts only when the all-done state changes while exit-when-done is on: becoming done
            // restarts the countdown from zero, and work resuming stops it and shows the waiting
            // caption.
            if (ExitWhenDone && allProfilesDone != AllProfilesDone)
            {
                if (allProfilesDone)
                {
                    ExitSecondsElapsed = 0;
                    mExitTimer.Enabled = true;
                }
                else
                {
                    var statusPaneAsString = StatusPane.ExitCountdown.ToString();
                    axStatusBar.Panes[statusPaneAsString].Caption = Utils.Translate("WILL_EXIT_WHEN_DONE");
                    mExitTimer.Enabled = false;
                }
                AllProfilesDone = allProfilesDone;
            }

            ChangeIcon(anyProfileActive, allProfilesDone, anyProfilesWithErrors);
        }

        private void ChangeIcon(bool anyProfileActive, bool allProfilesDone, bool anyProfilesWithErrors)
        {
            // In order of decreasing priority:
            // error icon if there are any profiles with errors
            // active icon if any profile is not done
            // paused icon if all profiles are paused
            // processing icon otherwise
            if (anyProfilesWithErrors)
            {
                mNotifyIcon.Icon = Resources.OfflineProcessingUtilityIconError;
            }
            else if (!allProfilesDone)
            {
                mNotifyIcon.Icon = Resources.OfflineProcessingUtilityIconActive;
            }
            else if (!anyProfileActive)
            {
                mNotifyIcon.Icon = Resources.OfflineProcessingUtilityIconPaused;
            }
            else
            {
                mNotifyIcon.Icon = Resources.OfflineProcessingUtilityIconProcessing;
            }
        }

        /// <summary>
        /// Both collection callbacks do a full refresh; the changed profile or collection passed in
        /// is not inspected.
        /// </summary>
        private void OnProfileChanged(DeserializationProfile profile)
        {
            RefreshProfiles();
        }

        private void OnProfilesChanged(ProfileCollection profiles)
        {
            RefreshProfiles();
        }

        #region Event Handlers

        // This method is used only in case when we have TS engine
        private void CloseApplication()
        {
            // Asks the application manager to shut down; cleanup and exit are handled in the
            // QueryShutdown and ExitApplication handlers.
            axApplicationMgr.Shutdown();
        }

        /// <summary>
        /// WM_QUERYENDSESSION (0x0011) is the message Windows sends to ask whether the session may
        /// end. The flag lets FormClosing skip the application-manager shutdown and
        /// Application.Exit starts closing; the message still reaches base.WndProc because handled
        /// stays false.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            bool handled = false;
            const int WM_QUERYENDSESSION = 0x0011;
            switch (m.Msg)
            {
                case WM_QUERYENDSESSION:
                    mSessionEnding = true;
                    Application.Exit();
                    break;
            }

            if (!handled)
            {
                base.WndProc(ref m);
            }
        }

        /// <summary> Make sure the AxApplicationMgr 
        ///           ExitApplication callback signature matches the Windows.Forms.Application.ApplicationExit
        ///           callback signature. They're the same really (object, EventArgs).
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void axApplicationMgr_ExitApplication(object sender, EventArgs e)
        {
            // Final exit: marks the state, disposes the profile collection, removes the menu
            // commands, passes the manager's exit code to the process and closes the form, then
            // runs the helper's synchronous garbage collection for COM object destruction.
            AppState = ApplicationState.Exiting;
            mProfilesCollection.Dispose();

            Menus.RemoveMenuCommands(mMainMenu, false, false);
            System.Environment.ExitCode = axApplicationMgr.ExitCode;
            Close();

            TSHelper.DoSynchronousGCForCOMObjectDestruction();
        }

        /// <summary>
        /// Undoes CleanupForClose after a cancelled shutdown: re-enables the form and the delete
        /// timer, recreates any cache that was disposed, returns to Normal and lets the profiles
        /// process again.
        /// </summary>
        private void ReEnableProcessing()
        {
            Enabled = true;
            mDeleteTimer.Enabled = true;

            if (mModelSequencesCache == null)
            {
                mModelSequencesCache = new AsyncModelSequencesCache(mEngine);
            }
            if (mStationCallbacksCache == null)
            {
                mStationCallbacksCache = new StationCallbacksCache(mEngine);
            }
            AppState = ApplicationState.Normal;
            mProfilesCollection.ReEnableProcessing();
            RefreshProfilesControl();
        }

        /// <summary>
        /// Prepares for shutdown and returns false when it should be cancelled. An interactive run
        /// with incomplete executions asks first, before anything is stopped. Processing is then
        /// shut down, and if WaitForCompletion(2) reports that not all profiles stopped, the
        /// incomplete-executions dialog can still cancel. Callbacks files and caches are released,
        /// and the configuration and layout are saved unless startup never completed.
        /// </summary>
        private bool CleanupForClose()
        {
            var anyExecutionsIncomplete = axApplicationMgr.Executions.NumIncomplete > 0;
            if (anyExecutionsIncomplete && IsInteractive)
            {
                var message = Utils.Translate("CONFIRM_SHUTDOWN");
                DialogResult result = Utils.ShowWarningMessageBox(message, MessageBoxButtons.YesNo, MessageBoxDefaultButton.Button2);

                if (result == DialogResult.No)
                {
                    // This is a way of back-out...has to be done here, before anything gets shutdown.
                    return false;
                }
            }
            // Captured before AppState is overwritten; still Initializing means startup did not
            // finish, and the saving step at the end is then skipped.
            var inErrorStateAtShutdown = AppState == ApplicationState.Initializing;

            AppState = ApplicationState.CleaningUp;
            try
            {
                Enabled = false;
                mDeleteTimer.Enabled = false;
                mProfilesCollection.ShutdownProcessing();

                var allDeactivated = mProfilesCollection.WaitForCompletion(2);
                if (!allDeactivated)
                {
                    using (var dialog = new PromptForIncompleteExecutionsDialog(axApplicationMgr))
                    {
                        dialog.StartPosition = FormStartPosition.CenterParent;
                        var result = dialog.ShowDialog();
                        if (result == System.Windows.Forms.DialogResult.Cancel)
                        {
                            return false;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                Utils.ShowErrorMessageBox(Utils.Translate("ERR_SHUTDOWN"), exception);
            }
            // Runs after the stop above whether it succeeded or failed; the caches are set to null
            // so ReEnableProcessing knows to recreate them.
            try
            {
                mProfilesCollection.ReleaseCallbacksFiles();
                mStationCallbacksCache.Dispose();
                mStationCallbacksCache = null;
                if (mModelSequencesCache != null)
                {
                    mModelSequencesCache.Dispose();
                }
                mModelSequencesCache = null;
            }
            catch (Exception exception)
            {
                Utils.ShowErrorMessageBox(Utils.Translate("ERR_SHUTDOWN"), exception);
            }
            // RefreshProfiles runs first so the saved data reflects the latest profile changes;
            // each save step's error is shown rather than stopping the shutdown.
            if (!inErrorStateAtShutdown)
            {
                try
                {
                    RefreshProfiles();
                    WriteConfigurationFile();
                    LayoutPersister.SaveBounds(axApplicationMgr, this);
                    LayoutPersister.SaveSizes(axApplicationMgr, mMainSplitContainer);
                }
                catch (Exception exception)
                {
                    var message = Utils.Translate("ERR_COULD_NOT_WRITE_CONFIGURATION");
                    Utils.ShowErrorMessageBox(message, exception);
                }
            }
            return true;
        }

        /// <summary>
        /// Mirrors the manager's busy notifications with the wait cursor.
        /// </summary>
        private void axApplicationMgr_Wait(object sender, NationalInstruments.TestStand.Interop.UI.Ax._ApplicationMgrEvents_WaitEvent e)
        {
            if (e.showWait)
                Cursor = Cursors.WaitCursor;
            else
                Cursor = Cursors.Default;
        }

        /// <summary>
        /// Shows an error reported by the application manager, with its code and description
        /// appended to the message.
        /// </summary>
        private void axApplicationMgr_ReportError(object sender, NationalInstruments.TestStand.Interop.UI.Ax._ApplicationMgrEvents_ReportErrorEvent e)
        {
            var boxTitle = Utils.Translate("ERR_BOX_TITLE");
            Utils.ShowErrorMessageBox(ErrorMessage.AppendCodeAndDescription(axApplicationMgr, e.errorMessage, e.errorCode), null);
        }

        /// <summary>
        /// For an execution still running or in cleanup, closing is allowed only while the tool is
        /// cleaning up for shutdown; at other times it is refused. Other run states leave e.opt as
        /// the manager set it.
        /// </summary>
        private void axApplicationMgr_QueryCloseExecution(object sender, NationalInstruments.TestStand.Interop.UI.Ax._ApplicationMgrEvents_QueryCloseExecutionEvent e)
        {
            ExecutionRunStates runState = ExecutionRunStates.ExecutionRunning;
            ExecutionTerminationStates termState = ExecutionTerminationStates.ExecutionDidNotTerminate;

            e.exec.GetStates(out runState, out termState);
            if ((runState == ExecutionRunStates.ExecutionRunning) || (runState == ExecutionRunStates.ExecutionCleanup))
            {
                if (AppState == ApplicationState.CleaningUp)
                {
                    e.opt = NationalInstruments.TestStand.Interop.UI.QueryCloseExecutionOptions.qceoDefClose;
                }
                else
                {
                    e.opt = NationalInstruments.TestStand.Interop.UI.QueryCloseExecutionOptions.qceoNo;
                }
            }
        }

        /// <summary>
        /// Cancels the event-FIFO-overflow UI message; every other message passes through
        /// unchanged.
        /// </summary>
        private void axApplicationMgr_UIMessageEvent(object sender, NationalInstruments.TestStand.Interop.UI.Ax._ApplicationMgrEvents_UIMessageEventEvent e)
        {
            if (e.uiMsg.Event == NationalInstruments.TestStand.Interop.API.UIMessageCodes.UIMsg_EventFIFOOverflow)
            {
                e.cancel = true;
            }
        }

        /// <summary>
        /// Path of the configuration file, resolved from the engine through the native wrapper.
        /// </summary>
        private string GetConfigurationFilePath()
        {
            return NativeMethodsWrap.GetResultProcessingConfigurationFilePath(mEngine);
        }

        #endregion Event Handlers

        /// <summary>
        /// Shows the same SplashScreen class used at startup, constructed with true here instead of
        /// false, as a modal About box.
        /// </summary>
        private void aboutBoxItem_Click(object sender, EventArgs e)
        {
            using (var splashScreen = new SplashScreen(mEngine, true))
            {
                splashScreen.ShowDialog(this);
            }
        }

        /// <summary>
        /// Pane widths are recomputed only while the window is not minimized.
        /// </summary>
        private void MainForm_Resize(object sender, EventArgs e)
        {
            if (WindowState != FormWindowState.Minimized)
            {
                UpdateStatusBarSizes();
            }
        }

        private void mNotifyIcon_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            IsInTray = false;
        }

        /// <summary>
        /// Opens the report chosen in the drop-down unless ReportsGenerated has its guard set;
        /// index -1 means nothing is selected.
        /// </summary>
        private void mReportsComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (ReportsGenerated.SelectedIndexChangedCallbackGuard)
            {
                return;
            }
            var index = mReportsComboBox.SelectedIndex;
            if (index != -1)
            {
                var reportInformation = (ReportInformation)mReportsComboBox.Items[index];
                UpdateInterfaceWithReport(reportInformation.ReportPath);
            }
        }

        /// <summary>
        /// Used at startup: opens the report GetFirstReportPath returns, if any, when no report has
        /// been shown yet and the drop-down is closed.
        /// </summary>
        private void ShowFirstReportIfNotAlreadyShown()
        {
            if (!AlreadyShownReport && !ReportsComboBoxShowingDropDown)
            {
                var lastReport = mProfilesCollection.GetFirstReportPath();
                if (lastReport != null)
                {
                    UpdateInterfaceWithReport(lastReport);
                }
            }
        }

        /// <summary>
        /// Tries to activate every profile; the names of profiles whose activation throws are
        /// collected and passed to ShowErrorMessageBoxIfErrors in one call.
        /// </summary>
        private void ActivateAllProfiles()
        {
            var scanningProfiles = new List<string>();
            foreach (var profile in mProfilesCollection.Profiles)
            {
                try
                {
                    profile.Active = true;
                }
                catch
                {
                    scanningProfiles.Add(profile.Name);
                }
            }
            Utils.ShowErrorMessageBoxIfErrors("ERR_INBOX_ALREADY_BEING_SCANNED", scanningProfiles);
        }

        /// <summary>
        /// Pauses every profile; unlike activation there is no error handling here.
        /// </summary>
        private void PauseAllProfiles()
        {
            foreach (var profile in mProfilesCollection.Profiles)
            {
                profile.Active = false;
            }
        }

        #region Main Menu

        private void activateAllProfilesMenuItem_Click(object sender, EventArgs e)
        {
            ActivateAllProfiles();
            RefreshProfilesControl();
        }

        private void pauseAllProfilesMenuItem_Click(object sender, EventArgs e)
        {
            PauseAllProfiles();
            RefreshProfilesControl();
        }

        [Conditional("DEBUG")]
        private void AssertIfProfilesProcessing(List<DeserializationProfile> profiles)
        {
            var processing = profiles.Any((profile) => profile.FilesProcessing);
        }

        /// <summary>
        /// Removes the given profiles after confirmation when prompt is true, using a different
        /// warning when any of them is processing. Each removal waits up to the 5-second lock
        /// constant, and a TimeoutException records the profile and moves on. Returns true only
        /// when removal went ahead and every profile was removed; an empty list or a No returns
        /// false.
        /// </summary>
        private bool RemoveProfiles(List<DeserializationProfile> profiles, bool prompt)
        {
            if (profiles.Count == 0)
            {
                return false;
            }

            var listOfProfileNames = new StringBuilder();
            foreach (var profile in profiles)
            {
                listOfProfileNames.AppendLine(profile.Name);
            }

            var result = DialogResult.No;
            if (prompt)
            {
                var anyProfileProcessing = profiles.Any((profile) => profile.FilesProcessing);
                string message = null;
                if (anyProfileProcessing)
                {
                    message = Utils.Translate("WARN_DELETE_PROFILES_PROCESSING", listOfProfileNames.ToString());
                }
                else
                {
                    message = Utils.Translate("WARN_DELETE_PROFILES", listOfProfileNames.ToString());
                }
                result = Utils.ShowWarningMessageBox(message, MessageBoxButtons.YesNo, MessageBoxDefaultButton.Button1);
            }
            else
            {
                result = DialogResult.Yes;
            }
            // Other exceptions from RemoveProfile are not caught here and reach the caller.
            if (result == DialogResult.Yes)
            {
                var errorDeletingProfiles = new List<string>();
                foreach (var profileToRemove in profiles)
                {
                    try
                    {
                        mProfilesCollection.RemoveProfile(profileToRemove, OfflineProcessingConstants.WAIT_FOR_LOCK_5_SECONDS);
                    }
                    catch (TimeoutException)
                    {
                        errorDeletingProfiles.Add(profileToRemove.Name);
                    }
                }
                Utils.ShowErrorMessageBoxIfErrors("ERR_PROFILE_COULD_NOT_BE_DELETED", errorDeletingProfiles);
                RefreshProfilesControl();
                return errorDeletingProfiles.Count == 0;
            }
            return false;
        }

        #endregion

        #region Profile Menu Handlers

        private void newProfileMenuItem_Click(object sender, EventArgs e)
        {
            mProfilesControl.DoNewProfile(sender);
        }

        private void quitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // assume that we have an engine at this point
            CloseApplication();
        }

        /// <summary>
        /// An empty selection is reported to the user and returns false before RemoveProfiles is
        /// reached.
        /// </summary>
        private bool DeleteProfiles(List<DeserializationProfile> profiles, bool prompt)
        {
            if (profiles.Count == 0)
            {
                var message = Utils.Translate("ERR_INVALID_SELECTED_PROFILE");
                Utils.ShowErrorMessageBox(message, null);
                return false;
            }
            return RemoveProfiles(profiles, prompt);
        }

        /// <summary>
        /// Tray-menu versions of Activate All and Pause All; unlike the main-menu handlers they do
        /// not rebind the profiles control.
        /// </summary>
        private void activateAllProfilesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ActivateAllProfiles();
        }

        private void pauseAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            PauseAllProfiles();
        }

        #endregion

        #region Exit Menu & Shutdown

        /// <summary>
        /// The caption shows the translated symbol with the file name of the path, or the
        /// translated emptyPathSymbol for an empty path; the tooltip holds the full path. If
        /// getting the file name throws, the raw path is used in the caption.
        /// </summary>
        private void UpdateStatusPaneWithPath(StatusPane pane, string symbol, string path, string emptyPathSymbol = "NONE")
        {
            var paneCaption = path;
            try
            {
                if (path.Length == 0)
                {
                    paneCaption = Utils.Translate(emptyPathSymbol);
                }
                else
                {
                    paneCaption = LongPath.GetFileName(path);
                }
            }
            catch (Exception) { }
            var statusPaneAsString = pane.ToString();
            axStatusBar.Panes[statusPaneAsString].Caption = Utils.Translate(symbol, paneCaption);
            axStatusBar.Panes[statusPaneAsString].ToolTipText = path;
        }
        #endregion

        /// <summary>
        /// Edits settings in a modal dialog filled with the current values. On OK each value is
        /// written to the configuration object and applied at once; the file itself is written by
        /// WriteConfigurationFile at shutdown.
        /// </summary>
        private void settingsMenuItem_Click(object sender, EventArgs e)
        {
            using (var dialog = new OfflineProcessingUtilitySettingsDialog(mEngine))
            {
                dialog.StartPosition = FormStartPosition.CenterParent;

                var callbacksFilePath = OfflineProcessingConfiguration.GetValString(DEFAULT_CALLBACKS_FILE_PATH, 0);
                dialog.DefaultCallbacksFilePath = callbacksFilePath;
                dialog.DeleteFilesOption = DeleteFilesOption;
                dialog.OriginalDeleteFilesOption = DeleteFilesOption;
                dialog.NumberOfFilesForDelete = NumberOfFilesToKeep;
                dialog.NumberOfDaysForDelete = NumberOfDaysForDelete;
                dialog.MaximumConcurrency = MaximumConcurrency;
                dialog.NumberOfReportsToShow = NumberOfReportsToShow;
                dialog.MinimumLoggingLevel = mLogger.MinimumLoggingLevel;

                dialog.ShowDialog();
                if (dialog.DialogResult == DialogResult.OK)
                {
                    // Any settings modified should be set up in the engine and configuration file
                    OfflineProcessingConfiguration.SetValString(DEFAULT_CALLBACKS_FILE_PATH, (int)PropertyOptions.PropOption_InsertIfMissing, dialog.DefaultCallbacksFilePath);
                    mProfilesCollection.DefaultCallbacksFile = new CallbacksFile(mEngine, dialog.DefaultCallbacksFilePath);
                    UpdateStatusPaneWithPath(StatusPane.DefaultCallbacksFile, "SELECTED_DEFAULT_CALLBACKS_FILE", mProfilesCollection.DefaultCallbacksFile.Path, "NONE");

                    // Each pair below keeps the stored value and the live property in step.
                    OfflineProcessingConfiguration.SetValNumber(DELETE_FILES_OPTION, (int)PropertyOptions.PropOption_InsertIfMissing, (int)dialog.DeleteFilesOption);
                    DeleteFilesOption = dialog.DeleteFilesOption;
                    OfflineProcessingConfiguration.SetValNumber(NUMBER_OF_DAYS_FOR_DELETE, (int)PropertyOptions.PropOption_InsertIfMissing, dialog.NumberOfDaysForDelete);
                    NumberOfDaysForDelete = dialog.NumberOfDaysForDelete;
                    OfflineProcessingConfiguration.SetValNumber(NUMBER_OF_FILES_FOR_DELETE, (int)PropertyOptions.PropOption_InsertIfMissing, dialog.NumberOfFilesForDelete);
                    NumberOfFilesToKeep = dialog.NumberOfFilesForDelete;

                    OfflineProcessingConfiguration.SetValNumber(MAXIMUM_CONCURRENCY, (int)PropertyOptions.PropOption_InsertIfMissing, dialog.MaximumConcurrency);
                    MaximumConcurrency = dialog.MaximumConcurrency;

                    OfflineProcessingConfiguration.SetValNumber(REPORTS_SHOWN, (int)PropertyOptions.PropOption_InsertIfMissing, dialog.NumberOfReportsToShow);
                    NumberOfReportsToShow = dialog.NumberOfReportsToShow;

                    OfflineProcessingConfiguration.SetValNumber(MINIMUM_LOGGING_LEVEL, (int)PropertyOptions.PropOption_InsertIfMissing, (int)dialog.MinimumLoggingLevel);
                    mLogger.MinimumLoggingLevel = dialog.MinimumLoggingLevel;
                }
            }
        }

        /// <summary>
        /// Hides the window into the tray.
        /// </summary>
        private void minimizeToSystemTrayMenuItem_Click(object sender, EventArgs e)
        {
            IsInTray = true;
        }

        private void exitMenuItem_Click(object sender, EventArgs e)
        {
            // assume that we're at least init'd at this point and have an engine
            CloseApplication();
        }

        /// <summary>
        /// One tick per second: while under the limit the caption shows the seconds left, and the
        /// first tick at the limit shuts down. Example: with a limit of 30, ticks 1 to 30 show 29
        /// down to 0 and tick 31 calls CloseApplication.
        /// </summary>
        private void mExitTimer_Tick(object sender, EventArgs e)
        {
            if (ExitSecondsElapsed < ExitSecondsLimit)
            {
                ExitSecondsElapsed++;
                var statusPaneAsString = StatusPane.ExitCountdown.ToString();
                axStatusBar.Panes[statusPaneAsString].Caption = Utils.Translate("EXIT_COUNTDOWN", (ExitSecondsLimit - ExitSecondsElapsed));
            }
            else
            {
                CloseApplication();
            }
        }

        /// <summary>
        /// Walks back from the combo selection and returns the nearest report, or with withChanges
        /// the nearest one not yet seen; -1 when there is none. Example: selection 3, entry 2 seen
        /// and entry 1 unseen gives 2 without withChanges and 1 with it. With no selection (-1) the
        /// loop starts at -2 and returns -1.
        /// </summary>
        private int GetPreviousReportIndex(bool withChanges)
        {
            for (var i = mReportsComboBox.SelectedIndex - 1; i >= 0; --i)
            {
                var reportInfo = ReportsGenerated[i];
                if (!withChanges || !reportInfo.Seen)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Forward counterpart of GetPreviousReportIndex; with no selection the search starts at
        /// index 0.
        /// </summary>
        private int GetNextReportIndex(bool withChanges)
        {
            for (var i = mReportsComboBox.SelectedIndex + 1; i < ReportsGenerated.Count; ++i)
            {
                var reportInfo = ReportsGenerated[i];
                if (!withChanges || !reportInfo.Seen)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Each button is enabled only when its search finds a target.
        /// </summary>
        private void SetNavigationButtonsEnabledState()
        {
            mPreviousWithChangesButton.Enabled = GetPreviousReportIndex(true) >= 0;
            mPreviousButton.Enabled = GetPreviousReportIndex(false) >= 0;
            mNextWithChanges.Enabled = GetNextReportIndex(true) >= 0;
            mNextButton.Enabled = GetNextReportIndex(false) >= 0;
        }

        private void mPreviousWithChangesButton_Click(object sender, EventArgs e)
        {
            var index = GetPreviousReportIndex(true);
            if (index >= 0)
            {
                mReportsComboBox.SelectedIndex = index;
                SetNavigationButtonsEnabledState();
            }
        }

        private void mPreviousButton_Click(object sender, EventArgs e)
        {
            var index = GetPreviousReportIndex(false);
            if (index >= 0)
            {
                mReportsComboBox.SelectedIndex = index;
            }
        }

        private void mNextWithChanges_Click(object sender, EventArgs e)
        {
            var index = GetNextReportIndex(true);
            if (index >= 0)
            {
                mReportsComboBox.SelectedIndex = index;
            }
        }

        private void mNextButton_Click(object sender, EventArgs e)
        {
            var index = GetNextReportIndex(false);
            if (index >= 0)
            {
                mReportsComboBox.SelectedIndex = index;
            }
        }

        /// <summary>
        /// Runs the deletion policy for every profile's outbox once per tick.
        /// </summary>
        private void mDeleteTimer_Tick(object sender, EventArgs e)
        {
            DeleteRawResultsFilesOfAllProfiles();
        }

        /// <summary>
        /// Cancels exit-when-done: hides the menu item through the property, stops the countdown
        /// and clears the pane's caption and tooltip.
        /// </summary>
        private void exitWhenDoneMenuItem_Click(object sender, EventArgs e)
        {
            ExitWhenDone = false;
            mExitTimer.Enabled = false;

            var statusPaneAsString = StatusPane.ExitCountdown.ToString();
            axStatusBar.Panes[statusPaneAsString].ToolTipText = string.Empty;
            axStatusBar.Panes[statusPaneAsString].Caption = string.Empty;
        }

        /// <summary>
        /// Both context-menu actions use the selected report's value as a path.
        /// </summary>
        private void mnuItemBrowseToFolder_Click(object sender, EventArgs e)
        {
            Utils.BrowseToFile(mReportsComboBox.SelectedValue.ToString());
        }

        private void mnuItemCopyPath_Click(object sender, EventArgs e)
        {
            Utils.CopyStringsToClipboard(mReportsComboBox.SelectedValue.ToString());
        }

        private void restoreToolStripMenuItem_Click(object sender, EventArgs e)
        {
            IsInTray = false;
        }

        /// <summary>
        /// Pane keys: each member's ToString() is the key used with axStatusBar.Panes, so renaming
        /// a member changes the key.
        /// </summary>
        private enum StatusPane
        {
            DefaultCallbacksFile,
            CurrentlySelectedReport,
            ExitCountdown,
            EngineEnvironment,
        }

        /// <summary>
        /// A left click toggles the flyout: a new one is created at the cursor and shown, or the
        /// open one is closed. mFlyout stays set until mNullFlyoutTimer ticks after the flyout
        /// closes, so a click arriving right after that closing takes the close branch instead of
        /// opening a new flyout.
        /// </summary>
        private void mNotifyIcon_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (mFlyout == null)
                {
                    mFlyout = new NotificationFlyout(mEngine);
                    mFlyout.ShowOfflineProcessingUtility += mFlyout_ShowOfflineProcessingUtility;
                    mFlyout.FormClosed += mFlyout_FormClosed;
                    mFlyout.UpdateProfiles(mProfilesCollection, Cursor.Position.X, Cursor.Position.Y);
                    mFlyout.Show();
                }
                else
                {
                    mFlyout.Close();
                }
            }
        }

        /// <summary>
        /// One-shot: clears the flyout reference and stops itself.
        /// </summary>
        private void mNullFlyoutTimer_Tick(object sender, EventArgs e)
        {
            this.mFlyout = null;
            mNullFlyoutTimer.Enabled = false;
        }

        private void mFlyout_FormClosed(object sender, FormClosedEventArgs e)
        {
            // must know when to free, because the mouse up event arrives after the flyout closed
            mNullFlyoutTimer.Enabled = true;
        }

        private void mFlyout_ShowOfflineProcessingUtility(object sender)
        {
            // trap the event and unminimize
            IsInTray = false;
        }

        /// <summary>
        /// Rebuilds the tray tooltip on hover: one 'name: state' line per profile, where errors
        /// take precedence over active and anything else counts as paused.
        /// </summary>
        private void mNotifyIcon_MouseMove(object sender, MouseEventArgs e)
        {
            if (mProfilesCollection.Profiles.Count == 0)
            {
                mNotifyIcon.Text = Utils.Translate("OFFLINE_PROCESSING_UTILITY");
                return;
            }

            var builder = new StringBuilder();
            int activeProfiles = 0;
            int profilesWithErrors = 0;
            int pausedProfiles = 0;
            foreach (var profile in mProfilesCollection.Profiles)
            {
                string profileState = "";

                if (profile.FilesWithErrors)
                {
                    profileState = Utils.Translate("PROFILE_ERRORS");
                    ++profilesWithErrors;
                }
                else if (profile.Active)
                {
                    profileState = Utils.Translate("PROFILE_ACTIVE");
                    ++activeProfiles;
                }
                else
                {
                    profileState = Utils.Translate("PROFILE_PAUSED");
                    ++pausedProfiles;
                }

                builder.AppendLine(string.Format("{0}: {1}", profile.Name, profileState));
            }

            var trayTooltip = builder.ToString().Trim();
            // The per-profile list is used only when it fits in 63 characters; otherwise a summary
            // with the active, paused and error counts is shown.
            if (trayTooltip.Length <= 63)
            {
                mNotifyIcon.Text = trayTooltip;
            }
            else
            {
                mNotifyIcon.Text = Utils.Translate("OFFLINE_PROCESSING_UTILITY_TRAY_SHORT", activeProfiles, pausedProfiles, profilesWithErrors);
            }
        }

        /// <summary>
        /// Applies the tray state chosen during startup once the form has been shown; with /tray
        /// this hides the window right after its first display.
        /// </summary>
        private void MainForm_Shown(object sender, EventArgs e)
        {
            IsInTray = TrayStateInLoad;
            //This takes care of first painting of UI elements, including the default column widths and hides
            //any control that have  their hidden property set to true
            mProfilesControl.ResizeColumnsToFillControl();
        }

        /// <summary>
        /// Refreshes the Profile menu as it opens: the activate/pause item names the selected
        /// profile and its next action and is hidden with no selection; the all-profiles items need
        /// at least one profile.
        /// </summary>
        private void profileMenu_Popup(object sender, EventArgs e)
        {
            var profile = mProfilesControl.SelectedProfile;
            if (profile != null)
            {
                activatePauseProfile.Visible = true;
                if (profile.Active)
                {
                    activatePauseProfile.Text = Utils.Translate("PAUSE_PROFILE", profile.Name);
                }
                else
                {
                    activatePauseProfile.Text = Utils.Translate("ACTIVATE_PROFILE", profile.Name);
                }
            }
            else
            {
                activatePauseProfile.Visible = false;
            }
            activateAllProfilesMenuItem.Enabled = mProfilesCollection.Profiles.Count > 0;
            pauseAllProfilesMenuItem.Enabled = mProfilesCollection.Profiles.Count > 0;
        }

        /// <summary>
        /// Same enabling rule for the tray menu's all-profiles items.
        /// </summary>
        private void mNotifyIconMenu_Opening(object sender, CancelEventArgs e)
        {
            activateAllProfilesToolStripMenuItem.Enabled = mProfilesCollection.Profiles.Count > 0;
            pauseAllToolStripMenuItem.Enabled = mProfilesCollection.Profiles.Count > 0;
        }

        /// <summary>
        /// Turns the shared tooltip off and on whenever the pointer enters one of the report
        /// buttons.
        /// </summary>
        private void ActivateTooltipOnMouseEnter(object sender, EventArgs e)
        {
            mReportsToolTip.Active = false;
            mReportsToolTip.Active = true;
        }

        private void axApplicationMgr_ShutDownCancelled(object sender, EventArgs e)
        {
            ReEnableProcessing();
        }

        /// <summary>
        /// A normal close is routed through the application manager's Shutdown, and the close is
        /// cancelled if that returns false; during session end this step is skipped.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!mSessionEnding)
            {
                if (!axApplicationMgr.Shutdown())
                {
                    e.Cancel = true;
                    return;
                }
                // since we will not quit yet, it must still be possible for 
                // the user to display and reset localization strings in any
                // open dialogs, therefore we cannot dispose right away
                mLocalizer = null;
            }
        }

        private void helpItem_Click(object sender, EventArgs e)
        {
            mEngine.DisplayHelpTopic(9950, "", "", "", "", "");
        }

        /// <summary>
        /// Selects the file behind the current report in the profiles tree; an error box appears
        /// when SelectReport finds nothing.
        /// </summary>
        private void mSelectReportButton_Click(object sender, EventArgs e)
        {
            // get the report path
            var index = mReportsComboBox.SelectedIndex;
            if (index != -1)
            {
                var reportInformation = mReportsComboBox.Items[index] as ReportInformation;
                if (reportInformation != null)
                {
                    using (new AutoWaitCursor())
                    {
                        var success = mProfilesControl.SelectReport(reportInformation.ReportPath);
                        if (!success)
                        {
                            var message = Utils.Translate("ERR_REPORT_NOT_FOUND", reportInformation.ReportPath);
                            Utils.ShowErrorMessageBox(message, null);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Searches one profile's files by name or by raw-results file ID. The comparer tests
        /// equality or whether the candidate contains the search text; without Match Case the
        /// search text is lowered here and a lowering formatter is handed to SelectFile. Example:
        /// searching 'abc' without exact match or case matches a name XABCY.tsr once it is lowered
        /// to xabcy.tsr.
        /// </summary>
        private void findTSRMenuItem_Click(object sender, EventArgs e)
        {
            var profilesList = from profile in mProfilesCollection.Profiles
                               select profile.Name;
            using (var dialog = new FindFilesDialog(mEngine, profilesList))
            {
                var result = dialog.ShowDialog();
                if (result == DialogResult.OK)
                {
                    var textToFind = dialog.TextToFind;
                    var option = dialog.FindOption;
                    var exactMatch = dialog.ExactMatch;
                    var matchCase = dialog.MatchCase;
                    var profileName = dialog.SearchInProfile;

                    Func<string, string, bool> comparer = null;
                    if (exactMatch)
                    {
                        comparer = (str1, str2) => { return str1 == str2; };
                    }
                    else
                    {
                        comparer = (str1, str2) => { return str1.Contains(str2); };
                    }

                    Func<string, string> formatter = null;
                    if (matchCase)
                    {
                        formatter = (str) => { return str; };
                    }
                    else
                    {
                        textToFind = textToFind.ToLowerInvariant();
                        formatter = (str) => { return str.ToLowerInvariant(); };
                    }

                    bool found = false;
                    // FindByPath compares file names; FindByTSRID compares the ID that
                    // GetRawResultsFileID reads from each file.
                    switch (option)
                    {
                        case FindOption.FindByPath:
                            found = mProfilesControl.SelectFile(profileName,
                                (fileName) => { return comparer(fileName, textToFind); },
                                LongPath.GetFileName, formatter);
                            break;

                        case FindOption.FindByTSRID:
                            found = mProfilesControl.SelectFile(profileName,
                                (tsrId) => { return comparer(tsrId, textToFind); },
                                (path) => { return OfflineProcessingUtilities.GetRawResultsFileID(mEngine, path); }, formatter);
                            break;
                    }
                    if (!found)
                    {
                        var message = Utils.Translate("FILE_NOT_FOUND");
                        Utils.ShowWarningMessageBox(message, MessageBoxButtons.OK, MessageBoxDefaultButton.Button1);
                    }
                }
            }
        }

        /// <summary>
        /// Toggles the selected profile between active and paused; with no selection nothing
        /// happens.
        /// </summary>
        private void activatePauseProfile_Click(object sender, EventArgs e)
        {
            DeserializationProfile selectedProfile = mProfilesControl.SelectedProfile;
            if (selectedProfile != null)
            {
                try
                {
                    selectedProfile.Active = !selectedProfile.Active;
                }
                catch (Exception ex)
                {
                    // activating may fail if don't have a proper inbox directory
                    Utils.ShowErrorMessageBox(ex.Message, null);
                }
            }
        }

        private void mnuItemCopyProfile_Click(object sender, EventArgs e)
        {
            CopyProfiles(mProfilesControl.SelectedProfiles);
        }

        /// <summary>
        /// Cut is a copy followed by deletion without a prompt.
        /// </summary>
        private void mnuItemCutProfile_Click(object sender, EventArgs e)
        {
            CopyProfiles(mProfilesControl.SelectedProfiles);
            mProfilesControl.DoDeleteProfiles(sender, false);
        }

        private void mnuItemPasteProfile_Click(object sender, EventArgs e)
        {
            mProfilesControl.DoPasteProfile(sender);
        }

        /// <summary>
        /// Edit items follow what the profiles control allows at the moment the menu opens.
        /// </summary>
        private void editMenu_Popup(object sender, EventArgs e)
        {
            mnuItemCopyProfile.Enabled = mProfilesControl.CanCopy();
            mnuItemCutProfile.Enabled = mProfilesControl.CanCut();
            mnuItemPasteProfile.Enabled = mProfilesControl.CanPaste();
        }

        /// <summary>
        /// Tracks the open drop-down so refreshes leave its items alone.
        /// </summary>
        private void mReportsComboBox_DropDown(object sender, EventArgs e)
        {
            ReportsComboBoxShowingDropDown = true;
        }

        private void mReportsComboBox_DropDownClosed(object sender, EventArgs e)
        {
            ReportsComboBoxShowingDropDown = false;
        }

        /// <summary>
        /// Opens a new modeless log viewer on each click, sharing the log handler registered at
        /// startup.
        /// </summary>
        private void logViewerMenuItem_Click(object sender, EventArgs e)
        {
            var dialog = new LogViewerDialog(mEngine, logMessageHandler);
            dialog.StartPosition = FormStartPosition.CenterParent;
            dialog.Show();
        }
    }
}
