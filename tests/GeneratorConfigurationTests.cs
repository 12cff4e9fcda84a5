/*
 * Checks that the generator configuration dialog writes its edits back into a property object on
 * OK, leaves the object alone on Cancel, and clears its wait cursor on its own thread after
 * launching the processing utility. Values reads the six option paths in a fixed order so the
 * state after each Display call can be compared against one expected array, while Dialogs fills in
 * the dialog through OnDialog.
 */
using System;
using System.IO;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using Xunit;

namespace ResultProcessingTool.Tests
{
    public class GeneratorConfigurationTests
    {
        /// <summary>
        /// Numbers come back as double, hence 25.0 in the expected array.
        /// </summary>
        private static object[] Values(PropertyObject configuration)
        {
            return new object[]
            {
                configuration.GetValString("PluginSpecific.Options.Directory", 0),
                configuration.GetValBoolean("Base.ProcessOnTheFly", 0),
                configuration.GetValNumber("PluginSpecific.Options.MaximumUUTsPerFile", 0),
                configuration.GetValBoolean("PluginSpecific.Options.AutomaticallyStartOfflineResultsProcessingUtility", 0),
                configuration.GetValBoolean("PluginSpecific.Options.ExitOfflineResultsProcessingUtilityWhenProcessingCompletes", 0),
                configuration.GetValBoolean("PluginSpecific.Options.StartMinimizedToTray", 0)
            };
        }

        [Fact]
        public void DisplayReturnsTheChangedDirectoryAndLimitOnOkAndChangesNothingOnCancel()
        {
            UI.Run(() =>
            {
                using (var station = new TestStation())
                using (var dialogs = new Dialogs())
                {
                    // An empty container; InsertIfMissing lets each dotted path be created as it
                    // is set.
                    var configuration = new Engine().NewPropertyObject(PropertyValueTypes.PropValType_Container, false, "", 0);
                    var insert = (int)PropertyOptions.PropOption_InsertIfMissing;
                    configuration.SetValString("PluginSpecific.Options.Directory", insert, "/results/line 0");
                    configuration.SetValBoolean("Base.ProcessOnTheFly", insert, false);
                    configuration.SetValNumber("PluginSpecific.Options.MaximumUUTsPerFile", insert, 10);
                    configuration.SetValBoolean("PluginSpecific.Options.AutomaticallyStartOfflineResultsProcessingUtility", insert, true);
                    configuration.SetValBoolean("PluginSpecific.Options.ExitOfflineResultsProcessingUtilityWhenProcessingCompletes", insert, true);
                    configuration.SetValBoolean("PluginSpecific.Options.StartMinimizedToTray", insert, true);
                    dialogs.OnDialog = dialog =>
                    {
                        dialog.Controls["directoryTextBox"].Text = "/results/line " + dialogs.Texts.Count;
                        ((NumericUpDown)dialog.Controls["numberOfUUTsNumericUpDown"]).Value = 20 + 5 * dialogs.Texts.Count;
                    };

                    Assert.True(OfflineResultsGeneratorConfigurationDialog.Display(configuration));
                    Assert.StartsWith("Offline Results Generator Configuration: Start Minimized to System Tray Open Offline Processing Utility Help 10 ", dialogs.Texts[0]);
                    Assert.EndsWith(" ... /results/line 0", dialogs.Texts[0]);
                    var changed = new object[] { "/results/line 1", false, 25.0, true, true, true };
                    Assert.Equal(changed, Values(configuration));

                    dialogs.Answer = DialogResult.Cancel;
                    Assert.False(OfflineResultsGeneratorConfigurationDialog.Display(configuration));
                    Assert.Equal(changed, Values(configuration));

                    // Places an executable at the path chosen by process bitness and fills it with
                    // a copy of /bin/true, so the open button has a program that exits at once.
                    var utility = station.Write("Tools/Offline Results Processing Utility/" + (Environment.Is64BitProcess ? "64-bit" : "32-bit") + "/OfflineResultsProcessingUtility.exe", "");
                    File.Copy("/bin/true", utility, true);
                    var waitCursorClearedOnItsThread = false;
                    dialogs.OnDialog = dialog =>
                    {
                        UI.Field<Button>(dialog, "openOfflineUtilityButton").PerformClick();
                        // The flag is overwritten on every cursor change and ends true only if the
                        // last change leaves the wait cursor off and happens on the dialog's own
                        // thread; the pump waits up to 6 s for that.
                        dialog.CursorChanged += (sender, e) => waitCursorClearedOnItsThread = !dialog.UseWaitCursor && !dialog.InvokeRequired;
                        UI.Pump(() => !dialog.UseWaitCursor, 6000);
                    };
                    // Answer is still Cancel here, and the return value is not checked.
                    OfflineResultsGeneratorConfigurationDialog.Display(configuration);
                    Assert.True(waitCursorClearedOnItsThread);
                }
            });
        }
    }
}
