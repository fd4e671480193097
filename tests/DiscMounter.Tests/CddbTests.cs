/*
 * Checks the CDDB naming path of MountDrive end to end. Each test mounts a fresh tmpfs at
 * CDROM_DIR holding the example disc's track files, points CddbServer at a free loopback port and
 * turns the lookup on. MountWithServer answers one request with a given reply, or leaves the port
 * unserved, then builds a Form1 whose constructor mounts the drives. The tests compare the
 * shortcut name, the recorded query and the count of logged errors.
 */
namespace DiscMounter.Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;
    using System.Text;
    using System.Windows.Forms;
    using DiscMounter.Properties;
    using Xunit;

    /// <summary>
    /// Mounts the example audio CD of stubs/cdrom as a CDRom drive: a tmpfs at CDROM_DIR, which
    /// the README's test command names and makes an optical drive with the cdrom stand-in. A
    /// listener of the test's own answers the CDDB query.
    /// </summary>
    [Collection("UI")]
    public class CddbTests : DesktopTests
    {
        private readonly string cdrom = Environment.GetEnvironmentVariable("CDROM_DIR") ?? throw new InvalidOperationException("Run the tests with the README's command: it sets CDROM_DIR and loads the cdrom stand-in.");
        private readonly string server;
        private string query;

        public CddbTests()
        {
            Directory.CreateDirectory(this.cdrom);
            // The tmpfs is mounted before the copy so the track files land on it; a failed mount
            // stops the test here.
            Process mount = Process.Start("mount", "-t tmpfs /dev/discmounter-cdrom " + this.cdrom);
            mount.WaitForExit();
            Assert.Equal(0, mount.ExitCode);
            foreach (string track in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "disc")))
            {
                File.Copy(track, Path.Combine(this.cdrom, Path.GetFileName(track)));
            }

            // Port 0 asks the system for a free port, which is released at once so HttpListener
            // can take it.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            this.server = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();
            Settings.Default["CddbServer"] = this.server;
            Settings.Default.GetInfoFromCDDB = true;
        }

        public override void Dispose()
        {
            Process.Start("umount", this.cdrom).WaitForExit();
            base.Dispose();
        }

        /// <summary>
        /// Mounts the drives with a CDDB server that gives <paramref name="reply"/>, or with none,
        /// and returns the name of the CD's shortcut.
        /// </summary>
        private string MountWithServer(string reply)
        {
            // The listener must be started before Form1, whose constructor sends the query
            // synchronously. It answers only the first request and records that request's URL in
            // query.
            using (HttpListener listener = new HttpListener())
            {
                // With reply null nothing listens, so the lookup fails to connect.
                if (reply != null)
                {
                    listener.Prefixes.Add(this.server);
                    listener.Start();
                    listener.BeginGetContext(
                        result =>
                        {
                            HttpListenerContext context = listener.EndGetContext(result);
                            this.query = context.Request.RawUrl;
                            byte[] body = Encoding.UTF8.GetBytes(reply);
                            context.Response.OutputStream.Write(body, 0, body.Length);
                            context.Response.Close();
                        },
                        null);
                }

                using (Form1 form = new Form1())
                {
                    // Single also asserts that exactly one CDRom row exists.
                    ListViewItem row = Ui.Find<ListView>(form, "drives_ListView").Items.Cast<ListViewItem>().Single(item => item.SubItems[1].Text == "CDRom");
                    return Path.GetFileName(row.SubItems[2].Text);
                }
            }
        }

        private string LabelName()
        {
            DriveInfo drive = new DriveInfo(this.cdrom);
            // Mirrors MountDrive's naming from the volume label, which is the name expected when
            // no title is used.
            return new string((drive.VolumeLabel + " (" + drive.Name + ").lnk").Where(c => !Path.GetInvalidFileNameChars().Contains(c)).ToArray());
        }

        [Theory]
        [InlineData("200 misc 18025803 Example Artist / Example Album\r\n")]
        [InlineData("211 Found inexact matches, list follows\r\nmisc 18025803 Example Artist / Example Album\r\nrock 18025803 Another\r\n.\r\n")]
        public void TitleFoundNamesTheShortcutFromTheDiscIdQuery(string reply)
        {
            string name = this.MountWithServer(reply);

            // The disc ID and the offsets are those traced in GetCddbTitle for the example disc.
            Assert.Equal("/?cmd=cddb+query+18025803+3+150+15150+35150+602&hello=" + Environment.UserName + "+" + Environment.MachineName + "+DiscMounter+1.0.0&proto=6", this.query);
            // The slash is stripped from the title, leaving two spaces. For the 211 reply the
            // first match is used, not "Another".
            Assert.StartsWith("Example Artist  Example Album (", name);
            Assert.True(File.Exists(Path.Combine(this.desktop, name)));
        }

        [Theory]
        [InlineData("202 No match found.\r\n")]
        [InlineData(null)]
        public void NoTitleOrNoServerKeepsTheLabelAndLogs(string reply)
        {
            // Either the 202 reply or the failed connection is logged exactly once.
            int before = Ui.LoggedErrors();

            Assert.Equal(this.LabelName(), this.MountWithServer(reply));
            Assert.Equal(before + 1, Ui.LoggedErrors());
        }

        [Theory]
        [InlineData(false, "Track01.cda")]
        [InlineData(true, "none")]
        public void NoLookupWhenItIsOffOrTheDiscHasNoTracks(bool lookUp, string track)
        {
            // Deleting every file except the one named by track has two effects. Either
            // Track01.cda is kept with the lookup off, or, because "none" matches no file, no .cda
            // is left and GetCddbTitle returns before querying.
            Settings.Default.GetInfoFromCDDB = lookUp;
            foreach (string file in Directory.GetFiles(this.cdrom).Where(file => Path.GetFileName(file) != track))
            {
                File.Delete(file);
            }
            int before = Ui.LoggedErrors();

            Assert.Equal(this.LabelName(), this.MountWithServer("200 misc 00000000 Wrong\r\n"));
            // query stays null only if the listener never got a request.
            Assert.Null(this.query);
            Assert.Equal(before, Ui.LoggedErrors());
        }
    }
}
