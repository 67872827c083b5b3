/*
 * A fixed-size About dialog showing the assembly's name and version, read from its metadata at run
 * time, over a fixed description; Close is also the Accept button, so Enter closes it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PlayMusicByTimer
{
    /// <summary>
    /// 关于
    /// </summary>
    public class About : Form
    {
        private Label labelName;
        private Label labelVersion;
        private Label labelInfo;
        private Button btnClose;

        public About()
        {
            this.InitializeComponent();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        #region Windows 窗体设计器生成的代码
        private void InitializeComponent()
        {
            this.labelName = new Label();
            this.labelVersion = new Label();
            this.labelInfo = new Label();
            this.btnClose = new Button();
            this.SuspendLayout();
            this.labelName.AutoSize = true;
            this.labelName.Location = new Point(20, 20);
            this.labelName.Name = "labelName";
            this.labelName.Text = typeof(About).Assembly.GetName().Name;
            this.labelVersion.AutoSize = true;
            this.labelVersion.Location = new Point(20, 45);
            this.labelVersion.Name = "labelVersion";
            this.labelVersion.Text = "版本：" + typeof(About).Assembly.GetName().Version;
            this.labelInfo.Location = new Point(20, 70);
            this.labelInfo.Name = "labelInfo";
            this.labelInfo.Size = new Size(320, 40);
            this.labelInfo.Text = "按时间表定时播放音乐：定时播放、随机播放、重复播放、手动播放任务、播放列表管理和定时关机。";
            this.btnClose.Location = new Point(265, 118);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(75, 25);
            this.btnClose.Text = "关闭";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            this.AcceptButton = this.btnClose;
            this.AutoScaleDimensions = new SizeF(6f, 12f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(360, 155);
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.labelVersion);
            this.Controls.Add(this.labelInfo);
            this.Controls.Add(this.btnClose);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "About";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "关于";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion
    }
}
