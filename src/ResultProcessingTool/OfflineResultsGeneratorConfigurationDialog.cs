/*
 * Shows a modal form for editing the offline results generator settings held in a TestStand
 * PropertyObject. Display builds the form, and RunDialog tells the engine a modal dialog is
 * starting, shows the form, then copies the controls back into the PropertyObject only if the
 * mChanged flag is still set. SetToControls loads the controls from the object and clears mChanged
 * afterwards, because loading fires change handlers. Each edit handler sets mChanged, while
 * cancelling or a close that leaves DialogResult as Cancel clears it, so those paths leave the
 * object untouched. The form can also launch the separate processing utility.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Utility;
using ResultProcessingToolData;

namespace ResultProcessingTool
{
	/// <summary>
	/// This dialog is used to configure the results generator. 
	/// </summary>
	public class OfflineResultsGeneratorConfigurationDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// The caller's object, edited in place; every read and write goes through the dotted keys
		/// below with index 0.
		/// </summary>
		private PropertyObject mOfflineResultsProcessorConfiguration = null;
		/// <summary>
		/// Created by this dialog and used for localization, resource strings, the folder dialog,
		/// help, file search and the modal notifications.
		/// </summary>
		private Engine mEngine = null;
		/// <summary>
		/// Dirty flag: each edit handler sets it, and loading and cancelling clear it. RunDialog
		/// saves and returns true only when it is set at close.
		/// </summary>
		private bool mChanged = false;

		/// <summary>
		/// The key to use to store the maximum number of UUTs per file in a property object.
		/// </summary>
		private const string cMaximumUUTsPerFileConfigurationProperty = "PluginSpecific.Options.MaximumUUTsPerFile";

		/// <summary>
		/// The key to use to store the output directory in a property object.
		/// </summary>
		private const string cDirectoryConfigurationProperty = "PluginSpecific.Options.Directory";

		/// <summary>
		/// The key to use to store the flag specifying whether or not to start the postprocessing utility when results are done being generated.
		/// </summary>
		private const string cStartUtilityWhenCompleteProperty = "PluginSpecific.Options.AutomaticallyStartOfflineResultsProcessingUtility";

		/// <summary>
		/// The key to use to store the flag specifying whether or not to exit the postprocessing utility when results are done being generated.
		/// </summary>
		private const string cExitUtilityWhenComplete = "PluginSpecific.Options.ExitOfflineResultsProcessingUtilityWhenProcessingCompletes";

		/// <summary>
		/// The key to use to store the flag specifying whether or not to start the postprocessing utility in a minimized state.
		/// </summary>
		private const string cStartMinimizedToTray = "PluginSpecific.Options.StartMinimizedToTray";

		/// <summary>
		/// The key to use to store the flag specifying whether or not to store the results on the fly.
		/// </summary>
		private const string cOnTheFlyConfigurationProperty = "Base.ProcessOnTheFly";

		private const int cHelpTopic = 9952;

		/// <summary>
		/// The maximum number of UUTs per file; zero means the number is not limited.
		/// </summary>
		private int mMaximumNumberOfUUTs = 0;

		/// <summary>
		/// The strings for the configuration dialog are stored in this section 
		/// in a localized strings file.
		/// </summary>
		private const string cLocalizedStringSection = "OFFLINE_RESULTS_GENERATOR_CONFIGURATION_DIALOG";

		/// <summary>
		/// The path of the offline results processing utility relative to the TestStand public root directory.
		/// </summary>
		private const string cRelativePathToOfflineProcessingUtility =
			@"Tools\Offline Results Processing Utility\$(Platform)\OfflineResultsProcessingUtility.exe";


		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TextBox directoryTextBox;
		private System.Windows.Forms.Button browsePathButton;
		private System.Windows.Forms.Label outputDirectoryLabel;
		private System.Windows.Forms.CheckBox onTheFlyCheckbox;
		private System.Windows.Forms.CheckBox limitTheNumberOfUUTsOrBatchesPerFileCheckbox;
		private System.Windows.Forms.NumericUpDown numberOfUUTsNumericUpDown;
		private System.Windows.Forms.Label fileFormatLabel;
		private System.Windows.Forms.Label fileFormatExampleLabel;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button helpButton;
		private System.Windows.Forms.CheckBox startWhenCompleteCheckBox;
		private System.Windows.Forms.CheckBox exitWhenCompleteCheckBox;
		private System.Windows.Forms.Button openOfflineUtilityButton;
		private System.Windows.Forms.CheckBox startMinimizedToTrayCheckBox;

		/// <summary>
		/// A helper method to display an instance of an OfflineResultsGeneratorConfigurationDialog.
		/// </summary>
		/// <returns>Returns true if the dialog modified the configuration object</returns>
		public static bool Display(PropertyObject offlineResultsGenerator)
		{
			using (OfflineResultsGeneratorConfigurationDialog configurationDialog = new OfflineResultsGeneratorConfigurationDialog(offlineResultsGenerator))
			{
				return configurationDialog.RunDialog();
			}
		}


		private OfflineProcessingUtilities Utils { get; set; }

		/// <summary>
		/// Restores the normal cursor 4000 ms after the utility is launched; it is created here
		/// outside components, so Dispose frees it separately.
		/// </summary>
		private System.Windows.Forms.Timer SetDefaultCursorTimer { get; set; }

		/// <summary>
		/// Private constructor; use Display to show the dialog.
		/// </summary>
		private OfflineResultsGeneratorConfigurationDialog(PropertyObject offlineResultsGeneratorConfiguration)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			mOfflineResultsProcessorConfiguration = offlineResultsGeneratorConfiguration;

			mEngine = new Engine();
			Utils = new OfflineProcessingUtilities(mEngine);

			Localizer localizer = new Localizer(mEngine);
			localizer.LocalizeForm(this, cLocalizedStringSection, false);

			// Must follow InitializeComponent, because it relies on the controls and on the change
			// handlers that wiring attaches.
			SetToControls();
			SetDefaultCursorTimer = new System.Windows.Forms.Timer { Interval = 4000 };
			SetDefaultCursorTimer.Tick += ChangeCursorToDefault;
		}

		private void SetToControls()
		{
			directoryTextBox.Text = mOfflineResultsProcessorConfiguration.GetValString(cDirectoryConfigurationProperty, 0);
			onTheFlyCheckbox.Checked = mOfflineResultsProcessorConfiguration.GetValBoolean(cOnTheFlyConfigurationProperty, 0);
			// The stored number is cast to int. Zero or less means no limit, so the checkbox is
			// left clear.
			mMaximumNumberOfUUTs = (int)mOfflineResultsProcessorConfiguration.GetValNumber(cMaximumUUTsPerFileConfigurationProperty, 0);
			// The spin box minimum is 1, so a zero limit is never assigned to it, since that would
			// be out of range; the box keeps its default of 1.
			if (mMaximumNumberOfUUTs > 0)
			{
				numberOfUUTsNumericUpDown.Value = mMaximumNumberOfUUTs;
			}
			limitTheNumberOfUUTsOrBatchesPerFileCheckbox.Checked = (mMaximumNumberOfUUTs > 0);
			startWhenCompleteCheckBox.Checked = mOfflineResultsProcessorConfiguration.GetValBoolean(cStartUtilityWhenCompleteProperty, 0);
			exitWhenCompleteCheckBox.Checked = mOfflineResultsProcessorConfiguration.GetValBoolean(cExitUtilityWhenComplete, 0);
			startMinimizedToTrayCheckBox.Checked = mOfflineResultsProcessorConfiguration.GetValBoolean(cStartMinimizedToTray, 0);
			UpdateDimming();
			// Assigning Text, Value and the tray box's Checked above raises TextChanged,
			// ValueChanged and CheckedChanged, which set mChanged, so the flag can only be cleared
			// after loading.
			mChanged = false;
		}

		private void SetFromControls()
		{
			mOfflineResultsProcessorConfiguration.SetValString(cDirectoryConfigurationProperty, 0, directoryTextBox.Text);
			mOfflineResultsProcessorConfiguration.SetValBoolean(cOnTheFlyConfigurationProperty, 0, onTheFlyCheckbox.Checked);
			// Uses the field rather than the spin box, so an unchecked limit saves 0 even while
			// the box still shows a number.
			mOfflineResultsProcessorConfiguration.SetValNumber(cMaximumUUTsPerFileConfigurationProperty, 0, mMaximumNumberOfUUTs);
			mOfflineResultsProcessorConfiguration.SetValBoolean(cStartUtilityWhenCompleteProperty, 0, startWhenCompleteCheckBox.Checked);
			mOfflineResultsProcessorConfiguration.SetValBoolean(cExitUtilityWhenComplete, 0, exitWhenCompleteCheckBox.Checked);
			mOfflineResultsProcessorConfiguration.SetValBoolean(cStartMinimizedToTray, 0, startMinimizedToTrayCheckBox.Checked);
			UpdateDimming();
		}

		private bool RunDialog()
		{
			bool userCanceledOperation;
			// The returned value must be handed back to NotifyEndOfModalDialog after the form
			// closes.
			int notifyResult = mEngine.NotifyStartOfModalDialogEx(null, out userCanceledOperation);
			// If the engine reports that the user cancelled, the form is never shown and nothing
			// is saved.
			if (userCanceledOperation)
			{
				return false;
			}
			ShowDialog();
			mEngine.NotifyEndOfModalDialog(notifyResult);
			// mChanged is false after a cancel, so only an accepted close writes the controls back
			// into the object.
			if (mChanged)
			{
				SetFromControls();
			}

			return mChanged;
		}

		private void UpdateDimming()
		{
			// Dependent controls are enabled only while their parent checkbox is checked. Their
			// values are kept and still saved when dimmed.
			numberOfUUTsNumericUpDown.Enabled = limitTheNumberOfUUTsOrBatchesPerFileCheckbox.Checked;
			exitWhenCompleteCheckBox.Enabled = startWhenCompleteCheckBox.Checked;
			startMinimizedToTrayCheckBox.Enabled = startWhenCompleteCheckBox.Checked;
		}

		private void browsePathButton_Click(object sender, System.EventArgs e)
		{
			string[] filenames;
			string[] absolutePaths;
			object found;
			Object unspecified = Type.Missing;

			string dialogTitle = mEngine.GetResourceString(cLocalizedStringSection, "SELECT_DIRECTORY", Type.Missing, out found);
			string selectButtonText = mEngine.GetResourceString(cLocalizedStringSection, "OK", Type.Missing, out found);
			string initialPath = directoryTextBox.Text;
			// Uses the engine's file dialog in folder selection mode, starting at the current
			// text; absolutePaths receives the chosen folder.
			bool pathSelected = mEngine.DisplayFileDialog(dialogTitle, selectButtonText, initialPath, out filenames, out absolutePaths,
				(Int32)(eFileDialogOptions.foValidateNone |
				eFileDialogOptions.foRestoreCWD |
				eFileDialogOptions.foSelect |
				eFileDialogOptions.foNoReadOnlyReturn |
				eFileDialogOptions.foNoDereferenceLinks | eFileDialogOptions.foSelectFolders), "", 0, "", unspecified, ref unspecified, ref unspecified);
			// Acts only when exactly one path comes back; otherwise the text box is left as it is.
			if (pathSelected && absolutePaths.GetLength(0) == 1)
			{
				try
				{
					// Expands the chosen path to its long form. A failure is shown in a message
					// box and leaves the text unchanged.
					string newPath = Win32Wrap.GetLongPathNameW_Long(absolutePaths[0]);
					// A path that differs only in letter case is not written back, so the
					// displayed casing stays.
					if (!newPath.Equals(directoryTextBox.Text, StringComparison.OrdinalIgnoreCase))
					{
						mChanged = true;
						directoryTextBox.Text = newPath;
					}
				}
				catch (Exception exception)
				{
					Utils.ShowErrorMessageBox(exception.Message, null);
				}
			}
		}

		private void onTheFlyCheckbox_Click(object sender, System.EventArgs e)
		{
			mChanged = true;
		}

		private void okButton_Click(object sender, System.EventArgs e)
		{
			// Setting DialogResult closes the modal form, leaving mChanged as the edits set it.
			DialogResult = DialogResult.OK;
		}

		private void cancelButton_Click(object sender, System.EventArgs e)
		{
			// Clearing the flag makes RunDialog discard every edit and return false.
			mChanged = false;
			DialogResult = DialogResult.Cancel;
		}

		private void numberOfUUTSorBatches_ValueChanged(object sender, System.EventArgs e)
		{
			// Keeps the field in step with the box. The box is disabled while the limit is
			// unchecked, so the field stays 0 then.
			mMaximumNumberOfUUTs = (int)numberOfUUTsNumericUpDown.Value;
			mChanged = true;
		}

		private void limitTheNumberOfUUTsOrBatchesPerFileCheckbox_Click(object sender, System.EventArgs e)
		{
			mChanged = true;
			// Example: with the box at 25, unchecking sets the field to 0 (no limit), and checking
			// again restores 25 from the box.
			if (limitTheNumberOfUUTsOrBatchesPerFileCheckbox.Checked)
			{
				mMaximumNumberOfUUTs = (int)numberOfUUTsNumericUpDown.Value;
			}
			else
			{
				mMaximumNumberOfUUTs = 0;
			}
			UpdateDimming();
		}

		private void directoryTextBox_TextChanged(object sender, System.EventArgs e)
		{
			mChanged = true;
		}

		private void helpButton_Click(object sender, System.EventArgs e)
		{
			mEngine.DisplayHelpTopic(cHelpTopic, "", "", "", "", "");
		}

		private void exitWhenProcessingCompletesCheckbox_Click(object sender, System.EventArgs e)
		{
			mChanged = true;
		}

		private void startOfflineResultsProcessingUtilityAutomaticallyCheckbox_Click(object sender, System.EventArgs e)
		{
			// Dims or re-enables the exit and tray options to follow this box's new state.
			UpdateDimming();
			mChanged = true;
		}

		private void openOfflineProcessingUtilityButton_Click(object sender, System.EventArgs e)
		{
			bool foundFile;
			string path;
			bool userCancelled;

			// Searches only the system and user search paths without prompting; path receives the
			// full location when the file is found.
			foundFile = mEngine.FindFile(cRelativePathToOfflineProcessingUtility,
				out path, out userCancelled, FindFilePromptOptions.omHide,
				FindFileSearchListOptions.omSystemAndUserPathsOnly,
				false, Type.Missing);

			if (foundFile)
			{
				this.UseWaitCursor = true;
				// The utility is started with a flag to show its window, plus an argument built by
				// TSHelper from the engine's environment path.
				string arguments = "/show-window";
				string environmentPath = mEngine.GetEnvironmentPath();
				arguments += TSHelper.MakeEnvironmentArg(environmentPath);

				Process.Start(path, arguments);
				// There is no wait for the process; the timer clears the wait cursor after 4
				// seconds.
				SetDefaultCursorTimer.Start();
			}
			else
			{
				object unusedObject;
				string title = mEngine.GetResourceString(cLocalizedStringSection, "ERROR", Type.Missing, out unusedObject);
				string errorMessage = mEngine.GetResourceString(cLocalizedStringSection, "UNABLE_TO_FIND_FILE", Type.Missing, out unusedObject);
				// The message ends with the relative path that was searched for, not a full path.
				errorMessage += cRelativePathToOfflineProcessingUtility;

				Utils.ShowErrorMessageBox(errorMessage, null);
			}
		}

		private void ChangeCursorToDefault(object sender, EventArgs e)
		{
			// Stopping the timer first makes it fire once per launch.
			SetDefaultCursorTimer.Stop();
			this.UseWaitCursor = false;
		}

		private void OfflineResultsGeneratorConfigurationDialog_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			// Covers closes that bypass the cancel button, such as the title bar close box, which
			// leave a modal form's DialogResult as Cancel.
			if (DialogResult.Equals(DialogResult.Cancel))
			{
				mChanged = false;
			}
		}

		private void startMinimizedToTrayCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			mChanged = true;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			if (disposing)
			{
				// The timer is outside the components container, so it is disposed here on its
				// own.
				SetDefaultCursorTimer.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
      this.directoryTextBox = new System.Windows.Forms.TextBox();
      this.browsePathButton = new System.Windows.Forms.Button();
      this.outputDirectoryLabel = new System.Windows.Forms.Label();
      this.onTheFlyCheckbox = new System.Windows.Forms.CheckBox();
      this.limitTheNumberOfUUTsOrBatchesPerFileCheckbox = new System.Windows.Forms.CheckBox();
      this.numberOfUUTsNumericUpDown = new System.Windows.Forms.NumericUpDown();
      this.fileFormatLabel = new System.Windows.Forms.Label();
      this.fileFormatExampleLabel = new System.Windows.Forms.Label();
      this.cancelButton = new System.Windows.Forms.Button();
      this.okButton = new System.Windows.Forms.Button();
      this.helpButton = new System.Windows.Forms.Button();
      this.startWhenCompleteCheckBox = new System.Windows.Forms.CheckBox();
      this.exitWhenCompleteCheckBox = new System.Windows.Forms.CheckBox();
      this.openOfflineUtilityButton = new System.Windows.Forms.Button();
      this.startMinimizedToTrayCheckBox = new System.Windows.Forms.CheckBox();
      ((System.ComponentModel.ISupportInitialize)(this.numberOfUUTsNumericUpDown)).BeginInit();
      this.SuspendLayout();
      // 
      // directoryTextBox
      // 
      this.directoryTextBox.Location = new System.Drawing.Point(12, 35);
      this.directoryTextBox.Name = "directoryTextBox";
      this.directoryTextBox.Size = new System.Drawing.Size(652, 20);
      this.directoryTextBox.TabIndex = 2;
      this.directoryTextBox.TextChanged += new System.EventHandler(this.directoryTextBox_TextChanged);
      // 
      // browsePathButton
      // 
      this.browsePathButton.Location = new System.Drawing.Point(670, 33);
      this.browsePathButton.Name = "browsePathButton";
      this.browsePathButton.Size = new System.Drawing.Size(24, 23);
      this.browsePathButton.TabIndex = 3;
      this.browsePathButton.Text = "...";
      this.browsePathButton.UseVisualStyleBackColor = true;
      this.browsePathButton.Click += new System.EventHandler(this.browsePathButton_Click);
      // 
      // outputDirectoryLabel
      // 
      this.outputDirectoryLabel.AutoSize = true;
      this.outputDirectoryLabel.Location = new System.Drawing.Point(11, 15);
      this.outputDirectoryLabel.Name = "outputDirectoryLabel";
      this.outputDirectoryLabel.Size = new System.Drawing.Size(278, 13);
      this.outputDirectoryLabel.TabIndex = 2;
      this.outputDirectoryLabel.Text = "DIRECTORY_IN_WHICH_TO_STORE_RESULT_FILES";
      // 
      // onTheFlyCheckbox
      // 
      this.onTheFlyCheckbox.AutoSize = true;
      this.onTheFlyCheckbox.Location = new System.Drawing.Point(15, 106);
      this.onTheFlyCheckbox.Name = "onTheFlyCheckbox";
      this.onTheFlyCheckbox.Size = new System.Drawing.Size(356, 17);
      this.onTheFlyCheckbox.TabIndex = 4;
      this.onTheFlyCheckbox.Text = "STORE_RESULTS_AS_THEY_ARE_GENERATED_(ON_THE_FLY)";
      this.onTheFlyCheckbox.UseVisualStyleBackColor = true;
      this.onTheFlyCheckbox.Click += new System.EventHandler(this.onTheFlyCheckbox_Click);
      // 
      // limitTheNumberOfUUTsOrBatchesPerFileCheckbox
      // 
      this.limitTheNumberOfUUTsOrBatchesPerFileCheckbox.AutoSize = true;
      this.limitTheNumberOfUUTsOrBatchesPerFileCheckbox.Location = new System.Drawing.Point(15, 129);
      this.limitTheNumberOfUUTsOrBatchesPerFileCheckbox.Name = "limitTheNumberOfUUTsOrBatchesPerFileCheckbox";
      this.limitTheNumberOfUUTsOrBatchesPerFileCheckbox.Size = new System.Drawing.Size(247, 17);
      this.limitTheNumberOfUUTsOrBatchesPerFileCheckbox.TabIndex = 5;
      this.limitTheNumberOfUUTsOrBatchesPerFileCheckbox.Text = "LIMIT_THE_NUMBER_OF_UUTS_PER_FILE";
      this.limitTheNumberOfUUTsOrBatchesPerFileCheckbox.UseVisualStyleBackColor = true;
      this.limitTheNumberOfUUTsOrBatchesPerFileCheckbox.Click += new System.EventHandler(this.limitTheNumberOfUUTsOrBatchesPerFileCheckbox_Click);
      // 
      // numberOfUUTsNumericUpDown
      // 
      this.numberOfUUTsNumericUpDown.Location = new System.Drawing.Point(268, 128);
      this.numberOfUUTsNumericUpDown.Maximum = new decimal(new int[] {
            10000000,
            0,
            0,
            0});
      this.numberOfUUTsNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.numberOfUUTsNumericUpDown.Name = "numberOfUUTsNumericUpDown";
      this.numberOfUUTsNumericUpDown.Size = new System.Drawing.Size(84, 20);
      this.numberOfUUTsNumericUpDown.TabIndex = 6;
      this.numberOfUUTsNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
      this.numberOfUUTsNumericUpDown.ValueChanged += new System.EventHandler(this.numberOfUUTSorBatches_ValueChanged);
      // 
      // fileFormatLabel
      // 
      this.fileFormatLabel.AutoSize = true;
      this.fileFormatLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.fileFormatLabel.Location = new System.Drawing.Point(12, 60);
      this.fileFormatLabel.Name = "fileFormatLabel";
      this.fileFormatLabel.Size = new System.Drawing.Size(120, 13);
      this.fileFormatLabel.TabIndex = 2;
      this.fileFormatLabel.Text = "FILE_NAME_FORMAT:";
      // 
      // fileFormatExampleLabel
      // 
      this.fileFormatExampleLabel.AutoSize = true;
      this.fileFormatExampleLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      this.fileFormatExampleLabel.Location = new System.Drawing.Point(12, 80);
      this.fileFormatExampleLabel.Name = "fileFormatExampleLabel";
      this.fileFormatExampleLabel.Size = new System.Drawing.Size(136, 13);
      this.fileFormatExampleLabel.TabIndex = 2;
      this.fileFormatExampleLabel.Text = "FILE_FORMAT_EXAMPLE";
      // 
      // cancelButton
      // 
      this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.cancelButton.Location = new System.Drawing.Point(614, 230);
      this.cancelButton.Name = "cancelButton";
      this.cancelButton.Size = new System.Drawing.Size(80, 23);
      this.cancelButton.TabIndex = 1;
      this.cancelButton.Text = "cancel";
      this.cancelButton.UseVisualStyleBackColor = true;
      this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
      // 
      // okButton
      // 
      this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.okButton.Location = new System.Drawing.Point(528, 230);
      this.okButton.Name = "okButton";
      this.okButton.Size = new System.Drawing.Size(80, 23);
      this.okButton.TabIndex = 0;
      this.okButton.Text = "ok";
      this.okButton.UseVisualStyleBackColor = true;
      this.okButton.Click += new System.EventHandler(this.okButton_Click);
      // 
      // helpButton
      // 
      this.helpButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.helpButton.Location = new System.Drawing.Point(15, 230);
      this.helpButton.Name = "helpButton";
      this.helpButton.Size = new System.Drawing.Size(80, 23);
      this.helpButton.TabIndex = 9;
      this.helpButton.Text = "help";
      this.helpButton.UseVisualStyleBackColor = true;
      this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
      // 
      // startWhenCompleteCheckBox
      // 
      this.startWhenCompleteCheckBox.AutoSize = true;
      this.startWhenCompleteCheckBox.Location = new System.Drawing.Point(15, 154);
      this.startWhenCompleteCheckBox.Name = "startWhenCompleteCheckBox";
      this.startWhenCompleteCheckBox.Size = new System.Drawing.Size(386, 17);
      this.startWhenCompleteCheckBox.TabIndex = 7;
      this.startWhenCompleteCheckBox.Text = "AUTOMATICALLY_START_OFFLINE_RESULTS_PROCESSING_UTILITY";
      this.startWhenCompleteCheckBox.UseVisualStyleBackColor = true;
      this.startWhenCompleteCheckBox.Click += new System.EventHandler(this.startOfflineResultsProcessingUtilityAutomaticallyCheckbox_Click);
      // 
      // exitWhenCompleteCheckBox
      // 
      this.exitWhenCompleteCheckBox.AutoSize = true;
      this.exitWhenCompleteCheckBox.Location = new System.Drawing.Point(39, 177);
      this.exitWhenCompleteCheckBox.Name = "exitWhenCompleteCheckBox";
      this.exitWhenCompleteCheckBox.Size = new System.Drawing.Size(237, 17);
      this.exitWhenCompleteCheckBox.TabIndex = 8;
      this.exitWhenCompleteCheckBox.Text = "EXIT_WHEN_PROCESSING_COMPLETES";
      this.exitWhenCompleteCheckBox.UseVisualStyleBackColor = true;
      this.exitWhenCompleteCheckBox.Click += new System.EventHandler(this.exitWhenProcessingCompletesCheckbox_Click);
      // 
      // openOfflineUtilityButton
      // 
      this.openOfflineUtilityButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.openOfflineUtilityButton.AutoSize = true;
      this.openOfflineUtilityButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
      this.openOfflineUtilityButton.Location = new System.Drawing.Point(101, 230);
      this.openOfflineUtilityButton.Name = "openOfflineUtilityButton";
      this.openOfflineUtilityButton.Size = new System.Drawing.Size(220, 23);
      this.openOfflineUtilityButton.TabIndex = 10;
      this.openOfflineUtilityButton.Text = "OPEN_OFFLINE_PROCESSING_UTILITY";
      this.openOfflineUtilityButton.UseVisualStyleBackColor = true;
      this.openOfflineUtilityButton.Click += new System.EventHandler(this.openOfflineProcessingUtilityButton_Click);
      // 
      // startMinimizedToTrayCheckBox
      // 
      this.startMinimizedToTrayCheckBox.AutoSize = true;
      this.startMinimizedToTrayCheckBox.Location = new System.Drawing.Point(39, 200);
      this.startMinimizedToTrayCheckBox.Name = "startMinimizedToTrayCheckBox";
      this.startMinimizedToTrayCheckBox.Size = new System.Drawing.Size(181, 17);
      this.startMinimizedToTrayCheckBox.TabIndex = 11;
      this.startMinimizedToTrayCheckBox.Text = "START_MINIMIZED_TO_TRAY";
      this.startMinimizedToTrayCheckBox.UseVisualStyleBackColor = true;
      this.startMinimizedToTrayCheckBox.CheckedChanged += new System.EventHandler(this.startMinimizedToTrayCheckBox_CheckedChanged);
      // 
      // OfflineResultsGeneratorConfigurationDialog
      // 
      this.AcceptButton = this.okButton;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.cancelButton;
      this.ClientSize = new System.Drawing.Size(712, 268);
      this.Controls.Add(this.startMinimizedToTrayCheckBox);
      this.Controls.Add(this.openOfflineUtilityButton);
      this.Controls.Add(this.helpButton);
      this.Controls.Add(this.numberOfUUTsNumericUpDown);
      this.Controls.Add(this.exitWhenCompleteCheckBox);
      this.Controls.Add(this.startWhenCompleteCheckBox);
      this.Controls.Add(this.limitTheNumberOfUUTsOrBatchesPerFileCheckbox);
      this.Controls.Add(this.onTheFlyCheckbox);
      this.Controls.Add(this.fileFormatExampleLabel);
      this.Controls.Add(this.fileFormatLabel);
      this.Controls.Add(this.outputDirectoryLabel);
      this.Controls.Add(this.cancelButton);
      this.Controls.Add(this.okButton);
      this.Controls.Add(this.browsePathButton);
      this.Controls.Add(this.directoryTextBox);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "OfflineResultsGeneratorConfigurationDialog";
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
      this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
      this.Text = "OFFLINE_RESULTS_GENERATOR_CONFIGURATION_DIALOG_TITLE";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.OfflineResultsGeneratorConfigurationDialog_FormClosing);
      ((System.ComponentModel.ISupportInitialize)(this.numberOfUUTsNumericUpDown)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

		}
	}
}
