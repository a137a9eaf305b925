/*
 * Clicks the window's Uninstall button with no backup present and checks that the label shows the
 * console's error text.
 */
using System.Windows.Forms;
using Xunit;

namespace EvroFen.Tests
{
    public class StartTests
    {
        [Fact]
        public void UninstallWithoutBackupShowsTheErrorInTheWindow()
        {
            using (var start = new Start())
            {
                // PerformClick raises Click only on a control that can be selected, so the form
                // must be shown first.
                start.Show();
                ((Button)start.Controls.Find("btnUninstall", true)[0]).PerformClick();

                Assert.Equal("There is no backup files to revert to at " + FileManager.BACKUP_PATH, start.Controls.Find("lblResult", true)[0].Text);
            }
        }
    }
}
