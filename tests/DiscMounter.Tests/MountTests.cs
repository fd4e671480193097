/*
 * Checks mounting and unmounting on a real fixed drive. Shortcuts go to the inherited desktop
 * folder, and CheckFixed is on so that the drive is watched.
 */
namespace DiscMounter.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Windows.Forms;
    using DiscMounter.Properties;
    using IWshRuntimeLibrary;
    using Xunit;

    /// <summary>
    /// Mounts the drives that are there (under Mono, "/" is a Fixed drive) onto a desktop folder
    /// of the test's own.
    /// </summary>
    [Collection("UI")]
    public class MountTests : DesktopTests
    {
        /// <summary>
        /// The first ready fixed drive. Its Name is the row key that Row looks up, and Items[key]
        /// gives null when no such row exists.
        /// </summary>
        private readonly DriveInfo drive = DriveInfo.GetDrives().First(d => d.DriveType == DriveType.Fixed && d.IsReady);

        public MountTests()
        {
            Settings.Default.CheckFixed = true;
        }

        private ListViewItem Row(Form1 form)
        {
            return Ui.Find<ListView>(form, "drives_ListView").Items[this.drive.Name];
        }

        [Fact]
        public void WatchedDriveGetsAShortcutAndARowUntilItIsNoLongerWatched()
        {
            using (Form1 form = new Form1())
            {
                form.Show();
                // Single requires that exactly one shortcut was made.
                string link = Directory.GetFiles(this.desktop).Single();
                Assert.Equal(link, this.Row(form).SubItems[2].Text);
                Assert.Equal(this.drive.DriveType.ToString(), this.Row(form).SubItems[1].Text);
                Assert.Equal(this.drive.Name, ((WshShortcut)new IWshShell_ClassClass().CreateShortcut(link)).TargetPath);

                Settings.Default.CheckFixed = false;
                // Cancel still ends in CheckDrives, which now drops the unwatched drive and its
                // file.
                Ui.WhileOpen(open => open is Preferences, open => Ui.Find<Button>(open, "cancel_Button").PerformClick(), Ui.Find<Button>(form, "preferences_Button").PerformClick);

                Assert.Null(this.Row(form));
                Assert.Empty(Directory.GetFiles(this.desktop));
            }
        }

        [Fact]
        public void FloppyLetterIsPassedOver()
        {
            Settings.Default.FloppyLetter = this.drive.Name;

            using (Form1 form = new Form1())
            {
                // No Show is needed, because the constructor has already checked the drives.
                Assert.Null(this.Row(form));
                Assert.Empty(Directory.GetFiles(this.desktop));
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void ExitDeletesTheShortcutsOnlyWithCleanUp(bool cleanUp)
        {
            Settings.Default.CleanUpShortcuts = cleanUp;
            // No using is needed: Exit closes the form, which disposes it, as asserted below.
            Form1 form = new Form1();
            form.Show();
            Assert.NotEmpty(Directory.GetFiles(this.desktop));

            Ui.Find<Button>(form, "exit_Button").PerformClick();

            Assert.True(form.IsDisposed);
            Assert.Equal(cleanUp, Directory.GetFiles(this.desktop).Length == 0);
        }

        [Fact]
        public void ErrorsAreLoggedAndADriveThatCannotBeRealignedStaysMounted()
        {
            // Moving the icons fails here, which gives the one logged error while the row stays.
            Settings.Default.SetIconsToRight = true;
            int before = Ui.LoggedErrors();

            using (Form1 form = new Form1())
            {
                Assert.NotNull(this.Row(form));
                Assert.Equal(before + 1, Ui.LoggedErrors());
                Assert.Contains("MoveIconsToRight", File.ReadAllText("ErrorReport.txt"));
            }

            // With the desktop folder gone, Save throws, so the drive gets no row and one error is
            // logged. Because nothing new was mounted, no icon move is tried.
            Directory.Delete(this.desktop, true);
            using (Form1 form = new Form1())
            {
                Assert.Null(this.Row(form));
                Assert.Equal(before + 2, Ui.LoggedErrors());
            }
        }
    }
}
