/*
 * Hosts a LogViewerControl that fills the whole form. The constructor wires the control to the
 * TestStand engine and the given log message handler, then localizes the form. When the form
 * closes, the control's CloseHandler runs.
 */
using System;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Utility;
using OfflineProcessingUtilityProfilesControl;
using ResultProcessingToolData;

namespace ResultProcessingTool
{
    public class LogViewerDialog : Form
    {
        #region Private Members

        private System.ComponentModel.IContainer components = null;
        private LogViewerControl mLogViewerPanel;
        private Engine Engine { get; set; }
        private OfflineProcessingUtilities Utils { get; set; }
        private Localizer Localizer { get; set; }
        #endregion

        #region Constructors
        public LogViewerDialog(Engine engine, LogMessageHandler logMessageHandler)
        {
            InitializeComponent();
            Icon = Properties.Resources.OfflineProcessingUtilityIcon;
            Engine = engine;
            Utils = new OfflineProcessingUtilities(Engine);
            // The panel is created in InitializeComponent, so it can only be set up after that
            // call.
            this.mLogViewerPanel.InitializeControl(Engine, logMessageHandler);
            // A localization failure is ignored, and the dialog keeps its unlocalized title.
            try
            {
                Localizer = new Localizer(Engine);
                Localizer.LocalizeForm(this, "RESULTS_SERIALIZER", true);
            }
            catch (Exception)
            {
            }
        }

        #endregion

        private void LogViewerDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            // This runs after the form has closed, giving the control a chance to finish its own
            // shutdown.
            this.mLogViewerPanel.CloseHandler();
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

        private void InitializeComponent()
        {
            this.mLogViewerPanel = new OfflineProcessingUtilityProfilesControl.LogViewerControl();
            this.SuspendLayout();
            // 
            // mLogViewerPanel
            // 
            this.mLogViewerPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mLogViewerPanel.Location = new System.Drawing.Point(0, 0);
            this.mLogViewerPanel.Name = "mLogViewerPanel";
            this.mLogViewerPanel.Size = new System.Drawing.Size(958, 349);
            this.mLogViewerPanel.TabIndex = 0;
            // 
            // LogViewerDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(958, 349);
            this.Controls.Add(this.mLogViewerPanel);
            this.Name = "LogViewerDialog";
            this.Text = "LOG_VIEWER_TITLE";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.LogViewerDialog_FormClosed);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
