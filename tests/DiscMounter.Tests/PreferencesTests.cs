/*
 * Drives the preferences form the way a user would, through its named controls, and checks what
 * apply and cancel leave in the saved settings, the startup-folder shortcut and the current user's
 * Run registry value. Before each test the constructor resets the settings and makes sure the Run
 * key exists. Each test then opens a fresh form, changes its controls and clicks a button. Apply
 * and cancel are expected to dispose the form, so every later step opens a new one.
 */
namespace DiscMounter.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using DiscMounter.Properties;
    using Microsoft.Win32;
    using Xunit;

    /// <summary>
    /// Tests in one xUnit collection never run in parallel. That matters here because every test
    /// shares Settings.Default, the Run key and the startup folder.
    /// </summary>
    [Collection("UI")]
    public class PreferencesTests
    {
        private const string RunKey = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run";

        /// <summary>
        /// xUnit creates a new instance for each test, so this runs before every test. CreateSubKey
        /// opens the key if it already exists, and Close releases the handle it returns.
        /// </summary>
        public PreferencesTests()
        {
            Settings.Default.Reset();
            Registry.CurrentUser.CreateSubKey(RunKey).Close();
        }

        /// <summary>
        /// Show is non-modal, so the test keeps running and can set controls directly. The caller
        /// holds the form until apply or cancel disposes it.
        /// </summary>
        private static Preferences Open()
        {
            Preferences preferences = new Preferences();
            preferences.Show();
            return preferences;
        }

        [Fact]
        public void ShowsSavedSettingsAndAutoStartEnablesTheMethods()
        {
            Settings.Default.CheckFixed = true;
            Settings.Default.CheckOptical = false;
            Settings.Default.StartMinimized = true;
            // Uses a drive that exists, so the combo box below can select it.
            Settings.Default.FloppyLetter = Directory.GetLogicalDrives()[0];

            using (Preferences preferences = Open())
            {
                Assert.True(Ui.Find<CheckBox>(preferences, "fixed_CheckBox").Checked);
                Assert.False(Ui.Find<CheckBox>(preferences, "optical_CheckBox").Checked);
                Assert.True(Ui.Find<CheckBox>(preferences, "startMinimized_CheckBox").Checked);
                // Nothing above sets this setting, so its checked state comes from the reset
                // defaults.
                Assert.True(Ui.Find<CheckBox>(preferences, "cleanUpShortcuts_CheckBox").Checked);
                Assert.Equal(Directory.GetLogicalDrives()[0], Ui.Find<ComboBox>(preferences, "driveLetter_ComboBox").SelectedItem);
                RadioButton registry = Ui.Find<RadioButton>(preferences, "useRegistry_RadioButton");
                Assert.True(registry.Checked);
                // While auto start is off, the method buttons are disabled and registry is the
                // preselected method.
                Assert.False(registry.Enabled);

                // Setting Checked from code raises CheckedChanged, so the form enables the method
                // buttons just as a click would.
                Ui.Find<CheckBox>(preferences, "autoStart_CheckBox").Checked = true;

                Assert.True(registry.Enabled);
                Assert.True(Ui.Find<RadioButton>(preferences, "useShortcut_RadioButton").Enabled);
            }
        }

        [Fact]
        public void ApplySavesEverySettingAndTheStartupShortcut()
        {
            string link = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Startup), "DiscMounter.lnk");
            string floppy = Directory.GetLogicalDrives().Last();
            Preferences preferences = Open();
            // Find throws unless exactly one control has the name, so a renamed control fails the
            // test here.
            foreach (CheckBox box in new[] { "autoStart_CheckBox", "startMinimized_CheckBox", "fixed_CheckBox", "network_CheckBox", "ram_CheckBox", "realignOnRight_CheckBox", "allowCDDBCheckBox" }.Select(name => Ui.Find<CheckBox>(preferences, name)))
            {
                box.Checked = true;
            }
            foreach (CheckBox box in new[] { "cleanUpShortcuts_CheckBox", "removable_CheckBox", "optical_CheckBox", "ignoreFloppy_CheckBox" }.Select(name => Ui.Find<CheckBox>(preferences, name)))
            {
                box.Checked = false;
            }
            Ui.Find<RadioButton>(preferences, "useShortcut_RadioButton").Checked = true;
            Ui.Find<ComboBox>(preferences, "driveLetter_ComboBox").SelectedItem = floppy;

            Ui.Find<Button>(preferences, "apply_Button").PerformClick();

            Assert.True(preferences.IsDisposed);
            Settings.Default.Reload();
            // The two arrays pair up by position, so the order is the mapping. For example,
            // realignOnRight_CheckBox maps to SetIconsToRight and allowCDDBCheckBox maps to
            // GetInfoFromCDDB.
            Assert.Equal(
                new object[] { true, true, false, true, false, true, false, true, false, true, false, floppy, true, true },
                new object[] { Settings.Default.AutoStart, Settings.Default.UseShortcut, Settings.Default.UseRegistry, Settings.Default.StartMinimized, Settings.Default.CleanUpShortcuts, Settings.Default.CheckFixed, Settings.Default.CheckRemovable, Settings.Default.CheckNetwork, Settings.Default.CheckOptical, Settings.Default.CheckRam, Settings.Default.IgnoreFloppy, Settings.Default.FloppyLetter, Settings.Default.SetIconsToRight, Settings.Default.GetInfoFromCDDB });
            // CreateShortcut opens the existing .lnk file, so TargetPath reads back what apply
            // wrote.
            IWshRuntimeLibrary.WshShortcut shortcut = (IWshRuntimeLibrary.WshShortcut)new IWshRuntimeLibrary.IWshShell_ClassClass().CreateShortcut(link);
            Assert.Equal(Application.ExecutablePath, shortcut.TargetPath);

            // Apply disposed the first form, so a new one is opened before auto start is turned
            // off again.
            preferences = Open();
            Ui.Find<CheckBox>(preferences, "autoStart_CheckBox").Checked = false;
            Ui.Find<Button>(preferences, "apply_Button").PerformClick();

            Assert.False(File.Exists(link));
        }

        [Fact]
        public void ApplyWritesAndRemovesTheRunValueAndSwitchingMethodsKeepsOneEntry()
        {
            string link = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Startup), "DiscMounter.lnk");
            Preferences preferences = Open();
            Ui.Find<CheckBox>(preferences, "autoStart_CheckBox").Checked = true;
            Ui.Find<Button>(preferences, "apply_Button").PerformClick();

            // Registry is the default method, so this apply writes the executable path under the
            // value name "DiscMounter".
            Assert.Equal(Application.ExecutablePath, Registry.CurrentUser.OpenSubKey(RunKey).GetValue("DiscMounter"));

            preferences = Open();
            Ui.Find<RadioButton>(preferences, "useShortcut_RadioButton").Checked = true;
            Ui.Find<Button>(preferences, "apply_Button").PerformClick();

            Assert.True(File.Exists(link));
            // After switching to a shortcut, the Run value is gone, so only one startup entry
            // exists at a time.
            Assert.Null(Registry.CurrentUser.OpenSubKey(RunKey).GetValue("DiscMounter"));

            preferences = Open();
            Ui.Find<RadioButton>(preferences, "useRegistry_RadioButton").Checked = true;
            Ui.Find<Button>(preferences, "apply_Button").PerformClick();

            Assert.False(File.Exists(link));
            Assert.Equal(Application.ExecutablePath, Registry.CurrentUser.OpenSubKey(RunKey).GetValue("DiscMounter"));

            preferences = Open();
            Ui.Find<CheckBox>(preferences, "autoStart_CheckBox").Checked = false;
            Ui.Find<Button>(preferences, "apply_Button").PerformClick();

            Assert.Null(Registry.CurrentUser.OpenSubKey(RunKey).GetValue("DiscMounter"));
            // This reads the in-memory value without Reload.
            Assert.False(Settings.Default.AutoStart);
        }

        [Fact]
        public void CancelSavesNothing()
        {
            Preferences preferences = Open();
            Ui.Find<CheckBox>(preferences, "fixed_CheckBox").Checked = true;
            Ui.Find<CheckBox>(preferences, "removable_CheckBox").Checked = false;

            Ui.Find<Button>(preferences, "cancel_Button").PerformClick();

            Assert.True(preferences.IsDisposed);
            Settings.Default.Reload();
            // The reset defaults are CheckFixed false and CheckRemovable true. The test flips
            // both, so unchanged values show that cancel saved nothing.
            Assert.False(Settings.Default.CheckFixed);
            Assert.True(Settings.Default.CheckRemovable);
        }

        [Fact]
        public void FailedApplyShowsItsMessageLogsOnceAndKeepsTheOldSettings()
        {
            // With the Run key gone, OpenSubKey returns null and apply fails. Passing false means
            // no exception is thrown if the key is already missing.
            Registry.CurrentUser.DeleteSubKeyTree(RunKey, false);
            // Counts entries first, so entries left in ErrorReport.txt by earlier runs don't
            // affect the check.
            int before = Ui.LoggedErrors();
            Preferences preferences = Open();
            Ui.Find<CheckBox>(preferences, "fixed_CheckBox").Checked = true;
            string caption = null;

            try
            {
                // Apply shows a modal message box that blocks PerformClick. The timer finds the
                // first open form other than preferences, records its caption and closes it, and
                // the click then returns.
                Ui.WhileOpen(form => form != preferences, form => { caption = form.Text; form.Close(); }, Ui.Find<Button>(preferences, "apply_Button").PerformClick);
            }
            finally
            {
                // Recreates the key even if the click throws, so later tests find it.
                Registry.CurrentUser.CreateSubKey(RunKey).Close();
            }

            Assert.Equal("DiscMounter", caption);
            Assert.Equal(before + 1, Ui.LoggedErrors());
            Assert.Contains("NullReferenceException", File.ReadAllText("ErrorReport.txt"));
            // The in-memory value is checked first, then Reload confirms that nothing reached the
            // stored settings.
            Assert.False(Settings.Default.CheckFixed);
            Settings.Default.Reload();
            Assert.False(Settings.Default.CheckFixed);
        }
    }
}
