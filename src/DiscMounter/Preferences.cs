/*
 * Shows a modal-style preferences window that copies the saved application settings into its check
 * boxes, radio buttons and drive combo box when it loads, and writes them back only when Apply is
 * clicked. Apply first sets up or removes the logon start-up entry, either as a shortcut in the
 * user's Startup folder or as a value under the current user's Run registry key, and then stores
 * every control's state and saves the settings. The form closes after Apply, whether or not it
 * succeeded, and after Cancel.
 */
namespace DiscMounter
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;
    using IWshRuntimeLibrary;
    using Microsoft.Win32;

    public class Preferences : Form
    {
        /// <summary>
        /// InitializeComponent never assigns this container, so it stays null and Dispose skips it.
        /// </summary>
        private IContainer components = null;
        private CheckBox ram_CheckBox;
        private CheckBox optical_CheckBox;
        private CheckBox removable_CheckBox;
        private CheckBox fixed_CheckBox;
        private CheckBox network_CheckBox;
        private Label label1;
        private Button cancel_Button;
        private Button apply_Button;
        private PictureBox pictureBox1;
        private Label label2;
        private Label label3;
        private TabControl tabControl1;
        private TabPage tabPage1;
        private TabPage tabPage2;
        private CheckBox cleanUpShortcuts_CheckBox;
        private CheckBox startMinimized_CheckBox;
        private CheckBox autoStart_CheckBox;
        private CheckBox ignoreFloppy_CheckBox;
        /// <summary>
        /// Filled at load with the root strings returned by Directory.GetLogicalDrives, such as
        /// "A:\", so a stored floppy letter is selected only if it matches one of them exactly.
        /// </summary>
        private ComboBox driveLetter_ComboBox;
        private Label label4;
        private CheckBox allowCDDBCheckBox;
        private CheckBox realignOnRight_CheckBox;
        /// <summary>
        /// Both radio buttons sit on the General tab page, so WinForms makes them mutually
        /// exclusive within that container.
        /// </summary>
        private RadioButton useRegistry_RadioButton;
        private RadioButton useShortcut_RadioButton;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the General tab (start-up and desktop options) and the Drives tab (drive types
        /// and floppy settings), with layout suspended until every control has been added.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Preferences));
            this.fixed_CheckBox = new System.Windows.Forms.CheckBox();
            this.removable_CheckBox = new System.Windows.Forms.CheckBox();
            this.optical_CheckBox = new System.Windows.Forms.CheckBox();
            this.ram_CheckBox = new System.Windows.Forms.CheckBox();
            this.network_CheckBox = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.cancel_Button = new System.Windows.Forms.Button();
            this.apply_Button = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.allowCDDBCheckBox = new System.Windows.Forms.CheckBox();
            this.driveLetter_ComboBox = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.ignoreFloppy_CheckBox = new System.Windows.Forms.CheckBox();
            this.cleanUpShortcuts_CheckBox = new System.Windows.Forms.CheckBox();
            this.startMinimized_CheckBox = new System.Windows.Forms.CheckBox();
            this.autoStart_CheckBox = new System.Windows.Forms.CheckBox();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.realignOnRight_CheckBox = new System.Windows.Forms.CheckBox();
            this.useShortcut_RadioButton = new System.Windows.Forms.RadioButton();
            this.useRegistry_RadioButton = new System.Windows.Forms.RadioButton();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // fixed_CheckBox
            // 
            this.fixed_CheckBox.AutoSize = true;
            this.fixed_CheckBox.Location = new System.Drawing.Point(10, 40);
            this.fixed_CheckBox.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
            this.fixed_CheckBox.Name = "fixed_CheckBox";
            this.fixed_CheckBox.Size = new System.Drawing.Size(174, 19);
            this.fixed_CheckBox.TabIndex = 0;
            this.fixed_CheckBox.Text = "Fixed - this includes hard drives";
            this.fixed_CheckBox.UseVisualStyleBackColor = true;
            // 
            // removable_CheckBox
            // 
            this.removable_CheckBox.AutoSize = true;
            this.removable_CheckBox.Location = new System.Drawing.Point(10, 115);
            this.removable_CheckBox.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
            this.removable_CheckBox.Name = "removable_CheckBox";
            this.removable_CheckBox.Size = new System.Drawing.Size(273, 19);
            this.removable_CheckBox.TabIndex = 1;
            this.removable_CheckBox.Text = "Removable - this includes USB and floppy disc drives";
            this.removable_CheckBox.UseVisualStyleBackColor = true;
            // 
            // optical_CheckBox
            // 
            this.optical_CheckBox.AutoSize = true;
            this.optical_CheckBox.Location = new System.Drawing.Point(10, 90);
            this.optical_CheckBox.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
            this.optical_CheckBox.Name = "optical_CheckBox";
            this.optical_CheckBox.Size = new System.Drawing.Size(245, 19);
            this.optical_CheckBox.TabIndex = 2;
            this.optical_CheckBox.Text = "Optical - this includes CD and DVD disc drives";
            this.optical_CheckBox.UseVisualStyleBackColor = true;
            // 
            // ram_CheckBox
            // 
            this.ram_CheckBox.AutoSize = true;
            this.ram_CheckBox.Location = new System.Drawing.Point(10, 140);
            this.ram_CheckBox.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
            this.ram_CheckBox.Name = "ram_CheckBox";
            this.ram_CheckBox.Size = new System.Drawing.Size(68, 19);
            this.ram_CheckBox.TabIndex = 3;
            this.ram_CheckBox.Text = "RAM disc";
            this.ram_CheckBox.UseVisualStyleBackColor = true;
            // 
            // network_CheckBox
            // 
            this.network_CheckBox.AutoSize = true;
            this.network_CheckBox.Location = new System.Drawing.Point(10, 65);
            this.network_CheckBox.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
            this.network_CheckBox.Name = "network_CheckBox";
            this.network_CheckBox.Size = new System.Drawing.Size(65, 19);
            this.network_CheckBox.TabIndex = 4;
            this.network_CheckBox.Text = "Network";
            this.network_CheckBox.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 14);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(266, 15);
            this.label1.TabIndex = 5;
            this.label1.Text = "Select the types of drives DiscMounter should monitor";
            // 
            // cancel_Button
            // 
            this.cancel_Button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancel_Button.Location = new System.Drawing.Point(242, 318);
            this.cancel_Button.Name = "cancel_Button";
            this.cancel_Button.Size = new System.Drawing.Size(80, 30);
            this.cancel_Button.TabIndex = 1;
            this.cancel_Button.Text = "Cancel";
            this.cancel_Button.UseVisualStyleBackColor = true;
            this.cancel_Button.Click += new System.EventHandler(this.cancel_Button_Click);
            // 
            // apply_Button
            // 
            this.apply_Button.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.apply_Button.Location = new System.Drawing.Point(156, 318);
            this.apply_Button.Name = "apply_Button";
            this.apply_Button.Size = new System.Drawing.Size(80, 30);
            this.apply_Button.TabIndex = 2;
            this.apply_Button.Text = "Apply";
            this.apply_Button.UseVisualStyleBackColor = true;
            this.apply_Button.Click += new System.EventHandler(this.apply_Button_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label2.Location = new System.Drawing.Point(66, 9);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(79, 18);
            this.label2.TabIndex = 4;
            this.label2.Text = "Preferences";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(67, 31);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(192, 15);
            this.label3.TabIndex = 5;
            this.label3.Text = "Adjust the preferences of DiscMounter";
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Location = new System.Drawing.Point(12, 66);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(310, 246);
            this.tabControl1.TabIndex = 6;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.useRegistry_RadioButton);
            this.tabPage1.Controls.Add(this.useShortcut_RadioButton);
            this.tabPage1.Controls.Add(this.realignOnRight_CheckBox);
            this.tabPage1.Controls.Add(this.allowCDDBCheckBox);
            this.tabPage1.Controls.Add(this.cleanUpShortcuts_CheckBox);
            this.tabPage1.Controls.Add(this.startMinimized_CheckBox);
            this.tabPage1.Controls.Add(this.autoStart_CheckBox);
            this.tabPage1.Location = new System.Drawing.Point(4, 24);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(302, 218);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "General";
            this.tabPage1.UseVisualStyleBackColor = true;
            // 
            // allowCDDBCheckBox
            // 
            this.allowCDDBCheckBox.AutoSize = true;
            this.allowCDDBCheckBox.Location = new System.Drawing.Point(10, 180);
            this.allowCDDBCheckBox.Name = "allowCDDBCheckBox";
            this.allowCDDBCheckBox.Size = new System.Drawing.Size(282, 19);
            this.allowCDDBCheckBox.TabIndex = 6;
            this.allowCDDBCheckBox.Text = "Allow DiscMounter to rename Audio CDs using CDDB";
            this.allowCDDBCheckBox.UseVisualStyleBackColor = true;
            // 
            // driveLetter_ComboBox
            // 
            this.driveLetter_ComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.driveLetter_ComboBox.FormattingEnabled = true;
            this.driveLetter_ComboBox.Location = new System.Drawing.Point(184, 184);
            this.driveLetter_ComboBox.Name = "driveLetter_ComboBox";
            this.driveLetter_ComboBox.Size = new System.Drawing.Size(56, 23);
            this.driveLetter_ComboBox.TabIndex = 5;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(23, 187);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(155, 15);
            this.label4.TabIndex = 4;
            this.label4.Text = "Drive letter of the floppy drive:";
            // 
            // ignoreFloppy_CheckBox
            // 
            this.ignoreFloppy_CheckBox.AutoSize = true;
            this.ignoreFloppy_CheckBox.Location = new System.Drawing.Point(10, 165);
            this.ignoreFloppy_CheckBox.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
            this.ignoreFloppy_CheckBox.Name = "ignoreFloppy_CheckBox";
            this.ignoreFloppy_CheckBox.Size = new System.Drawing.Size(241, 19);
            this.ignoreFloppy_CheckBox.TabIndex = 3;
            this.ignoreFloppy_CheckBox.Text = "Ignore the floppy drive from drive monitoring";
            this.ignoreFloppy_CheckBox.UseVisualStyleBackColor = true;
            // 
            // cleanUpShortcuts_CheckBox
            // 
            this.cleanUpShortcuts_CheckBox.Location = new System.Drawing.Point(10, 114);
            this.cleanUpShortcuts_CheckBox.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
            this.cleanUpShortcuts_CheckBox.Name = "cleanUpShortcuts_CheckBox";
            this.cleanUpShortcuts_CheckBox.Size = new System.Drawing.Size(279, 35);
            this.cleanUpShortcuts_CheckBox.TabIndex = 2;
            this.cleanUpShortcuts_CheckBox.Text = "Clean up shortcuts on the desktop when DiscMounter exits";
            this.cleanUpShortcuts_CheckBox.UseVisualStyleBackColor = true;
            // 
            // startMinimized_CheckBox
            // 
            this.startMinimized_CheckBox.AutoSize = true;
            this.startMinimized_CheckBox.Location = new System.Drawing.Point(10, 89);
            this.startMinimized_CheckBox.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
            this.startMinimized_CheckBox.Name = "startMinimized_CheckBox";
            this.startMinimized_CheckBox.Size = new System.Drawing.Size(254, 19);
            this.startMinimized_CheckBox.TabIndex = 1;
            this.startMinimized_CheckBox.Text = "Start DiscMounter minimized to the system tray";
            this.startMinimized_CheckBox.UseVisualStyleBackColor = true;
            // 
            // autoStart_CheckBox
            // 
            this.autoStart_CheckBox.AutoSize = true;
            this.autoStart_CheckBox.Location = new System.Drawing.Point(10, 14);
            this.autoStart_CheckBox.Margin = new System.Windows.Forms.Padding(6, 3, 3, 3);
            this.autoStart_CheckBox.Name = "autoStart_CheckBox";
            this.autoStart_CheckBox.Size = new System.Drawing.Size(279, 19);
            this.autoStart_CheckBox.TabIndex = 0;
            this.autoStart_CheckBox.Text = "Automatically run DiscMounter when Windows starts";
            this.autoStart_CheckBox.UseVisualStyleBackColor = true;
            this.autoStart_CheckBox.CheckedChanged += new System.EventHandler(this.autoStart_CheckBox_CheckedChanged);
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.label1);
            this.tabPage2.Controls.Add(this.optical_CheckBox);
            this.tabPage2.Controls.Add(this.driveLetter_ComboBox);
            this.tabPage2.Controls.Add(this.removable_CheckBox);
            this.tabPage2.Controls.Add(this.network_CheckBox);
            this.tabPage2.Controls.Add(this.label4);
            this.tabPage2.Controls.Add(this.ram_CheckBox);
            this.tabPage2.Controls.Add(this.fixed_CheckBox);
            this.tabPage2.Controls.Add(this.ignoreFloppy_CheckBox);
            this.tabPage2.Location = new System.Drawing.Point(4, 24);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(302, 218);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Drives";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(12, 12);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(48, 48);
            this.pictureBox1.TabIndex = 3;
            this.pictureBox1.TabStop = false;
            // 
            // realignOnRight_CheckBox
            // 
            this.realignOnRight_CheckBox.AutoSize = true;
            this.realignOnRight_CheckBox.Location = new System.Drawing.Point(10, 155);
            this.realignOnRight_CheckBox.Name = "realignOnRight_CheckBox";
            this.realignOnRight_CheckBox.Size = new System.Drawing.Size(277, 19);
            this.realignOnRight_CheckBox.TabIndex = 7;
            this.realignOnRight_CheckBox.Text = "Re-align mounted drive icons to the right on desktop";
            this.realignOnRight_CheckBox.UseVisualStyleBackColor = true;
            // 
            // useShortcut_RadioButton
            // 
            this.useShortcut_RadioButton.AutoSize = true;
            this.useShortcut_RadioButton.Location = new System.Drawing.Point(24, 39);
            this.useShortcut_RadioButton.Name = "useShortcut_RadioButton";
            this.useShortcut_RadioButton.Size = new System.Drawing.Size(165, 19);
            this.useShortcut_RadioButton.TabIndex = 8;
            this.useShortcut_RadioButton.TabStop = true;
            this.useShortcut_RadioButton.Text = "Use shortcut in startup folder";
            this.useShortcut_RadioButton.UseVisualStyleBackColor = true;
            // 
            // useRegistry_RadioButton
            // 
            this.useRegistry_RadioButton.AutoSize = true;
            this.useRegistry_RadioButton.Location = new System.Drawing.Point(24, 64);
            this.useRegistry_RadioButton.Name = "useRegistry_RadioButton";
            this.useRegistry_RadioButton.Size = new System.Drawing.Size(101, 19);
            this.useRegistry_RadioButton.TabIndex = 9;
            this.useRegistry_RadioButton.TabStop = true;
            this.useRegistry_RadioButton.Text = "Use registry key";
            this.useRegistry_RadioButton.UseVisualStyleBackColor = true;
            // 
            // Preferences
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(334, 360);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.apply_Button);
            this.Controls.Add(this.cancel_Button);
            this.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "Preferences";
            this.Text = "Preferences";
            this.Load += new System.EventHandler(this.Preferences_Load);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.tabPage2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        public Preferences()
        {
            this.InitializeComponent();
        }

        private void Preferences_Load(object sender, EventArgs e)
        {
            // Each control takes its value from the matching setting, so the window always opens
            // showing what is saved rather than any unsaved earlier edits.
            this.autoStart_CheckBox.Checked = DiscMounter.Properties.Settings.Default.AutoStart;
            this.useShortcut_RadioButton.Checked = DiscMounter.Properties.Settings.Default.UseShortcut;
            this.useRegistry_RadioButton.Checked = DiscMounter.Properties.Settings.Default.UseRegistry;

            // Set after the check box is loaded so the start-up choice is greyed out whenever auto
            // start is off, just as the CheckedChanged handler does later.
            this.useShortcut_RadioButton.Enabled = this.autoStart_CheckBox.Checked;
            this.useRegistry_RadioButton.Enabled = this.autoStart_CheckBox.Checked;

            this.startMinimized_CheckBox.Checked = DiscMounter.Properties.Settings.Default.StartMinimized;
            this.cleanUpShortcuts_CheckBox.Checked = DiscMounter.Properties.Settings.Default.CleanUpShortcuts;

            this.fixed_CheckBox.Checked = DiscMounter.Properties.Settings.Default.CheckFixed;
            this.removable_CheckBox.Checked = DiscMounter.Properties.Settings.Default.CheckRemovable;
            this.network_CheckBox.Checked = DiscMounter.Properties.Settings.Default.CheckNetwork;
            this.optical_CheckBox.Checked = DiscMounter.Properties.Settings.Default.CheckOptical;
            this.ram_CheckBox.Checked = DiscMounter.Properties.Settings.Default.CheckRam;

            this.ignoreFloppy_CheckBox.Checked = DiscMounter.Properties.Settings.Default.IgnoreFloppy;
            // Items must exist before SelectedItem is set; if the stored letter is not among the
            // current drives, nothing is selected.
            this.driveLetter_ComboBox.Items.AddRange(Directory.GetLogicalDrives());
            this.driveLetter_ComboBox.SelectedItem = DiscMounter.Properties.Settings.Default.FloppyLetter;

            this.realignOnRight_CheckBox.Checked = DiscMounter.Properties.Settings.Default.SetIconsToRight;

            this.allowCDDBCheckBox.Checked = DiscMounter.Properties.Settings.Default.GetInfoFromCDDB;
        }

        /// <summary>
        /// Keeps the start-up method choice usable only while auto start is ticked.
        /// </summary>
        private void autoStart_CheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.useShortcut_RadioButton.Enabled = this.autoStart_CheckBox.Checked;
            this.useRegistry_RadioButton.Enabled = this.autoStart_CheckBox.Checked;
        }

        /// <summary>
        /// Runs the start-up entry changes before touching the settings, so an exception there
        /// skips every settings assignment and the Save call.
        /// </summary>
        private void apply_Button_Click(object sender, EventArgs e)
        {
            try
            {
                // The start-up method currently selected is written or removed, and the other
                // one's entry is removed, so the program is not started twice at logon. When
                // neither radio button is checked, the registry branch runs.
                if (this.useShortcut_RadioButton.Checked)
                {
                    string startup = Environment.GetFolderPath(Environment.SpecialFolder.Startup);
                    if (this.autoStart_CheckBox.Checked)
                    {
                        // Create shortcut in startup folder

                        IWshShell_Class shell = new IWshShell_ClassClass();
                        // Asks the Windows Script Host for a shortcut object at that path; nothing
                        // is written to disk until Save.
                        WshShortcut shortcut = (WshShortcut)shell.CreateShortcut(Path.Combine(startup, "DiscMounter.lnk"));

                        shortcut.Description = "Automatically mount drives onto the desktop.";
                        // Points at the running executable, so the shortcut targets wherever the
                        // program is launched from at the time Apply is clicked.
                        shortcut.TargetPath = Application.ExecutablePath;
                        shortcut.WorkingDirectory = Path.GetDirectoryName(Application.ExecutablePath);
                        shortcut.Arguments = "";
                        shortcut.Save();
                    }
                    else
                    {
                        // Remove shortcut from startup folder

                        if (File.Exists(Path.Combine(startup, "DiscMounter.lnk")))
                        {
                            File.Delete(Path.Combine(startup, "DiscMounter.lnk"));
                        }
                    }

                    // A missing Run key holds no entry to remove.
                    using (RegistryKey run = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true))
                    {
                        // Passing false makes a missing value a no-op instead of an exception.
                        run?.DeleteValue("DiscMounter", false);
                    }
                }
                else
                {
                    // Edit registry

                    RegistryKey rk = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);

                    if (this.autoStart_CheckBox.Checked)
                    {
                        // The value is the bare executable path, so the program is started at
                        // logon with no arguments.
                        rk.SetValue("DiscMounter", Application.ExecutablePath);
                    }
                    else
                    {
                        // False again keeps a missing value from throwing when auto start was
                        // already off.
                        rk.DeleteValue("DiscMounter", false);
                    }
                    rk.Close();

                    // Removes any Startup-folder shortcut so only the registry entry remains;
                    // File.Delete does nothing when the file is absent.
                    File.Delete(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Startup), "DiscMounter.lnk"));
                }

                // Both radio states are stored separately; if neither was checked, both settings
                // are saved as false.
                DiscMounter.Properties.Settings.Default.AutoStart = this.autoStart_CheckBox.Checked;
                DiscMounter.Properties.Settings.Default.UseShortcut = this.useShortcut_RadioButton.Checked;
                DiscMounter.Properties.Settings.Default.UseRegistry = this.useRegistry_RadioButton.Checked;

                DiscMounter.Properties.Settings.Default.StartMinimized = this.startMinimized_CheckBox.Checked;
                DiscMounter.Properties.Settings.Default.CleanUpShortcuts = this.cleanUpShortcuts_CheckBox.Checked;

                DiscMounter.Properties.Settings.Default.CheckFixed = this.fixed_CheckBox.Checked;
                DiscMounter.Properties.Settings.Default.CheckRemovable = this.removable_CheckBox.Checked;
                DiscMounter.Properties.Settings.Default.CheckNetwork = this.network_CheckBox.Checked;
                DiscMounter.Properties.Settings.Default.CheckOptical = this.optical_CheckBox.Checked;
                DiscMounter.Properties.Settings.Default.CheckRam = this.ram_CheckBox.Checked;

                DiscMounter.Properties.Settings.Default.IgnoreFloppy = this.ignoreFloppy_CheckBox.Checked;
                // SelectedItem is null when no drive was selected, e.g. the stored letter was not
                // found at load, and then the previous FloppyLetter is kept.
                if (this.driveLetter_ComboBox.SelectedItem != null)
                {
                    DiscMounter.Properties.Settings.Default.FloppyLetter = this.driveLetter_ComboBox.SelectedItem.ToString();
                }

                DiscMounter.Properties.Settings.Default.SetIconsToRight = this.realignOnRight_CheckBox.Checked;

                DiscMounter.Properties.Settings.Default.GetInfoFromCDDB = this.allowCDDBCheckBox.Checked;

                // Persists all the assignments above to the user's settings store.
                DiscMounter.Properties.Settings.Default.Save();
            }
            catch (Exception error)
            {
                // The user gets a short notice while the full exception text goes to the error
                // log.
                MessageBox.Show("DiscMounter ran into a problem while trying to set the preferences. Please try again.", "DiscMounter", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                JalnoBex.ErrorReporter.LogError(error.ToString());
            }

            // Reached after the catch as well, so the window closes even when applying failed.
            this.Close();
        }

        /// <summary>
        /// Closes without writing anything, leaving registry, shortcut and settings as they were.
        /// </summary>
        private void cancel_Button_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
