/*
 * Drives MainForm through handlers, menu items and fields reached by name with UI.Click, UI.Call
 * and UI.Field, each test inside a TestStation and a Dialogs recorder. Where a modal dialog must
 * be answered, the test sets Dialogs.OnDialog to act on it as it appears. The tests cover the
 * about box and help, finding a result file in the profiles tree, hiding to and restoring from the
 * tray, and the tray flyout and tooltip. Counts and positions in dialogs.Texts show which messages
 * were raised and in what order.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using OfflineProcessingUtilityProfilesControl;
using ResultProcessingToolData;
using Xunit;

namespace ResultProcessingTool.Tests
{
    // Help, the about box, finding files and the tray.
    public class WindowTests
    {
        /// <summary>
        /// One left, right or no-button click at (10, 10) with a wheel delta of 0.
        /// </summary>
        private static MouseEventArgs Mouse(MouseButtons button)
        {
            return new MouseEventArgs(button, 1, 10, 10, 0);
        }

        [Fact]
        public void AboutBoxClosesOnAClickAndHelpNamesItsTopic()
        {
            UI.Run(() =>
            {
                using (new TestStation())
                using (var dialogs = new Dialogs())
                {
                    var form = UI.Start();
                    // Closes the about box by calling its picture click handler. The handler is
                    // cleared before Help, so the help message is only recorded. Texts[0] must
                    // come from the about box and Texts[1] from help.
                    dialogs.OnDialog = dialog => UI.Call(dialog, "splashScreenPictCtrl_Click", null, null);
                    UI.Click(form, "aboutBoxItem");
                    dialogs.OnDialog = null;
                    UI.Click(form, "helpItem");
                    Assert.Equal(2, dialogs.Texts.Count);
                    Assert.StartsWith("TestStand: ", dialogs.Texts[0]);
                    Assert.Contains("help topic: 9950", dialogs.Texts[1]);
                    UI.Exit(form);
                }
            });
        }

        [Fact]
        public void FindSelectsAFileByPartOfItsNameOrByItsTSRIDAndReportsAMiss()
        {
            UI.Run(() =>
            {
                using (new TestStation())
                using (var dialogs = new Dialogs())
                {
                    // Started with these two switches instead of UI.Start. The files written below
                    // are then expected to appear under the profile when Find runs.
                    var form = new MainForm(new[] { "/hide-splash-screen", "/process-no-profiles" });
                    var profile = UI.Field<ProfileCollection>(form, "mProfilesCollection").Profiles.Single();
                    // Two result files with IDs ID-7 and ID-8. Only the first file name contains
                    // "line1", ignoring case.
                    File.WriteAllText(Path.Combine(profile.InboxDirectory, "Line1_Unit.tsr"), ProcessingTests.Tsr("ID-7", true, "SN-1"));
                    File.WriteAllText(Path.Combine(profile.InboxDirectory, "Other.tsr"), ProcessingTests.Tsr("ID-8", true, "SN-2"));
                    // Lists the new files under the first profile. InsertNew then adds an empty
                    // second profile, "Profile 2", which the fourth case uses as its search scope.
                    UI.Field<ProfileCollection>(form, "mProfilesCollection").InspectInboxAndOutbox();
                    UI.Field<ProfileCollection>(form, "mProfilesCollection").InsertNew();
                    var tree = UI.Field<TreeView>(UI.Field<ProfilesControl>(form, "mProfilesControl"), "mProfilesTree");
                    // Cases in order: part of a path, ignoring case, finds Line1_Unit.tsr. Exact
                    // ID-8 finds Other.tsr. Exact "ID" equals neither ID, so it misses. "line1"
                    // limited to Profile 2 misses because that profile holds no files. Empty text
                    // selects nothing.
                    foreach (var find in new[] { new { Text = "line1", Option = FindOption.FindByPath, Exact = false, Found = "Line1_Unit.tsr", Profile = (string)null },
                        new { Text = "ID-8", Option = FindOption.FindByTSRID, Exact = true, Found = "Other.tsr", Profile = (string)null },
                        new { Text = "ID", Option = FindOption.FindByTSRID, Exact = true, Found = (string)null, Profile = (string)null },
                        new { Text = "line1", Option = FindOption.FindByPath, Exact = false, Found = (string)null, Profile = "Profile 2" },
                        new { Text = "", Option = FindOption.FindByPath, Exact = false, Found = (string)null, Profile = (string)null } })
                    {
                        // Fills in and confirms only a FindFilesDialog, using the current case
                        // captured by the closure. Any other dialog, such as a miss message, is
                        // left to Dialogs.
                        dialogs.OnDialog = dialog =>
                        {
                            var findDialog = dialog as FindFilesDialog;
                            if (findDialog != null)
                            {
                                findDialog.TextToFind = find.Text;
                                findDialog.FindOption = find.Option;
                                findDialog.ExactMatch = find.Exact;
                                findDialog.SearchInProfile = find.Profile;
                                UI.Field<Button>(findDialog, "btnOk").PerformClick();
                            }
                        };
                        // Cleared each time, so a miss shows as null rather than as the previous
                        // case's selection.
                        tree.SelectedNode = null;
                        UI.Click(form, "findTSRMenuItem");
                        // A selected node whose Tag is not a RawResultsFile counts as no match.
                        var selected = tree.SelectedNode == null ? null : tree.SelectedNode.Tag as RawResultsFile;
                        Assert.Equal(find.Found, selected == null ? null : Path.GetFileName(selected.Path));
                    }
                    // Five find dialogs plus two miss messages, at positions 3 and 5 after the
                    // third and fourth find dialogs, give 7. So the empty search raises no miss
                    // message.
                    Assert.Equal(7, dialogs.Texts.Count);
                    Assert.Contains("No matching file", dialogs.Texts[3]);
                    Assert.Contains("No matching file", dialogs.Texts[5]);
                    UI.Exit(form);
                }
            });
        }

        [Fact]
        public void TheWindowGoesToTheTrayAndComesBack()
        {
            UI.Run(() =>
            {
                using (new TestStation())
                using (var dialogs = new Dialogs())
                {
                    var form = UI.Start();
                    var profile = UI.Field<ProfileCollection>(form, "mProfilesCollection").Profiles.Single();
                    UI.Click(form, "minimizeToSystemTrayMenuItem");
                    Assert.True(form.IsInTray && !form.Visible);
                    // A left double-click on the tray icon is expected to clear IsInTray and show
                    // the window again.
                    UI.Call(form, "mNotifyIcon_MouseDoubleClick", null, Mouse(MouseButtons.Left));
                    Assert.True(!form.IsInTray && form.Visible);

                    // Set directly so the tray menu's Opening handler runs as if the window were
                    // hidden. With the one profile active, "pause all" must be enabled.
                    form.IsInTray = true;
                    UI.Call(form, "mNotifyIconMenu_Opening", null, null);
                    Assert.True(UI.Field<ToolStripMenuItem>(form, "pauseAllToolStripMenuItem").Enabled);
                    UI.Field<ToolStripMenuItem>(form, "pauseAllToolStripMenuItem").PerformClick();
                    Assert.False(profile.Active);
                    UI.Field<ToolStripMenuItem>(form, "activateAllProfilesToolStripMenuItem").PerformClick();
                    Assert.True(profile.Active);
                    UI.Field<ToolStripMenuItem>(form, "restoreToolStripMenuItem").PerformClick();
                    Assert.True(form.Visible);
                    // Quitting from the tray menu must dispose the form on its own, without
                    // UI.Exit.
                    UI.Field<ToolStripMenuItem>(form, "quitToolStripMenuItem").PerformClick();
                    Assert.True(UI.Pump(() => form.IsDisposed));
                    Assert.True(dialogs.Texts.Count == 0, dialogs.All);
                }
            });
        }

        [Fact]
        public void TheTrayFlyoutAndTextShowEachProfilesState()
        {
            UI.Run(() =>
            {
                using (new TestStation())
                using (new Dialogs())
                {
                    var form = UI.Start();
                    var profiles = UI.Field<ProfileCollection>(form, "mProfilesCollection");
                    // The single starting profile becomes Profile 1. The next two InsertNew calls
                    // add Profile 2, left inactive, and Profile 3, activated through the profile
                    // that InsertNew returns.
                    var withErrors = profiles.Profiles.Single();
                    profiles.InsertNew();
                    profiles.InsertNew().Active = true;
                    // Content that is not a valid result file. Profile 1 must then report
                    // FilesWithErrors without any explicit inbox inspection.
                    File.WriteAllText(Path.Combine(withErrors.InboxDirectory, "bad.tsr"), "not results");
                    Assert.True(UI.Pump(() => withErrors.FilesWithErrors));
                    form.IsInTray = true;

                    // A left click while IsInTray is set opens the flyout. Each list row is the
                    // profile name followed by its icon key, in profile order.
                    UI.Call(form, "mNotifyIcon_MouseClick", null, Mouse(MouseButtons.Left));
                    var flyout = UI.Field<NotificationFlyout>(form, "mFlyout");
                    var lines = UI.Field<ListView>(flyout, "lstProfiles").Items.Cast<ListViewItem>().Select(item => item.Text + " " + item.ImageKey);
                    Assert.Equal(new[] { "Profile 1 NI_OfflineProcessingUtility\\profile_errors.ico", "Profile 2 NI_OfflineProcessingUtility\\profile_paused.ico",
                        "Profile 3 NI_OfflineProcessingUtility\\profile_active_waiting.ico" }, lines);
                    // The flyout's open link must take the window out of the tray.
                    UI.Call(flyout, "lnkOpenOfflineProcessingUtility_LinkClicked", null, null);
                    Assert.False(form.IsInTray);

                    var notifyIcon = UI.Field<NotifyIcon>(form, "mNotifyIcon");
                    UI.Call(form, "mNotifyIcon_MouseMove", null, Mouse(MouseButtons.None));
                    // Carriage returns are dropped, so the check holds whichever line ending the
                    // tooltip uses.
                    Assert.Equal("Profile 1: Errors\nProfile 2: Paused\nProfile 3: Active", notifyIcon.Text.Replace("\r", ""));
                    // With a fourth profile the tooltip must stay within 63 characters and still
                    // mention profiles 1 and 2.
                    profiles.InsertNew();
                    UI.Call(form, "mNotifyIcon_MouseMove", null, Mouse(MouseButtons.None));
                    Assert.True(notifyIcon.Text.Length <= 63 && notifyIcon.Text.Contains("1") && notifyIcon.Text.Contains("2"), notifyIcon.Text);
                    UI.Exit(form);
                }
            });
        }
    }
}
