/*
 * Covers how a profile turns inbox files into outbox files and reports, both through the full main
 * form and through a ProfileCollection built directly with a plain owner form. Tsr produces the
 * input text, NewCollection gives one active profile, and each test then waits with UI.Pump on
 * inbox, outbox and UnprocessedFiles state. Concurrency is tested by halting executions with
 * BreakOnFirstStep in Station.ini and later rewriting it so they finish.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using ResultProcessingToolData;
using Xunit;

namespace ResultProcessingTool.Tests
{
    public class ProcessingTests
    {
        // A raw results file in the stand-in format; complete files end with the completion mark.
        internal static string Tsr(string id, bool complete, params string[] serialNumbers)
        {
            // Tsr("A", true, "SN-1") gives the ID line, four lines for UUTResults[0] (serial,
            // status and one passed Voltage step), then Complete = True; passing false drops only
            // that last line.
            var text = new StringBuilder("ID = \"" + id + "\"\n");
            for (var i = 0; i < serialNumbers.Length; ++i)
            {
                text.Append("UUTResults[" + i + "].SerialNumber = \"" + serialNumbers[i] + "\"\n");
                text.Append("UUTResults[" + i + "].Status = \"Passed\"\n");
                text.Append("UUTResults[" + i + "].Steps[0].Name = \"Voltage\"\nUUTResults[" + i + "].Steps[0].Status = \"Passed\"\n");
            }
            return text + (complete ? "Complete = True\n" : "");
        }

        private static ProfileCollection NewCollection(Form owner, out DeserializationProfile profile)
        {
            // Both change callbacks do nothing; the new profile is activated so files dropped in
            // its inbox get processed.
            var collection = new ProfileCollection(owner, new Engine(), changed => { }, changed => { });
            profile = collection.InsertNew();
            profile.Active = true;
            return collection;
        }

        [Fact]
        public void DroppedFilesBecomeReportsThatTheWindowSteps()
        {
            UI.Run(() =>
            {
                using (new TestStation())
                using (var dialogs = new Dialogs())
                {
                    var form = UI.Start();
                    var profile = UI.Field<ProfileCollection>(form, "mProfilesCollection").Profiles.Single();
                    File.WriteAllText(Path.Combine(profile.InboxDirectory, "a.tsr"), Tsr("A", true, "SN-1", "SN-2"));
                    File.WriteAllText(Path.Combine(profile.InboxDirectory, "b.tsr"), Tsr("B", true, "SN-3", "SN-4"));
                    var combo = UI.Field<ComboBox>(form, "mReportsComboBox");
                    // Two complete files must yield two report entries, one .info file each in the
                    // outbox and an empty UnprocessedFiles.
                    Assert.True(UI.Pump(() => combo.Items.Count == 2));
                    Assert.True(File.Exists(Path.Combine(profile.OutboxDirectory, "a.tsr.info")) && File.Exists(Path.Combine(profile.OutboxDirectory, "b.tsr.info")));
                    Assert.Empty(profile.UnprocessedFiles);

                    var view = UI.Field<Control>(form, "mReportViewer").Controls[0];
                    var first = view.Text;
                    // The second entry carries a trailing '*', and mNextWithChanges moves to it.
                    Assert.EndsWith("*", combo.Items[1].ToString());
                    UI.Field<Button>(form, "mNextWithChanges").PerformClick();
                    Assert.Equal(1, combo.SelectedIndex);
                    // Filters the four serials to those found in either view's text; equality
                    // means every serial showed up across the two reports.
                    Assert.Equal(new[] { "SN-1", "SN-2", "SN-3", "SN-4" }, new[] { "SN-1", "SN-2", "SN-3", "SN-4" }.Where((first + view.Text).Contains));
                    // At the last report Next is disabled, and Previous restores the first view
                    // exactly.
                    Assert.False(UI.Field<Button>(form, "mNextButton").Enabled);
                    UI.Field<Button>(form, "mPreviousButton").PerformClick();
                    Assert.Equal(first, view.Text);
                    Assert.Contains(combo.Text.TrimEnd('*'), UI.Field<Control>(form, "axStatusBar").Controls.Cast<Control>().Select(pane => pane.Text).Single(text => text.StartsWith("Report")));

                    UI.Field<ToolStripMenuItem>(form, "mnuItemCopyPath").PerformClick();
                    // Copy Path puts the selected report's path, the combo's SelectedValue, on the
                    // clipboard.
                    Assert.Equal(combo.SelectedValue, Clipboard.GetText());

                    var shown = combo.Text.TrimEnd('*');
                    // After the second report's file is deleted, Next must leave the status bar
                    // naming the report already shown, and no dialog may appear for it, as checked
                    // at the end.
                    File.Delete(((ReportInformation)combo.Items[1]).ReportPath);
                    UI.Field<Button>(form, "mNextButton").PerformClick();
                    Assert.Contains(shown, UI.Field<Control>(form, "axStatusBar").Controls.Cast<Control>().Select(pane => pane.Text).Single(text => text.StartsWith("Report")));
                    UI.Exit(form);
                    Assert.True(dialogs.Texts.Count == 0, dialogs.All);
                }
            });
        }

        [Fact]
        public void FilesMissingDataWaitAndMalformedFilesStayWithTheirError()
        {
            UI.Run(() =>
            {
                using (new TestStation())
                using (var owner = new Form())
                {
                    DeserializationProfile profile;
                    var collection = NewCollection(owner, out profile);
                    var missing = Path.Combine(profile.InboxDirectory, "missing.tsr");
                    var malformed = Path.Combine(profile.InboxDirectory, "malformed.tsr");
                    File.WriteAllText(missing, Tsr("M", false, "SN-1"));
                    File.WriteAllText(malformed, "ID = \"X\"\nUUTResults[0 = broken\n");
                    File.WriteAllText(Path.Combine(profile.InboxDirectory, "other.tsrx"), Tsr("O", true, "SN-2"));

                    // Waits until errors are flagged, nothing is processing and the incomplete
                    // file is tracked; that file stays MissingData instead of being processed.
                    Assert.True(UI.Pump(() => profile.FilesWithErrors && !profile.FilesProcessing && profile.UnprocessedFiles.ContainsKey(missing)));
                    Assert.Equal(ProcessingState.MissingData, profile.UnprocessedFiles[missing].ProcessingState);
                    Assert.Contains("Line 2", profile.UnprocessedFiles[malformed].ErrorMessage);
                    Assert.Equal(2, profile.UnprocessedFiles.Count);
                    // The malformed file stays in the inbox with its error instead of being moved.
                    Assert.True(File.Exists(malformed));

                    // Turning this on lets the incomplete file go through to the outbox; exactly
                    // one report results, the same one GetFirstReportPath gives.
                    collection.AutomaticallyProcessFilesMissingData = true;
                    Assert.True(UI.Pump(() => File.Exists(Path.Combine(profile.OutboxDirectory, "missing.tsr"))));
                    Assert.Equal(new[] { collection.GetFirstReportPath() }, collection.GetReportsAndClear());
                    collection.Dispose();
                }
            });
        }

        [Fact]
        public void AtMostMaximumConcurrencyFilesRunAndOutboxNamesAreKept()
        {
            UI.Run(() =>
            {
                using (var station = new TestStation())
                using (var owner = new Form())
                {
                    // Halts each execution at its first step, so files stay Processing until the
                    // setting is rewritten.
                    station.Write("Cfg/Station.ini", "BreakOnFirstStep = True\n");
                    DeserializationProfile profile;
                    var collection = NewCollection(owner, out profile);
                    collection.MaximumConcurrency = 1;
                    // An existing outbox file with the name the first input would get, which must
                    // survive.
                    File.WriteAllText(Path.Combine(profile.OutboxDirectory, "a.tsr"), "kept");
                    File.WriteAllText(Path.Combine(profile.InboxDirectory, "a.tsr"), Tsr("A", true, "SN-1"));
                    File.WriteAllText(Path.Combine(profile.InboxDirectory, "b.tsr"), Tsr("B", true, "SN-2"));

                    Assert.True(UI.Pump(() => profile.UnprocessedFiles.Values.Any(file => file.ProcessingState == ProcessingState.Processing)));
                    // Pumps for 1.5 s with a condition that never holds, giving time in which a
                    // second execution could start; with the limit at 1 it must remain Queued.
                    UI.Pump(() => false, 1500);
                    // Ordering by state != Processing puts false first, so the pair reads
                    // Processing, Queued whichever file started.
                    Assert.Equal(new[] { ProcessingState.Processing, ProcessingState.Queued }, profile.UnprocessedFiles.Values.Select(file => file.ProcessingState).OrderBy(state => state != ProcessingState.Processing).ToArray());

                    // Raising the limit lets the queued file start while the first is still
                    // halted.
                    collection.MaximumConcurrency = 2;
                    Assert.True(UI.Pump(() => profile.UnprocessedFiles.Values.All(file => file.ProcessingState == ProcessingState.Processing)));
                    // Writing False releases both executions; they must finish and leave
                    // UnprocessedFiles empty.
                    station.Write("Cfg/Station.ini", "BreakOnFirstStep = False\n");
                    Assert.True(UI.Pump(() => profile.UnprocessedFiles.Count == 0 && !profile.FilesProcessing));
                    Assert.Equal("kept", File.ReadAllText(Path.Combine(profile.OutboxDirectory, "a.tsr")));
                    // The new output for a.tsr is written as a_1.tsr beside the kept file.
                    Assert.Contains("ID = \"A\"", File.ReadAllText(Path.Combine(profile.OutboxDirectory, "a_1.tsr")));
                    collection.Dispose();
                }
            });
        }
    }
}
