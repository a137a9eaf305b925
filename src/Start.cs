using System;
using System.Windows.Forms;

namespace EvroFen
{
    /// <summary>
    /// The window that opens when no arguments are given: the same Install and Uninstall as the
    /// console, with the checkbox standing for -override.
    /// </summary>
    public partial class Start : Form
    {
        public Start()
        {
            InitializeComponent();
        }

        private void btnInstall_Click(object sender, EventArgs e)
        {
            Hotfix hf = new Hotfix();
            hf.Install(chkOverride.Checked);
            ShowResult(hf);
        }

        private void btnUninstall_Click(object sender, EventArgs e)
        {
            Hotfix hf = new Hotfix();
            hf.Uninstall();
            ShowResult(hf);
        }

        //shows the error set during the hotfix process, else success, as ConsoleInstaller prints them
        private void ShowResult(Hotfix hf)
        {
            lblResult.Text = string.IsNullOrEmpty(hf.error) ? "The processes have completed successfully" : hf.error;
        }
    }
}
