using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;

namespace ResultProcessingTool
{
	// Run (elevated) by the settings dialog: starts the utility with Windows, or stops doing so when it already does.
	// Exits with 0, or 1 when the registry cannot be written.
	static class Program
	{
		private const string RUN_KEY = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
		private const string VALUE_NAME = "Offline Processing Utility";
		private const string UTILITY_FILE_NAME = "OfflineResultsProcessingUtility.exe";

		static int Main()
		{
			try
			{
				using ( var runKey = Registry.LocalMachine.CreateSubKey( RUN_KEY ) )
				{
					if ( runKey.GetValue( VALUE_NAME ) != null )
						runKey.DeleteValue( VALUE_NAME );
					else
					{
						var directory = Path.GetDirectoryName( Assembly.GetEntryAssembly().Location );
						runKey.SetValue( VALUE_NAME, "\"" + Path.Combine( directory, UTILITY_FILE_NAME ) + "\" /tray" );
					}
					runKey.Flush();
				}
				return 0;
			}
			catch ( Exception )
			{
				return 1;
			}
		}
	}
}
