/*
 * Keeps desktop shortcuts in step with the drives: each watched, ready drive gets a shortcut to
 * its root and a row in drives_ListView, and loses both when it goes or stops being watched. The
 * list view is the shared record of what is mounted, keyed by drive name, with the shortcut path
 * in each row's third cell. CheckDrives runs from the constructor, on every timer tick and after
 * Preferences closes. Closing the form may delete all the shortcuts.
 */
namespace DiscMounter
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Windows.Forms;
    using IWshRuntimeLibrary;

    /// <summary>
    /// DiscMounter's main window and its tray icon. It mounts the watched drives onto the desktop
    /// and lists them; minimizing hides the window to the tray.
    /// </summary>
    public class Form1 : Form
    {
        private IContainer components = null;
        private NotifyIcon notifyIcon1;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem preferences_ToolStripMenuItem;
        private ToolStripMenuItem exit_ToolStripMenuItem;
        private Button preferences_Button;
        private Button exit_Button;
        /// <summary>
        /// A drive counts as mounted exactly when a row keyed by its name exists here.
        /// </summary>
        private ListView drives_ListView;
        private ColumnHeader drive_ColumnHeader;
        private ColumnHeader type_ColumnHeader;
        private ColumnHeader shortcut_ColumnHeader;
        private Timer mount_Timer;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The tray menu items reuse the buttons' click handlers. The timer starts enabled and
        /// ticks every 2000 ms.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.notifyIcon1 = new System.Windows.Forms.NotifyIcon(this.components);
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.preferences_ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exit_ToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.preferences_Button = new System.Windows.Forms.Button();
            this.exit_Button = new System.Windows.Forms.Button();
            this.drives_ListView = new System.Windows.Forms.ListView();
            this.drive_ColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.type_ColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.shortcut_ColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.mount_Timer = new System.Windows.Forms.Timer(this.components);
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // notifyIcon1
            // 
            this.notifyIcon1.ContextMenuStrip = this.contextMenuStrip1;
            this.notifyIcon1.Icon = ((System.Drawing.Icon)(resources.GetObject("notifyIcon1.Icon")));
            this.notifyIcon1.Text = "DiscMounter";
            this.notifyIcon1.Visible = true;
            this.notifyIcon1.DoubleClick += new System.EventHandler(this.notifyIcon1_DoubleClick);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.preferences_ToolStripMenuItem,
            this.exit_ToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(136, 48);
            // 
            // preferences_ToolStripMenuItem
            // 
            this.preferences_ToolStripMenuItem.Name = "preferences_ToolStripMenuItem";
            this.preferences_ToolStripMenuItem.Size = new System.Drawing.Size(135, 22);
            this.preferences_ToolStripMenuItem.Text = "Preferences";
            this.preferences_ToolStripMenuItem.Click += new System.EventHandler(this.preferences_Button_Click);
            // 
            // exit_ToolStripMenuItem
            // 
            this.exit_ToolStripMenuItem.Name = "exit_ToolStripMenuItem";
            this.exit_ToolStripMenuItem.Size = new System.Drawing.Size(135, 22);
            this.exit_ToolStripMenuItem.Text = "Exit";
            this.exit_ToolStripMenuItem.Click += new System.EventHandler(this.exit_Button_Click);
            // 
            // preferences_Button
            // 
            this.preferences_Button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.preferences_Button.Location = new System.Drawing.Point(156, 218);
            this.preferences_Button.Name = "preferences_Button";
            this.preferences_Button.Size = new System.Drawing.Size(80, 30);
            this.preferences_Button.TabIndex = 1;
            this.preferences_Button.Text = "Preferences";
            this.preferences_Button.UseVisualStyleBackColor = true;
            this.preferences_Button.Click += new System.EventHandler(this.preferences_Button_Click);
            // 
            // exit_Button
            // 
            this.exit_Button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.exit_Button.Location = new System.Drawing.Point(242, 218);
            this.exit_Button.Name = "exit_Button";
            this.exit_Button.Size = new System.Drawing.Size(80, 30);
            this.exit_Button.TabIndex = 2;
            this.exit_Button.Text = "Exit";
            this.exit_Button.UseVisualStyleBackColor = true;
            this.exit_Button.Click += new System.EventHandler(this.exit_Button_Click);
            // 
            // drives_ListView
            // 
            this.drives_ListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.drives_ListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.drive_ColumnHeader,
            this.type_ColumnHeader,
            this.shortcut_ColumnHeader});
            this.drives_ListView.FullRowSelect = true;
            this.drives_ListView.Location = new System.Drawing.Point(12, 12);
            this.drives_ListView.Name = "drives_ListView";
            this.drives_ListView.Size = new System.Drawing.Size(310, 200);
            this.drives_ListView.TabIndex = 0;
            this.drives_ListView.UseCompatibleStateImageBehavior = false;
            this.drives_ListView.View = System.Windows.Forms.View.Details;
            // 
            // drive_ColumnHeader
            // 
            this.drive_ColumnHeader.Text = "Drive";
            this.drive_ColumnHeader.Width = 70;
            // 
            // type_ColumnHeader
            // 
            this.type_ColumnHeader.Text = "Type";
            this.type_ColumnHeader.Width = 70;
            // 
            // shortcut_ColumnHeader
            // 
            this.shortcut_ColumnHeader.Text = "Shortcut";
            this.shortcut_ColumnHeader.Width = 160;
            // 
            // mount_Timer
            // 
            this.mount_Timer.Enabled = true;
            this.mount_Timer.Interval = 2000;
            this.mount_Timer.Tick += new System.EventHandler(this.mount_Timer_Tick);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(334, 260);
            this.Controls.Add(this.preferences_Button);
            this.Controls.Add(this.exit_Button);
            this.Controls.Add(this.drives_ListView);
            this.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Form1";
            this.Text = "DiscMounter";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.Form1_FormClosed);
            this.Resize += new System.EventHandler(this.Form1_Resize);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        public Form1()
        {
            this.InitializeComponent();
            // Needs drives_ListView from InitializeComponent, and mounts the drives before the
            // first show instead of waiting for the first tick.
            this.CheckDrives();
        }

        /// <summary>
        /// With StartMinimized on, the first show only creates the window, so the program starts
        /// with the tray icon alone.
        /// </summary>
        protected override void SetVisibleCore(bool value)
        {
            // IsHandleCreated is false only before the first show, so a later Show from the tray
            // goes through unchanged.
            if (!this.IsHandleCreated && DiscMounter.Properties.Settings.Default.StartMinimized)
            {
                value = false;
                this.CreateHandle();
            }
            base.SetVisibleCore(value);
        }

        private void Form1_Resize(object sender, EventArgs e)
        {
            if (this.WindowState == FormWindowState.Minimized)
            {
                this.Hide();
            }
        }

        private void notifyIcon1_DoubleClick(object sender, EventArgs e)
        {
            // Show comes first because the window was hidden while minimized; setting Normal then
            // restores it.
            this.Show();
            this.WindowState = FormWindowState.Normal;
            this.Activate();
        }

        private void preferences_Button_Click(object sender, EventArgs e)
        {
            using (Preferences preferences = new Preferences())
            {
                preferences.ShowDialog();
            }
            // Runs however the dialog was closed, so changed settings count at once: turning
            // CheckFixed off unmounts fixed drives now.
            this.CheckDrives();
        }

        private void exit_Button_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// With CleanUpShortcuts on, every shortcut that DiscMounter made is deleted at exit.
        /// </summary>
        private void Form1_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (DiscMounter.Properties.Settings.Default.CleanUpShortcuts)
            {
                this.UnmountDrives(new string[0]);
            }
        }

        private void mount_Timer_Tick(object sender, EventArgs e)
        {
            this.CheckDrives();
        }

        /// <summary>
        /// Mounts each watched drive that is ready and not mounted yet, and unmounts each mounted
        /// drive that has gone, is no longer ready or is no longer watched. An error with one drive
        /// is logged and the others go on.
        /// </summary>
        private void CheckDrives()
        {
            // Holds the names watched on this pass, whether mounted before or not; any row not
            // named here is unmounted below.
            List<string> watched = new List<string>();
            bool mountedNew = false;
            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                // A throw skips only this drive. If it comes before the row is added, the drive is
                // retried on the next tick. If it comes in IsWatched, the drive's existing row is
                // removed, because the name is missing from watched.
                try
                {
                    if (this.IsWatched(drive))
                    {
                        watched.Add(drive.Name);
                        // A listed drive is not mounted again, so its shortcut keeps the name it
                        // got first.
                        if (!this.drives_ListView.Items.ContainsKey(drive.Name))
                        {
                            this.MountDrive(drive);
                            mountedNew = true;
                        }
                    }
                }
                catch (Exception error)
                {
                    JalnoBex.ErrorReporter.LogError(error.ToString());
                }
            }

            this.UnmountDrives(watched);

            // Runs only when this pass added a drive. The targets are drive names, not shortcut
            // paths.
            if (mountedNew && DiscMounter.Properties.Settings.Default.SetIconsToRight)
            {
                try
                {
                    StringCollection targets = new StringCollection();
                    foreach (ListViewItem item in this.drives_ListView.Items)
                    {
                        targets.Add(item.Name);
                    }
                    new SaveDesktopIcons().MoveIconsToRight(targets);
                }
                catch (Exception error)
                {
                    // Moving icons needs the Windows desktop; without it the drives stay mounted.
                    JalnoBex.ErrorReporter.LogError(error.ToString());
                }
            }
        }

        /// <summary>
        /// The floppy drive is passed over before it is asked whether it is ready, which would
        /// make an empty floppy drive spin.
        /// </summary>
        private bool IsWatched(DriveInfo drive)
        {
            // The names are compared exactly, so FloppyLetter must be written exactly as
            // DriveInfo.Name gives it.
            if (DiscMounter.Properties.Settings.Default.IgnoreFloppy && drive.Name == DiscMounter.Properties.Settings.Default.FloppyLetter)
            {
                return false;
            }

            bool watched = false;
            switch (drive.DriveType)
            {
                case DriveType.Fixed:
                    watched = DiscMounter.Properties.Settings.Default.CheckFixed;
                    break;
                case DriveType.Removable:
                    watched = DiscMounter.Properties.Settings.Default.CheckRemovable;
                    break;
                case DriveType.Network:
                    watched = DiscMounter.Properties.Settings.Default.CheckNetwork;
                    break;
                case DriveType.CDRom:
                    watched = DiscMounter.Properties.Settings.Default.CheckOptical;
                    break;
                case DriveType.Ram:
                    watched = DiscMounter.Properties.Settings.Default.CheckRam;
                    break;
            }
            // IsReady is asked only for watched types; a drive without media is not ready, so it
            // is unmounted.
            return watched && drive.IsReady;
        }

        /// <summary>
        /// Puts a shortcut to the drive's root on the desktop, named after the drive's label and
        /// name without the characters that cannot stand in a file name, e.g. "DATA (E).lnk". With
        /// GetInfoFromCDDB on, an audio CD's title in CDDB takes the label's place.
        /// </summary>
        private void MountDrive(DriveInfo drive)
        {
            string label = drive.VolumeLabel;
            if (DiscMounter.Properties.Settings.Default.GetInfoFromCDDB && drive.DriveType == DriveType.CDRom)
            {
                // A null title (no .cda files, no match or a failed lookup) keeps the volume
                // label.
                label = this.GetCddbTitle(drive.Name) ?? label;
            }
            string name = label + " (" + drive.Name + ")";
            // The characters beside a removed one stay: "Example Artist / Example Album" becomes
            // "Example Artist  Example Album", with two spaces.
            foreach (char invalid in Path.GetInvalidFileNameChars())
            {
                name = name.Replace(invalid.ToString(), "");
            }
            string link = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), name + ".lnk");

            IWshShell_Class shell = new IWshShell_ClassClass();
            // Nothing is written until Save, which replaces any file of that name.
            WshShortcut shortcut = (WshShortcut)shell.CreateShortcut(link);

            shortcut.Description = "Drive mounted by DiscMounter.";
            shortcut.TargetPath = drive.Name;
            shortcut.WorkingDirectory = drive.Name;
            shortcut.Arguments = "";
            shortcut.Save();

            // The row is added only after Save succeeds, so a failed write leaves no row and the
            // drive is retried on the next pass.
            ListViewItem item = this.drives_ListView.Items.Add(drive.Name, drive.Name, -1);
            item.SubItems.Add(drive.DriveType.ToString());
            item.SubItems.Add(link);
        }

        /// <summary>
        /// Looks the audio CD in root up in CDDB by its freedb disc ID, from the table of contents
        /// in its TrackNN.cda files (Int32 first sector at byte 28, length in sectors at byte 32).
        /// Returns null for a drive without .cda files, and logs a lookup that finds no title.
        /// </summary>
        private string GetCddbTitle(string root)
        {
            // This call is outside the try, so a failure here reaches CheckDrives, which skips the
            // drive for this pass.
            string[] tracks = Directory.GetFiles(root, "*.cda");
            if (tracks.Length == 0)
            {
                return null;
            }
            // TrackNN names are zero-padded, so this is track order; the offsets must ascend, and
            // the last file gives the lead-out.
            Array.Sort(tracks, StringComparer.OrdinalIgnoreCase);

            try
            {
                int[] offsets = new int[tracks.Length];
                int digits = 0;
                int leadOut = 0;
                for (int i = 0; i < tracks.Length; i++)
                {
                    byte[] cda = File.ReadAllBytes(tracks[i]);
                    // Adds the 150-sector lead-in; 75 sectors make a second. The offsets 150,
                    // 15150 and 35150 are seconds 2, 202 and 468, with digit sums 2 + 4 + 18 = 24.
                    offsets[i] = BitConverter.ToInt32(cda, 28) + 150;
                    for (int seconds = offsets[i] / 75; seconds > 0; seconds /= 10)
                    {
                        digits += seconds % 10;
                    }
                    // Overwritten on each pass, so it ends as the last track's end. In the example
                    // leadOut / 75 is 602, which gives a length of 602 - 2 = 600 below.
                    leadOut = offsets[i] + BitConverter.ToInt32(cda, 32);
                }
                int length = (leadOut / 75) - (offsets[0] / 75);
                // (24 << 24) | (600 << 8) | 3 formats as "18025803"; the modulo keeps the digit
                // sum within the top byte.
                string id = (((digits % 255) << 24) | (length << 8) | tracks.Length).ToString("x8");

                // The fields are the disc ID, the track count, each start sector and the total
                // seconds; '+' stands for a space in the URL.
                string query = DiscMounter.Properties.Settings.Default.CddbServer + "?cmd=cddb+query+" + id + "+" + tracks.Length + "+" + string.Join("+", offsets) + "+" + (leadOut / 75)
                    + "&hello=" + Environment.UserName + "+" + Environment.MachineName + "+DiscMounter+" + Application.ProductVersion + "&proto=6";
                string[] reply;
                using (WebClient client = new WebClient())
                {
                    // Dropping empty lines makes reply[0] the status line; an empty body makes
                    // that index throw into the catch.
                    reply = client.DownloadString(query).Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                }

                // 200 is "200 <category> <id> <title>"; 210 and 211 list "<category> <id> <title>"
                // lines, of which the first is taken.
                if (reply[0].StartsWith("200"))
                {
                    // A count of 4 keeps the spaces inside the title: "200 misc 18025803 Example
                    // Artist / Example Album" yields "Example Artist / Example Album".
                    return reply[0].Split(new char[] { ' ' }, 4)[3];
                }
                if ((reply[0].StartsWith("210") || reply[0].StartsWith("211")) && reply.Length > 1)
                {
                    return reply[1].Split(new char[] { ' ' }, 3)[2];
                }
                JalnoBex.ErrorReporter.LogError("CDDB has no title for disc " + id + ": " + reply[0]);
            }
            catch (Exception error)
            {
                // A server that cannot be reached, or a reply line too short to split, also ends
                // here and returns null.
                JalnoBex.ErrorReporter.LogError(error.ToString());
            }
            return null;
        }

        /// <summary>
        /// Deletes the shortcut and the row of each mounted drive whose name is not kept.
        /// </summary>
        private void UnmountDrives(ICollection<string> keep)
        {
            // The items are copied first because item.Remove changes the collection.
            foreach (ListViewItem item in this.drives_ListView.Items.Cast<ListViewItem>().ToList())
            {
                if (!keep.Contains(item.Name))
                {
                    try
                    {
                        // If the delete throws, the row stays and is retried on the next call.
                        // File.Delete does not throw for a file already gone from an existing
                        // folder, so the row is then removed.
                        File.Delete(item.SubItems[2].Text);
                        item.Remove();
                    }
                    catch (Exception error)
                    {
                        JalnoBex.ErrorReporter.LogError(error.ToString());
                    }
                }
            }
        }
    }
}
