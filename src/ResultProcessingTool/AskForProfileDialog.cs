/*
 * Shows the names of a list of deserialization profiles and lets the user pick one. The
 * constructor fills the list box from Profiles in list order. The OK handler maps the selected row
 * back to the same index in Profiles to set SelectedProfile before closing with OK. Cancel clears
 * SelectedProfile and closes with Cancel, so the caller reads SelectedProfile only after
 * DialogResult is OK.
 */
using System.Drawing;
using System.Windows.Forms;
using ResultProcessingToolData;

namespace ResultProcessingTool
{
    public class AskForProfileDialog : Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private ConcurrentList<DeserializationProfile> Profiles { get; set; }
        public DeserializationProfile SelectedProfile { get; set; }

        public AskForProfileDialog(ConcurrentList<DeserializationProfile> profiles,
            NationalInstruments.TestStand.Interop.API.Engine engine)
        {
            #region Initialize from Designer

            InitializeComponent();
            Icon = Properties.Resources.OfflineProcessingUtilityIcon;

            NationalInstruments.TestStand.Utility.Localizer localizer =
                new NationalInstruments.TestStand.Utility.Localizer(engine);
            // This runs after InitializeComponent, so every control it localizes already exists.
            localizer.LocalizeForm(this, "RESULTS_SERIALIZER", false);

            #endregion

            #region Initialize other Fields

            Profiles = profiles;

            // Names are added in the same order as Profiles, so row i of the list box is
            // Profiles[i]; btnOk_Click relies on that to find the chosen profile.
            foreach (DeserializationProfile currentProfile in Profiles)
            {
                lstProfiles.Items.Add(currentProfile.Name);
            }

            #endregion
        }

        private void btnOk_Click(object sender, System.EventArgs e)
        {
            // With no row selected, SelectedIndex is -1. Returning here leaves DialogResult unset,
            // so the dialog stays open instead of closing with nothing chosen.
            if (lstProfiles.SelectedIndex < 0)
            {
                return;
            }

            SelectedProfile = Profiles[lstProfiles.SelectedIndex];
            DialogResult = DialogResult.OK;
        }

        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            // Resetting to null means a caller reading SelectedProfile after Cancel never sees an
            // earlier choice.
            SelectedProfile = null;
            DialogResult = DialogResult.Cancel;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private ListBox lstProfiles;
        private Label lblSelectProfile;
        private Button btnOk;
        private Button btnCancel;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lstProfiles = new System.Windows.Forms.ListBox();
            this.lblSelectProfile = new System.Windows.Forms.Label();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lstProfiles
            // 
            this.lstProfiles.Anchor = ((AnchorStyles)((((AnchorStyles.Top | AnchorStyles.Bottom)
                                                        | AnchorStyles.Left)
                                                       | AnchorStyles.Right)));
            this.lstProfiles.FormattingEnabled = true;
            this.lstProfiles.Location = new System.Drawing.Point(15, 64);
            this.lstProfiles.Name = "lstProfiles";
            this.lstProfiles.Size = new System.Drawing.Size(386, 173);
            this.lstProfiles.TabIndex = 0;
            // 
            // lblSelectProfile
            // 
            this.lblSelectProfile.AutoSize = true;
            this.lblSelectProfile.Location = new System.Drawing.Point(12, 9);
            this.lblSelectProfile.MaximumSize = new System.Drawing.Size(386, 0);
            this.lblSelectProfile.Name = "lblSelectProfile";
            this.lblSelectProfile.Size = new System.Drawing.Size(99, 13);
            this.lblSelectProfile.TabIndex = 1;
            this.lblSelectProfile.Text = "SELECT_PROFILE";
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.btnOk.Location = new System.Drawing.Point(235, 246);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(80, 23);
            this.btnOk.TabIndex = 2;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((AnchorStyles)((AnchorStyles.Bottom | AnchorStyles.Right)));
            this.btnCancel.Location = new System.Drawing.Point(321, 246);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 23);
            this.btnCancel.TabIndex = 10;
            this.btnCancel.Text = "CANCEL";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(btnCancel_Click);
            // 
            // AskForProfileDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(413, 276);
            this.Controls.Add(this.lstProfiles);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.lblSelectProfile);
            this.Name = "AskForProfileDialog";
            this.Text = "AskForProfileDialog";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
