/*
 * Exercises Form1's window behaviour. Settings are reset to their defaults before each test,
 * because Settings.Default is shared by all tests.
 */
namespace DiscMounter.Tests
{
    using System.Windows.Forms;
    using DiscMounter.Properties;
    using Xunit;

    [Collection("UI")]
    public class Form1Tests
    {
        public Form1Tests()
        {
            Settings.Default.Reset();
        }

        [Fact]
        public void PreferencesButtonOpensTheDialog()
        {
            using (Form1 form = new Form1())
            {
                form.Show();
                bool opened = false;

                // Cancelling from inside the handler lets the modal ShowDialog return, so the
                // click completes.
                Ui.WhileOpen(open => open is Preferences, open => { opened = open.Modal; Ui.Find<Button>(open, "cancel_Button").PerformClick(); }, Ui.Find<Button>(form, "preferences_Button").PerformClick);

                Assert.True(opened);
            }
        }

        [Fact]
        public void StartsToTheTrayAloneWhenStartMinimized()
        {
            using (Form1 shown = new Form1())
            {
                shown.Show();
                Assert.True(shown.Visible);
            }

            // This is set after a plain form has shown normally. Now Show leaves the form hidden,
            // yet with its handle created, as SetVisibleCore arranges.
            Settings.Default.StartMinimized = true;
            using (Form1 form = new Form1())
            {
                form.Show();

                Assert.False(form.Visible);
                Assert.True(form.IsHandleCreated);
            }
        }
    }
}
