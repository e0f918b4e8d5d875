/*
 * Picks one of two modes from isHaveUsers. In the first, an existing user of the current Arm is
 * chosen from a drop-down and the password is checked; in the second, a login is typed and a new
 * UserProfile is created through UserProfileManager. On success the user is stored in
 * GlobalContextService, FrmCertificates is opened and DialogResult becomes OK. FrmLogin_FormClosed
 * exits the application for any other result. GlobalContextService must already hold the current
 * Arm, because both modes read it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using JalvaTor.Brivaria_certificate.Forms.certificate;
using JalvaTor.Framework.manager;
using JalvaTor.Framework.model;
using JalvaTor.Framework.service;

namespace JalvaTor.Brivaria_certificate.Forms
{
    /// <summary>
    /// Sign-in of the current workstation's user. When the workstation has no users yet, the
    /// first one is created here instead.
    /// </summary>
    public class FrmLogin : Form
    {
        private readonly bool isHaveUsers;
        private readonly UserProfileManager userProfileManager = new UserProfileManager();

        public FrmLogin(bool isHaveUsers)
        {
            InitializeComponent();
            this.isHaveUsers = isHaveUsers;
            // A user is picked from the list, or the login of the first user is typed in.
            cbUser.Visible = isHaveUsers;
            tbLogin.Visible = !isHaveUsers;
            if (isHaveUsers)
            {
                // Only users tied to the current workstation are offered, and each is displayed by
                // its Login property.
                IList<UserProfile> users = userProfileManager.GetUserListByArm(
                    GlobalContextService.GetCurrentArm());
                cbUser.DisplayMember = "Login";
                cbUser.DataSource = users;
            }
            else
            {
                this.Text = "Создание первого пользователя рабочего места";
                btnOk.Text = "Создать";
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            UserProfile user;
            if (isHaveUsers)
            {
                user = (UserProfile)cbUser.SelectedItem;
                // SelectedItem is null when the list is empty, and that case gets the same
                // wrong-password message.
                if (user == null || user.Password != tbPassword.Text)
                {
                    lbMessage.Text = "Неверный пароль";
                    tbPassword.Clear();
                    return;
                }
            }
            else
            {
                if (tbLogin.Text.Trim().Length == 0)
                {
                    lbMessage.Text = "Введите имя пользователя";
                    return;
                }
                // Only the login is required, and the password is stored as typed, even when it is
                // empty. The object returned by createModel becomes the current user.
                user = userProfileManager.createModel(new UserProfile()
                {
                    Arm = GlobalContextService.GetCurrentArm(),
                    Login = tbLogin.Text.Trim(),
                    Password = tbPassword.Text
                });
            }
            GlobalContextService.SetCurrentUser(user);

            // The main window stays open after this dialog closes; closing it ends the program.
            new FrmCertificates().Show();

            // On a form shown with ShowDialog, setting DialogResult closes it, which then runs
            // FrmLogin_FormClosed with OK.
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// FrmStarter stays hidden behind this dialog, so closing it without signing in ends the
        /// program.
        /// </summary>
        private void FrmLogin_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Covers Cancel, Escape and the title-bar close button, all of which leave the result
            // other than OK.
            if (this.DialogResult != DialogResult.OK)
                Application.Exit();
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lbUser = new System.Windows.Forms.Label();
            this.cbUser = new System.Windows.Forms.ComboBox();
            this.tbLogin = new System.Windows.Forms.TextBox();
            this.lbPassword = new System.Windows.Forms.Label();
            this.tbPassword = new System.Windows.Forms.TextBox();
            this.lbMessage = new System.Windows.Forms.Label();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lbUser
            // 
            this.lbUser.AutoSize = true;
            this.lbUser.Location = new System.Drawing.Point(12, 15);
            this.lbUser.Text = "Пользователь:";
            // 
            // cbUser
            // 
            this.cbUser.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbUser.Location = new System.Drawing.Point(120, 12);
            this.cbUser.Size = new System.Drawing.Size(200, 21);
            this.cbUser.TabIndex = 0;
            // 
            // tbLogin
            // 
            this.tbLogin.Location = new System.Drawing.Point(120, 12);
            this.tbLogin.Size = new System.Drawing.Size(200, 20);
            this.tbLogin.TabIndex = 1;
            // 
            // lbPassword
            // 
            this.lbPassword.AutoSize = true;
            this.lbPassword.Location = new System.Drawing.Point(12, 45);
            this.lbPassword.Text = "Пароль:";
            // 
            // tbPassword
            // 
            this.tbPassword.Location = new System.Drawing.Point(120, 42);
            this.tbPassword.Size = new System.Drawing.Size(200, 20);
            this.tbPassword.TabIndex = 2;
            this.tbPassword.UseSystemPasswordChar = true;
            // 
            // lbMessage
            // 
            this.lbMessage.AutoSize = true;
            this.lbMessage.ForeColor = System.Drawing.Color.Red;
            this.lbMessage.Location = new System.Drawing.Point(12, 72);
            // 
            // btnOk
            // 
            this.btnOk.Location = new System.Drawing.Point(164, 95);
            this.btnOk.Size = new System.Drawing.Size(75, 25);
            this.btnOk.TabIndex = 3;
            this.btnOk.Text = "Войти";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(245, 95);
            this.btnCancel.Size = new System.Drawing.Size(75, 25);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Отмена";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // FrmLogin
            // 
            this.AcceptButton = this.btnOk;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(332, 132);
            this.Controls.Add(this.lbUser);
            this.Controls.Add(this.cbUser);
            this.Controls.Add(this.tbLogin);
            this.Controls.Add(this.lbPassword);
            this.Controls.Add(this.tbPassword);
            this.Controls.Add(this.lbMessage);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FrmLogin";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Вход в программу";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FrmLogin_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lbUser;
        private System.Windows.Forms.ComboBox cbUser;
        private System.Windows.Forms.TextBox tbLogin;
        private System.Windows.Forms.Label lbPassword;
        private System.Windows.Forms.TextBox tbPassword;
        private System.Windows.Forms.Label lbMessage;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Button btnCancel;
        #endregion
    }
}
