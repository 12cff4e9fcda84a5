/*
 * Collects search settings: the text to find, exact-match and match-case flags, whether to find by
 * path or by TSR ID, and an optional profile to limit the search to. Each public property reads or
 * writes its control directly. The caller can preset values before showing the dialog and read
 * them after it closes with OK. The constructor fills the profile combo box from the names it is
 * given, and OK with empty text closes as Cancel.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Utility;

namespace ResultProcessingTool
{
    public class FindFilesDialog : Form
    {
        #region Private Members

        private IContainer components = null;
        private Label lblTextToFind;
        private TextBox txtTextToFind;
        private RadioButton radFindByTSRID;
        private GroupBox grpFindBy;
        private RadioButton radFindByPath;
        private Button btnOk;
        private Button btnCancel;
        private GroupBox grpFindOptions;
        private CheckBox chkMatchCase;
        private CheckBox chkExactMatch;
        private ComboBox cboProfiles;
        private CheckBox chkSearchInProfile;

        #endregion

        #region Private Properties

        private Engine Engine { get; set; }
        private Localizer Localizer { get; set; }

        #endregion

        #region Public Properties

        public string TextToFind
        {
            get { return txtTextToFind.Text; }
            set { txtTextToFind.Text = value; }
        }

        public bool MatchCase
        {
            get { return chkMatchCase.Checked; }
            set { chkMatchCase.Checked = value; }
        }

        public bool ExactMatch
        {
            get { return chkExactMatch.Checked; }
            set { chkExactMatch.Checked = value; }
        }

        public string SearchInProfile
        {
            get
            {
                // The value is null when the box is unchecked, and also when it is checked but no
                // profile is selected, for example when no profile names were given.
                if (chkSearchInProfile.Checked)
                {
                    return cboProfiles.SelectedItem?.ToString();
                }

                return null;
            }
            set
            {
                // A non-null value ticks the checkbox and selects that name. Null only unticks it
                // and leaves the combo selection as it was.
                if (value != null)
                {
                    chkSearchInProfile.Checked = true;
                    cboProfiles.SelectedItem = value;
                }
                else
                {
                    chkSearchInProfile.Checked = false;
                }
            }
        }

        public FindOption FindOption
        {
            get
            {
                // The two radio buttons share grpFindBy, so at most one is checked. Find-by-path
                // is checked by default, and InvalidOptions comes back only if neither is checked.
                if (radFindByPath.Checked)
                {
                    return FindOption.FindByPath;
                }
                else if (radFindByTSRID.Checked)
                {
                    return FindOption.FindByTSRID;
                }
                else
                {
                    return FindOption.InvalidOptions;
                }
            }
            set
            {
                // Any other value, InvalidOptions included, leaves the radio buttons unchanged.
                switch (value)
                {
                    case FindOption.FindByPath:
                        radFindByPath.Checked = true;
                        break;
                    case FindOption.FindByTSRID:
                        radFindByTSRID.Checked = true;
                        break;
                }
            }
        }

        #endregion

        #region Constructors

        public FindFilesDialog(Engine engine, IEnumerable<string> profileNames)
        {
            InitializeComponent();
            Icon = Properties.Resources.OfflineProcessingUtilityIcon;
            Engine = engine;
            // A localization failure is ignored, so the dialog still opens with its unlocalized
            // texts.
            try
            {
                Localizer = new Localizer(Engine);
                Localizer.LocalizeForm(this, "RESULTS_SERIALIZER", true);
            }
            catch (Exception)
            {
            }

            cboProfiles.Items.Clear();

            foreach (string profileName in profileNames)
            {
                cboProfiles.Items.Add(profileName);
            }

            // Selecting the first name means SearchInProfile returns a profile as soon as the box
            // is ticked. With no names, the selection stays empty.
            if (cboProfiles.Items.Count > 0)
            {
                cboProfiles.SelectedIndex = 0;
            }
        }

        #endregion

        #region Event Handlers

        private void btnOk_Click(object sender, EventArgs e)
        {
            // An empty search text turns OK into Cancel, so callers only need to check for
            // DialogResult.OK before searching.
            if (txtTextToFind.Text.Length > 0)
            {
                DialogResult = DialogResult.OK;
            }
            else
            {
                DialogResult = DialogResult.Cancel;
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        #endregion

        #region Protected Methods

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// AcceptButton and CancelButton below make Enter trigger btnOk_Click and Escape trigger
        /// btnCancel. btnCancel also carries DialogResult.Cancel itself.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblTextToFind = new System.Windows.Forms.Label();
            this.txtTextToFind = new System.Windows.Forms.TextBox();
            this.radFindByTSRID = new System.Windows.Forms.RadioButton();
            this.grpFindBy = new System.Windows.Forms.GroupBox();
            this.radFindByPath = new System.Windows.Forms.RadioButton();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.grpFindOptions = new System.Windows.Forms.GroupBox();
            this.cboProfiles = new System.Windows.Forms.ComboBox();
            this.chkSearchInProfile = new System.Windows.Forms.CheckBox();
            this.chkMatchCase = new System.Windows.Forms.CheckBox();
            this.chkExactMatch = new System.Windows.Forms.CheckBox();
            this.grpFindBy.SuspendLayout();
            this.grpFindOptions.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblTextToFind
            // 
            this.lblTextToFind.AutoSize = true;
            this.lblTextToFind.Location = new System.Drawing.Point(12, 9);
            this.lblTextToFind.Name = "lblTextToFind";
            this.lblTextToFind.Size = new System.Drawing.Size(87, 13);
            this.lblTextToFind.TabIndex = 0;
            this.lblTextToFind.Text = "TEXT_TO_FIND";
            // 
            // txtTextToFind
            // 
            this.txtTextToFind.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtTextToFind.Location = new System.Drawing.Point(15, 25);
            this.txtTextToFind.Name = "txtTextToFind";
            this.txtTextToFind.Size = new System.Drawing.Size(370, 20);
            this.txtTextToFind.TabIndex = 1;
            // 
            // radFindByTSRID
            // 
            this.radFindByTSRID.AutoSize = true;
            this.radFindByTSRID.Location = new System.Drawing.Point(6, 40);
            this.radFindByTSRID.Name = "radFindByTSRID";
            this.radFindByTSRID.Size = new System.Drawing.Size(115, 17);
            this.radFindByTSRID.TabIndex = 1;
            this.radFindByTSRID.Text = "FIND_BY_TSR_ID";
            this.radFindByTSRID.UseVisualStyleBackColor = true;
            // 
            // grpFindBy
            // 
            this.grpFindBy.Controls.Add(this.radFindByPath);
            this.grpFindBy.Controls.Add(this.radFindByTSRID);
            this.grpFindBy.Location = new System.Drawing.Point(6, 111);
            this.grpFindBy.Name = "grpFindBy";
            this.grpFindBy.Size = new System.Drawing.Size(153, 63);
            this.grpFindBy.TabIndex = 4;
            this.grpFindBy.TabStop = false;
            this.grpFindBy.Text = "FIND_BY";
            // 
            // radFindByPath
            // 
            this.radFindByPath.AutoSize = true;
            this.radFindByPath.Checked = true;
            this.radFindByPath.Location = new System.Drawing.Point(6, 17);
            this.radFindByPath.Name = "radFindByPath";
            this.radFindByPath.Size = new System.Drawing.Size(105, 17);
            this.radFindByPath.TabIndex = 0;
            this.radFindByPath.TabStop = true;
            this.radFindByPath.Text = "FIND_BY_PATH";
            this.radFindByPath.UseVisualStyleBackColor = true;
            // 
            // btnOk
            // 
            this.btnOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOk.Location = new System.Drawing.Point(219, 249);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(80, 23);
            this.btnOk.TabIndex = 3;
            this.btnOk.Text = "OK";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(305, 249);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(80, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "CANCEL";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // grpFindOptions
            // 
            this.grpFindOptions.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.grpFindOptions.Controls.Add(this.cboProfiles);
            this.grpFindOptions.Controls.Add(this.chkSearchInProfile);
            this.grpFindOptions.Controls.Add(this.chkMatchCase);
            this.grpFindOptions.Controls.Add(this.chkExactMatch);
            this.grpFindOptions.Controls.Add(this.grpFindBy);
            this.grpFindOptions.Location = new System.Drawing.Point(21, 51);
            this.grpFindOptions.Name = "grpFindOptions";
            this.grpFindOptions.Size = new System.Drawing.Size(364, 183);
            this.grpFindOptions.TabIndex = 2;
            this.grpFindOptions.TabStop = false;
            this.grpFindOptions.Text = "FIND_OPTIONS";
            // 
            // cboProfiles
            // 
            this.cboProfiles.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.cboProfiles.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboProfiles.FormattingEnabled = true;
            this.cboProfiles.Location = new System.Drawing.Point(6, 84);
            this.cboProfiles.Name = "cboProfiles";
            this.cboProfiles.Size = new System.Drawing.Size(352, 21);
            this.cboProfiles.TabIndex = 3;
            // 
            // chkSearchInProfile
            // 
            this.chkSearchInProfile.AutoSize = true;
            this.chkSearchInProfile.Location = new System.Drawing.Point(6, 61);
            this.chkSearchInProfile.Name = "chkSearchInProfile";
            this.chkSearchInProfile.Size = new System.Drawing.Size(138, 17);
            this.chkSearchInProfile.TabIndex = 2;
            this.chkSearchInProfile.Text = "SEARCH_IN_PROFILE";
            this.chkSearchInProfile.UseVisualStyleBackColor = true;
            // 
            // chkMatchCase
            // 
            this.chkMatchCase.AutoSize = true;
            this.chkMatchCase.Location = new System.Drawing.Point(6, 38);
            this.chkMatchCase.Name = "chkMatchCase";
            this.chkMatchCase.Size = new System.Drawing.Size(98, 17);
            this.chkMatchCase.TabIndex = 1;
            this.chkMatchCase.Text = "MATCH_CASE";
            this.chkMatchCase.UseVisualStyleBackColor = true;
            // 
            // chkExactMatch
            // 
            this.chkExactMatch.AutoSize = true;
            this.chkExactMatch.Location = new System.Drawing.Point(6, 15);
            this.chkExactMatch.Name = "chkExactMatch";
            this.chkExactMatch.Size = new System.Drawing.Size(105, 17);
            this.chkExactMatch.TabIndex = 0;
            this.chkExactMatch.Text = "EXACT_MATCH";
            this.chkExactMatch.UseVisualStyleBackColor = true;
            // 
            // FindFilesDialog
            // 
            this.AcceptButton = this.btnOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(398, 286);
            this.Controls.Add(this.grpFindOptions);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.txtTextToFind);
            this.Controls.Add(this.lblTextToFind);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FindFilesDialog";
            this.Text = "FIND_FILES_DIALOG";
            this.grpFindBy.ResumeLayout(false);
            this.grpFindBy.PerformLayout();
            this.grpFindOptions.ResumeLayout(false);
            this.grpFindOptions.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
