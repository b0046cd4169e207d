/*
 * A proxy-credential dialog whose closing resumes the update check through the callback it is
 * given. It owns the static s_proxy_canceled flag that AutoUpdate reads. When a cancel choice was
 * saved earlier it closes itself at once; otherwise it shows itself and asks for a user name and
 * password.
 */
using System;
using System.Windows.Forms;
using System.Net;

namespace AutoUpdate
{
    internal partial class AskForm : Form
    {
        public static bool s_proxy_canceled;

        private AutoUpdate_Callback callback;

        public AskForm(AutoUpdate_Callback a_callback)
        {
            callback = a_callback;
            Settings.Default.Reload();
            InitializeComponent();

            // The flag defaults to canceled, so closing the dialog any way other than OK counts as
            // a cancel.
            s_proxy_canceled = true;
            if (Settings.Default.Proxy_Canceled)
            {
                Hide();
                Close();
            }
            else
            {
                Show();
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            // This runs after OK and after cancel alike, so the waiting update check resumes and
            // then reads s_proxy_canceled to decide what to do.
            if (callback != null)
                callback();
            base.OnClosed(e);
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            s_proxy_canceled = true;
            Settings.Default.Proxy_Canceled = chkbxRememberChoice.Checked;
            Settings.Default.Save();
            Close();
        }

        private void OK_Click(object sender, EventArgs e)
        {
            s_proxy_canceled = false;
            AutoUpdate.PROXY.UseDefaultCredentials = false;
            AutoUpdate.PROXY.Credentials = new NetworkCredential(UserName.Text, Password.Text);
            Close();
        }
    }
}
