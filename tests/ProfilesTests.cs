/*
 * Tests of the profiles part of the main form. They drive the real UI on the UI thread and reach
 * private fields and handlers by name through the UI helper, so renaming one of those fields
 * breaks a test only when it runs. Each test works inside UI.Run with a fresh TestStation and a
 * Dialogs object, both disposed at the end. Dialogs gathers the texts of the message boxes that
 * appear (Texts, All) and answers them through Answer or OnDialog. Forms start with UI.Start and
 * close with UI.Exit, and UI.Pump waits for background inbox scanning to reach the view before a
 * test asserts. One test also uses ProfileCollection directly, with no form.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using OfflineProcessingUtilityProfilesControl;
using ResultProcessingToolData;
using Xunit;

namespace ResultProcessingTool.Tests
{
    public class ProfilesTests
    {
        /// <summary>
        /// Format string for a minimal raw results file with one passing UUT and Complete = True;
        /// {0} becomes the file's ID, so "W" writes ID = "W" and each file a test drops gets its
        /// own ID.
        /// </summary>
        private const string RAW_RESULTS = "ID = \"{0}\"\nUUTResults[0].SerialNumber = \"SN-1\"\nUUTResults[0].Status = \"Passed\"\nComplete = True\n";

        private static ProfilesControl ControlOf(MainForm form)
        {
            // Reads the form's private profiles control by field name; the name must match the
            // field exactly.
            return UI.Field<ProfilesControl>(form, "mProfilesControl");
        }

        private static ConcurrentList<DeserializationProfile> ProfilesOf(MainForm form)
        {
            // The list behind the form's profile collection; new, pasted and deleted profiles
            // appear here in tree order.
            return UI.Field<ProfileCollection>(form, "mProfilesCollection").Profiles;
        }

        // Types the text into a field of the selected profile and presses Enter.
        private static void Edit(ProfilesControl control, string field, string text)
        {
            var textBox = UI.Field<TextBox>(control, field);
            textBox.Text = text;
            // Modified is set after Text so the edit looks typed, and the Enter handler is then
            // called directly instead of sending a real key press.
            textBox.Modified = true;
            UI.Call(control, "Field_KeyDown", textBox, new KeyEventArgs(Keys.Enter));
        }

        private static ListView FilesList(ProfilesControl control)
        {
            return UI.Field<ListView>(control, "mFilesList");
        }

        private static void SelectFile(ProfilesControl control, string name)
        {
            foreach (ListViewItem item in FilesList(control).Items)
            {
                // Every item is written, so only the item whose text equals name stays selected; a
                // name with no match leaves the list with nothing selected.
                item.Selected = item.Text == name;
            }
        }

        [Fact]
        public void EditedProfilesAndTheirExpandedStateAreKeptAcrossRestart()
        {
            UI.Run(() =>
            {
                using (var station = new TestStation())
                using (var dialogs = new Dialogs())
                {
                    var form = UI.Start();
                    var control = ControlOf(form);
                    // The station starts with one profile, so the new one is at index 1 and takes
                    // the next default name, "Profile 2".
                    UI.Click(form, "newProfileMenuItem");
                    var profile = ProfilesOf(form)[1];
                    Assert.Same(profile, control.SelectedProfile);

                    // Name checks ignore case, so "profile 1" clashes with the existing "Profile
                    // 1": a warning is shown and the name stays "Profile 2".
                    Edit(control, "mNameTextBox", "profile 1");
                    Assert.Contains("already the name of another profile", dialogs.All);
                    Assert.Equal("Profile 2", profile.Name);
                    var inbox = Directory.CreateDirectory(Path.Combine(station.Public, "Line B Inbox")).FullName;
                    Edit(control, "mNameTextBox", "Line B");
                    Edit(control, "mInboxTextBox", inbox);
                    // While the configuration dialog is open, this handler clicks its Add button,
                    // which creates and assigns "Configuration 2"; the handler is cleared right
                    // after so later dialogs are not clicked.
                    dialogs.OnDialog = dialog => dialog.Controls.OfType<Button>().Single(button => button.Text == "Add").PerformClick();
                    UI.Field<Button>(control, "mChangeConfigurationButton").PerformClick();
                    dialogs.OnDialog = null;
                    Assert.Equal("Configuration 2", profile.ResultProcessingConfigurationSet.Name);
                    Assert.Equal("Configuration 2", UI.Field<TextBox>(control, "mConfigurationTextBox").Text);

                    File.WriteAllText(Path.Combine(inbox, "waiting.tsr"), string.Format(RAW_RESULTS, "W"));
                    // Scans the inboxes now, and the pump below waits until the tree node of the
                    // second profile has one child for waiting.tsr.
                    UI.Field<ProfileCollection>(form, "mProfilesCollection").InspectInboxAndOutbox();
                    var tree = UI.Field<TreeView>(control, "mProfilesTree");
                    Assert.True(UI.Pump(() => tree.Nodes[1].Nodes.Count == 1));
                    // Expanding this node is the state the restart must keep: the assertion below
                    // expects the first node collapsed and this one expanded.
                    tree.Nodes[1].Expand();
                    Assert.Equal("waiting.tsr", FilesList(control).Items[0].Text);
                    UI.Exit(form);

                    // A second start of the form reads back what the first one saved on exit.
                    var second = UI.Start();
                    var kept = ProfilesOf(second)[1];
                    Assert.Equal(new[] { "Line B", inbox, profile.OutboxDirectory, profile.ResultProcessingConfigurationSet.GUID },
                        new[] { kept.Name, kept.InboxDirectory, kept.OutboxDirectory, kept.ResultProcessingConfigurationSet.GUID });
                    var keptTree = UI.Field<TreeView>(ControlOf(second), "mProfilesTree");
                    Assert.Equal(new[] { false, true }, keptTree.Nodes.Cast<TreeNode>().Select(node => node.IsExpanded));
                    UI.Exit(second);
                    // Counts every message box across both runs, so a new message box raised
                    // during edit or restart fails the test.
                    Assert.Equal(2, dialogs.Texts.Count);
                }
            });
        }

        [Fact]
        public void CopiedProfileIsPastedAfterTheSelectedOneAndCutDeletesWithoutPrompt()
        {
            UI.Run(() =>
            {
                using (var station = new TestStation())
                using (var dialogs = new Dialogs())
                {
                    var form = UI.Start();
                    var control = ControlOf(form);
                    var profiles = ProfilesOf(form);
                    UI.Click(form, "newProfileMenuItem");
                    // Profile 1 is selected again so that the copy is taken from it and the paste
                    // lands right after it, at index 1.
                    UI.Call(control, "SelectProfileAt", 0);
                    var original = profiles[0];
                    // Gives the original a callbacks file so the paste can be checked for carrying
                    // it over.
                    Edit(control, "mCallbacksFileTextBox", station.Write("Callbacks.seq", ""));
                    // The clipboard is emptied first so CanPaste starts false and turns true only
                    // because of this copy.
                    Clipboard.Clear();
                    Assert.False(control.CanPaste());

                    UI.Click(form, "mnuItemCopyProfile");
                    Assert.True(control.CanPaste());
                    UI.Click(form, "mnuItemPasteProfile");
                    var pasted = profiles[1];
                    Assert.Same(pasted, control.SelectedProfile);
                    // The pasted profile gets the name with " (2)" added but keeps the same
                    // directories, callbacks file and configuration; only its GUID must differ.
                    Assert.Equal(new[] { "Profile 1 (2)", original.InboxDirectory, original.OutboxDirectory, original.CallbacksFile.Path, original.ResultProcessingConfigurationSet.GUID },
                        new[] { pasted.Name, pasted.InboxDirectory, pasted.OutboxDirectory, pasted.CallbacksFile.Path, pasted.ResultProcessingConfigurationSet.GUID });
                    Assert.NotEqual(original.GUID, pasted.GUID);

                    // Cut removes the selected pasted profile. No message box may appear, and on
                    // failure the message shows all dialog texts.
                    UI.Click(form, "mnuItemCutProfile");
                    Assert.Equal(new[] { "Profile 1", "Profile 2" }, profiles.Select(profile => profile.Name));
                    Assert.True(dialogs.Texts.Count == 0, dialogs.All);
                    UI.Exit(form);
                }
            });
        }

        [Fact]
        public void DeletingAProfileAsksFirst()
        {
            UI.Run(() =>
            {
                using (new TestStation())
                using (var dialogs = new Dialogs())
                {
                    var form = UI.Start();
                    var control = ControlOf(form);
                    UI.Click(form, "newProfileMenuItem");
                    // With No, the prompt appears and lists the profile names after a blank line,
                    // and both profiles stay.
                    dialogs.Answer = DialogResult.No;
                    UI.Call(control, "mProfilesTree_KeyDown", null, new KeyEventArgs(Keys.Delete));
                    Assert.Contains("Do you want to delete the following profiles?\n\nProfile 2", dialogs.All);
                    Assert.Equal(2, ProfilesOf(form).Count);

                    // With Yes, the menu item deletes the selected Profile 2 and the selection
                    // moves to the profile that is left.
                    dialogs.Answer = DialogResult.Yes;
                    UI.Field<ToolStripMenuItem>(control, "mDeleteProfileMenuItem").PerformClick();
                    Assert.Equal("Profile 1", ProfilesOf(form).Single().Name);
                    Assert.Equal("Profile 1", control.SelectedProfile.Name);
                    UI.Exit(form);
                }
            });
        }

        [Fact]
        public void FilesAreMovedToTheOutboxDeletedAndFoundByTheirReports()
        {
            UI.Run(() =>
            {
                using (new TestStation())
                using (var dialogs = new Dialogs { Answer = DialogResult.Yes })
                {
                    var form = UI.Start();
                    var control = ControlOf(form);
                    var profile = ProfilesOf(form).Single();
                    // The only profile is paused first, so dropped files stay unprocessed in the
                    // inbox and both appear in the files list.
                    UI.Click(form, "activatePauseProfile");
                    Assert.False(profile.Active);
                    File.WriteAllText(Path.Combine(profile.InboxDirectory, "keep.tsr"), string.Format(RAW_RESULTS, "K"));
                    File.WriteAllText(Path.Combine(profile.InboxDirectory, "drop.tsr"), string.Format(RAW_RESULTS, "D"));
                    UI.Field<ProfileCollection>(form, "mProfilesCollection").InspectInboxAndOutbox();
                    var list = FilesList(control);
                    Assert.True(UI.Pump(() => list.Items.Count == 2));

                    SelectFile(control, "keep.tsr");
                    // Moving the selected keep.tsr writes a .info file beside it in the outbox,
                    // and its status column reads "In outbox".
                    UI.Field<ToolStripMenuItem>(control, "mMoveToOutboxMenuItem").PerformClick();
                    Assert.True(File.Exists(Path.Combine(profile.OutboxDirectory, "keep.tsr.info")));
                    Assert.Equal("In outbox", list.Items.Cast<ListViewItem>().Single(item => item.Text == "keep.tsr").SubItems[1].Text);
                    SelectFile(control, "drop.tsr");
                    // Dialogs was created with Answer = Yes, so the delete prompt that names
                    // drop.tsr is confirmed and the item leaves the list.
                    UI.Field<ToolStripMenuItem>(control, "mDeleteFilesMenuItem").PerformClick();
                    Assert.Contains("drop.tsr", dialogs.All);
                    Assert.Equal(new[] { "keep.tsr" }, list.Items.Cast<ListViewItem>().Select(item => item.Text));

                    // Reactivating the profile lets new.tsr be processed, and the pump waits until
                    // the reports combo box has its first entry selected.
                    UI.Click(form, "activatePauseProfile");
                    File.WriteAllText(Path.Combine(profile.InboxDirectory, "new.tsr"), string.Format(RAW_RESULTS, "N"));
                    Assert.True(UI.Pump(() => UI.Field<ComboBox>(form, "mReportsComboBox").SelectedIndex == 0));
                    UI.Field<Button>(form, "mSelectReportButton").PerformClick();
                    // The select-report button selects the tree node of the raw results file that
                    // made the report; the node's Tag is that file.
                    var found = (RawResultsFile)UI.Field<TreeView>(control, "mProfilesTree").SelectedNode.Tag;
                    Assert.EndsWith("new.tsr", found.Path);
                    string shown = null;
                    // The show-report event passes the path of the file's first report.
                    control.OnShowReport += (sender, e) => shown = e.ReportPath;
                    UI.Field<ToolStripMenuItem>(control, "mShowReportMenuItem").PerformClick();
                    Assert.Equal(found.Reports[0], shown);
                    // Trace: keep.tsr has ID "K", the ID selector reads it and the normalizer
                    // lowercases it to "k", so the match succeeds with no profile name given and
                    // keep.tsr is selected.
                    Assert.True(control.SelectFile(null, id => id == "k", path => OfflineProcessingUtilities.GetRawResultsFileID(new Engine(), path), id => id.ToLowerInvariant()));
                    Assert.Equal("keep.tsr", list.SelectedItems.Cast<ListViewItem>().Single().Text);
                    // drop.tsr was deleted above, so no file in the named profile matches and
                    // SelectFile returns false.
                    Assert.False(control.SelectFile(profile.Name, name => name == "drop.tsr", Path.GetFileName, name => name));
                    UI.Exit(form);
                }
            });
        }

        [Fact]
        public void NamesStayUniqueAndActivationNeedsAnInboxThatNoActiveProfileScans()
        {
            UI.Run(() =>
            {
                using (new TestStation())
                {
                    var engine = new Engine();
                    // The collection is built with a plain Control and callbacks that do nothing,
                    // so these rules are tested without the form.
                    var collection = new ProfileCollection(new Control(), engine, profile => { }, profiles => { });
                    var first = collection.InsertNew();
                    var second = collection.InsertNew();
                    Assert.Equal(new[] { "Profile 1", "Profile 2" }, collection.Profiles.Select(profile => profile.Name));
                    // InsertNew creates the inbox and outbox directories and assigns the first
                    // configuration.
                    Assert.True(Directory.Exists(second.InboxDirectory) && Directory.Exists(second.OutboxDirectory));
                    Assert.Equal("Configuration 1", second.ResultProcessingConfigurationSet.Name);
                    // This copy reuses first's GUID and its name in upper case; on insert it is
                    // renamed "PROFILE 1 (2)" and given a new GUID.
                    var copy = new DeserializationProfile(engine, "PROFILE 1", first.GUID, first.InboxDirectory, first.OutboxDirectory);
                    collection.InsertAt(0, copy);
                    Assert.Equal("PROFILE 1 (2)", copy.Name);
                    Assert.NotEqual(first.GUID, copy.GUID);
                    // Name lookups ignore case, and InsertAt(0) put the copy first.
                    Assert.Equal(0, collection.IndexOfProfileName("profile 1 (2)"));
                    Assert.Same(second, collection.GetProfileByName("profile 2"));

                    first.Active = true;
                    // Two active profiles may not scan the same inbox; the message names both
                    // profiles.
                    var scanned = Assert.Throws<ArgumentException>(() => copy.Active = true);
                    Assert.Equal("Profile 'PROFILE 1 (2)' cannot be activated: its inbox directory is already scanned by the active profile 'Profile 1'.", scanned.Message);
                    // An empty inbox and an inbox that does not exist are both rejected when
                    // activating.
                    second.InboxDirectory = "";
                    Assert.Contains("Profile 'Profile 2' cannot be activated", Assert.Throws<ArgumentException>(() => second.Active = true).Message);
                    second.InboxDirectory = Path.Combine(first.InboxDirectory, "missing");
                    Assert.Contains("'" + second.InboxDirectory + "' does not exist", Assert.Throws<ArgumentException>(() => second.Active = true).Message);
                    // A rejected activation leaves Active false.
                    Assert.False(copy.Active || second.Active);
                    collection.Dispose();
                }
            });
        }

        [Fact]
        public void RemovingAProfileTimesOutWhileItsFileIsProcessed()
        {
            UI.Run(() =>
            {
                using (var station = new TestStation())
                {
                    // This station setting holds the processing execution at its first step, so
                    // the dropped file stays in the Processing state.
                    station.Write("Cfg/Station.ini", "BreakOnFirstStep = True\n");
                    var engine = new Engine();
                    var collection = new ProfileCollection(new Control(), engine, changed => { }, profiles => { });
                    var profile = collection.InsertNew();
                    profile.Active = true;
                    File.WriteAllText(Path.Combine(profile.InboxDirectory, "held.tsr"), string.Format(RAW_RESULTS, "H"));
                    Assert.True(UI.Pump(() => profile.UnprocessedFiles.Values.Any(file => file.ProcessingState == ProcessingState.Processing)));

                    // While the file is processed, removal with a 300 ms wait throws
                    // TimeoutException and the profile stays in the collection.
                    Assert.Throws<TimeoutException>(() => collection.RemoveProfile(profile, 300));
                    Assert.Same(profile, collection.Profiles.Single());
                    // Once the executions are terminated, a removal that waits without limit
                    // succeeds.
                    engine.TerminateAll();
                    collection.RemoveProfile(profile, OfflineProcessingConstants.WAIT_FOR_LOCK_INDEFINITELY);
                    Assert.Empty(collection.Profiles);
                }
            });
        }
    }
}
