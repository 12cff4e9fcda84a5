namespace ResultProcessingTool
{
	partial class OfflineProcessingUtilitySettingsDialog
	{
		private System.ComponentModel.IContainer components = null;

		protected override void Dispose( bool disposing )
		{
			if ( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.deleteProcessedFilesGroupBox = new System.Windows.Forms.GroupBox();
			this.deleteNumberOfFilesNumeric = new System.Windows.Forms.NumericUpDown();
			this.deleteAfterDaysNumeric = new System.Windows.Forms.NumericUpDown();
			this.deleteNumberOfFilesRadio = new System.Windows.Forms.RadioButton();
			this.deleteAfterDaysRadio = new System.Windows.Forms.RadioButton();
			this.deleteImmediatelyRadio = new System.Windows.Forms.RadioButton();
			this.doNotDeleteRadio = new System.Windows.Forms.RadioButton();
			this.defaultCallbacksFilePathLabel = new System.Windows.Forms.Label();
			this.defaultCallbacksFilePathTextBox = new System.Windows.Forms.TextBox();
			this.browseButton = new System.Windows.Forms.Button();
			this.helpButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.defaultCallbacksFilePathErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.launchOnStartupButton = new System.Windows.Forms.Button();
			this.launchOnStartupLabel = new System.Windows.Forms.Label();
			this.maximumConcurrencyNumeric = new System.Windows.Forms.NumericUpDown();
			this.maximumConcurrencyLabel = new System.Windows.Forms.Label();
			this.lblNumberOfReportsShown = new System.Windows.Forms.Label();
			this.reportsShownNumeric = new System.Windows.Forms.NumericUpDown();
			this.lblMinimumLoggingLevel = new System.Windows.Forms.Label();
			this.cboLoggingLevels = new System.Windows.Forms.ComboBox();
			this.deleteProcessedFilesGroupBox.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.deleteNumberOfFilesNumeric)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.deleteAfterDaysNumeric)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.defaultCallbacksFilePathErrorProvider)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.maximumConcurrencyNumeric)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.reportsShownNumeric)).BeginInit();
			this.SuspendLayout();
			// 
			// deleteProcessedFilesGroupBox
			// 
			this.deleteProcessedFilesGroupBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.deleteProcessedFilesGroupBox.Controls.Add(this.deleteNumberOfFilesNumeric);
			this.deleteProcessedFilesGroupBox.Controls.Add(this.deleteAfterDaysNumeric);
			this.deleteProcessedFilesGroupBox.Controls.Add(this.deleteNumberOfFilesRadio);
			this.deleteProcessedFilesGroupBox.Controls.Add(this.deleteAfterDaysRadio);
			this.deleteProcessedFilesGroupBox.Controls.Add(this.deleteImmediatelyRadio);
			this.deleteProcessedFilesGroupBox.Controls.Add(this.doNotDeleteRadio);
			this.deleteProcessedFilesGroupBox.Location = new System.Drawing.Point(12, 12);
			this.deleteProcessedFilesGroupBox.Name = "deleteProcessedFilesGroupBox";
			this.deleteProcessedFilesGroupBox.Size = new System.Drawing.Size(525, 115);
			this.deleteProcessedFilesGroupBox.TabIndex = 0;
			this.deleteProcessedFilesGroupBox.TabStop = false;
			this.deleteProcessedFilesGroupBox.Text = "DELETE_PROCESSED_FILES";
			// 
			// deleteNumberOfFilesNumeric
			// 
			this.deleteNumberOfFilesNumeric.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.deleteNumberOfFilesNumeric.Enabled = false;
			this.deleteNumberOfFilesNumeric.Location = new System.Drawing.Point(392, 88);
			this.deleteNumberOfFilesNumeric.Maximum = new decimal(new int[] { 5000000, 0, 0, 0 });
			this.deleteNumberOfFilesNumeric.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			this.deleteNumberOfFilesNumeric.Name = "deleteNumberOfFilesNumeric";
			this.deleteNumberOfFilesNumeric.Size = new System.Drawing.Size(127, 20);
			this.deleteNumberOfFilesNumeric.TabIndex = 5;
			this.deleteNumberOfFilesNumeric.ThousandsSeparator = true;
			this.deleteNumberOfFilesNumeric.Value = new decimal(new int[] { 1, 0, 0, 0 });
			// 
			// deleteAfterDaysNumeric
			// 
			this.deleteAfterDaysNumeric.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.deleteAfterDaysNumeric.Enabled = false;
			this.deleteAfterDaysNumeric.Location = new System.Drawing.Point(392, 65);
			this.deleteAfterDaysNumeric.Maximum = new decimal(new int[] { 50000, 0, 0, 0 });
			this.deleteAfterDaysNumeric.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			this.deleteAfterDaysNumeric.Name = "deleteAfterDaysNumeric";
			this.deleteAfterDaysNumeric.Size = new System.Drawing.Size(127, 20);
			this.deleteAfterDaysNumeric.TabIndex = 3;
			this.deleteAfterDaysNumeric.ThousandsSeparator = true;
			this.deleteAfterDaysNumeric.Value = new decimal(new int[] { 1, 0, 0, 0 });
			// 
			// deleteNumberOfFilesRadio
			// 
			this.deleteNumberOfFilesRadio.AutoSize = true;
			this.deleteNumberOfFilesRadio.Location = new System.Drawing.Point(6, 88);
			this.deleteNumberOfFilesRadio.Name = "deleteNumberOfFilesRadio";
			this.deleteNumberOfFilesRadio.Size = new System.Drawing.Size(175, 17);
			this.deleteNumberOfFilesRadio.TabIndex = 4;
			this.deleteNumberOfFilesRadio.TabStop = true;
			this.deleteNumberOfFilesRadio.Text = "DELETE_NUMBER_OF_FILES";
			this.deleteNumberOfFilesRadio.UseVisualStyleBackColor = true;
			this.deleteNumberOfFilesRadio.CheckedChanged += new System.EventHandler(this.deleteNumberOfFilesRadio_CheckedChanged);
			// 
			// deleteAfterDaysRadio
			// 
			this.deleteAfterDaysRadio.AutoSize = true;
			this.deleteAfterDaysRadio.Location = new System.Drawing.Point(6, 65);
			this.deleteAfterDaysRadio.Name = "deleteAfterDaysRadio";
			this.deleteAfterDaysRadio.Size = new System.Drawing.Size(143, 17);
			this.deleteAfterDaysRadio.TabIndex = 2;
			this.deleteAfterDaysRadio.TabStop = true;
			this.deleteAfterDaysRadio.Text = "DELETE_AFTER_DAYS";
			this.deleteAfterDaysRadio.UseVisualStyleBackColor = true;
			this.deleteAfterDaysRadio.CheckedChanged += new System.EventHandler(this.deleteAfterDaysRadio_CheckedChanged);
			// 
			// deleteImmediatelyRadio
			// 
			this.deleteImmediatelyRadio.AutoSize = true;
			this.deleteImmediatelyRadio.Location = new System.Drawing.Point(6, 42);
			this.deleteImmediatelyRadio.Name = "deleteImmediatelyRadio";
			this.deleteImmediatelyRadio.Size = new System.Drawing.Size(146, 17);
			this.deleteImmediatelyRadio.TabIndex = 1;
			this.deleteImmediatelyRadio.TabStop = true;
			this.deleteImmediatelyRadio.Text = "DELETE_IMMEDIATELY";
			this.deleteImmediatelyRadio.UseVisualStyleBackColor = true;
			// 
			// doNotDeleteRadio
			// 
			this.doNotDeleteRadio.AutoSize = true;
			this.doNotDeleteRadio.Checked = true;
			this.doNotDeleteRadio.Location = new System.Drawing.Point(6, 19);
			this.doNotDeleteRadio.Name = "doNotDeleteRadio";
			this.doNotDeleteRadio.Size = new System.Drawing.Size(118, 17);
			this.doNotDeleteRadio.TabIndex = 0;
			this.doNotDeleteRadio.TabStop = true;
			this.doNotDeleteRadio.Text = "DO_NOT_DELETE";
			this.doNotDeleteRadio.UseVisualStyleBackColor = true;
			// 
			// defaultCallbacksFilePathLabel
			// 
			this.defaultCallbacksFilePathLabel.AutoSize = true;
			this.defaultCallbacksFilePathLabel.Location = new System.Drawing.Point(9, 215);
			this.defaultCallbacksFilePathLabel.Name = "defaultCallbacksFilePathLabel";
			this.defaultCallbacksFilePathLabel.Size = new System.Drawing.Size(151, 13);
			this.defaultCallbacksFilePathLabel.TabIndex = 7;
			this.defaultCallbacksFilePathLabel.Text = "DEFAULT_CALLBACKS_FILE";
			// 
			// defaultCallbacksFilePathTextBox
			// 
			this.defaultCallbacksFilePathTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.defaultCallbacksFilePathTextBox.Location = new System.Drawing.Point(12, 231);
			this.defaultCallbacksFilePathTextBox.Name = "defaultCallbacksFilePathTextBox";
			this.defaultCallbacksFilePathTextBox.Size = new System.Drawing.Size(419, 20);
			this.defaultCallbacksFilePathTextBox.TabIndex = 8;
			this.defaultCallbacksFilePathTextBox.Validating += new System.ComponentModel.CancelEventHandler(this.defaultCallbacksFilePathTextBox_Validating);
			// 
			// browseButton
			// 
			this.browseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.browseButton.Location = new System.Drawing.Point(451, 228);
			this.browseButton.Name = "browseButton";
			this.browseButton.Size = new System.Drawing.Size(80, 23);
			this.browseButton.TabIndex = 9;
			this.browseButton.Text = "BROWSE";
			this.browseButton.UseVisualStyleBackColor = true;
			this.browseButton.Click += new System.EventHandler(this.browseButton_Click);
			// 
			// helpButton
			// 
			this.helpButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.helpButton.Location = new System.Drawing.Point(12, 327);
			this.helpButton.Name = "helpButton";
			this.helpButton.Size = new System.Drawing.Size(80, 23);
			this.helpButton.TabIndex = 14;
			this.helpButton.Text = "HELP";
			this.helpButton.UseVisualStyleBackColor = true;
			this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
			// 
			// cancelButton
			// 
			this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Location = new System.Drawing.Point(451, 327);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new System.Drawing.Size(80, 23);
			this.cancelButton.TabIndex = 13;
			this.cancelButton.Text = "CANCEL";
			this.cancelButton.UseVisualStyleBackColor = true;
			this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
			// 
			// okButton
			// 
			this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.okButton.Location = new System.Drawing.Point(365, 327);
			this.okButton.Name = "okButton";
			this.okButton.Size = new System.Drawing.Size(80, 23);
			this.okButton.TabIndex = 12;
			this.okButton.Text = "OK";
			this.okButton.UseVisualStyleBackColor = true;
			this.okButton.Click += new System.EventHandler(this.okButton_Click);
			// 
			// defaultCallbacksFilePathErrorProvider
			// 
			this.defaultCallbacksFilePathErrorProvider.ContainerControl = this;
			// 
			// launchOnStartupButton
			// 
			this.launchOnStartupButton.Location = new System.Drawing.Point(12, 277);
			this.launchOnStartupButton.Name = "launchOnStartupButton";
			this.launchOnStartupButton.Size = new System.Drawing.Size(143, 23);
			this.launchOnStartupButton.TabIndex = 11;
			this.launchOnStartupButton.Text = "LAUNCH_ON_STARTUP";
			this.launchOnStartupButton.UseVisualStyleBackColor = true;
			this.launchOnStartupButton.Click += new System.EventHandler(this.launchOnStartupButton_Click);
			// 
			// launchOnStartupLabel
			// 
			this.launchOnStartupLabel.AutoSize = true;
			this.launchOnStartupLabel.Location = new System.Drawing.Point(12, 261);
			this.launchOnStartupLabel.Name = "launchOnStartupLabel";
			this.launchOnStartupLabel.Size = new System.Drawing.Size(225, 13);
			this.launchOnStartupLabel.TabIndex = 10;
			this.launchOnStartupLabel.Text = "APPLICATION_LAUNCHING_ON_STARTUP";
			// 
			// maximumConcurrencyNumeric
			// 
			this.maximumConcurrencyNumeric.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.maximumConcurrencyNumeric.Location = new System.Drawing.Point(404, 133);
			this.maximumConcurrencyNumeric.Maximum = new decimal(new int[] { 50000, 0, 0, 0 });
			this.maximumConcurrencyNumeric.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
			this.maximumConcurrencyNumeric.Name = "maximumConcurrencyNumeric";
			this.maximumConcurrencyNumeric.Size = new System.Drawing.Size(127, 20);
			this.maximumConcurrencyNumeric.TabIndex = 2;
			this.maximumConcurrencyNumeric.ThousandsSeparator = true;
			this.maximumConcurrencyNumeric.Value = new decimal(new int[] { 1, 0, 0, 0 });
			// 
			// maximumConcurrencyLabel
			// 
			this.maximumConcurrencyLabel.AutoSize = true;
			this.maximumConcurrencyLabel.Location = new System.Drawing.Point(9, 135);
			this.maximumConcurrencyLabel.Name = "maximumConcurrencyLabel";
			this.maximumConcurrencyLabel.Size = new System.Drawing.Size(285, 13);
			this.maximumConcurrencyLabel.TabIndex = 1;
			this.maximumConcurrencyLabel.Text = "NUMBER_OF_FILES_PROCESSED_SIMULTANEOUSLY";
			// 
			// lblNumberOfReportsShown
			// 
			this.lblNumberOfReportsShown.AutoSize = true;
			this.lblNumberOfReportsShown.Location = new System.Drawing.Point(9, 161);
			this.lblNumberOfReportsShown.Name = "lblNumberOfReportsShown";
			this.lblNumberOfReportsShown.Size = new System.Drawing.Size(180, 13);
			this.lblNumberOfReportsShown.TabIndex = 3;
			this.lblNumberOfReportsShown.Text = "NUMBER_OF_REPORTS_SHOWN";
			// 
			// reportsShownNumeric
			// 
			this.reportsShownNumeric.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.reportsShownNumeric.Location = new System.Drawing.Point(404, 159);
			this.reportsShownNumeric.Maximum = new decimal(new int[] { 5000, 0, 0, 0 });
			this.reportsShownNumeric.Minimum = new decimal(new int[] { 5, 0, 0, 0 });
			this.reportsShownNumeric.Name = "reportsShownNumeric";
			this.reportsShownNumeric.Size = new System.Drawing.Size(127, 20);
			this.reportsShownNumeric.TabIndex = 4;
			this.reportsShownNumeric.ThousandsSeparator = true;
			this.reportsShownNumeric.Value = new decimal(new int[] { 5, 0, 0, 0 });
			// 
			// lblMinimumLoggingLevel
			// 
			this.lblMinimumLoggingLevel.AutoSize = true;
			this.lblMinimumLoggingLevel.Location = new System.Drawing.Point(9, 188);
			this.lblMinimumLoggingLevel.Name = "lblMinimumLoggingLevel";
			this.lblMinimumLoggingLevel.Size = new System.Drawing.Size(150, 13);
			this.lblMinimumLoggingLevel.TabIndex = 5;
			this.lblMinimumLoggingLevel.Text = "MINIMUM_LOGGING_LEVEL";
			// 
			// cboLoggingLevels
			// 
			this.cboLoggingLevels.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
			| System.Windows.Forms.AnchorStyles.Right)));
			this.cboLoggingLevels.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboLoggingLevels.FormattingEnabled = true;
			this.cboLoggingLevels.Location = new System.Drawing.Point(404, 185);
			this.cboLoggingLevels.Name = "cboLoggingLevels";
			this.cboLoggingLevels.Size = new System.Drawing.Size(127, 21);
			this.cboLoggingLevels.TabIndex = 6;
			// 
			// OfflineProcessingUtilitySettingsDialog
			// 
			this.AcceptButton = this.okButton;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.cancelButton;
			this.ClientSize = new System.Drawing.Size(549, 362);
			this.Controls.Add(this.cboLoggingLevels);
			this.Controls.Add(this.lblMinimumLoggingLevel);
			this.Controls.Add(this.lblNumberOfReportsShown);
			this.Controls.Add(this.reportsShownNumeric);
			this.Controls.Add(this.maximumConcurrencyLabel);
			this.Controls.Add(this.maximumConcurrencyNumeric);
			this.Controls.Add(this.launchOnStartupLabel);
			this.Controls.Add(this.launchOnStartupButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.helpButton);
			this.Controls.Add(this.browseButton);
			this.Controls.Add(this.defaultCallbacksFilePathTextBox);
			this.Controls.Add(this.defaultCallbacksFilePathLabel);
			this.Controls.Add(this.deleteProcessedFilesGroupBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "OfflineProcessingUtilitySettingsDialog";
			this.ShowInTaskbar = false;
			this.Text = "OFFLINE_PROCESSING_UTILITY_SETTINGS";
			this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.OfflineProcessingUtilitySettingsDialog_KeyUp);
			this.deleteProcessedFilesGroupBox.ResumeLayout(false);
			this.deleteProcessedFilesGroupBox.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.deleteNumberOfFilesNumeric)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.deleteAfterDaysNumeric)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.defaultCallbacksFilePathErrorProvider)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.maximumConcurrencyNumeric)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.reportsShownNumeric)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		private System.Windows.Forms.GroupBox deleteProcessedFilesGroupBox;
		private System.Windows.Forms.NumericUpDown deleteNumberOfFilesNumeric;
		private System.Windows.Forms.NumericUpDown deleteAfterDaysNumeric;
		private System.Windows.Forms.RadioButton deleteNumberOfFilesRadio;
		private System.Windows.Forms.RadioButton deleteAfterDaysRadio;
		private System.Windows.Forms.RadioButton deleteImmediatelyRadio;
		private System.Windows.Forms.RadioButton doNotDeleteRadio;
		private System.Windows.Forms.Label defaultCallbacksFilePathLabel;
		private System.Windows.Forms.TextBox defaultCallbacksFilePathTextBox;
		private System.Windows.Forms.Button browseButton;
		private System.Windows.Forms.Button helpButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.ErrorProvider defaultCallbacksFilePathErrorProvider;
		private System.Windows.Forms.Button launchOnStartupButton;
		private System.Windows.Forms.Label launchOnStartupLabel;
		private System.Windows.Forms.Label maximumConcurrencyLabel;
		private System.Windows.Forms.NumericUpDown maximumConcurrencyNumeric;
		private System.Windows.Forms.Label lblNumberOfReportsShown;
		private System.Windows.Forms.NumericUpDown reportsShownNumeric;
		private System.Windows.Forms.ComboBox cboLoggingLevels;
		private System.Windows.Forms.Label lblMinimumLoggingLevel;
	}
}
