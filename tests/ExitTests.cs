/*
 * Drives the main form through exit, through startup with broken configuration files and through
 * startup without the required station setting, checking which dialogs appear and what survives.
 * Each test writes station files into its TestStation before UI.Start or new MainForm reads them,
 * then uses Dialogs to read the messages and, where needed, to steer answers through Answer and
 * OnDialog. The first test also relies on the window bounds being saved on exit and restored by
 * the next start.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NationalInstruments.TestStand.Utility;
using ResultProcessingToolData;
using Xunit;

namespace ResultProcessingTool.Tests
{
    // Exit, the configuration file and the window layout.
    public class ExitTests
    {
        [Fact]
        public void ExitWhileProcessingAsksFirstAndTerminateAllEndsTheExecutions()
        {
            UI.Run(() =>
            {
                using (var station = new TestStation())
                using (var dialogs = new Dialogs())
                {
                    // BreakOnFirstStep keeps the execution halted, so the inbox file stays in the
                    // Processing state while exit is attempted.
                    var settings = station.Write("Cfg/Station.ini", "BreakOnFirstStep = True\n");
                    var form = UI.Start();
                    var profiles = UI.Field<ProfileCollection>(form, "mProfilesCollection");
                    var inboxFile = Path.Combine(profiles.Profiles.Single().InboxDirectory, "a.tsr");
                    File.WriteAllText(inboxFile, ProcessingTests.Tsr("A", true, "SN-1"));
                    Assert.True(UI.Pump(() => profiles.Profiles.Single().UnprocessedFiles.Values.Any(file => file.ProcessingState == ProcessingState.Processing)));
                    // Set while running so the later start can be checked for these exact bounds.
                    form.Bounds = new Rectangle(40, 50, 900, 520);

                    // Answering No to the running-executions question cancels exit: the form stays
                    // and its mDeleteTimer keeps running.
                    dialogs.Answer = DialogResult.No;
                    UI.Click(form, "exitMenuItem");
                    Assert.False(form.IsDisposed);
                    Assert.True(UI.Field<Timer>(form, "mDeleteTimer").Enabled);
                    Assert.Contains("Executions are still running", dialogs.Texts.Single());

                    // Yes moves on to the incomplete-executions prompt, where Cancel must again
                    // leave both the form and processing untouched.
                    dialogs.Answer = DialogResult.Yes;
                    dialogs.OnDialog = dialog =>
                    {
                        if (dialog is PromptForIncompleteExecutionsDialog)
                        {
                            UI.Field<Button>(dialog, "mCancelBtn").PerformClick();
                        }
                    };
                    UI.Click(form, "exitMenuItem");
                    Assert.False(form.IsDisposed || profiles.ProcessingShutDown);

                    // Answer None keeps Dialogs from overriding any result, so this handler alone
                    // decides: Terminate All on the prompt, Yes on every other dialog.
                    dialogs.Answer = DialogResult.None;
                    dialogs.OnDialog = dialog =>
                    {
                        if (dialog is PromptForIncompleteExecutionsDialog)
                        {
                            UI.Field<Button>(dialog, "mTermAllBtn").PerformClick();
                        }
                        else
                        {
                            dialog.DialogResult = DialogResult.Yes;
                        }
                    };
                    UI.Exit(form);
                    Assert.Equal(5, dialogs.Texts.Count);
                    // Ending the executions leaves the input file in the inbox.
                    Assert.True(File.Exists(inboxFile));

                    // The next start runs with default station settings and must restore the
                    // bounds set before exit.
                    File.Delete(settings);
                    var second = UI.Start();
                    Assert.Equal(new Rectangle(40, 50, 900, 520), second.Bounds);
                    UI.Exit(second);
                }
            });
        }

        [Fact]
        public void BrokenConfigurationsAreReportedAndTheRestLoads()
        {
            UI.Run(() =>
            {
                using (var station = new TestStation())
                using (var dialogs = new Dialogs())
                {
                    // A value the reader cannot parse yields exactly one error dialog, and the
                    // form still starts with a single profile.
                    station.Write("Cfg/ResultProcessing.cfg", "Configurations = not a value\n");
                    var form = UI.Start();
                    Assert.Contains("Could not read the configuration file", dialogs.Texts.Single());
                    Assert.Single(UI.Field<ProfileCollection>(form, "mProfilesCollection").Profiles);
                    UI.Exit(form);

                    dialogs.Texts.Clear();
                    var inbox = Directory.CreateDirectory(Path.Combine(station.Public, "In")).FullName;
                    // Key prefix for each profile, {0} being its index; for the first profile the
                    // name line reads
                    // OfflineProcessingUtilityConfigurationSet.Profiles[0].ProfileName = "Good".
                    const string profile = "OfflineProcessingUtilityConfigurationSet.Profiles[{0}].";
                    // Four profiles under configuration {C1}: Good has a real inbox and is active
                    // on startup, UnknownGuid points at configuration {C9}, NoCallbacks names a
                    // callbacks file missing.seq, and Corrupted has no ProfileInbox line. The
                    // doubled braces produce GUIDs such as {G0}.
                    station.Write("Cfg/ResultProcessing.cfg", "Configurations[0].Name = \"Configuration 1\"\nConfigurations[0].GUID = \"{C1}\"\n"
                        + string.Concat(new[] { "Good", "UnknownGuid", "NoCallbacks", "Corrupted" }.Select((name, i) =>
                            string.Format(profile + "ProfileName = \"{1}\"\n", i, name)
                            + string.Format(profile + "ProfileGuid = \"{{G{0}}}\"\n", i)
                            + (name == "Corrupted" ? "" : string.Format(profile + "ProfileInbox = \"{1}\"\n", i, name == "Good" ? inbox : ""))
                            + string.Format(profile + "ProfileOutbox = \"\"\n" + profile + "ProfileActiveOnStartup = {1}\n", i, name == "Good" ? "True" : "False")
                            + string.Format(profile + "ProfileCallbacksFilePath = \"{1}\"\n", i, name == "NoCallbacks" ? "missing.seq" : "")
                            + string.Format(profile + "ProfileResultProcessingConfigurationID = \"{1}\"\n", i, name == "UnknownGuid" ? "{C9}" : "{C1}"))));
                    var second = UI.Start();
                    // All four problems arrive in a single message, only Corrupted is left out of
                    // the loaded list, and Good keeps its active state.
                    var message = dialogs.Texts.Single();
                    Assert.True(new[] { "corrupted", "Corrupted", "could not be found", "UnknownGuid", "could not be loaded", "NoCallbacks" }.All(message.Contains), message);
                    var loaded = UI.Field<ProfileCollection>(second, "mProfilesCollection").Profiles;
                    Assert.Equal(new[] { "Good", "UnknownGuid", "NoCallbacks" }, loaded.Select(p => p.Name));
                    Assert.True(loaded.First().Active);
                    UI.Exit(second);
                }
            });
        }

        [Fact]
        public void WithoutTheNewProcessModelsTheUtilitySaysSoAndDoesNotRun()
        {
            UI.Run(() =>
            {
                using (var station = new TestStation())
                using (var dialogs = new Dialogs())
                {
                    // With NewModelsActive off, Run must return after one message about legacy
                    // process models, and the form never becomes visible.
                    station.Write("Cfg/Station.ini", "NewModelsActive = False\n");
                    var form = new MainForm(new[] { "/hide-splash-screen" });
                    ApplicationWrapper.Run(form);
                    Assert.Contains("legacy process models", dialogs.Texts.Single());
                    Assert.False(form.Visible);
                    form.Dispose();
                }
            });
        }
    }
}
