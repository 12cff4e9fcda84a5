// Stand-in for TestStand's UI controls (NationalInstruments.TestStand.Interop.UI and .UI.Ax). They are
// plain WinForms controls, not ActiveX controls: the application manager, the two view managers
// (invisible at run time), a status bar with named panes and a report view that shows a report
// file's text. The application manager raises the shutdown events the way the utility expects.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;

namespace NationalInstruments.TestStand.Interop.UI
{
    public enum ReloadFiles
    {
        rfNo
    }

    public enum QueryShutdownOptions
    {
        qsoDefShutdown,
        qsoCancel
    }

    public enum QueryCloseExecutionOptions
    {
        qceoDefClose,
        qceoNo
    }

    public class Executions
    {
        public int NumIncomplete
        {
            get { return Execution.Incomplete().Count; }
        }
    }

    public class StatusBarPane
    {
        internal readonly Label Label = new Label { BorderStyle = BorderStyle.Fixed3D, AutoEllipsis = true, Dock = DockStyle.Left, Width = 150 };
        internal readonly ToolTip ToolTip = new ToolTip();

        public string Caption
        {
            get { return Label.Text; }
            set { Label.Text = value; }
        }

        public string ToolTipText
        {
            set { ToolTip.SetToolTip(Label, value); }
        }

        public int Width
        {
            set { Label.Width = value; }
        }
    }

    public class StatusBarPanes
    {
        private readonly Control mOwner;
        private readonly List<KeyValuePair<string, StatusBarPane>> mPanes = new List<KeyValuePair<string, StatusBarPane>>();

        internal StatusBarPanes(Control owner)
        {
            mOwner = owner;
        }

        public StatusBarPane this[string index]
        {
            get { return mPanes.Find(pane => pane.Key == index).Value; }
        }

        public void Clear()
        {
            mPanes.Clear();
            mOwner.Controls.Clear();
        }

        public StatusBarPane Insert(string paneName, int index)
        {
            var pane = new StatusBarPane();
            mPanes.Insert(index, new KeyValuePair<string, StatusBarPane>(paneName, pane));
            mOwner.Controls.Add(pane.Label);
            mOwner.Controls.SetChildIndex(pane.Label, 0);
            return pane;
        }
    }
}

namespace NationalInstruments.TestStand.Interop.UI.Ax
{
    using NationalInstruments.TestStand.Interop.UI;

    public delegate void _ApplicationMgrEvents_UIMessageEventEventHandler(object sender, _ApplicationMgrEvents_UIMessageEventEvent e);
    public delegate void _ApplicationMgrEvents_WaitEventHandler(object sender, _ApplicationMgrEvents_WaitEvent e);
    public delegate void _ApplicationMgrEvents_ReportErrorEventHandler(object sender, _ApplicationMgrEvents_ReportErrorEvent e);
    public delegate void _ApplicationMgrEvents_QueryCloseExecutionEventHandler(object sender, _ApplicationMgrEvents_QueryCloseExecutionEvent e);
    public delegate void _ApplicationMgrEvents_QueryShutdownEventHandler(object sender, _ApplicationMgrEvents_QueryShutdownEvent e);

    public class _ApplicationMgrEvents_UIMessageEventEvent
    {
        public UIMessage uiMsg;
        public bool cancel;
    }

    public class _ApplicationMgrEvents_WaitEvent
    {
        public bool showWait;
    }

    public class _ApplicationMgrEvents_ReportErrorEvent
    {
        public string errorMessage;
        public int errorCode;
    }

    public class _ApplicationMgrEvents_QueryCloseExecutionEvent
    {
        public Execution exec;
        public QueryCloseExecutionOptions opt;
    }

    public class _ApplicationMgrEvents_QueryShutdownEvent
    {
        public QueryShutdownOptions opt;
    }

    // The designer code of the utility sets OcxState and calls BeginInit/EndInit on every TestStand control.
    public class AxStandInControl : Control, ISupportInitialize
    {
        [Browsable(false)]
        public AxHost.State OcxState { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public class AxApplicationMgr : AxStandInControl
    {
        private Engine mEngine;
        private bool mShutDown;

        public AxApplicationMgr()
        {
            Visible = false;
        }

        public event EventHandler ExitApplication;
        public event EventHandler ShutDownCancelled;
        /// <summary>
        /// UIMessageEvent, Wait and ReportError are never raised in this stub, unlike the TestStand
        /// application manager, which raises them for UI messages, busy states and errors.
        /// </summary>
        public event _ApplicationMgrEvents_UIMessageEventEventHandler UIMessageEvent;
        public event _ApplicationMgrEvents_WaitEventHandler Wait;
        public event _ApplicationMgrEvents_ReportErrorEventHandler ReportError;
        public event _ApplicationMgrEvents_QueryCloseExecutionEventHandler QueryCloseExecution;
        public event _ApplicationMgrEvents_QueryShutdownEventHandler QueryShutdown;

        public ReloadFiles ReloadSequenceFilesOnStart { get; set; }

        public bool ProcessCommandLine { get; set; }

        public bool LoginOnStart { get; set; }

        public int ExitCode { get; private set; }

        internal bool IsShutDown
        {
            get { return mShutDown; }
        }

        public Executions Executions
        {
            get { return new Executions(); }
        }

        public Engine GetEngine()
        {
            return mEngine ?? (mEngine = new Engine());
        }

        /// <summary>
        /// Start only creates the engine: ReloadSequenceFilesOnStart, ProcessCommandLine and
        /// LoginOnStart are stored but never read, whereas the TestStand application manager's
        /// Start acts on them, for example by showing a login dialog.
        /// </summary>
        public void Start()
        {
            GetEngine();
        }

        // Asks QueryShutdown, then QueryCloseExecution for each execution still running (closing it
        // terminates it); raises ShutDownCancelled and returns false when either is refused, else
        // raises ExitApplication. Returns true once the application manager is shut down.
        public bool Shutdown()
        {
            if (mShutDown)
            {
                return true;
            }
            var query = new _ApplicationMgrEvents_QueryShutdownEvent { opt = QueryShutdownOptions.qsoDefShutdown };
            if (QueryShutdown != null)
            {
                QueryShutdown(this, query);
            }
            var cancelled = query.opt == QueryShutdownOptions.qsoCancel;
            foreach (var execution in cancelled ? new List<Execution>() : Execution.Incomplete())
            {
                var close = new _ApplicationMgrEvents_QueryCloseExecutionEvent { exec = execution, opt = QueryCloseExecutionOptions.qceoDefClose };
                if (QueryCloseExecution != null)
                {
                    QueryCloseExecution(this, close);
                }
                cancelled = close.opt == QueryCloseExecutionOptions.qceoNo;
                if (cancelled)
                {
                    break;
                }
                execution.Terminate();
                execution.WaitForEnd(10000);
            }
            if (cancelled)
            {
                if (ShutDownCancelled != null)
                {
                    ShutDownCancelled(this, EventArgs.Empty);
                }
                return false;
            }
            mShutDown = true;
            // Mono ignores Close() on a disabled form, and an application disables its window while
            // it cleans up for the exit.
            var form = FindForm();
            if (form != null)
            {
                form.Enabled = true;
            }
            if (ExitApplication != null)
            {
                ExitApplication(this, EventArgs.Empty);
            }
            return true;
        }
    }

    public class AxExecutionViewMgr : AxStandInControl
    {
        public AxExecutionViewMgr()
        {
            Visible = false;
        }
    }

    public class AxSequenceFileViewMgr : AxStandInControl
    {
        public AxSequenceFileViewMgr()
        {
            Visible = false;
        }
    }

    public class AxStatusBar : AxStandInControl
    {
        private readonly StatusBarPanes mPanes;

        public AxStatusBar()
        {
            mPanes = new StatusBarPanes(this);
        }

        public StatusBarPanes Panes
        {
            get { return mPanes; }
        }
    }

    public class AxReportView : AxStandInControl
    {
        private readonly TextBox mText = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Font = new Font(FontFamily.GenericMonospace, 9F) };

        public AxReportView()
        {
            Controls.Add(mText);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            mText.Size = ClientSize;
        }

        /// <summary>
        /// The report file is shown as plain text with its line endings made native, where the
        /// TestStand report view renders the report.
        /// </summary>
        public void UpdateFromFile(string path)
        {
            mText.Text = File.ReadAllText(path).Replace("\r\n", "\n").Replace("\n", Environment.NewLine);
        }
    }
}
