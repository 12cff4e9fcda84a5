/*
 * Starts the utility so that only one instance receives command lines. Main takes a named mutex
 * and then looks for a window with a bitness-specific title. If there is none, it launches the
 * utility in a new application domain. Otherwise it sends the arguments, joined by '|', to that
 * window in a WM_COPYDATA message and releases the mutex.
 */
using System;
using System.IO.Pipes;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Utility;

namespace ResultProcessingTool
{
	class Launcher
	{
		private const uint WM_COPYDATA = 0x004A;

		#region Public Properties

		public static string TitleForUseExistingWindow
		{
			get
			{
				string retVal =
					"NationalInstruments.OfflineResultsProcessingUtility.CommandLineReceiver";

				// The suffix makes 32-bit and 64-bit processes find only windows of their own
				// bitness.
				if (Environment.Is64BitProcess)
				{
					retVal += " (64)";
				}
				else
				{
					retVal += " (32)";
				}

				return retVal;
			}
		}

		public static string MutexName
		{
			get { return "NationalInstruments_OfflineResultsProcessingUtility_MUTEX"; }
		}

		#endregion

		#region Private Methods

		static void MainEntryPoint(string[] args)
		{
			ApplicationWrapper.Run(new MainForm(args));
		}

		private static void LaunchOfflineResultsProcessingUtility(string[] args)
		{
			EngineInitializationSettings engineInitializationSettings = new EngineInitializationSettings();
			engineInitializationSettings.SetInternalStartupOption(InternalStartupOptions.OpenInTestMode, 100);

			LaunchTestStandApplicationInNewDomain.LaunchProtected(MainEntryPoint, args,
				"TestStand Offline Results Processing Utility", DisplayError, true);
		}

		private static void DisplayError(string caption, string message)
		{
			MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		private static void SendArgumentsToWindow(IntPtr windowHandle, string[] args, IntPtr mutex)
		{
			try
			{
				// The arguments {"a", "b c"} become "a|b c", so the receiving window has to split
				// on '|'.
				var commandLine = String.Join("|", args);

				object lockObject = new object();
				HandleRef handleRef = new HandleRef(lockObject, windowHandle);
				Win32Wrap.SendStringMessage(handleRef, WM_COPYDATA, commandLine);

				// This keeps lockObject reachable until the send has finished, because the
				// HandleRef needs its wrapper to stay alive during the call.
				GC.KeepAlive(lockObject);
			}
			finally
			{
				ReleaseAndCloseMutex(mutex);
			}
		}

		#endregion

		#region Entry Point

		[STAThread]
		static void Main(string[] args)
		{
			var mutex = Win32Wrap.CreateMutex(MutexName, false);
			// uint.MaxValue waits without a timeout, so starting processes check for the existing
			// window one at a time.
			Win32Wrap.WaitForSingleObject(mutex, uint.MaxValue);
			IntPtr handle = Win32Wrap.FindWindow(TitleForUseExistingWindow);
			if (handle == IntPtr.Zero)
			{
				LaunchOfflineResultsProcessingUtility(args);
			}
			else
			{
				SendArgumentsToWindow(handle, args, mutex);
			}
		}

		public static void ReleaseAndCloseMutex(IntPtr mutex, bool owner = false)
		{
			try
			{
				Win32Wrap.ReleaseMutex(mutex);
				Win32Wrap.CloseHandle(mutex);
			}
			catch (Exception exception)
			{
				// Release and close errors are shown to the user instead of being thrown to the
				// caller.
				MessageBox.Show(exception.Message);
			}
		}
		#endregion
	}
}
