using System;
using System.Drawing;
using System.Windows.Forms;
using NationalInstruments.TestStand.Interop.API;
using NationalInstruments.TestStand.Utility;
using NationalInstruments.TestStand.TSUtils;
using ResultProcessingToolData;

namespace ResultProcessingTool
{
    public class NotificationFlyout : Form
    {
        private enum Edge
        {
            Left,
            Right,
            Top,
            Bottom
        }

        // The distance between the taskbar and the form when the form is shown.
        private static readonly int mDistanceFromTaskbar = SystemInformation.FrameBorderSize.Height;
        private Engine mEngine;

        public event ShowOfflineProcessingUtilityHandler ShowOfflineProcessingUtility;

        /// <summary>
        /// Initializes a new instance of the NotificationFlyout class with the specified engine.
        /// </summary>
        /// <param name="engine">The TestStand engine.</param>
        public NotificationFlyout(Engine engine)
        {
            InitializeComponent();
            mEngine = engine;
            // Manual is needed so the Location set in CalculateAndSetLocation is used rather than
            // a system-chosen position.
            this.StartPosition = FormStartPosition.Manual;

            // Localize the form
            Localizer localizer = new Localizer(engine);
            localizer.LocalizeForm(this, "RESULTS_SERIALIZER", false);
            this.ShowInTaskbar = false;

            // Set the image lists of the profile list view to the TSImages.
            this.lstProfiles.SmallImageList = TSImages.ImageList;
            this.lstProfiles.LargeImageList = TSImages.LargeImageList;
        }

        /// <summary>
        /// Returns the taskbar rect and which edge the taskbar is on.
        /// </summary>
        private Edge GetTaskbarEdgeAndRect(out Rectangle rect)
        {
            const uint ABM_GETTASKBARPOS = 5;

            Win32.APPBARDATA pBar = Win32.APPBARDATA.GetNewInstance();
            Win32.SHAppBarMessage(ABM_GETTASKBARPOS, ref pBar);
            rect = new Rectangle(pBar.rc.Left, pBar.rc.Top, pBar.rc.Width, pBar.rc.Height);
            // The screen is chosen from the taskbar's top-left corner, not from the mouse.
            Screen s = Screen.FromPoint(new Point(rect.Left, rect.Top));
            Rectangle screenBounds = s.Bounds;

            // The taskbar spans a whole screen edge, so the side that does not line up with the
            // screen tells where it sits. On a 0,0,1920,1080 screen, a taskbar with Top 1040 fails
            // the first test and gives Bottom. If all four sides match the screen bounds, Bottom
            // is assumed.
            if (screenBounds.Top != rect.Top)
                return Edge.Bottom;
            else if (screenBounds.Bottom != rect.Bottom)
                return Edge.Top;
            else if (screenBounds.Left != rect.Left)
                return Edge.Right;
            else if (screenBounds.Right != rect.Right)
                return Edge.Left;
            else
                return Edge.Bottom;
        }

        #region Properties, showing, and processing

        /// <summary>
        /// Activates the panel and asserts this window is topmost.
        /// </summary>
        private void NotificationFlyout_Shown(object sender, EventArgs e)
        {
            // The form must be active for Deactivate to fire when the user clicks elsewhere, and
            // that is what closes it.
            this.Activate();
            this.BringToFront();
            this.TopMost = true;
        }

        /// <summary>
        /// Calculates the height of the form from the profiles list size and sets it to the form.
        /// </summary>
        /// <param name="numProfiles">The number of profiles in the profile collection.</param>
        /// <param name="x">The x coordinate of the mouse.</param>
        /// <param name="y">The y coordinate of the mouse.</param>
        /// <param name="taskbarEdge">Which edge the taskbar is on.</param>
        private void CalculateAndSetHeight(int numProfiles, int x, int y, Edge taskbarEdge)
        {
            int itemHeight;
            // When called from UpdateProfiles the list always holds at least one item, so this
            // estimate is used only by other callers.
            if (lstProfiles.Items.Count > 0)
                itemHeight = lstProfiles.Items[0].Bounds.Height;
            else
                // If no profiles, need to estimate the height of a profile as if one was there
                itemHeight = lstProfiles.LargeImageList.ImageSize.Height;
            // Client height is the list top, plus one row per profile, plus the gap above the
            // panel, plus the panel. With the designer layout and 17-pixel rows, 3 profiles give
            // 25 + 51 + (159 - 153) + 40 = 122.
            int height = lstProfiles.Top + (numProfiles * itemHeight) + 
                         (pnlOpenOfflineProcessingUtility.Top - lstProfiles.Bottom) + 
                         pnlOpenOfflineProcessingUtility.Height;
            this.ClientSize = new Size(this.ClientSize.Width, height);

            // If we're larger than the user's working area, resize to fit and allow scrolling.
            Screen s = Screen.FromPoint(new Point(x, y));
            int screenHeight = s.WorkingArea.Height;
            // A taskbar on the top or bottom edge puts the flyout that gap away vertically, so the
            // gap is taken out of the usable height.
            if (taskbarEdge == Edge.Top || taskbarEdge == Edge.Bottom)
                screenHeight -= mDistanceFromTaskbar;
            // Only the form shrinks here. The list is anchored top and bottom, so it gets shorter
            // and scrolls.
            if (this.Height > screenHeight)
                this.Height = screenHeight;
        }

        /// <summary>
        /// Updates the list of profiles.
        /// </summary>
        /// <param name="profiles">The profile collection.</param>
        /// <param name="x">The x coordinate of the location the flyout should be shown near.</param>
        /// <param name="y">The y coordinate.</param>
        public void UpdateProfiles(ProfileCollection profiles, int x, int y)
        {
            // The column is left narrower by a scroll bar's width so it still fits when the list
            // needs a vertical scroll bar.
            int width = lstProfiles.ClientSize.Width - SystemInformation.VerticalScrollBarWidth;
            // Suspend the layout, update the profile list and resize
            // the form to fit the new formatting.
            this.SuspendLayout();
            lstProfiles.Clear();
            // Clear also removes the columns. In Details view no items are shown without a column,
            // so the column is added again on every update.
            lstProfiles.Columns.Add(string.Empty, width);
            
            if (profiles.Profiles.Count > 0)
            {
                foreach (DeserializationProfile profile in profiles.Profiles)
                {
                    string imageToUse = string.Empty;
                    // Determine which overlay to put on the profile icon.
                    if (profile.FilesWithErrors)
                        imageToUse = @"NI_OfflineProcessingUtility\profile_errors.ico";
                    else if (profile.FilesProcessing)
                        imageToUse = @"NI_OfflineProcessingUtility\profile_active.ico";
                    else if (profile.Active)
                        imageToUse = @"NI_OfflineProcessingUtility\profile_active_waiting.ico";
                    else
                        imageToUse = @"NI_OfflineProcessingUtility\profile_paused.ico";

                    ListViewItem item = new ListViewItem(profile.Name, imageToUse);
                    lstProfiles.Items.Add(item);
                }
            }
            else
                // There are no profiles defined, show this in the list
                lstProfiles.Items.Add(OfflineProcessingUtilities.Translate(mEngine, "FLYOUT_NO_PROFILES"));

            // Move and resize the form.
            Rectangle taskbarRect;
            // Height must be set before the location is worked out, because the location uses the
            // form's Height and Width.
            Edge taskbarEdge = GetTaskbarEdgeAndRect(out taskbarRect);
            // At least one row is reserved, because with no profiles the list still holds the
            // placeholder item.
            CalculateAndSetHeight(Math.Max(profiles.Profiles.Count, 1), x, y, taskbarEdge);
            CalculateAndSetLocation(x, y, taskbarEdge, taskbarRect);
            this.ResumeLayout();
        }
        
        /// <summary>
        /// Calculates and sets the location based on the Mouse X and Y, the location of the taskbar
        /// and the size of the form.
        /// </summary>
        /// <param name="mouseX">The current X coordinate of the mouse.</param>
        /// <param name="mouseY">The current Y coordinate of the mouse.</param>
        private void CalculateAndSetLocation(int mouseX, int mouseY, Edge taskbarEdge, Rectangle taskbarRect)
        {
            Screen s = Screen.FromPoint(new Point(mouseX, mouseY));

            // Calculate the distance from top and left
            int left = 0, top = 0;

            // The flyout is centred on the mouse along the taskbar and set off by the gap on the
            // other axis.
            switch (taskbarEdge)
            {
                case Edge.Left:
                    left = taskbarRect.Right + mDistanceFromTaskbar;
                    top = mouseY - (Height / 2);
                    break;
                case Edge.Right:
                    left = taskbarRect.Left - mDistanceFromTaskbar - Width;
                    top = mouseY - (Height / 2);
                    break;
                case Edge.Top:
                    left = mouseX - (Width / 2);
                    top = taskbarRect.Bottom + mDistanceFromTaskbar;
                    break;
                case Edge.Bottom:
                    left = mouseX - (Width / 2);
                    top = taskbarRect.Top - mDistanceFromTaskbar - Height;
                    break;
            }

            // Move the form back inside the working area if too close to the right or bottom.
            if (left + Width >= s.WorkingArea.Right)
            {
                left = s.WorkingArea.Right - Width;
                // The gap is kept when the taskbar is on the same side the form was pulled back
                // from.
                if (taskbarEdge == Edge.Right)
                    left -= mDistanceFromTaskbar;
            }

            if (top + Height >= s.WorkingArea.Bottom)
            {
                top = s.WorkingArea.Bottom - Height;
                if (taskbarEdge == Edge.Bottom)
                    top -= mDistanceFromTaskbar;
            }

            // Set the location of the form.
            Location = new Point(left, top);
        }

        protected virtual void OnShowOfflineProcessingUtility()
        {
            if (ShowOfflineProcessingUtility != null)
                ShowOfflineProcessingUtility(this);
        }

        #endregion

        #region UI Events

        /// <summary>
        /// Requests that the offline processing utility be shown.
        /// </summary>
        private void lnkOpenOfflineProcessingUtility_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            OnShowOfflineProcessingUtility();
        }

        /// <summary>
        /// Closes this form if the user clicks anywhere else.
        /// </summary>
        private void NotificationFlyout_Deactivate(object sender, EventArgs e)
        {
            // Closing a form shown without ShowDialog disposes it, so a new flyout is needed each
            // time.
            this.Close();
        }

        /// <summary>
        /// Overrides WndProc to prevent this form from being resized.
        /// </summary>
        protected override void WndProc(ref System.Windows.Forms.Message m)
        {
            // Both messages skip the base handler, so the system gets no size limits and no border
            // hit-test result to start a resize from.
            const int WM_GETMINMAXINFO = 0x0024;
            const int WM_NCHITTEST = 0x0084;

            bool ignoreWindowsMessage = false;

            switch (m.Msg)
            {
                // Prevent this window from being resized.
                case WM_GETMINMAXINFO:
                    ignoreWindowsMessage = true;
                    break;
                case WM_NCHITTEST:
                    // Prevent a form resize.
                    ignoreWindowsMessage = true;
                    break;
                default:
                    // Nothing to do.
                    break;
            }

            if (!ignoreWindowsMessage)
            {
                base.WndProc(ref m);
            }
        }

        #endregion

        #region Components

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblProfiles = new System.Windows.Forms.Label();
            this.pnlOpenOfflineProcessingUtility = new System.Windows.Forms.Panel();
            this.lnkOpenOfflineProcessingUtility = new System.Windows.Forms.LinkLabel();
            this.lstProfiles = new System.Windows.Forms.ListView();
            this.pnlOpenOfflineProcessingUtility.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblProfiles
            // 
            this.lblProfiles.AutoSize = true;
            this.lblProfiles.Location = new System.Drawing.Point(12, 9);
            this.lblProfiles.Name = "lblProfiles";
            this.lblProfiles.Size = new System.Drawing.Size(107, 13);
            this.lblProfiles.TabIndex = 2;
            this.lblProfiles.Text = "FLYOUT_PROFILES";
            // 
            // pnlOpenOfflineProcessingUtility
            // 
            this.pnlOpenOfflineProcessingUtility.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlOpenOfflineProcessingUtility.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.pnlOpenOfflineProcessingUtility.Controls.Add(this.lnkOpenOfflineProcessingUtility);
            this.pnlOpenOfflineProcessingUtility.Location = new System.Drawing.Point(0, 159);
            this.pnlOpenOfflineProcessingUtility.Name = "pnlOpenOfflineProcessingUtility";
            this.pnlOpenOfflineProcessingUtility.Size = new System.Drawing.Size(278, 40);
            this.pnlOpenOfflineProcessingUtility.TabIndex = 3;
            // 
            // lnkOpenOfflineProcessingUtility
            // 
            this.lnkOpenOfflineProcessingUtility.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lnkOpenOfflineProcessingUtility.Location = new System.Drawing.Point(0, 11);
            this.lnkOpenOfflineProcessingUtility.Name = "lnkOpenOfflineProcessingUtility";
            this.lnkOpenOfflineProcessingUtility.Size = new System.Drawing.Size(278, 18);
            this.lnkOpenOfflineProcessingUtility.TabIndex = 0;
            this.lnkOpenOfflineProcessingUtility.TabStop = true;
            this.lnkOpenOfflineProcessingUtility.Text = "OPEN_OFFLINE_PROCESSING_UTILITY";
            this.lnkOpenOfflineProcessingUtility.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lnkOpenOfflineProcessingUtility.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnkOpenOfflineProcessingUtility_LinkClicked);
            // 
            // lstProfiles
            // 
            this.lstProfiles.Alignment = System.Windows.Forms.ListViewAlignment.Default;
            this.lstProfiles.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lstProfiles.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.lstProfiles.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.lstProfiles.Location = new System.Drawing.Point(15, 25);
            this.lstProfiles.Name = "lstProfiles";
            this.lstProfiles.Size = new System.Drawing.Size(250, 128);
            this.lstProfiles.TabIndex = 4;
            this.lstProfiles.UseCompatibleStateImageBehavior = false;
            this.lstProfiles.View = System.Windows.Forms.View.Details;
            // 
            // NotificationFlyout
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ClientSize = new System.Drawing.Size(277, 199);
            this.ControlBox = false;
            this.Controls.Add(this.lstProfiles);
            this.Controls.Add(this.pnlOpenOfflineProcessingUtility);
            this.Controls.Add(this.lblProfiles);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "NotificationFlyout";
            this.Deactivate += new System.EventHandler(this.NotificationFlyout_Deactivate);
            this.Shown += new System.EventHandler(this.NotificationFlyout_Shown);
            this.pnlOpenOfflineProcessingUtility.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblProfiles;
        private System.Windows.Forms.Panel pnlOpenOfflineProcessingUtility;
        private System.Windows.Forms.LinkLabel lnkOpenOfflineProcessingUtility;
        private System.Windows.Forms.ListView lstProfiles;

        #endregion
    }
}
