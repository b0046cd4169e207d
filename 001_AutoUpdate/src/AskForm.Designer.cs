namespace AutoUpdate
{
    internal partial class AskForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lblInfo = new System.Windows.Forms.Label();
            this.lblUserName = new System.Windows.Forms.Label();
            this.UserName = new System.Windows.Forms.TextBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.Password = new System.Windows.Forms.TextBox();
            this.chkbxRememberChoice = new System.Windows.Forms.CheckBox();
            this.OK = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblInfo
            // 
            this.lblInfo.AutoSize = true;
            this.lblInfo.Location = new System.Drawing.Point(12, 9);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Text = "The proxy server asks for a user name and password.";
            // 
            // lblUserName
            // 
            this.lblUserName.AutoSize = true;
            this.lblUserName.Location = new System.Drawing.Point(12, 38);
            this.lblUserName.Name = "lblUserName";
            this.lblUserName.Text = "User name:";
            // 
            // UserName
            // 
            this.UserName.Location = new System.Drawing.Point(100, 35);
            this.UserName.Name = "UserName";
            this.UserName.Size = new System.Drawing.Size(220, 20);
            this.UserName.TabIndex = 0;
            // 
            // lblPassword
            // 
            this.lblPassword.AutoSize = true;
            this.lblPassword.Location = new System.Drawing.Point(12, 64);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Text = "Password:";
            // 
            // Password
            // 
            this.Password.Location = new System.Drawing.Point(100, 61);
            this.Password.Name = "Password";
            this.Password.Size = new System.Drawing.Size(220, 20);
            this.Password.TabIndex = 1;
            this.Password.UseSystemPasswordChar = true;
            // 
            // chkbxRememberChoice
            // 
            this.chkbxRememberChoice.AutoSize = true;
            this.chkbxRememberChoice.Location = new System.Drawing.Point(100, 87);
            this.chkbxRememberChoice.Name = "chkbxRememberChoice";
            this.chkbxRememberChoice.TabIndex = 2;
            this.chkbxRememberChoice.Text = "Remember my choice";
            // 
            // OK
            // 
            this.OK.Location = new System.Drawing.Point(164, 115);
            this.OK.Name = "OK";
            this.OK.Size = new System.Drawing.Size(75, 23);
            this.OK.TabIndex = 3;
            this.OK.Text = "OK";
            this.OK.Click += new System.EventHandler(this.OK_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(245, 115);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 23);
            this.cancelButton.TabIndex = 4;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // AskForm
            // 
            this.AcceptButton = this.OK;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(334, 150);
            this.Controls.Add(this.lblInfo);
            this.Controls.Add(this.lblUserName);
            this.Controls.Add(this.UserName);
            this.Controls.Add(this.lblPassword);
            this.Controls.Add(this.Password);
            this.Controls.Add(this.chkbxRememberChoice);
            this.Controls.Add(this.OK);
            this.Controls.Add(this.cancelButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AskForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Proxy credentials";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Label lblInfo;
        private System.Windows.Forms.Label lblUserName;
        private System.Windows.Forms.TextBox UserName;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.TextBox Password;
        private System.Windows.Forms.CheckBox chkbxRememberChoice;
        private System.Windows.Forms.Button OK;
        private System.Windows.Forms.Button cancelButton;
    }
}
