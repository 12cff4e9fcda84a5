/*
 * Shows the product image either as a borderless splash screen or as an about box, chosen by the
 * constructor flag. As a splash screen, the constructor shows and paints the form at once. As an
 * about box, the form centers on its parent and closes on Escape or on a click on the image. The
 * picture box's Paint handler draws version, registration and license text over the image at fixed
 * pixel positions.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Utility;
using ResultProcessingTool.Properties;
using ResultProcessingToolData;

namespace ResultProcessingTool
{
	/// <summary>
	/// Splash Screen && About Box Dialog
	/// </summary>
	public class SplashScreen : System.Windows.Forms.Form
	{
		/// <summary>
		/// Pixel positions for the Paint handler's text. The registration block at top 315 sits
		/// above the version lines at top 390.
		/// </summary>
		private const int ABOUT_TEXT_START_TOP = 390;
		private const int ABOUT_TEXT_START_LEFT = 15;
		private const int ABOUT_REG_INFO_START_TOP = 315;
		private const int ABOUT_REG_INFO_START_LEFT = 15;
		private Engine mEngine = null;
		private bool mDisplayAsAboutBox = false;
		private System.Windows.Forms.Button mCancelBtn;
		private System.Windows.Forms.PictureBox splashScreenPictCtrl;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public SplashScreen(Engine engine, bool displayAsAboutBox)
		{
			mEngine = engine;
			mDisplayAsAboutBox = displayAsAboutBox;
			InitializeComponent();
			splashScreenPictCtrl.Image = TSHelper.GetTestStandSplashImage();

			//
			// The "Cancel" button is a work around to get a nice fade effect while the
			// splash screen is not the active window.  It is also used as the cancel
			// button for the about box.  The button should never be seen.
			//
			mCancelBtn.Location = new Point(-1000, -1000);

			if (mDisplayAsAboutBox)
			{
				// Making the hidden button the CancelButton lets Escape close the about box; the
				// splash screen gets no such handler.
				CancelButton = mCancelBtn;
				StartPosition = FormStartPosition.CenterParent;
			}
			else
			{
				// Update paints the form at once, so the splash appears before the constructor
				// returns, even if the caller does more work before a message loop runs.
				this.Show();
				this.Update();
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.mCancelBtn = new System.Windows.Forms.Button();
			this.splashScreenPictCtrl = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.splashScreenPictCtrl)).BeginInit();
			this.SuspendLayout();
			// 
			// mCancelBtn
			// 
			this.mCancelBtn.Location = new System.Drawing.Point(424, 200);
			this.mCancelBtn.Name = "mCancelBtn";
			this.mCancelBtn.Size = new System.Drawing.Size(128, 23);
			this.mCancelBtn.TabIndex = 1;
			this.mCancelBtn.Text = "Dummy Cancel Btn";
			// 
			// splashScreenPictCtrl
			// 
			this.splashScreenPictCtrl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.splashScreenPictCtrl.Location = new System.Drawing.Point(0, 0);
			this.splashScreenPictCtrl.Name = "splashScreenPictCtrl";
			this.splashScreenPictCtrl.Size = new System.Drawing.Size(767, 439);
			this.splashScreenPictCtrl.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.splashScreenPictCtrl.TabIndex = 0;
			this.splashScreenPictCtrl.TabStop = false;
			this.splashScreenPictCtrl.Click += new System.EventHandler(this.splashScreenPictCtrl_Click);
			this.splashScreenPictCtrl.Paint += new System.Windows.Forms.PaintEventHandler(this.splashScreenPictCtrl_Paint);
			// 
			// SplashScreen
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.ClientSize = new System.Drawing.Size(767, 439);
			this.Controls.Add(this.mCancelBtn);
			this.Controls.Add(this.splashScreenPictCtrl);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Icon = Resources.OfflineProcessingUtilityIcon;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SplashScreen";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "TestStand";
			((System.ComponentModel.ISupportInitialize)(this.splashScreenPictCtrl)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		
		private void splashScreenPictCtrl_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			if (mDisplayAsAboutBox)
			{
				// Translate builds each string from a localized message and the value passed to
				// it.
				String editorVersionString = OfflineProcessingUtilities.Translate(mEngine, "ABOUT_EDITOR_VERSION_MSG", Application.ProductVersion);
				String engineVersionString = OfflineProcessingUtilities.Translate(mEngine, "ABOUT_ENGINE_VERSION_MSG", mEngine.VersionString);
				String licenseString = OfflineProcessingUtilities.Translate(mEngine, "ABOUT_ENGINE_LICENSE_DESCR", mEngine.GetLicenseDescription(0));
				e.Graphics.DrawString(engineVersionString, this.Font, SystemBrushes.ControlText, ABOUT_TEXT_START_LEFT, ABOUT_TEXT_START_TOP);
				e.Graphics.DrawString(editorVersionString, this.Font, SystemBrushes.ControlText, ABOUT_TEXT_START_LEFT, ABOUT_TEXT_START_TOP + this.Font.Height);
				string targetInfo1;
				string targetInfo2;
				string targetInfo3;

				// The three outputs are drawn only when the engine returns true.
				bool bGotRegInfo = mEngine.GetProductRegistrationInfo(out targetInfo1, out targetInfo2, out targetInfo3);
				if (bGotRegInfo)
				{
					e.Graphics.DrawString(targetInfo1, this.Font, SystemBrushes.ControlText, ABOUT_REG_INFO_START_LEFT, ABOUT_REG_INFO_START_TOP);
					e.Graphics.DrawString(targetInfo2, this.Font, SystemBrushes.ControlText, ABOUT_REG_INFO_START_LEFT, ABOUT_REG_INFO_START_TOP + this.Font.Height);
					e.Graphics.DrawString(targetInfo3, this.Font, SystemBrushes.ControlText, ABOUT_REG_INFO_START_LEFT, ABOUT_REG_INFO_START_TOP + (2 * this.Font.Height));
					// Example: if Font.Height is 13, the registration lines land at 315, 328 and
					// 341 and the license at 367, leaving one blank line, while the version lines
					// sit at 390 and 403.
					e.Graphics.DrawString(licenseString, this.Font, SystemBrushes.ControlText, ABOUT_REG_INFO_START_LEFT, ABOUT_REG_INFO_START_TOP + (4 * this.Font.Height));
				}
				else
				{
					// Without registration info, the license goes on the third line of the version
					// block, at 390 plus two font heights.
					e.Graphics.DrawString(licenseString, this.Font, SystemBrushes.ControlText, ABOUT_REG_INFO_START_LEFT, ABOUT_TEXT_START_TOP + (2 * this.Font.Height));
				}
			}
			else
			{
				// The splash shows only the product version, in the same spot as the about box's
				// engine version line.
				String editorVersionString = System.Windows.Forms.Application.ProductVersion;
				e.Graphics.DrawString(editorVersionString, this.Font, SystemBrushes.ControlText, ABOUT_REG_INFO_START_LEFT, ABOUT_TEXT_START_TOP);
			}

		}

		private void splashScreenPictCtrl_Click(object sender, System.EventArgs e)
		{
			// A click on the splash image does nothing.
			if (mDisplayAsAboutBox)
			{
				Close();
			}
		}

	}
}
