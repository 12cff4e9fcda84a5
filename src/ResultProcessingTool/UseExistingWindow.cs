using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using NationalInstruments.TestStand.Utility;
using NationalInstruments.TestStand.Utility.Win32;

namespace ResultProcessingTool
{
    internal class UseExistingWindow : Form
    {
        private const Int32 WM_COPYDATA = 0x004A;

        private MainForm mMainForm;

        public UseExistingWindow(MainForm mainForm, String title)
        {
            mMainForm = mainForm;
            Text = title;
            CreateHandle();
        }

        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            Boolean invoke = false;

            switch (m.Msg)
            {
                case WM_COPYDATA:
                    try
                    {
                        Object obj = Marshal.PtrToStructure(m.LParam, typeof(CopyDataStruct));
                        CopyDataStruct cds = (CopyDataStruct)obj;
                        string[] data = cds.GetMessage().Split('|');
                        mMainForm.EvaluateCommandLineArgs(data, false);
                        mMainForm.IsInTray = false;
                        invoke = true;
                    }
                    catch (Exception)
                    {
                    }
                    break;
            }

            if (!invoke)
            {
                base.WndProc(ref m);
            } 
        }
    }
}
