/*
 * Receives WM_COPYDATA messages and treats the string they carry as command-line arguments for the
 * main form. The arguments are separated by '|' and handed over as if given on a command line.
 * After that the main form is taken out of the tray. Other messages, and any copy-data message
 * that fails to unpack, go to the default handling.
 */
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
            // Creating the handle here lets the window receive messages even if it is never shown.
            CreateHandle();
        }

        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            Boolean handled = false;

            switch (m.Msg)
            {
                case WM_COPYDATA:
                    try
                    {
                        CopyDataStruct cds = (CopyDataStruct)Marshal.PtrToStructure(m.LParam, typeof(CopyDataStruct));
                        // Example: a payload of "a|b" becomes the arguments "a" and "b".
                        string[] data = cds.GetMessage().Split('|');
                        // false is passed as the second argument, which sets these calls apart
                        // from the form's other evaluations of command-line arguments.
                        mMainForm.EvaluateCommandLineArgs(data, false);
                        mMainForm.IsInTray = false;
                        handled = true;
                    }
                    catch (Exception)
                    {
                    }
                    break;
            }

            // A failed copy-data message leaves handled false and falls through to the base
            // handler.
            if (!handled)
            {
                base.WndProc(ref m);
            } 
        }
    }
}
