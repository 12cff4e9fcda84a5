/*
 * Shows each log message as one row (time, translated level, translated text) and adds a row for
 * every message logged later. InitializeControl takes the messages already stored and subscribes
 * to MessageLogged under the handler's lock. The handler raises MessageLogged while it holds that
 * same lock, so every message appears exactly once. CloseHandler, which Dispose also runs,
 * unsubscribes the control so the handler no longer posts to it.
 */
using System;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using ResultProcessingToolData;

namespace OfflineProcessingUtilityProfilesControl
{
    /// <summary>
    /// Lists the messages of a LogMessageHandler (time, level, translated text), and new ones as
    /// they are logged, until CloseHandler.
    /// </summary>
    public class LogViewerControl : UserControl
    {
        #region Private Members

        private System.ComponentModel.IContainer components = null;
        private ListView mMessagesList;
        private ColumnHeader mTimeColumnHeader;
        private ColumnHeader mLevelColumnHeader;
        private ColumnHeader mMessageColumnHeader;
        private OfflineProcessingUtilities Utils { get; set; }
        private LogMessageHandler Handler { get; set; }

        #endregion

        public LogViewerControl()
        {
            InitializeComponent();
        }

        public void InitializeControl(Engine engine, LogMessageHandler logMessageHandler)
        {
            Utils = new OfflineProcessingUtilities(engine);
            Handler = logMessageHandler;
            // Forces the window handle to exist now. BeginInvoke in OnMessageLogged throws when
            // the control has no handle, which would happen if a message arrived before the
            // control is shown.
            CreateHandle();
            lock (logMessageHandler)
            {
                foreach (var message in logMessageHandler.Messages)
                {
                    AddMessage(message);
                }
                logMessageHandler.MessageLogged += OnMessageLogged;
            }
        }

        public void CloseHandler()
        {
            if (Handler != null)
            {
                Handler.MessageLogged -= OnMessageLogged;
                Handler = null;
            }
        }

        private void OnMessageLogged(LogMessage message)
        {
            // The handler raises this event on the logging thread while it holds its lock.
            // BeginInvoke returns at once, so the ListView is changed only on the UI thread and
            // the logging thread never waits for it.
            BeginInvoke((Action)(() => AddMessage(message)));
        }

        private void AddMessage(LogMessage message)
        {
            // The level's name picks the translation key: a level named Warning, for example,
            // gives LOGGING_LEVEL_WARNING.
            var level = Utils.Translate("LOGGING_LEVEL_" + message.Level.ToString().ToUpperInvariant());
            var item = new ListViewItem(new[] { message.Time.ToString("G"), level, Utils.Translate(message.Symbol, message.Arguments) });
            mMessagesList.Items.Add(item);
            item.EnsureVisible();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                CloseHandler();
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.mMessagesList = new System.Windows.Forms.ListView();
            this.mTimeColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.mLevelColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.mMessageColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // mMessagesList
            // 
            this.mMessagesList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.mTimeColumnHeader,
            this.mLevelColumnHeader,
            this.mMessageColumnHeader});
            this.mMessagesList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mMessagesList.FullRowSelect = true;
            this.mMessagesList.Location = new System.Drawing.Point(0, 0);
            this.mMessagesList.Name = "mMessagesList";
            this.mMessagesList.Size = new System.Drawing.Size(958, 349);
            this.mMessagesList.TabIndex = 0;
            this.mMessagesList.UseCompatibleStateImageBehavior = false;
            this.mMessagesList.View = System.Windows.Forms.View.Details;
            // 
            // mTimeColumnHeader
            // 
            this.mTimeColumnHeader.Text = "LOG_VIEWER_TIME";
            this.mTimeColumnHeader.Width = 140;
            // 
            // mLevelColumnHeader
            // 
            this.mLevelColumnHeader.Text = "LOG_VIEWER_LEVEL";
            this.mLevelColumnHeader.Width = 70;
            // 
            // mMessageColumnHeader
            // 
            this.mMessageColumnHeader.Text = "LOG_VIEWER_MESSAGE";
            this.mMessageColumnHeader.Width = 720;
            // 
            // LogViewerControl
            // 
            this.Controls.Add(this.mMessagesList);
            this.Name = "LogViewerControl";
            this.Size = new System.Drawing.Size(958, 349);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
