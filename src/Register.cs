/*
 * A registration dialog. It shows this machine's code, read-only, and takes a registration code.
 * The click handler trims the entry, rejects empty input, and passes both codes to
 * RegistrationCheck.IsValid. An accepted code is stored under RegistrationCode in the shared
 * ConfigFile.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PlayMusicByTimer
{
    /// <summary>
    /// 注册：显示本机的机器码，输入注册码
    /// </summary>
    public class Register : Form
    {
        /// <summary>
        /// This is the same singleton the rest of the program uses, so the write below lands in
        /// whatever file its fileName already points to.
        /// </summary>
        private ConfigFile cf = ConfigFile.Instanse;
        private Label label1;
        private Label label2;
        private TextBox tbJiQiMa;
        private TextBox tbZhuCeMa;
        private Button btnZhuCe;

        public Register()
        {
            this.InitializeComponent();
        }

        private void Register_Load(object sender, EventArgs e)
        {
            this.tbJiQiMa.Text = Form1.GetJiQiMa();
        }

        private void btnZhuCe_Click(object sender, EventArgs e)
        {
            // Trimming first means an entry of only spaces counts as empty and is rejected below.
            string sZhuCeMa = this.tbZhuCeMa.Text.Trim();
            if (string.IsNullOrEmpty(sZhuCeMa))
            {
                MessageBox.Show("请输入注册码！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                this.tbZhuCeMa.Focus();
                return;
            }

            // 注册码由作者的注册检查判断；通过后保存，下次启动时生效
            if (RegistrationCheck.IsValid(this.tbJiQiMa.Text, sZhuCeMa))
            {
                cf["RegistrationCode"] = sZhuCeMa;
                MessageBox.Show("注册成功！请重新启动软件。", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                this.Close();
            }
            else
            {
                MessageBox.Show("注册码错误，请确认后重新输入！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #region Windows 窗体设计器生成的代码
        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.label2 = new Label();
            this.tbJiQiMa = new TextBox();
            this.tbZhuCeMa = new TextBox();
            this.btnZhuCe = new Button();
            this.SuspendLayout();
            this.label1.AutoSize = true;
            this.label1.Location = new Point(15, 22);
            this.label1.Name = "label1";
            this.label1.Text = "机器码：";
            this.tbJiQiMa.Location = new Point(75, 18);
            this.tbJiQiMa.Name = "tbJiQiMa";
            this.tbJiQiMa.ReadOnly = true;
            this.tbJiQiMa.Size = new Size(260, 21);
            this.label2.AutoSize = true;
            this.label2.Location = new Point(15, 56);
            this.label2.Name = "label2";
            this.label2.Text = "注册码：";
            this.tbZhuCeMa.Location = new Point(75, 52);
            this.tbZhuCeMa.Name = "tbZhuCeMa";
            this.tbZhuCeMa.Size = new Size(260, 21);
            this.btnZhuCe.Location = new Point(260, 86);
            this.btnZhuCe.Name = "btnZhuCe";
            this.btnZhuCe.Size = new Size(75, 25);
            this.btnZhuCe.Text = "注册";
            this.btnZhuCe.UseVisualStyleBackColor = true;
            this.btnZhuCe.Click += new EventHandler(this.btnZhuCe_Click);
            this.AutoScaleDimensions = new SizeF(6f, 12f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(355, 125);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.tbJiQiMa);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.tbZhuCeMa);
            this.Controls.Add(this.btnZhuCe);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Register";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "注册";
            this.Load += new EventHandler(this.Register_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
