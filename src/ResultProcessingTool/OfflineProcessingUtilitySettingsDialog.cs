/*
 * Dialog for editing offline result processing settings: file deletion policy, number of files
 * processed at once, number of reports shown, minimum logging level, default callbacks sequence
 * file and launch on Windows startup. Callers construct it with an Engine, set the public
 * properties, show it, and read the same properties back after an OK result; each property reads
 * or writes its control directly. OK closes the dialog only after CheckDialogValues accepts the
 * values. The startup button runs a helper executable and then rereads the registry to refresh its
 * own text.
 */
using Microsoft.Win32;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Utility;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using ResultProcessingToolData;

namespace ResultProcessingTool
{
	public partial class OfflineProcessingUtilitySettingsDialog : Form
	{
		#region Properties

		private Engine Engine { get; set; }
		private OfflineProcessingUtilities Utils { get; set; }
		private Localizer Localizer { get; set; }

		/// <summary>
		/// Setting the path validates it at once, so a preset path that cannot be loaded shows the
		/// error icon before the user touches the box.
		/// </summary>
		public String DefaultCallbacksFilePath
		{
			set
			{
				defaultCallbacksFilePathTextBox.Text = value;
				ValidateCallbacksFileLoadableAndDisplayProvider(value);
			}
			get
			{
				return defaultCallbacksFilePathTextBox.Text;
			}
		}

		/// <summary>
		/// Compared with the current radio selection in CheckDialogValues, so callers should set it
		/// to the saved option to get a prompt only on a real change.
		/// </summary>
		public DeleteFilesOption OriginalDeleteFilesOption { get; set; }

		/// <summary>
		/// The setter ignores values outside the four cases, leaving the current radio (DoNotDelete
		/// by default) checked; the getter returns Invalid only if no radio is checked.
		/// </summary>
		public DeleteFilesOption DeleteFilesOption
		{
			set
			{
				switch ( value )
				{
					case DeleteFilesOption.DoNotDelete : doNotDeleteRadio.Checked = true;
						break;
					case DeleteFilesOption.Immediately : deleteImmediatelyRadio.Checked = true;
						break;
					case DeleteFilesOption.AfterDays : deleteAfterDaysRadio.Checked = true;
						break;
					case DeleteFilesOption.AfterNumberOfFiles : deleteNumberOfFilesRadio.Checked = true;
						break;
					default : break;
				}
			}
			get
			{
				if ( doNotDeleteRadio.Checked )
					return DeleteFilesOption.DoNotDelete;
				if ( deleteImmediatelyRadio.Checked )
					return DeleteFilesOption.Immediately;
				if ( deleteAfterDaysRadio.Checked )
					return DeleteFilesOption.AfterDays;
				if ( deleteNumberOfFilesRadio.Checked )
					return DeleteFilesOption.AfterNumberOfFiles;
				return DeleteFilesOption.Invalid;
			}
		}

		/// <summary>
		/// NumericUpDown rejects values outside Minimum..Maximum (1 to 50,000 here) by throwing;
		/// the catch shows a translated error and the control keeps its previous value, e.g. 0 days
		/// is rejected.
		/// </summary>
		public int NumberOfDaysForDelete
		{
			set
			{
				try
				{
					deleteAfterDaysNumeric.Value = value;
				}
				catch
				{
					String message = Utils.Translate("ERR_INVALID_VALUE_DELETE_AFTER_DAYS", value);
					Utils.ShowErrorMessageBox(message);
				}
			}
			get
			{
				return (int)deleteAfterDaysNumeric.Value;
			}
		}

		/// <summary>
		/// Same pattern as NumberOfDaysForDelete, with an allowed range of 1 to 5,000,000.
		/// </summary>
		public int NumberOfFilesForDelete
		{
			set
			{
				try
				{
					deleteNumberOfFilesNumeric.Value = value;
				}
				catch
				{
					String message = Utils.Translate("ERR_INVALID_VALUE_NUM_FILES_FOR_DELETE", value);
					Utils.ShowErrorMessageBox(message);
				}
			}
			get
			{
				return (int)deleteNumberOfFilesNumeric.Value;
			}
		}

		/// <summary>
		/// The upper bound is the one the constructor sets, not the designer's 50,000, so this
		/// property must be set after construction for out-of-range values to be caught against the
		/// real limit.
		/// </summary>
		public int MaximumConcurrency
		{
			set
			{
				try
				{
					maximumConcurrencyNumeric.Value = value;
				}
				catch
				{
					String message = Utils.Translate("ERR_INVALID_VALUE_MAX_CONCURRENCY", value);
					Utils.ShowErrorMessageBox(message);
				}
			}
			get
			{
				return (int)maximumConcurrencyNumeric.Value;
			}
		}

		/// <summary>
		/// Same pattern with an allowed range of 5 to 5,000.
		/// </summary>
		public int NumberOfReportsToShow
		{
			set
			{
				try
				{
					reportsShownNumeric.Value = value;
				}
				catch
				{
					String message = Utils.Translate("ERR_INVALID_MAX_REPORTS_SHOWN", value);
					Utils.ShowErrorMessageBox(message);
				}
			}
			get
			{
				return (int)reportsShownNumeric.Value;
			}
		}

		/// <summary>
		/// Items are added in Enum.GetNames order, so the index cast matches the enum only while
		/// its values run 0, 1, 2 and so on without gaps.
		/// </summary>
		public LoggingLevel MinimumLoggingLevel
		{
			set
			{
				cboLoggingLevels.SelectedIndex = (int)value;
			}
			get
			{
				return (LoggingLevel)cboLoggingLevels.SelectedIndex;
			}
		}
		#endregion

		#region Constructor
		public OfflineProcessingUtilitySettingsDialog( Engine engine )
		{
			InitializeComponent();
			Icon = Properties.Resources.OfflineProcessingUtilityIcon;

			Engine = engine;
			Utils = new OfflineProcessingUtilities( Engine );

			// Caps concurrency at four per processor, never above 16: 2 processors give 8, 8
			// processors give 32, which becomes 16.
			maximumConcurrencyNumeric.Maximum = Math.Min( 16, Environment.ProcessorCount * 4 );

			cboLoggingLevels.Items.Clear();
			foreach ( var level in Enum.GetNames(typeof(LoggingLevel)))
			{
				// A level named Warning, for example, is looked up as LOGGING_LEVEL_WARNING.
				String loggingLevelKey = "LOGGING_LEVEL_" + level.ToUpperInvariant();
				String localizedLoggingLevel = Utils.Translate( loggingLevelKey );
				cboLoggingLevels.Items.Add( localizedLoggingLevel );
			}

			// The button needs system drawing for the shield icon to appear, and reading Handle
			// makes sure the window handle exists before the message is sent.
			launchOnStartupButton.FlatStyle = FlatStyle.System;
			var hWnd = new HandleRef(launchOnStartupButton, launchOnStartupButton.Handle);
			Win32Wrap.SendSetShieldMessage(hWnd, true);

			// Failures here are swallowed, so the dialog still opens, possibly with its
			// placeholder texts.
			try
			{
				Localizer = new Localizer( Engine );
				Localizer.LocalizeForm( this, "RESULTS_SERIALIZER", true );
				UpdateLaunchOnStartupButtonText();
			}
			catch ( Exception )
			{
			}
		}
		#endregion

		#region Private methods

		private bool ValidateCallbacksFileLoadableAndDisplayProvider( String callbacksFilePath )
		{
			// An empty path means no default callbacks file and counts as valid.
			if ( callbacksFilePath.Length == 0 )
			{
				defaultCallbacksFilePathErrorProvider.Clear();
				return true;
			}
			String errorMessage;

			bool isCallbacksFileValidationSucceeded = CallbacksFile.ValidateCallbacksFilePath( Engine, callbacksFilePath, out errorMessage );
			if ( isCallbacksFileValidationSucceeded )
				defaultCallbacksFilePathErrorProvider.Clear();
			else
			{
				String localizedErrorMessage = Utils.Translate( "ERR_COULD_NOT_LOAD_PROFILE_CALLBACKS_SEQUENCE", callbacksFilePath, errorMessage );
				defaultCallbacksFilePathErrorProvider.SetError( defaultCallbacksFilePathTextBox, localizedErrorMessage );
			}

			return isCallbacksFileValidationSucceeded;
		}

		private void SelectCallbacksWithFileDialog()
		{
			var newCallbacksPath = Utils.DisplayBrowseFileDialog( DefaultCallbacksFilePath, "seq", "SEQ_FILE_FILTER" );
			// A null result leaves the current path and its error state untouched.
			if ( newCallbacksPath != null )
			{
				defaultCallbacksFilePathTextBox.Text = newCallbacksPath;
				ValidateCallbacksFileLoadableAndDisplayProvider( newCallbacksPath );
			}
		}

		private bool CheckDialogValues()
		{
			// Prompts only when the option changed to one that deletes files: DoNotDelete to
			// Immediately asks, Immediately to DoNotDelete does not.
			if ( OriginalDeleteFilesOption != this.DeleteFilesOption &&
				 this.DeleteFilesOption != DeleteFilesOption.DoNotDelete )
			{
				var result = Utils.ShowWarningMessageBox( Utils.Translate( "WARN_DELETE_FILES_OPTION_CHANGED" ), MessageBoxButtons.YesNo, MessageBoxDefaultButton.Button1 );
				return ( result == DialogResult.Yes );
			}
			return true; 
		}
		#endregion

		#region Event handlers
		private void okButton_Click(object sender, EventArgs e)
		{
			// If the user answers No, DialogResult stays unset and the dialog remains open.
			if ( CheckDialogValues() )
				DialogResult = DialogResult.OK;
		}

		private void cancelButton_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}

		private void browseButton_Click(object sender, EventArgs e)
		{
			SelectCallbacksWithFileDialog();
		}

		private void defaultCallbacksFilePathTextBox_Validating( object sender, CancelEventArgs e )
		{
			// e.Cancel is never set, so focus can leave an invalid path; only the error icon marks
			// it.
			ValidateCallbacksFileLoadableAndDisplayProvider( defaultCallbacksFilePathTextBox.Text );
		}

		private void deleteAfterDaysRadio_CheckedChanged( object sender, EventArgs e )
		{
			// Each numeric box is editable only while its radio is checked; both start disabled.
			deleteAfterDaysNumeric.Enabled = deleteAfterDaysRadio.Checked;
		}

		private void deleteNumberOfFilesRadio_CheckedChanged( object sender, EventArgs e )
		{
			deleteNumberOfFilesNumeric.Enabled = deleteNumberOfFilesRadio.Checked;
		}

		private void launchOnStartupButton_Click( object sender, EventArgs e )
		{
			var executablePath = Application.ExecutablePath;
			executablePath = LongPath.GetDirectoryName( executablePath );
			executablePath = LongPath.Combine( executablePath, "OfflineResultsProcessingUtilityUAC.exe" );

			ProcessStartInfo startInfo = new ProcessStartInfo();
			startInfo.WorkingDirectory = LongPath.GetDirectoryName( executablePath );
			startInfo.FileName = executablePath;
			// The runas verb requests elevation when the process lacks administrative rights on
			// Vista or later.
			if ( !WindowsVistaHelper.HasAdministrativeRight() && WindowsVistaHelper.IsWindowsVistaOrHigher() )
				startInfo.Verb = "runas";

			try
			{
				using ( var process = new System.Diagnostics.Process() )
				{
					process.StartInfo = startInfo;
					process.Start();
					// Waits at most five seconds; on timeout neither the text is refreshed nor an
					// error shown. A declined elevation prompt makes Start throw, and the empty
					// catch ignores it.
					var processEnded = process.WaitForExit( 5000 );
					if ( processEnded )
					{
						var processExitCode = process.ExitCode;
						if ( processExitCode == 0 )
							UpdateLaunchOnStartupButtonText();
						else
						{
							var message = Utils.Translate( "CANNOT_WRITE_TO_REGISTRY" );
							Utils.ShowErrorMessageBox( message );
						}
					}
				}
			}
			catch
			{
			}
		}

		private void UpdateLaunchOnStartupButtonText()
		{
			// The value's presence under the machine-wide Run key, not its content, decides which
			// texts are shown.
			var runKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey( @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", false );
			var isLaunchingOnWindowsStartup = runKey != null && runKey.GetValue( "Offline Processing Utility" ) != null;
			if ( runKey != null )
				runKey.Close();
			if ( isLaunchingOnWindowsStartup )
			{
				launchOnStartupLabel.Text = Utils.Translate( "APPLICATION_LAUNCHING_ON_STARTUP" );
				launchOnStartupButton.Text = Utils.Translate( "REMOVE_FROM_STARTUP" );
			}
			else
			{
				launchOnStartupLabel.Text = Utils.Translate( "APPLICATION_NOT_LAUNCHING_ON_STARTUP" );
				launchOnStartupButton.Text = Utils.Translate( "LAUNCH_ON_STARTUP" );
			}
		}

		private void DisplayHelpTopic()
		{
			Engine.DisplayHelpTopic( 9951, "", "", "", "", "" );
		}

		private void helpButton_Click( object sender, EventArgs e )
		{
			DisplayHelpTopic();
		}

		/// <summary>
		/// KeyPreview is enabled, so F1 reaches the form even while a child control has focus.
		/// </summary>
		private void OfflineProcessingUtilitySettingsDialog_KeyUp( object sender, KeyEventArgs e )
		{
			if ( e.KeyCode == Keys.F1 )
				DisplayHelpTopic();   
		}
		#endregion
	}
}
