/*
 * Exercises the utility's command line in two ways: by starting the built executable under mono as
 * separate processes, and by building MainForm in-process from an argument array or passing arrays
 * to EvaluateCommandLineArgs on a running form. The in-process tests run on the shared UI thread
 * through UI.Run and use Dialogs to capture and answer every modal window, so a test can assert
 * both on visible state and on exactly which messages appeared. Each test gets its own
 * TestStation, whose public directory is also set explicitly in the environment of each child
 * process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using ResultProcessingToolData;
using TSSyncLib;
using Xunit;

namespace ResultProcessingTool.Tests
{
    public class CommandLineTests
    {
        /// <summary>
        /// Builds a command line with the executable path and each argument wrapped in double
        /// quotes, so an argument with a space such as "Profile 1" arrives as one argument.
        /// </summary>
        private static Process Launch(string publicDirectory, params string[] args)
        {
            var start = new ProcessStartInfo("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OfflineResultsProcessingUtility.exe") + "\" " + string.Join(" ", args.Select(arg => "\"" + arg + "\"")))
            {
                // Needed for the EnvironmentVariables set below to apply to the started process.
                UseShellExecute = false
            };
            start.EnvironmentVariables["TESTSTAND_PUBLIC"] = publicDirectory;
            return Process.Start(start);
        }

        [Fact]
        public void ASecondLaunchHandsItsArgumentsToTheRunningUtility()
        {
            using (var station = new TestStation())
            {
                var first = Launch(station.Public, "/hide-splash-screen");
                // The running instance is ready once a file named after its process id exists in a
                // temp folder keyed by the X display; for DISPLAY ":0" that folder is "_0".
                var receiver = Path.Combine(Path.GetTempPath(), "TestStandStandIn.Windows", Environment.GetEnvironmentVariable("DISPLAY").Replace(':', '_'), first.Id.ToString());
                // Waits up to 30 s; on failure the message shows whether the first process already
                // exited and what the folder holds.
                Assert.True(SpinWait.SpinUntil(() => File.Exists(receiver), 30000), receiver + " exited=" + first.HasExited + " " + string.Join(",", Directory.GetFiles(Path.GetDirectoryName(receiver))));
                var tsr = station.Write("a.tsr", ProcessingTests.Tsr("A", true, "SN-1"));

                // The second launch must exit on its own, yet the .info output for Profile 1 still
                // appears and the first instance stays alive, which is what the test takes as the
                // arguments having been handed to the running instance.
                var second = Launch(station.Public, "/process-files", "Profile 1", tsr);
                Assert.True(second.WaitForExit(20000));
                Assert.True(SpinWait.SpinUntil(() => File.Exists(Path.Combine(station.Public, "OfflineResults", "Profile 1", "Outbox", "a.tsr.info")), 20000));
                Assert.False(first.HasExited);

                // /quit from a third process ends the first one, and the configuration it saves
                // then names Profile 1.
                Assert.True(Launch(station.Public, "/quit").WaitForExit(20000));
                Assert.True(first.WaitForExit(20000));
                Assert.Contains("Profile 1", File.ReadAllText(station.ConfigurationFile));
            }
        }

        [Fact]
        public void FirstLaunchOptionsTakeEffect()
        {
            UI.Run(() =>
            {
                using (var station = new TestStation())
                using (var dialogs = new Dialogs())
                {
                    // The form reports its state on this named queue; it is created before the
                    // form so the test can dequeue the ready state, waiting at most 1 s.
                    var queue = ((ISyncManager)new Engine().GetSyncManager(MainForm.TESTING_QUEUE_NAME)).CreateQueue(MainForm.TESTING_QUEUE_NAME);
                    // Each option is checked below: /tray, /log-level Debug,
                    // /WarnOnLoadingFeatureToggledFiles and /process-files-missing-data set the
                    // matching state, /process-no-profiles leaves the single profile inactive,
                    // /exit-when-done 1 makes the form dispose itself with no exit click, and the
                    // whole launch must show no dialog.
                    var form = new MainForm(new[] { "/tray", "/log-level", "Debug", "/not-interactive", "/process-files-missing-data",
                        "/WarnOnLoadingFeatureToggledFiles", "/exit-when-done", "1", "/process-no-profiles" });
                    Assert.Equal(MainForm.TESTING_STATE_READY, ((PropertyObject)queue.Dequeue(1000)).GetValString("", 0));
                    Assert.True(form.IsInTray);
                    Assert.Equal(LoggingLevel.Debug, Logger.GetInstance().MinimumLoggingLevel);
                    Assert.True(ORPUFeatureToggle.ShowWarningForFeatureToggle);
                    var profiles = UI.Field<ProfileCollection>(form, "mProfilesCollection");
                    Assert.False(profiles.Profiles.Single().Active);
                    Assert.True(profiles.AutomaticallyProcessFilesMissingData);
                    // Pump waits up to its default 15 s for the timed exit.
                    Assert.True(UI.Pump(() => form.IsDisposed));
                    Assert.True(dialogs.Texts.Count == 0, dialogs.All);
                }
            });
        }

        [Fact]
        public void ShellOpenProcessesTheFileWithTheProfileTheUserChooses()
        {
            UI.Run(() =>
            {
                using (var station = new TestStation())
                using (var dialogs = new Dialogs())
                {
                    var form = new MainForm(new[] { "/hide-splash-screen", "/process-no-profiles" });
                    var profile = UI.Field<ProfileCollection>(form, "mProfilesCollection").Profiles.Single();
                    // The first OK click with no profile selected must leave DialogResult at None,
                    // so the dialog stays open; only after the first entry is selected does OK
                    // close it.
                    dialogs.OnDialog = dialog =>
                    {
                        UI.Field<Button>(dialog, "btnOk").PerformClick();
                        Assert.Equal(DialogResult.None, dialog.DialogResult);
                        UI.Field<ListBox>(dialog, "lstProfiles").SelectedIndex = 0;
                        UI.Field<Button>(dialog, "btnOk").PerformClick();
                    };
                    // The file path is followed by a trailing space; the file must still reach the
                    // chosen profile's outbox.
                    form.EvaluateCommandLineArgs(new[] { "/shellopen", station.Write("clicked.tsr", ProcessingTests.Tsr("C", false, "SN-1")) + " " }, false);
                    Assert.StartsWith("AskForProfileDialog", dialogs.All);
                    Assert.True(UI.Pump(() => File.Exists(Path.Combine(profile.OutboxDirectory, "clicked.tsr"))));
                    // Processing one shell-opened file does not activate the chosen profile.
                    Assert.False(profile.Active);
                    UI.Exit(form);
                }
            });
        }

        [Fact]
        public void WrongArgumentsShowTheHelpWithTheirErrors()
        {
            UI.Run(() =>
            {
                using (new TestStation())
                using (var dialogs = new Dialogs())
                {
                    var form = UI.Start();
                    // Each pair holds bad arguments and a fragment the resulting help dialog must
                    // contain besides the usage text.
                    var cases = new[]
                    {
                        Tuple.Create(new[] { "/bogus" }, "/bogus"),
                        Tuple.Create(new[] { "/exit-when-done", "soon" }, "whole number of seconds"),
                        Tuple.Create(new[] { "/process-files" }, "/process-files"),
                        Tuple.Create(new[] { "/process-profiles" }, "/process-profiles"),
                        Tuple.Create(new[] { "/process-all-profiles", "/process-no-profiles" }, "Specify only one"),
                        Tuple.Create(new[] { "/process-profiles", "Nope" }, "'Nope'"),
                        Tuple.Create(new[] { "/env", "/elsewhere" }, "/elsewhere")
                    };
                    foreach (var wrong in cases)
                    {
                        form.EvaluateCommandLineArgs(wrong.Item1, false);
                        // Array.IndexOf gives the case's position, so after case k (counting from
                        // 0) exactly k+1 dialogs must be recorded: one dialog per bad argument
                        // list, no more.
                        Assert.True(UI.Pump(() => dialogs.Texts.Count == Array.IndexOf(cases, wrong) + 1), dialogs.All);
                        Assert.Contains(wrong.Item2, dialogs.Texts.Last());
                        Assert.Contains("/process-files <profile>", dialogs.Texts.Last());
                    }
                    // Valid arguments on the already running form add no dialog; /tray at this
                    // point is only logged, under LOG_TRAY_STATE_NOT_ON_FIRST_LAUNCH.
                    form.EvaluateCommandLineArgs(new[] { "/log-level", "Trace" }, false);
                    form.EvaluateCommandLineArgs(new[] { "/tray" }, false);
                    Assert.Equal(cases.Length, dialogs.Texts.Count);
                    // The handler is read by invoking the property's getter under its accessor
                    // name, since Call only looks up methods.
                    var log = (OfflineProcessingUtilityProfilesControl.LogMessageHandler)UI.Call(form, "get_logMessageHandler");
                    Assert.Contains(log.Messages, message => message.Symbol == "LOG_TRAY_STATE_NOT_ON_FIRST_LAUNCH");
                    UI.Exit(form);
                }
            });
        }
    }
}
