/*
 * Waits on the user while executions are still running: the buttons ask the engine to terminate or
 * abort all of them and show a translated status, while a timer polls the application manager's
 * incomplete count and closes the dialog with OK once it reaches zero, or Cancel if the user gives
 * up.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.UI.Ax;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Utility;
using ResultProcessingToolData;
using ResultProcessingTool.Properties;

namespace ResultProcessingTool
{
	public partial class PromptForIncompleteExecutionsDialog : Form
	{
		private AxApplicationMgr ApplicationManager { get; set; }
		private Engine Engine { get; set; }
		private Localizer Localizer { get; set; }

		public PromptForIncompleteExecutionsDialog(AxApplicationMgr applicationManager)
		{
			InitializeComponent();
			Icon = Resources.OfflineProcessingUtilityIcon;
			ApplicationManager = applicationManager;
			Engine = applicationManager.GetEngine();
			try
			{
				Localizer = new Localizer(Engine);
				Localizer.LocalizeForm(this, "RESULTS_SERIALIZER", true);
			}
			catch (Exception)
			{
				// If there is an error during localization then just don't localize.
			}
			// Polling starts only after the engine and the localized text are ready.
			mEndDialogTimer.Enabled = true;
		}

		private void mTermAllBtn_Click(object sender, EventArgs e)
		{
			Engine.TerminateAll();
			mStatusLabel.Text = OfflineProcessingUtilities.Translate(Engine, "STATUS_TERMINATING");
			// Abort stays enabled so a slow terminate can still be escalated.
			mTermAllBtn.Enabled = false;
		}

		private void mAbortAllBtn_Click(object sender, EventArgs e)
		{
			Engine.AbortAll();
			mStatusLabel.Text = OfflineProcessingUtilities.Translate(Engine, "STATUS_ABORTING");
			mTermAllBtn.Enabled = false;
			mAbortAllBtn.Enabled = false;
		}

		private void mEndDialogTimer_Tick(object sender, EventArgs e)
		{
			if (ApplicationManager.Executions.NumIncomplete == 0)
			{
				// Setting DialogResult closes a modal form, so the first tick that sees zero ends
				// the dialog.
				DialogResult = DialogResult.OK;
			}
		}

		private void mCancelBtn_Click(object sender, EventArgs e)
		{
			DialogResult = DialogResult.Cancel;
		}
	}
}
