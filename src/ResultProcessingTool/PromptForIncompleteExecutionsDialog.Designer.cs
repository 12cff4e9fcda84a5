namespace ResultProcessingTool
{
	partial class PromptForIncompleteExecutionsDialog
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.mDescLabel = new System.Windows.Forms.Label();
			this.mAbortAllBtn = new System.Windows.Forms.Button();
			this.mEndDialogTimer = new System.Windows.Forms.Timer(this.components);
			this.mCancelBtn = new System.Windows.Forms.Button();
			this.mTermAllBtn = new System.Windows.Forms.Button();
			this.mStatusLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			
			this.mDescLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right));
			this.mDescLabel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mDescLabel.Location = new System.Drawing.Point(12, 10);
			this.mDescLabel.Name = "mDescLabel";
			this.mDescLabel.Size = new System.Drawing.Size(427, 94);
			this.mDescLabel.TabIndex = 11;
			this.mDescLabel.Text = "INCOMPLETE_EXECUTIONS_PLUGINS";
			
			this.mAbortAllBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mAbortAllBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mAbortAllBtn.Location = new System.Drawing.Point(239, 150);
			this.mAbortAllBtn.Name = "mAbortAllBtn";
			this.mAbortAllBtn.Size = new System.Drawing.Size(96, 23);
			this.mAbortAllBtn.TabIndex = 7;
			this.mAbortAllBtn.Text = "ABORT_ALL";
			this.mAbortAllBtn.Click += new System.EventHandler(this.mAbortAllBtn_Click);
			
			this.mEndDialogTimer.Tick += new System.EventHandler(this.mEndDialogTimer_Tick);
			
			this.mCancelBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mCancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.mCancelBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mCancelBtn.Location = new System.Drawing.Point(343, 150);
			this.mCancelBtn.Name = "mCancelBtn";
			this.mCancelBtn.Size = new System.Drawing.Size(96, 23);
			this.mCancelBtn.TabIndex = 8;
			this.mCancelBtn.Text = "CANCEL";
			this.mCancelBtn.Click += new System.EventHandler(this.mCancelBtn_Click);
			
			this.mTermAllBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.mTermAllBtn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.mTermAllBtn.Location = new System.Drawing.Point(135, 150);
			this.mTermAllBtn.Name = "mTermAllBtn";
			this.mTermAllBtn.Size = new System.Drawing.Size(96, 23);
			this.mTermAllBtn.TabIndex = 6;
			this.mTermAllBtn.Text = "TERMINATE_ALL";
			this.mTermAllBtn.Click += new System.EventHandler(this.mTermAllBtn_Click);
			
			this.mStatusLabel.AutoSize = true;
			this.mStatusLabel.Location = new System.Drawing.Point(12, 114);
			this.mStatusLabel.Name = "mStatusLabel";
			this.mStatusLabel.Size = new System.Drawing.Size(103, 13);
			this.mStatusLabel.TabIndex = 12;
			this.mStatusLabel.Text = "STATUS_WAITING";
			
			this.AcceptButton = this.mTermAllBtn;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.mCancelBtn;
			this.ClientSize = new System.Drawing.Size(453, 185);
			this.Controls.Add(this.mStatusLabel);
			this.Controls.Add(this.mDescLabel);
			this.Controls.Add(this.mAbortAllBtn);
			this.Controls.Add(this.mCancelBtn);
			this.Controls.Add(this.mTermAllBtn);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "PromptForIncompleteExecutionsDialog";
			this.Text = "PROMPT_FOR_INCOMPLETE_EXECUTIONS_DIALOG";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		
		private System.Windows.Forms.Label mDescLabel;
		private System.Windows.Forms.Button mAbortAllBtn;
		private System.Windows.Forms.Timer mEndDialogTimer;
		private System.Windows.Forms.Button mCancelBtn;
		private System.Windows.Forms.Button mTermAllBtn;
		private System.Windows.Forms.Label mStatusLabel;
	}
}
