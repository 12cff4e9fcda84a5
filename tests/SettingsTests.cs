/*
 * Tests of the settings dialog and its effects on the running utility: the default callbacks file,
 * persisted values, delete rules for processed files, the launch-on-startup registry value, help,
 * the log viewer and range checks. Most tests run through WithUtility, which wraps UI.Run, a fresh
 * TestStation, a Dialogs object and a started main form. InSettings opens the modal settings
 * dialog and queues the test's action into that dialog's own message loop. RunValue and
 * SetRunValue read and write the Windows Run value under HKLM, and the startup test puts the old
 * value back in a finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Interop.UI.Ax;
using OfflineProcessingUtilityProfilesControl;
using ResultProcessingToolData;
using Xunit;

namespace ResultProcessingTool.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// The Run key that Windows reads at logon; the startup test checks RUN_VALUE under it.
        /// </summary>
        private const string RUN_KEY = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run";
        private const string RUN_VALUE = "Offline Processing Utility";
        private const string RAW_RESULTS = "ID = \"{0}\"\nUUTResults[0].SerialNumber = \"SN-1\"\nUUTResults[0].Status = \"Passed\"\nComplete = True\n";
        /// <summary>
        /// Part of the text of the confirmation shown before a delete option that removes files
        /// takes effect.
        /// </summary>
        private const string DELETE_WARNING = "Processed results files will be deleted automatically";

        #region Helpers

        // Runs body on the UI thread with the utility started on a new station; exits it afterwards unless body did.
        private static void WithUtility(Action<MainForm, TestStation, Dialogs> body)
        {
            UI.Run(() =>
            {
                using (var station = new TestStation())
                using (var dialogs = new Dialogs())
                {
                    var form = UI.Start();
                    body(form, station, dialogs);
                    // body may already have exited the form, for example to restart the utility,
                    // so Exit is called only if the form is still open.
                    if (!form.IsDisposed)
                    {
                        UI.Exit(form);
                    }
                }
            });
        }

        // Opens File > Settings and runs act inside the dialog's own message loop, where the dialogs that act
        // opens are answered too (by other, if given, then with dialogs.Answer); act closes the dialog.
        private static void InSettings(MainForm form, Dialogs dialogs, Action<OfflineProcessingUtilitySettingsDialog> act, Action<Form> other = null)
        {
            dialogs.OnDialog = dialog =>
            {
                var settings = dialog as OfflineProcessingUtilitySettingsDialog;
                if (settings == null)
                {
                    other?.Invoke(dialog);
                    return;
                }
                // Answer is None while the settings dialog itself is handed over, so the dialog
                // stays open. The queued action runs once the dialog's loop is pumping and sets
                // Answer back to OK for the message boxes that act opens.
                dialogs.Answer = DialogResult.None;
                settings.BeginInvoke((Action)(() =>
                {
                    dialogs.Answer = DialogResult.OK;
                    act(settings);
                }));
            };
            // The dialog is modal, so the hooks are reset only after act has closed it; later
            // dialogs then go back to the default OK answer.
            UI.Click(form, "settingsMenuItem");
            dialogs.OnDialog = null;
            dialogs.Answer = DialogResult.OK;
        }

        // Sets the delete option in File > Settings and confirms the warning.
        private static void SetDeleteOption(MainForm form, Dialogs dialogs, DeleteFilesOption option, int days = 1, int files = 1)
        {
            InSettings(form, dialogs, settings =>
            {
                settings.DeleteFilesOption = option;
                settings.NumberOfDaysForDelete = days;
                settings.NumberOfFilesForDelete = files;
                // Yes confirms the delete warning that OK raises when the option changes to one
                // that deletes files.
                dialogs.Answer = DialogResult.Yes;
                Click(settings, "okButton");
            });
        }

        private static T Control<T>(Form dialog, string name)
        {
            return UI.Field<T>(dialog, name);
        }

        private static void Click(Form dialog, string button)
        {
            Control<Button>(dialog, button).PerformClick();
        }

        private static DeserializationProfile Profile(MainForm form)
        {
            return UI.Field<ProfileCollection>(form, "mProfilesCollection").Profiles.Single();
        }

        private static void DropRawResultsFile(DeserializationProfile profile, string name)
        {
            File.WriteAllText(Path.Combine(profile.InboxDirectory, name), string.Format(RAW_RESULTS, Guid.NewGuid()));
        }

        private static string RunValue()
        {
            using (var key = Registry.LocalMachine.OpenSubKey(RUN_KEY))
            {
                // Returns null when either the key or the value is missing.
                return key == null ? null : (string)key.GetValue(RUN_VALUE);
            }
        }

        private static void SetRunValue(string value)
        {
            // Leaves the registry alone when the value already matches; this also keeps
            // DeleteValue from being called on a value that is absent.
            if (value == RunValue())
            {
                return;
            }
            using (var key = Registry.LocalMachine.CreateSubKey(RUN_KEY))
            {
                if (value == null)
                {
                    key.DeleteValue(RUN_VALUE);
                }
                else
                {
                    key.SetValue(RUN_VALUE, value);
                }
                // Flush writes the change at once, before the utility or the helper process reads
                // the key.
                key.Flush();
            }
        }

        #endregion

        [Fact]
        public void DefaultCallbacksFileIsCheckedShownAndUsedByProfilesWithoutTheirOwn()
        {
            WithUtility((form, station, dialogs) =>
            {
                var callbacks = station.Write("Callbacks.seq", "");
                var missing = Path.Combine(station.Public, "Missing.seq");
                var errors = new List<string>();
                string browsed = null;
                InSettings(form, dialogs, settings =>
                {
                    var box = Control<TextBox>(settings, "defaultCallbacksFilePathTextBox");
                    var errorProvider = Control<ErrorProvider>(settings, "defaultCallbacksFilePathErrorProvider");
                    // The validation handler is called directly with a path that does not exist,
                    // and the error text it sets is recorded.
                    box.Text = missing;
                    UI.Call(settings, "defaultCallbacksFilePathTextBox_Validating", box, new System.ComponentModel.CancelEventArgs());
                    errors.Add(errorProvider.GetError(box));
                    // Browse opens a file dialog, which the second handler below fills in and
                    // accepts; after that the box holds the chosen path and the error is cleared
                    // to "".
                    Click(settings, "browseButton");
                    browsed = box.Text;
                    errors.Add(errorProvider.GetError(box));
                    Click(settings, "okButton");
                }, fileDialog =>
                {
                    // The editable combo box of the file dialog is its file name field; typing the
                    // path there and clicking Open picks the file.
                    fileDialog.Controls.OfType<ComboBox>().Single(box => box.DropDownStyle == ComboBoxStyle.DropDown).Text = callbacks;
                    fileDialog.Controls.OfType<Button>().Single(button => button.Text == "Open").PerformClick();
                });
                Assert.StartsWith("Could not load the callbacks file '" + missing + "'", errors[0]);
                Assert.Equal(new[] { callbacks, "" }, new[] { browsed, errors[1] });
                // The status bar shows only the file name of the default callbacks file.
                Assert.Equal("Default Callbacks File: Callbacks.seq", UI.Field<AxStatusBar>(form, "axStatusBar").Panes["DefaultCallbacksFile"].Caption);

                // The only profile has no callbacks file of its own, so its report must name the
                // default one; reports are found by searching all folders under station.Public for
                // "<name>_Report.txt".
                DropRawResultsFile(Profile(form), "Unit.tsr");
                Assert.True(UI.Pump(() => Directory.GetFiles(station.Public, "Unit_Report.txt", SearchOption.AllDirectories).Any()));
                var report = Directory.GetFiles(station.Public, "Unit_Report.txt", SearchOption.AllDirectories).Single();
                Assert.Contains("Callbacks file: " + callbacks, File.ReadAllText(report));
            });
        }

        [Fact]
        public void EverySettingIsAppliedAtOnceAndKeptForTheNextStart()
        {
            WithUtility((form, station, dialogs) =>
            {
                string[] levels = null;
                InSettings(form, dialogs, settings =>
                {
                    // The level is set below from the enum value, so the combo order must match
                    // the enum order; the list assertion below pins that order, with Warn at index
                    // 3.
                    levels = Control<ComboBox>(settings, "cboLoggingLevels").Items.Cast<string>().ToArray();
                    Control<RadioButton>(settings, "deleteNumberOfFilesRadio").Checked = true;
                    Control<NumericUpDown>(settings, "deleteNumberOfFilesNumeric").Value = 7;
                    Control<NumericUpDown>(settings, "deleteAfterDaysNumeric").Value = 3;
                    Control<NumericUpDown>(settings, "maximumConcurrencyNumeric").Value = 5;
                    Control<NumericUpDown>(settings, "reportsShownNumeric").Value = 5;
                    Control<ComboBox>(settings, "cboLoggingLevels").SelectedIndex = (int)LoggingLevel.Warn;
                    dialogs.Answer = DialogResult.Yes;
                    Click(settings, "okButton");
                });
                Assert.Equal(new[] { "Trace", "Debug", "Info", "Warning", "Error", "Fatal", "Off" }, levels);
                Assert.Contains(DELETE_WARNING, dialogs.All);
                Assert.Equal(5, UI.Field<ProfileCollection>(form, "mProfilesCollection").MaximumConcurrency);
                Assert.Equal(LoggingLevel.Warn, Logger.GetInstance().MinimumLoggingLevel);

                var profile = Profile(form);
                var reports = UI.Field<ComboBox>(form, "mReportsComboBox");
                // Each file is dropped only after the previous report appears, so six reports are
                // made one after another while the combo box keeps just the five allowed by the
                // setting.
                for (var i = 0; i < 6; ++i)
                {
                    DropRawResultsFile(profile, "Unit" + i + ".tsr");
                    Assert.True(UI.Pump(() => reports.Items.Cast<object>().Any(report => reports.GetItemText(report).StartsWith("Unit" + i + "_Report"))));
                }
                Assert.Equal(5, reports.Items.Count);
                UI.Exit(form);

                // A fresh start must show every value set in the first run when the dialog is
                // opened again and cancelled.
                var second = UI.Start();
                object[] kept = null;
                InSettings(second, dialogs, settings =>
                {
                    kept = new object[] { settings.DeleteFilesOption, settings.NumberOfFilesForDelete, settings.NumberOfDaysForDelete,
                        settings.MaximumConcurrency, settings.NumberOfReportsToShow, settings.MinimumLoggingLevel };
                    Click(settings, "cancelButton");
                });
                Assert.Equal(new object[] { DeleteFilesOption.AfterNumberOfFiles, 7, 3, 5, 5, LoggingLevel.Warn }, kept);
                UI.Exit(second);
            });
        }

        [Fact]
        public void DeletingImmediatelyEmptiesTheOutboxOfProcessedFiles()
        {
            WithUtility((form, station, dialogs) =>
            {
                SetDeleteOption(form, dialogs, DeleteFilesOption.Immediately);
                var profile = Profile(form);
                DropRawResultsFile(profile, "Unit.tsr");
                Assert.True(UI.Pump(() => Directory.GetFiles(station.Public, "Unit_Report.txt", SearchOption.AllDirectories).Any()));
                // After the report appears, the pump waits up to 3000 ms for both inbox and outbox
                // to be empty.
                Assert.True(UI.Pump(() => !Directory.EnumerateFiles(profile.OutboxDirectory).Any() && !Directory.EnumerateFiles(profile.InboxDirectory).Any(), 3000));
            });
        }

        // The button runs OfflineResultsProcessingUtilityUAC.exe beside Application.ExecutablePath, which here is the
        // test host outside this project: the test runs the exe beside the utility, as the button does.
        [Fact]
        public void LaunchOnStartupTogglesTheRunValueAndTheButtonText()
        {
            // The current value is saved and then removed, so the test starts from "not launching"
            // and the finally block restores the machine's setting.
            var original = RunValue();
            try
            {
                SetRunValue(null);
                WithUtility((form, station, dialogs) =>
                {
                    var seen = new List<string>();
                    InSettings(form, dialogs, settings =>
                    {
                        // The first pass reads the starting state. Each later pass runs the
                        // helper, which must exit with code 0 within 5 s, and then refreshes the
                        // texts, so the value goes absent, present, absent, present.
                        for (var i = 0; i < 4; ++i)
                        {
                            if (i > 0)
                            {
                                var uac = System.Diagnostics.Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OfflineResultsProcessingUtilityUAC.exe"));
                                Assert.True(uac.WaitForExit(5000) && uac.ExitCode == 0);
                                UI.Call(settings, "UpdateLaunchOnStartupButtonText");
                            }
                            seen.Add(Control<Label>(settings, "launchOnStartupLabel").Text + "|" + Control<Button>(settings, "launchOnStartupButton").Text);
                        }
                        Click(settings, "cancelButton");
                    });
                    var notLaunching = "The utility does not start when Windows starts.|Launch on Startup";
                    var launching = "The utility starts when Windows starts.|Remove from Startup";
                    Assert.Equal(new[] { notLaunching, launching, notLaunching, launching }, seen);
                    // After three toggles the value is present: the quoted path of the utility
                    // beside the test host, followed by /tray.
                    Assert.Equal("\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OfflineResultsProcessingUtility.exe") + "\" /tray", RunValue());
                });
            }
            finally
            {
                SetRunValue(original);
            }
        }

        [Fact]
        public void HelpButtonAndF1ShowTheSettingsHelpTopic()
        {
            WithUtility((form, station, dialogs) =>
            {
                InSettings(form, dialogs, settings =>
                {
                    // The help button and F1 each show one message naming the same topic, so
                    // exactly two such messages are expected.
                    Click(settings, "helpButton");
                    UI.Call(settings, "OnKeyUp", new KeyEventArgs(Keys.F1));
                    Click(settings, "cancelButton");
                });
                Assert.Equal(2, dialogs.Texts.Count(text => text.Contains("Requested help topic: 9951")));
            });
        }

        [Fact]
        public void LogViewerListsTheMessagesFromTheChosenLevelAndNewOnesUntilClosed()
        {
            WithUtility((form, station, dialogs) =>
            {
                // Debug is saved here so that the second start logs reading its configuration at
                // that level.
                InSettings(form, dialogs, settings =>
                {
                    settings.MinimumLoggingLevel = LoggingLevel.Debug;
                    Click(settings, "okButton");
                });
                UI.Exit(form);

                var second = UI.Start();
                UI.Click(second, "logViewerMenuItem");
                var viewer = Application.OpenForms.OfType<LogViewerDialog>().Single();
                Assert.Equal("Log Viewer", viewer.Text);
                var messages = UI.Field<ListView>(UI.Field<LogViewerControl>(viewer, "mLogViewerPanel"), "mMessagesList").Items.Cast<ListViewItem>();
                Func<ListViewItem, string> text = item => item.SubItems[1].Text + "|" + item.SubItems[2].Text;
                // Messages logged at startup, before the viewer opened, are listed as well.
                Assert.Contains(messages, item => text(item).StartsWith("Debug|Read the configuration: default callbacks file '', delete option DoNotDelete"));

                InSettings(second, dialogs, settings =>
                {
                    // After the level is raised to Info, the Debug call below is dropped and only
                    // the Info message, formatted from its key with "at", is added.
                    settings.MinimumLoggingLevel = LoggingLevel.Info;
                    Click(settings, "okButton");
                });
                var count = messages.Count();
                Logger.GetInstance().Debug("LOG_READ_PROFILE", "below");
                Logger.GetInstance().Info("LOG_READ_PROFILE", "at");
                Assert.True(UI.Pump(() => messages.Count() > count));
                Assert.Equal(new[] { "Info|Read the profile 'at'." }, messages.Skip(count).Select(text));

                // Reads the handler stored in the form's logMessageHandler property so its event
                // can be checked after the viewer closes.
                var handler = UI.Field<LogMessageHandler>(second, "<logMessageHandler>k__BackingField");
                viewer.Close();
                // Once the viewer is closed, the MessageLogged event has no handlers left.
                Assert.Null(typeof(LogMessageHandler).GetField("MessageLogged", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(handler));
                UI.Exit(second);
            });
        }

        // A processed file's date is its .info file's, or its own when it has none.
        [Fact]
        public void DeleteRulesGoByTheDateOfTheInfoFile()
        {
            WithUtility((form, station, dialogs) =>
            {
                var outbox = Profile(form).OutboxDirectory;
                Func<string, string> file = name => Path.Combine(outbox, name + ".tsr");
                Action<string, double, double?> write = (name, hoursOld, infoHoursOld) =>
                {
                    File.WriteAllText(file(name), "");
                    File.SetLastWriteTime(file(name), DateTime.Now.AddHours(-hoursOld));
                    if (infoHoursOld != null)
                    {
                        File.WriteAllText(file(name) + ".info", "");
                        File.SetLastWriteTime(file(name) + ".info", DateTime.Now.AddHours(-infoHoursOld.Value));
                    }
                };
                // OldInfo is new but its .info file is 48 h old; OldNoInfo is 72 h old with no
                // .info; FreshInfo is 72 h old but its .info is 3 h old.
                write("OldInfo", 0, 48);
                write("OldNoInfo", 72, null);
                write("FreshInfo", 72, 3);
                write("Newer", 2, 2);
                write("Newest", 1, 1);
                Func<string> left = () => string.Join(" ", Directory.GetFiles(outbox).Select(Path.GetFileName).OrderBy(name => name));
                // Waits a fixed 1500 ms, then checks that all nine files (five .tsr, four .info)
                // are still there before any delete rule is set.
                UI.Pump(() => false, 1500);
                Assert.Equal(9, Directory.GetFiles(outbox).Length);

                // With a limit of one day, OldInfo (48 h by its .info) and OldNoInfo (72 h) go,
                // while FreshInfo stays because its .info is only 3 h old.
                SetDeleteOption(form, dialogs, DeleteFilesOption.AfterDays, days: 1);
                Assert.True(UI.Pump(() => !File.Exists(file("OldInfo")) && !File.Exists(file("OldNoInfo")), 3000), left());
                Assert.Equal("FreshInfo.tsr FreshInfo.tsr.info Newer.tsr Newer.tsr.info Newest.tsr Newest.tsr.info", left());

                // Keeping two files leaves the newest by .info date, Newest (1 h) and Newer (2 h),
                // so FreshInfo (3 h) is deleted; on failure the message lists the remaining files.
                SetDeleteOption(form, dialogs, DeleteFilesOption.AfterNumberOfFiles, files: 2);
                Assert.True(UI.Pump(() => !File.Exists(file("FreshInfo")), 3000), left());
                Assert.Equal("Newer.tsr Newer.tsr.info Newest.tsr Newest.tsr.info", left());
            });
        }

        [Fact]
        public void DialogRejectsValuesOutOfRangeAndWarnsBeforeFilesAreDeleted()
        {
            UI.Run(() =>
            {
                using (var station = new TestStation())
                using (var dialogs = new Dialogs())
                using (var settings = new OfflineProcessingUtilitySettingsDialog(new Engine()))
                {
                    // The upper limit is min(16, four per processor) and this is one more; with 2
                    // processors the limit is 8 and the value tried is 9.
                    var tooMany = Math.Min(16, Environment.ProcessorCount * 4) + 1;
                    // Each out-of-range value set here shows its own error message, in the order
                    // of the setters.
                    settings.NumberOfDaysForDelete = 0;
                    settings.NumberOfFilesForDelete = 0;
                    settings.MaximumConcurrency = tooMany;
                    settings.NumberOfReportsToShow = 4;
                    Assert.Equal(new[]
                    {
                        "Error: The value 0 is not a valid number of days.",
                        "Error: The value 0 is not a valid number of files.",
                        "Error: The value " + tooMany + " is not a valid number of files to process simultaneously.",
                        "Error: The value 4 is not a valid number of reports to show."
                    }, dialogs.Texts);
                    dialogs.Texts.Clear();

                    settings.Show();
                    var results = new List<DialogResult>();
                    // Each call sets the saved and chosen delete options, clears DialogResult,
                    // sets the warning answer, clicks OK and records the result.
                    Action<DeleteFilesOption, DeleteFilesOption, DialogResult> ok = (original, chosen, answer) =>
                    {
                        settings.OriginalDeleteFilesOption = original;
                        settings.DeleteFilesOption = chosen;
                        settings.DialogResult = DialogResult.None;
                        dialogs.Answer = answer;
                        Click(settings, "okButton");
                        results.Add(settings.DialogResult);
                    };
                    // Switching from DoNotDelete to Immediately with the warning answered No
                    // leaves DialogResult None, so the dialog is not accepted.
                    ok(DeleteFilesOption.DoNotDelete, DeleteFilesOption.Immediately, DialogResult.No);
                    ok(DeleteFilesOption.DoNotDelete, DeleteFilesOption.AfterDays, DialogResult.Yes);
                    // Choosing AfterDays enables the days box and disables the files box.
                    Assert.True(Control<NumericUpDown>(settings, "deleteAfterDaysNumeric").Enabled && !Control<NumericUpDown>(settings, "deleteNumberOfFilesNumeric").Enabled);
                    // The last two calls raise no warning: the first keeps the option unchanged,
                    // the second switches to DoNotDelete. Both are accepted even with No, which
                    // leaves two warnings in all.
                    ok(DeleteFilesOption.AfterDays, DeleteFilesOption.AfterDays, DialogResult.No);
                    ok(DeleteFilesOption.AfterDays, DeleteFilesOption.DoNotDelete, DialogResult.No);
                    Assert.Equal(new[] { DialogResult.None, DialogResult.OK, DialogResult.OK, DialogResult.OK }, results.ToArray());
                    Assert.Equal(2, dialogs.Texts.Count);
                    Assert.All(dialogs.Texts, text => Assert.Contains(DELETE_WARNING, text));
                }
            });
        }
    }
}
