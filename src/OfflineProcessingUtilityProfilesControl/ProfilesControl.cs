/*
 * Keeps a WinForms tree, a fields table and a files list in step with a ProfileCollection supplied
 * by the host. Synchronize matches tree nodes and list items to data objects by their Tag, moving
 * and creating elements rather than rebuilding, so selection and expansion survive each refresh.
 * The selected tree node decides which profile ShowSelectedProfile puts in the fields and whose
 * file nodes fill the list. Typed or browsed edits are applied by CommitEdits, which then
 * refreshes from mProfiles; adding, deleting, copying and pasting are raised as events for the
 * host to carry out. InitializeControl must be called before the first refresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Utility;
using ResultProcessingToolData;

namespace OfflineProcessingUtilityProfilesControl
{
    /// <summary>
    /// The profiles (a tree, each profile expandable to its raw results files), the fields of the
    /// selected profile and a list of its files. Changes of the collection come in through
    /// UpdateRootProfileCollection, which refreshes in place; what needs the host goes out as events.
    /// </summary>
    public class ProfilesControl : UserControl
    {
        #region Private Members

        /// <summary>
        /// Used when writing array elements, so each index is created as it is written.
        /// </summary>
        private const int INSERT = (int)PropertyOptions.PropOption_InsertIfMissing;
        /// <summary>
        /// Name of the registered clipboard format; CanPaste only checks that data in this format
        /// is present.
        /// </summary>
        private const string PROFILE_CLIPBOARD_FORMAT = "Profile Binary";
        // The widths of the file list's columns relative to one another.
        private static readonly int[] COLUMN_WEIGHTS = { 234, 163, 109, 67, 96 };

        private System.ComponentModel.IContainer components = null;
        private SplitContainer mSplitContainer;
        private TreeView mProfilesTree;
        private ContextMenuStrip mProfilesMenu;
        private ToolStripMenuItem mDeleteProfileMenuItem;
        private TableLayoutPanel mProfileTable;
        private Label mNameLabel;
        private TextBox mNameTextBox;
        private CheckBox mActiveCheckBox;
        private Label mInboxLabel;
        private TextBox mInboxTextBox;
        private Button mInboxBrowseButton;
        private Label mOutboxLabel;
        private TextBox mOutboxTextBox;
        private Button mOutboxBrowseButton;
        private Label mCallbacksFileLabel;
        private TextBox mCallbacksFileTextBox;
        private Button mCallbacksFileBrowseButton;
        private Label mConfigurationLabel;
        private TextBox mConfigurationTextBox;
        private Button mChangeConfigurationButton;
        private Button mEditConfigurationButton;
        private ListView mFilesList;
        private ColumnHeader mFileColumnHeader;
        private ColumnHeader mProcessingStateColumnHeader;
        private ColumnHeader mReportsColumnHeader;
        private ColumnHeader mUUTsColumnHeader;
        private ColumnHeader mFileDateTimeColumnHeader;
        private ContextMenuStrip mFilesMenu;
        private ToolStripMenuItem mShowReportMenuItem;
        private ToolStripMenuItem mMoveToOutboxMenuItem;
        private ToolStripMenuItem mDeleteFilesMenuItem;

        /// <summary>
        /// Set by InitializeControl; used to create property objects and callbacks files.
        /// </summary>
        private Engine mEngine;
        /// <summary>
        /// The collection last passed to UpdateRootProfileCollection; null until then, and
        /// CommitEdits does nothing while it is null.
        /// </summary>
        private ProfileCollection mProfiles;
        /// <summary>
        /// The profile whose fields are on display; CommitEdits applies the box contents to it, so
        /// it may only be replaced after committing, as ShowSelectedProfile does.
        /// </summary>
        private DeserializationProfile mShownProfile;
        /// <summary>
        /// Created by InitializeControl; node texts and error boxes need it, so that call must
        /// precede the first UpdateRootProfileCollection.
        /// </summary>
        private OfflineProcessingUtilities Utils { get; set; }

        #endregion

        public ProfilesControl()
        {
            InitializeComponent();
        }

        #region Events

        /// <summary>
        /// For new and pasted profiles, the handler must have updated the tree before it returns,
        /// or SelectProfileAt finds no node at the reported index.
        /// </summary>
        public event EventHandler<ShowReportEventArgs> OnShowReport;
        public event EventHandler<ShowConfigurationDialogEventArgs> OnShowConfigurationsDialog;
        public event EventHandler<MoveToOutboxEventArgs> OnMoveToOutbox;
        public event EventHandler<ShowConfigurationDialogEventArgs> OnShowEditConfigurationDialog;
        public event EventHandler<DeleteFilesEventArgs> OnDeleteFiles;
        public event EventHandler<NewProfileEventArgs> OnNewProfile;
        public event EventHandler<DeleteProfilesEventArgs> OnDeleteProfiles;
        public event EventHandler<CopyProfilesEventArgs> OnCopyProfiles;
        public event EventHandler<PasteProfileEventArgs> OnPasteProfile;

        #endregion

        #region Public Properties

        /// <summary>
        /// A file node stands for its parent profile; null when nothing is selected.
        /// </summary>
        public DeserializationProfile SelectedProfile
        {
            get
            {
                var node = mProfilesTree.SelectedNode;
                return node == null ? null : (DeserializationProfile)(node.Parent ?? node).Tag;
            }
        }

        /// <summary>
        /// Holds at most one profile, since the tree selects a single node.
        /// </summary>
        public List<DeserializationProfile> SelectedProfiles
        {
            get { return SelectedProfile == null ? new List<DeserializationProfile>() : new List<DeserializationProfile> { SelectedProfile }; }
        }

        #endregion

        #region Public Methods

        public void InitializeControl(Engine engine)
        {
            mEngine = engine;
            Utils = new OfflineProcessingUtilities(engine);
            mProfilesTree.ImageList = TSImages.ImageList;
            ActiveControl = mProfilesTree;
        }

        // Brings the tree, the fields and the file list up to date in place, keeping the selection,
        // the expanded profiles and the edits in progress.
        public void UpdateRootProfileCollection(ProfileCollection profiles)
        {
            // Kept so later refreshes, from CommitEdits and WriteExpandedStatePropertyObject, can
            // rebuild from it.
            mProfiles = profiles;
            mProfilesTree.BeginUpdate();
            // Only the root level is reconciled here; each profile's file nodes are reconciled by
            // UpdateProfileNode.
            Synchronize(mProfilesTree.Nodes, profiles.Profiles.Cast<object>().ToList(), UpdateProfileNode);
            // Setting the selection raises AfterSelect, which already shows the profile; the call
            // after EndUpdate covers a selection that stayed the same.
            if (mProfilesTree.SelectedNode == null && mProfilesTree.Nodes.Count > 0)
            {
                mProfilesTree.SelectedNode = mProfilesTree.Nodes[0];
            }
            mProfilesTree.EndUpdate();
            ShowSelectedProfile();
        }

        /// <summary>
        /// Returns a string array with the GUID of each expanded profile in tree order. For
        /// example, with the 2nd and 4th of four profiles expanded, elements [0] and [1] hold their
        /// GUIDs.
        /// </summary>
        public PropertyObject ReadExpandedStatePropertyObject()
        {
            // The array flag makes an empty string array; each [i] is added through INSERT.
            var expandedState = mEngine.NewPropertyObject(PropertyValueTypes.PropValType_String, true, "", 0);
            var expanded = mProfilesTree.Nodes.Cast<TreeNode>().Where(node => node.IsExpanded).ToList();
            for (var i = 0; i < expanded.Count; ++i)
            {
                expandedState.SetValString("[" + i + "]", INSERT, ((DeserializationProfile)expanded[i].Tag).GUID);
            }
            return expandedState;
        }

        /// <summary>
        /// Refreshes first, so that nodes exist for the current profiles, then expands each profile
        /// whose GUID is listed; profiles not listed are not collapsed.
        /// </summary>
        public void WriteExpandedStatePropertyObject(PropertyObject expandedState)
        {
            UpdateRootProfileCollection(mProfiles);
            var guids = Enumerable.Range(0, expandedState.GetNumElements()).Select(i => expandedState.GetValString("[" + i + "]", 0)).ToList();
            foreach (TreeNode node in mProfilesTree.Nodes)
            {
                if (guids.Contains(((DeserializationProfile)node.Tag).GUID))
                {
                    node.Expand();
                }
            }
        }

        /// <summary>
        /// AddedIndex starts at -1, so with no handler, or a handler that adds nothing, the
        /// selection stays as it was.
        /// </summary>
        public void DoNewProfile(object sender)
        {
            var args = new NewProfileEventArgs { AddedIndex = -1 };
            OnNewProfile?.Invoke(this, args);
            SelectProfileAt(args.AddedIndex);
        }

        public void DoDeleteProfiles(object sender, bool prompt)
        {
            // Passes the selected profile, or an empty list when none is selected, together with
            // the prompt flag.
            OnDeleteProfiles?.Invoke(this, new DeleteProfilesEventArgs(SelectedProfiles, prompt));
        }

        public void DoPasteProfile(object sender)
        {
            // Passes the selected profile's name, or null; the first added index is selected, and
            // an empty result becomes -1, which selects nothing.
            var args = new PasteProfileEventArgs(SelectedProfile != null ? SelectedProfile.Name : null);
            OnPasteProfile?.Invoke(this, args);
            SelectProfileAt(args.AddedIndices.DefaultIfEmpty(-1).First());
        }

        /// <summary>
        /// Copy and cut both need only a selected profile.
        /// </summary>
        public bool CanCopy()
        {
            return SelectedProfile != null;
        }

        public bool CanCut()
        {
            return SelectedProfile != null;
        }

        public bool CanPaste()
        {
            // Only the presence of the format is checked, not its contents.
            var data = Clipboard.GetDataObject();
            return data != null && data.GetDataPresent(DataFormats.GetFormat(PROFILE_CLIPBOARD_FORMAT).Name);
        }

        // Leaves room for a vertical scroll bar, so that no horizontal one is needed.
        public void ResizeColumnsToFillControl()
        {
            // Example: a 500-pixel client area with a 17-pixel scroll bar leaves 483; the weights
            // sum to 669, so the first column gets 483*234/669 = 168 with integer division, and
            // the rounding leaves a few pixels spare.
            var width = mFilesList.ClientSize.Width - SystemInformation.VerticalScrollBarWidth;
            for (var i = 0; i < COLUMN_WEIGHTS.Length; ++i)
            {
                mFilesList.Columns[i].Width = width * COLUMN_WEIGHTS[i] / COLUMN_WEIGHTS.Sum();
            }
        }

        // Selects the file that has the report; returns whether there is one.
        public bool SelectReport(string reportPath)
        {
            // Compares the full stored report paths, ignoring case, across every profile.
            return SelectFileNode(null, file => file.Reports.Any(report => string.Equals(report, reportPath, StringComparison.OrdinalIgnoreCase)));
        }

        // Selects the first file (of the named profile, or of any when profileName is null) for whose
        // path predicate(formatter(keySelector(path))) holds; returns whether there is one.
        public bool SelectFile(string profileName, Func<string, bool> predicate, Func<string, string> keySelector, Func<string, string> formatter)
        {
            // For example, keySelector Path.GetFileName, formatter ToUpperInvariant and a
            // predicate testing equality with "A.TXT" would select a file named a.txt.
            return SelectFileNode(profileName, file => predicate(formatter(keySelector(file.Path))));
        }

        #endregion

        #region Tree and File List

        // Makes the tree nodes or list items follow the items in order, keeping those of the items
        // that stay (and with them the selection and the expanded state); update refreshes each.
        private static void Synchronize(IList elements, IList<object> items, Action<object> update)
        {
            // Elements are either tree nodes or list items, and the Tag of each holds its data
            // object; matching uses the data objects' own equality.
            Func<object, object> tagOf = element => element is TreeNode ? ((TreeNode)element).Tag : ((ListViewItem)element).Tag;
            var staying = new HashSet<object>(items);
            // Walks backwards so that each RemoveAt leaves the indices still to visit unchanged.
            for (var i = elements.Count - 1; i >= 0; --i)
            {
                if (!staying.Contains(tagOf(elements[i])))
                {
                    elements.RemoveAt(i);
                }
            }
            // After the removals, every element's tag is one of the items; two elements sharing a
            // tag would make ToDictionary throw.
            var existing = elements.Cast<object>().ToDictionary(tagOf);
            // Makes position i hold items[i], creating or moving its element; positions before i
            // already match. Example: elements [A,B,C] and items [C,A]: B is removed, giving
            // [A,C]; at i=0, C is moved to the front, giving [C,A]; at i=1, A is already in place.
            for (var i = 0; i < items.Count; ++i)
            {
                object element;
                if (!existing.TryGetValue(items[i], out element))
                {
                    // A new list item gets one empty subitem per column, so UpdateFileItem can set
                    // SubItems 0 to 4.
                    element = elements is TreeNodeCollection ? (object)new TreeNode { Tag = items[i] } : new ListViewItem(new string[COLUMN_WEIGHTS.Length]) { Tag = items[i] };
                    elements.Insert(i, element);
                }
                else if (elements[i] != element)
                {
                    // Moves the same object rather than creating a new one, so its children and
                    // tag go with it.
                    elements.Remove(element);
                    elements.Insert(i, element);
                }
                // Runs for every item, new or kept, so texts and images follow the current data.
                update(element);
            }
        }

        /// <summary>
        /// Returns a profile's files once each, ordered by file name without regard to case.
        /// </summary>
        private static List<object> FilesOf(DeserializationProfile profile)
        {
            // A file moving to the outbox meanwhile may be in both lists.
            return profile.UnprocessedFiles.Values.Concat(profile.ProcessedFiles).Distinct()
                .OrderBy(file => Path.GetFileName(file.Path), StringComparer.OrdinalIgnoreCase)
                .Cast<object>().ToList();
        }

        private void UpdateProfileNode(object element)
        {
            var node = (TreeNode)element;
            var profile = (DeserializationProfile)node.Tag;
            // Errors take precedence over the active state in both the text and the image; only
            // the image tells a profile that is processing files from one that is waiting.
            var state = profile.FilesWithErrors ? "PROFILE_ERRORS" : profile.Active ? "PROFILE_ACTIVE" : "PROFILE_PAUSED";
            var image = profile.FilesWithErrors ? "profile_errors" : profile.FilesProcessing ? "profile_active" : profile.Active ? "profile_active_waiting" : "profile_paused";
            // Image keys name icons in TSImages.ImageList, which InitializeControl assigns to the
            // tree.
            SetNode(node, Utils.Translate("PROFILE_NODE", profile.Name, Utils.Translate(state)), @"NI_OfflineProcessingUtility\" + image + ".ico");
            // Keeps the profile's child nodes equal to its files; the file list is later filled
            // from these nodes.
            Synchronize(node.Nodes, FilesOf(profile), UpdateFileNode);
        }

        private void UpdateFileNode(object element)
        {
            var node = (TreeNode)element;
            var file = (RawResultsFile)node.Tag;
            // Only files in error get an icon; an empty key clears any earlier one.
            SetNode(node, Path.GetFileName(file.Path), file.ProcessingState == ProcessingState.Error ? @"NI_OfflineProcessingUtility\profile_errors.ico" : "");
        }

        /// <summary>
        /// Writes only what differs, so unchanged nodes are not touched.
        /// </summary>
        private static void SetNode(TreeNode node, string text, string imageKey)
        {
            if (node.Text != text)
            {
                node.Text = text;
            }
            if (node.ImageKey != imageKey)
            {
                // The selected image key is set to the same icon, so a node keeps its icon while
                // selected.
                node.ImageKey = node.SelectedImageKey = imageKey;
            }
        }

        /// <summary>
        /// The column order matches the headers: name, translated state with the error message as
        /// an argument, report file names, UUT count, and the date in general format.
        /// </summary>
        private void UpdateFileItem(object element)
        {
            var item = (ListViewItem)element;
            var file = (RawResultsFile)item.Tag;
            var texts = new[]
            {
                Path.GetFileName(file.Path),
                Utils.Translate("PROCESSING_STATE_" + file.ProcessingState.ToString().ToUpperInvariant(), file.ErrorMessage),
                string.Join(", ", file.Reports.Select(Path.GetFileName)),
                file.UUTCount.ToString(),
                file.FileDate.ToString("G")
            };
            for (var i = 0; i < texts.Length; ++i)
            {
                if (item.SubItems[i].Text != texts[i])
                {
                    item.SubItems[i].Text = texts[i];
                }
            }
        }

        private void SelectProfileAt(int index)
        {
            // Out-of-range indices, including the -1 that means nothing was added, are ignored.
            if (index >= 0 && index < mProfilesTree.Nodes.Count)
            {
                mProfilesTree.SelectedNode = mProfilesTree.Nodes[index];
            }
        }

        private bool SelectFileNode(string profileName, Func<RawResultsFile, bool> matches)
        {
            // Searches file nodes under the matching profiles in tree order, so the first match
            // wins; profile names are compared without case.
            var node = mProfilesTree.Nodes.Cast<TreeNode>()
                .Where(profileNode => profileName == null || string.Equals(((DeserializationProfile)profileNode.Tag).Name, profileName, StringComparison.OrdinalIgnoreCase))
                .SelectMany(profileNode => profileNode.Nodes.Cast<TreeNode>())
                .FirstOrDefault(fileNode => matches((RawResultsFile)fileNode.Tag));
            if (node != null)
            {
                // Raises AfterSelect, which shows the profile and selects the same file in the
                // list.
                mProfilesTree.SelectedNode = node;
                node.EnsureVisible();
            }
            return node != null;
        }

        private List<RawResultsFile> SelectedFiles
        {
            // The file objects behind the selected list rows.
            get { return mFilesList.SelectedItems.Cast<ListViewItem>().Select(item => (RawResultsFile)item.Tag).ToList(); }
        }

        #endregion

        #region Profile Fields

        // Shows the selected profile: its fields (keeping the edits in progress while it stays
        // selected) and its files.
        private void ShowSelectedProfile()
        {
            var node = mProfilesTree.SelectedNode;
            // A file node stands for its parent profile.
            var profileNode = node == null ? null : node.Parent ?? node;
            var profile = profileNode == null ? null : (DeserializationProfile)profileNode.Tag;
            var changed = profile != mShownProfile;
            if (changed)
            {
                // Box contents belong to the previously shown profile, so they are committed
                // before mShownProfile changes. CommitEdits refreshes and so re-enters this
                // method, but by then the Modified flags are cleared, so the nested commit returns
                // at once.
                CommitEdits();
            }
            mShownProfile = profile;
            mProfileTable.Enabled = profile != null;
            // When the profile changed, discardEdit overwrites the text; otherwise a box that is
            // being edited keeps what was typed.
            SetField(mNameTextBox, profile == null ? "" : profile.Name, changed);
            SetField(mInboxTextBox, profile == null ? "" : profile.InboxDirectory, changed);
            SetField(mOutboxTextBox, profile == null ? "" : profile.OutboxDirectory, changed);
            SetField(mCallbacksFileTextBox, profile == null ? "" : profile.CallbacksFile.Path, changed);
            // The configuration box is read-only, so it is always overwritten.
            SetField(mConfigurationTextBox, profile == null || profile.ResultProcessingConfigurationSet == null ? "" : profile.ResultProcessingConfigurationSet.Name, true);
            // Raises CheckedChanged, whose handler does nothing when the box already matches the
            // profile.
            mActiveCheckBox.Checked = profile != null && profile.Active;

            mFilesList.BeginUpdate();
            // List items are the profile node's file tags, already in file order, so the list and
            // the tree share the same file objects.
            Synchronize(mFilesList.Items, profileNode == null ? new List<object>() : profileNode.Nodes.Cast<TreeNode>().Select(fileNode => fileNode.Tag).ToList(), UpdateFileItem);
            mFilesList.EndUpdate();
        }

        private static void SetField(TextBox textBox, string text, bool discardEdit)
        {
            // Example: on a refresh with discardEdit false, a box with Modified true keeps its
            // text; with discardEdit true it is overwritten.
            if ((discardEdit || !textBox.Modified) && textBox.Text != text)
            {
                textBox.Text = text;
            }
            // Modified is cleared only when the edit is discarded.
            textBox.Modified &= !discardEdit;
        }

        // Applies the edited fields to the profile shown. A name that is empty or another profile's,
        // and a callbacks file that cannot be loaded, are refused with a message; changed folders
        // take effect at once: an active profile is activated again, which may fail with a message.
        private void CommitEdits()
        {
            var profile = mShownProfile;
            // Nothing to do without a shown profile, without a collection, or when no editable box
            // is modified.
            if (profile == null || mProfiles == null || !new[] { mNameTextBox, mInboxTextBox, mOutboxTextBox, mCallbacksFileTextBox }.Any(textBox => textBox.Modified))
            {
                return;
            }
            if (mNameTextBox.Modified)
            {
                // Each flag is cleared before acting, so the refresh at the end cannot commit the
                // same edit again.
                mNameTextBox.Modified = false;
                var name = mNameTextBox.Text.Trim();
                var other = mProfiles.GetProfileByName(name);
                // The profile's own name is accepted, so re-entering the current name is not
                // refused.
                if (name.Length == 0 || (other != null && other != profile))
                {
                    Utils.ShowErrorMessageBox(Utils.Translate("ERR_INVALID_PROFILE_NAME", name));
                }
                else
                {
                    profile.Name = name;
                }
                // Shows the name now in effect: the new one, or the unchanged old one.
                mNameTextBox.Text = profile.Name;
            }
            if (mInboxTextBox.Modified || mOutboxTextBox.Modified)
            {
                mInboxTextBox.Modified = mOutboxTextBox.Modified = false;
                var active = profile.Active;
                // The profile is deactivated while both folders change and then restored to its
                // former state; a refused activation is reported rather than rethrown.
                profile.Active = false;
                profile.InboxDirectory = mInboxTextBox.Text.Trim();
                profile.OutboxDirectory = mOutboxTextBox.Text.Trim();
                try
                {
                    profile.Active = active;
                }
                catch (ArgumentException exception)
                {
                    Utils.ShowErrorMessageBox(exception.Message);
                }
                // After the change, the collection inspects the folders again.
                mProfiles.InspectInboxAndOutbox();
            }
            if (mCallbacksFileTextBox.Modified)
            {
                mCallbacksFileTextBox.Modified = false;
                var path = mCallbacksFileTextBox.Text.Trim();
                string errorMessage;
                // Only a path that validates replaces the callbacks file, and the old one is
                // released first; either way, the box then shows the path in effect.
                if (CallbacksFile.ValidateCallbacksFilePath(mEngine, path, out errorMessage))
                {
                    profile.CallbacksFile.Release();
                    profile.CallbacksFile = new CallbacksFile(mEngine, path);
                }
                else
                {
                    Utils.ShowErrorMessageBox(errorMessage);
                }
                mCallbacksFileTextBox.Text = profile.CallbacksFile.Path;
            }
            // Refreshes the tree, fields and list with the new values.
            UpdateRootProfileCollection(mProfiles);
        }

        private void BrowseFor(TextBox textBox, bool folder)
        {
            // folder true shows a folder dialog starting at the box's text; false shows a .seq
            // file dialog. A cancelled dialog yields null and nothing changes.
            string path;
            if (folder)
            {
                using (var dialog = new FolderBrowserDialog { SelectedPath = textBox.Text })
                {
                    path = dialog.ShowDialog() == DialogResult.OK ? dialog.SelectedPath : null;
                }
            }
            else
            {
                path = Utils.DisplayBrowseFileDialog(textBox.Text, ".seq", "SEQ_FILE_FILTER");
            }
            if (path != null)
            {
                textBox.Text = path;
                // Marked modified so that CommitEdits applies it at once, as if typed and
                // confirmed.
                textBox.Modified = true;
                CommitEdits();
            }
        }

        #endregion

        #region Event Handlers

        private void mProfilesTree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            ShowSelectedProfile();
            // A file node selects its list row by the shared file object and scrolls to it; a
            // profile node leaves the list selection as Synchronize kept it.
            if (e.Node.Parent != null)
            {
                foreach (ListViewItem item in mFilesList.Items)
                {
                    item.Selected = item.Tag == e.Node.Tag;
                    if (item.Selected)
                    {
                        item.EnsureVisible();
                    }
                }
            }
        }

        private void mProfilesTree_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Right-clicking selects the node first, so the menu and SelectedProfile refer to the
            // clicked profile.
            if (e.Button == MouseButtons.Right)
            {
                mProfilesTree.SelectedNode = e.Node;
            }
        }

        private void mProfilesTree_KeyDown(object sender, KeyEventArgs e)
        {
            // Delete prompts, Ctrl+C copies when a profile is selected, and Ctrl+V pastes; only
            // these mark the key handled, and any other key reaches the tree.
            if (e.KeyCode == Keys.Delete)
            {
                DoDeleteProfiles(sender, true);
            }
            else if (e.Control && e.KeyCode == Keys.C && CanCopy())
            {
                OnCopyProfiles?.Invoke(this, new CopyProfilesEventArgs(SelectedProfiles));
            }
            else if (e.Control && e.KeyCode == Keys.V)
            {
                DoPasteProfile(sender);
            }
            else
            {
                return;
            }
            e.Handled = true;
        }

        private void mDeleteProfileMenuItem_Click(object sender, EventArgs e)
        {
            DoDeleteProfiles(sender, true);
        }

        private void Field_Leave(object sender, EventArgs e)
        {
            CommitEdits();
        }

        private void Field_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter commits like leaving the box does; SuppressKeyPress keeps the key from also
            // reaching the box.
            if (e.KeyCode == Keys.Enter)
            {
                CommitEdits();
                e.Handled = e.SuppressKeyPress = true;
            }
        }

        private void mActiveCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            var profile = mShownProfile;
            // Acts only on a real difference. If activation throws ArgumentException, the message
            // is shown and the box reverts to the profile's state, which re-enters here but then
            // matches and does nothing.
            if (profile != null && mActiveCheckBox.Checked != profile.Active)
            {
                try
                {
                    profile.Active = mActiveCheckBox.Checked;
                }
                catch (ArgumentException exception)
                {
                    Utils.ShowErrorMessageBox(exception.Message);
                    mActiveCheckBox.Checked = profile.Active;
                }
            }
        }

        private void BrowseButton_Click(object sender, EventArgs e)
        {
            // The inbox and outbox buttons browse for folders; any other sender browses for the
            // callbacks file.
            BrowseFor(sender == mInboxBrowseButton ? mInboxTextBox : sender == mOutboxBrowseButton ? mOutboxTextBox : mCallbacksFileTextBox, sender != mCallbacksFileBrowseButton);
        }

        private void mChangeConfigurationButton_Click(object sender, EventArgs e)
        {
            // mShownProfile is null only when the table, and with it this button, is disabled.
            OnShowConfigurationsDialog?.Invoke(this, new ShowConfigurationDialogEventArgs(mShownProfile));
        }

        private void mEditConfigurationButton_Click(object sender, EventArgs e)
        {
            OnShowEditConfigurationDialog?.Invoke(this, new ShowConfigurationDialogEventArgs(mShownProfile));
        }

        private void mFilesList_Resize(object sender, EventArgs e)
        {
            ResizeColumnsToFillControl();
        }

        private void mFilesMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var files = SelectedFiles;
            // Show report needs exactly one file with a report, moving needs any file that is not
            // being scanned, and deleting needs any file.
            mShowReportMenuItem.Enabled = files.Count == 1 && files[0].Reports.Count > 0;
            mMoveToOutboxMenuItem.Enabled = files.Any(file => file.ProcessingState != ProcessingState.Scanning);
            mDeleteFilesMenuItem.Enabled = files.Count > 0;
        }

        private void mShowReportMenuItem_Click(object sender, EventArgs e)
        {
            // Shows the first report of the file; Opening enables this item only when there is
            // one.
            OnShowReport?.Invoke(this, new ShowReportEventArgs(SelectedFiles[0].Reports[0]));
        }

        private void mMoveToOutboxMenuItem_Click(object sender, EventArgs e)
        {
            OnMoveToOutbox?.Invoke(this, new MoveToOutboxEventArgs(SelectedFiles));
        }

        private void mDeleteFilesMenuItem_Click(object sender, EventArgs e)
        {
            // Only the paths are handed to the host.
            OnDeleteFiles?.Invoke(this, new DeleteFilesEventArgs(SelectedFiles.Select(file => file.Path).ToList()));
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            // The components container owns the two context menus.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// The tree sits above, and the fields table is docked on top of the file list below. Every
        /// editable box's Leave and KeyDown go to the commit handlers, and the column widths equal
        /// COLUMN_WEIGHTS.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.mSplitContainer = new System.Windows.Forms.SplitContainer();
            this.mProfilesTree = new System.Windows.Forms.TreeView();
            this.mProfilesMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mDeleteProfileMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mProfileTable = new System.Windows.Forms.TableLayoutPanel();
            this.mNameLabel = new System.Windows.Forms.Label();
            this.mNameTextBox = new System.Windows.Forms.TextBox();
            this.mActiveCheckBox = new System.Windows.Forms.CheckBox();
            this.mInboxLabel = new System.Windows.Forms.Label();
            this.mInboxTextBox = new System.Windows.Forms.TextBox();
            this.mInboxBrowseButton = new System.Windows.Forms.Button();
            this.mOutboxLabel = new System.Windows.Forms.Label();
            this.mOutboxTextBox = new System.Windows.Forms.TextBox();
            this.mOutboxBrowseButton = new System.Windows.Forms.Button();
            this.mCallbacksFileLabel = new System.Windows.Forms.Label();
            this.mCallbacksFileTextBox = new System.Windows.Forms.TextBox();
            this.mCallbacksFileBrowseButton = new System.Windows.Forms.Button();
            this.mConfigurationLabel = new System.Windows.Forms.Label();
            this.mConfigurationTextBox = new System.Windows.Forms.TextBox();
            this.mChangeConfigurationButton = new System.Windows.Forms.Button();
            this.mEditConfigurationButton = new System.Windows.Forms.Button();
            this.mFilesList = new System.Windows.Forms.ListView();
            this.mFileColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.mProcessingStateColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.mReportsColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.mUUTsColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.mFileDateTimeColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.mFilesMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mShowReportMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mMoveToOutboxMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mDeleteFilesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mSplitContainer.Panel1.SuspendLayout();
            this.mSplitContainer.Panel2.SuspendLayout();
            this.mSplitContainer.SuspendLayout();
            this.mProfilesMenu.SuspendLayout();
            this.mProfileTable.SuspendLayout();
            this.mFilesMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // mSplitContainer
            // 
            this.mSplitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mSplitContainer.Name = "mSplitContainer";
            this.mSplitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.mSplitContainer.Panel1.Controls.Add(this.mProfilesTree);
            this.mSplitContainer.Panel2.Controls.Add(this.mFilesList);
            this.mSplitContainer.Panel2.Controls.Add(this.mProfileTable);
            this.mSplitContainer.Size = new System.Drawing.Size(374, 332);
            this.mSplitContainer.SplitterDistance = 110;
            this.mSplitContainer.TabIndex = 0;
            // 
            // mProfilesTree
            // 
            this.mProfilesTree.ContextMenuStrip = this.mProfilesMenu;
            this.mProfilesTree.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mProfilesTree.HideSelection = false;
            this.mProfilesTree.Name = "mProfilesTree";
            this.mProfilesTree.TabIndex = 0;
            this.mProfilesTree.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.mProfilesTree_AfterSelect);
            this.mProfilesTree.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.mProfilesTree_NodeMouseClick);
            this.mProfilesTree.KeyDown += new System.Windows.Forms.KeyEventHandler(this.mProfilesTree_KeyDown);
            // 
            // mProfilesMenu
            // 
            this.mProfilesMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mDeleteProfileMenuItem});
            this.mProfilesMenu.Name = "mProfilesMenu";
            // 
            // mDeleteProfileMenuItem
            // 
            this.mDeleteProfileMenuItem.Name = "mDeleteProfileMenuItem";
            this.mDeleteProfileMenuItem.Text = "DELETE";
            this.mDeleteProfileMenuItem.Click += new System.EventHandler(this.mDeleteProfileMenuItem_Click);
            // 
            // mProfileTable
            // 
            this.mProfileTable.ColumnCount = 4;
            this.mProfileTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.mProfileTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.mProfileTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.mProfileTable.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.mProfileTable.Controls.Add(this.mNameLabel, 0, 0);
            this.mProfileTable.Controls.Add(this.mNameTextBox, 1, 0);
            this.mProfileTable.Controls.Add(this.mActiveCheckBox, 2, 0);
            this.mProfileTable.Controls.Add(this.mInboxLabel, 0, 1);
            this.mProfileTable.Controls.Add(this.mInboxTextBox, 1, 1);
            this.mProfileTable.Controls.Add(this.mInboxBrowseButton, 2, 1);
            this.mProfileTable.Controls.Add(this.mOutboxLabel, 0, 2);
            this.mProfileTable.Controls.Add(this.mOutboxTextBox, 1, 2);
            this.mProfileTable.Controls.Add(this.mOutboxBrowseButton, 2, 2);
            this.mProfileTable.Controls.Add(this.mCallbacksFileLabel, 0, 3);
            this.mProfileTable.Controls.Add(this.mCallbacksFileTextBox, 1, 3);
            this.mProfileTable.Controls.Add(this.mCallbacksFileBrowseButton, 2, 3);
            this.mProfileTable.Controls.Add(this.mConfigurationLabel, 0, 4);
            this.mProfileTable.Controls.Add(this.mConfigurationTextBox, 1, 4);
            this.mProfileTable.Controls.Add(this.mChangeConfigurationButton, 2, 4);
            this.mProfileTable.Controls.Add(this.mEditConfigurationButton, 3, 4);
            this.mProfileTable.Dock = System.Windows.Forms.DockStyle.Top;
            this.mProfileTable.Name = "mProfileTable";
            this.mProfileTable.RowCount = 5;
            this.mProfileTable.Size = new System.Drawing.Size(374, 145);
            this.mProfileTable.TabIndex = 1;
            // 
            // mNameLabel
            // 
            this.mNameLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.mNameLabel.AutoSize = true;
            this.mNameLabel.Name = "mNameLabel";
            this.mNameLabel.Text = "PROFILE_NAME";
            // 
            // mNameTextBox
            // 
            this.mNameTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mNameTextBox.Name = "mNameTextBox";
            this.mNameTextBox.TabIndex = 0;
            this.mNameTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Field_KeyDown);
            this.mNameTextBox.Leave += new System.EventHandler(this.Field_Leave);
            // 
            // mActiveCheckBox
            // 
            this.mActiveCheckBox.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.mActiveCheckBox.AutoSize = true;
            this.mProfileTable.SetColumnSpan(this.mActiveCheckBox, 2);
            this.mActiveCheckBox.Name = "mActiveCheckBox";
            this.mActiveCheckBox.TabIndex = 1;
            this.mActiveCheckBox.Text = "PROFILE_ACTIVE";
            this.mActiveCheckBox.CheckedChanged += new System.EventHandler(this.mActiveCheckBox_CheckedChanged);
            // 
            // mInboxLabel
            // 
            this.mInboxLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.mInboxLabel.AutoSize = true;
            this.mInboxLabel.Name = "mInboxLabel";
            this.mInboxLabel.Text = "INBOX";
            // 
            // mInboxTextBox
            // 
            this.mInboxTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mInboxTextBox.Name = "mInboxTextBox";
            this.mInboxTextBox.TabIndex = 2;
            this.mInboxTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Field_KeyDown);
            this.mInboxTextBox.Leave += new System.EventHandler(this.Field_Leave);
            // 
            // mInboxBrowseButton
            // 
            this.mInboxBrowseButton.AutoSize = true;
            this.mInboxBrowseButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.mInboxBrowseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.mProfileTable.SetColumnSpan(this.mInboxBrowseButton, 2);
            this.mInboxBrowseButton.Name = "mInboxBrowseButton";
            this.mInboxBrowseButton.TabIndex = 3;
            this.mInboxBrowseButton.Text = "BROWSE";
            this.mInboxBrowseButton.Click += new System.EventHandler(this.BrowseButton_Click);
            // 
            // mOutboxLabel
            // 
            this.mOutboxLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.mOutboxLabel.AutoSize = true;
            this.mOutboxLabel.Name = "mOutboxLabel";
            this.mOutboxLabel.Text = "OUTBOX";
            // 
            // mOutboxTextBox
            // 
            this.mOutboxTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mOutboxTextBox.Name = "mOutboxTextBox";
            this.mOutboxTextBox.TabIndex = 4;
            this.mOutboxTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Field_KeyDown);
            this.mOutboxTextBox.Leave += new System.EventHandler(this.Field_Leave);
            // 
            // mOutboxBrowseButton
            // 
            this.mOutboxBrowseButton.AutoSize = true;
            this.mOutboxBrowseButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.mOutboxBrowseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.mProfileTable.SetColumnSpan(this.mOutboxBrowseButton, 2);
            this.mOutboxBrowseButton.Name = "mOutboxBrowseButton";
            this.mOutboxBrowseButton.TabIndex = 5;
            this.mOutboxBrowseButton.Text = "BROWSE";
            this.mOutboxBrowseButton.Click += new System.EventHandler(this.BrowseButton_Click);
            // 
            // mCallbacksFileLabel
            // 
            this.mCallbacksFileLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.mCallbacksFileLabel.AutoSize = true;
            this.mCallbacksFileLabel.Name = "mCallbacksFileLabel";
            this.mCallbacksFileLabel.Text = "CALLBACKS_FILE";
            // 
            // mCallbacksFileTextBox
            // 
            this.mCallbacksFileTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mCallbacksFileTextBox.Name = "mCallbacksFileTextBox";
            this.mCallbacksFileTextBox.TabIndex = 6;
            this.mCallbacksFileTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Field_KeyDown);
            this.mCallbacksFileTextBox.Leave += new System.EventHandler(this.Field_Leave);
            // 
            // mCallbacksFileBrowseButton
            // 
            this.mCallbacksFileBrowseButton.AutoSize = true;
            this.mCallbacksFileBrowseButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.mCallbacksFileBrowseButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.mProfileTable.SetColumnSpan(this.mCallbacksFileBrowseButton, 2);
            this.mCallbacksFileBrowseButton.Name = "mCallbacksFileBrowseButton";
            this.mCallbacksFileBrowseButton.TabIndex = 7;
            this.mCallbacksFileBrowseButton.Text = "BROWSE";
            this.mCallbacksFileBrowseButton.Click += new System.EventHandler(this.BrowseButton_Click);
            // 
            // mConfigurationLabel
            // 
            this.mConfigurationLabel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.mConfigurationLabel.AutoSize = true;
            this.mConfigurationLabel.Name = "mConfigurationLabel";
            this.mConfigurationLabel.Text = "RESULT_PROCESSING_CONFIGURATION";
            // 
            // mConfigurationTextBox
            // 
            this.mConfigurationTextBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mConfigurationTextBox.Name = "mConfigurationTextBox";
            this.mConfigurationTextBox.ReadOnly = true;
            this.mConfigurationTextBox.TabIndex = 8;
            // 
            // mChangeConfigurationButton
            // 
            this.mChangeConfigurationButton.AutoSize = true;
            this.mChangeConfigurationButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.mChangeConfigurationButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.mChangeConfigurationButton.Name = "mChangeConfigurationButton";
            this.mChangeConfigurationButton.TabIndex = 9;
            this.mChangeConfigurationButton.Text = "CHANGE_CONFIGURATION";
            this.mChangeConfigurationButton.Click += new System.EventHandler(this.mChangeConfigurationButton_Click);
            // 
            // mEditConfigurationButton
            // 
            this.mEditConfigurationButton.AutoSize = true;
            this.mEditConfigurationButton.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.mEditConfigurationButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.mEditConfigurationButton.Name = "mEditConfigurationButton";
            this.mEditConfigurationButton.TabIndex = 10;
            this.mEditConfigurationButton.Text = "EDIT_CONFIGURATION";
            this.mEditConfigurationButton.Click += new System.EventHandler(this.mEditConfigurationButton_Click);
            // 
            // mFilesList
            // 
            this.mFilesList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.mFileColumnHeader,
            this.mProcessingStateColumnHeader,
            this.mReportsColumnHeader,
            this.mUUTsColumnHeader,
            this.mFileDateTimeColumnHeader});
            this.mFilesList.ContextMenuStrip = this.mFilesMenu;
            this.mFilesList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mFilesList.FullRowSelect = true;
            this.mFilesList.HideSelection = false;
            this.mFilesList.Name = "mFilesList";
            this.mFilesList.TabIndex = 2;
            this.mFilesList.UseCompatibleStateImageBehavior = false;
            this.mFilesList.View = System.Windows.Forms.View.Details;
            this.mFilesList.Resize += new System.EventHandler(this.mFilesList_Resize);
            // 
            // mFileColumnHeader
            // 
            this.mFileColumnHeader.Text = "FILE";
            this.mFileColumnHeader.Width = 234;
            // 
            // mProcessingStateColumnHeader
            // 
            this.mProcessingStateColumnHeader.Text = "PROCESSING_STATE";
            this.mProcessingStateColumnHeader.Width = 163;
            // 
            // mReportsColumnHeader
            // 
            this.mReportsColumnHeader.Text = "REPORTS";
            this.mReportsColumnHeader.Width = 109;
            // 
            // mUUTsColumnHeader
            // 
            this.mUUTsColumnHeader.Text = "UUTS";
            this.mUUTsColumnHeader.Width = 67;
            // 
            // mFileDateTimeColumnHeader
            // 
            this.mFileDateTimeColumnHeader.Text = "FILE_DATE_TIME";
            this.mFileDateTimeColumnHeader.Width = 96;
            // 
            // mFilesMenu
            // 
            this.mFilesMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mShowReportMenuItem,
            this.mMoveToOutboxMenuItem,
            this.mDeleteFilesMenuItem});
            this.mFilesMenu.Name = "mFilesMenu";
            this.mFilesMenu.Opening += new System.ComponentModel.CancelEventHandler(this.mFilesMenu_Opening);
            // 
            // mShowReportMenuItem
            // 
            this.mShowReportMenuItem.Name = "mShowReportMenuItem";
            this.mShowReportMenuItem.Text = "SHOW_REPORT";
            this.mShowReportMenuItem.Click += new System.EventHandler(this.mShowReportMenuItem_Click);
            // 
            // mMoveToOutboxMenuItem
            // 
            this.mMoveToOutboxMenuItem.Name = "mMoveToOutboxMenuItem";
            this.mMoveToOutboxMenuItem.Text = "MOVE_TO_OUTBOX";
            this.mMoveToOutboxMenuItem.Click += new System.EventHandler(this.mMoveToOutboxMenuItem_Click);
            // 
            // mDeleteFilesMenuItem
            // 
            this.mDeleteFilesMenuItem.Name = "mDeleteFilesMenuItem";
            this.mDeleteFilesMenuItem.Text = "DELETE";
            this.mDeleteFilesMenuItem.Click += new System.EventHandler(this.mDeleteFilesMenuItem_Click);
            // 
            // ProfilesControl
            // 
            this.Controls.Add(this.mSplitContainer);
            this.Name = "ProfilesControl";
            this.Size = new System.Drawing.Size(374, 332);
            this.mSplitContainer.Panel1.ResumeLayout(false);
            this.mSplitContainer.Panel2.ResumeLayout(false);
            this.mSplitContainer.Panel2.PerformLayout();
            this.mSplitContainer.ResumeLayout(false);
            this.mProfilesMenu.ResumeLayout(false);
            this.mProfileTable.ResumeLayout(false);
            this.mProfileTable.PerformLayout();
            this.mFilesMenu.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
