/*
 * Builds a standalone container of Offline Results Generator options with default values, hands it
 * to the configuration dialog, and then prints every option and the dialog's return value. This
 * shows on the console what the dialog left in the object.
 */
using System;
using System.IO;
using NationalInstruments.TestStand.Interop.API;
using ResultProcessingTool;

namespace ConfigureOfflineResultsGenerator
{
	/// <summary>
	/// Does the host's part: TestStand's Offline Results Generator result processing plug-in passes its
	/// configuration object to the configuration dialog and keeps the values when the dialog returns true.
	/// </summary>
	internal static class Program
	{
		[STAThread]
		private static void Main()
		{
			Engine engine = new Engine();
			// An empty, unnamed container. Each dotted path below creates its subproperties,
			// because every set call passes InsertIfMissing.
			PropertyObject configuration = engine.NewPropertyObject(PropertyValueTypes.PropValType_Container, false, "", 0);
			int insert = (int)PropertyOptions.PropOption_InsertIfMissing;
			// The default folder is an OfflineResults subfolder of TestStand's public directory.
			string resultsDirectory = Path.Combine(engine.GetTestStandPath(TestStandPaths.TS_PublicDirectory), "OfflineResults");
			configuration.SetValString("PluginSpecific.Options.Directory", insert, resultsDirectory);
			configuration.SetValBoolean("Base.ProcessOnTheFly", insert, true);
			// The UUT limit is stored as a number, so it is read back with GetValNumber below.
			configuration.SetValNumber("PluginSpecific.Options.MaximumUUTsPerFile", insert, 0);
			configuration.SetValBoolean("PluginSpecific.Options.AutomaticallyStartOfflineResultsProcessingUtility", insert, true);
			configuration.SetValBoolean("PluginSpecific.Options.ExitOfflineResultsProcessingUtilityWhenProcessingCompletes", insert, false);
			configuration.SetValBoolean("PluginSpecific.Options.StartMinimizedToTray", insert, true);

			// Display works on the same object, so any values it writes are what the lines below
			// read.
			bool changed = OfflineResultsGeneratorConfigurationDialog.Display(configuration);

			// The values are read back whatever Display returned, with option 0 for a plain read.
			Console.WriteLine("Directory: " + configuration.GetValString("PluginSpecific.Options.Directory", 0));
			Console.WriteLine("ProcessOnTheFly: " + configuration.GetValBoolean("Base.ProcessOnTheFly", 0));
			Console.WriteLine("MaximumUUTsPerFile: " + configuration.GetValNumber("PluginSpecific.Options.MaximumUUTsPerFile", 0));
			Console.WriteLine("AutomaticallyStartOfflineResultsProcessingUtility: " + configuration.GetValBoolean("PluginSpecific.Options.AutomaticallyStartOfflineResultsProcessingUtility", 0));
			Console.WriteLine("ExitOfflineResultsProcessingUtilityWhenProcessingCompletes: " + configuration.GetValBoolean("PluginSpecific.Options.ExitOfflineResultsProcessingUtilityWhenProcessingCompletes", 0));
			Console.WriteLine("StartMinimizedToTray: " + configuration.GetValBoolean("PluginSpecific.Options.StartMinimizedToTray", 0));
			Console.WriteLine("Display returned: " + changed);
		}
	}
}
