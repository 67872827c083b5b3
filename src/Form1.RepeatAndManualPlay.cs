/*
 * Handles two playback features of the form: a repeat mode that plays a dragged-in list of music
 * files on a countdown, and a manual-play task list whose tasks are kept in a grid and an Access
 * database. Files reach either list by drag-and-drop or a file dialog, and each list row keeps its
 * sequence number, file name and full path in subitems 0, 1 and 2. The start button joins the
 * paths in subitem 2 into one "@@"-separated string. The timer ticks count down to the first play,
 * then repeat it on a fixed interval, and an optional stop timer ends the mode. Manual tasks are
 * added or edited through one button whose text selects the branch, with each task's path list
 * written under its name in cf and its row written to the ShouDongTasks table.
 */
using AxWMPLib;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Management;
using System.Windows.Forms;
using WMPLib;

namespace PlayMusicByTimer
{
    public partial class Form1 : Form
    {
        //重复模式---右键菜单：删除音乐
        private void toolStripMenuItem重复模式删除音乐_Click(object sender, EventArgs e)
        {
            // With nothing selected there is nothing to remove or renumber, so the handler leaves
            // the list untouched.
            if (this.listViewRepeatMusic.SelectedItems.Count <= 0) return;

            foreach (ListViewItem eachRow in this.listViewRepeatMusic.SelectedItems)
            {
                this.listViewRepeatMusic.Items.Remove(eachRow);   //删除
            }
            //主界面刷新
            int filesCount, i;
            // The remaining rows are renumbered from 1 so the sequence column stays contiguous;
            // for example, deleting row 2 of 3 leaves the old row 3 numbered 2, which also keeps
            // the Count+1 numbering in AddFileToListViewRepeatMusic free of duplicates.
            filesCount = this.listViewRepeatMusic.Items.Count;
            if (filesCount == 0) return;

            for (int j = 0; j < filesCount; j++)
            {
                ListViewItem eachRow = this.listViewRepeatMusic.Items[j];
                i = j + 1;
                eachRow.SubItems[0].Text = i.ToString(); 
            }
        }

        //重复模式---右键菜单：清空音乐
        private void toolStripMenuItem重复模式清空音乐_Click(object sender, EventArgs e)
        {
            // The count is read once before the loop, and index 0 is removed that many times,
            // because each removal shifts the next row up into position 0.
            int filesCount = this.listViewRepeatMusic.Items.Count;
            if (filesCount == 0) return;
            for (int eachRowIndex = 0; eachRowIndex < filesCount; eachRowIndex++)
            {
                this.listViewRepeatMusic.Items.Remove(this.listViewRepeatMusic.Items[0]);   //每次删除第一行，第二行补到第一行
            }
        }

        private void listViewRepeatMusic_DragEnter(object sender, DragEventArgs e)
        {
            // Only file-drop data gets a drop effect; for any other drag the effect is left as it
            // was, so the drop is not offered to listViewRepeatMusic_DragDrop.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.All;
            }
        }

        /// <summary>
        /// 重复模式ListView音乐---拖入的音乐分析
        /// </summary>
        private void listViewRepeatMusic_DragDrop(object sender, DragEventArgs e)
        {
            // Each dropped path may be a file or a folder; AddFileToListViewRepeatMusic sorts that
            // out for every entry in turn.
            string[] sFileNames = (string[])e.Data.GetData(DataFormats.FileDrop);//所有拖动过来的文件名

            foreach (string sParaFile in sFileNames)
            {
                AddFileToListViewRepeatMusic(sParaFile);
            }
        }

        /// <summary>
        /// 向重复模式ListView里添加音乐文件
        /// </summary>
        /// <param name="sParaFile"></param>
        private void AddFileToListViewRepeatMusic(string sParaFile)
        {
            // The flag is always true here, so folders are searched through all levels of
            // subfolders.
            bool bSearchSubFolder = true;
            // A folder is handled depth-first: its own files are added first, then each subfolder
            // is walked by the same method, so a dropped folder tree lands in the list in that
            // order.
            if (Directory.Exists(sParaFile))
            {
                foreach (string sSubFile in Directory.GetFiles(sParaFile))
                {
                    AddFileToListViewRepeatMusic(sSubFile);  ///继续深度遍历
                }
                if (bSearchSubFolder)
                {
                    foreach (string sSubFolder in Directory.GetDirectories(sParaFile))
                    {
                        AddFileToListViewRepeatMusic(sSubFolder);  ///继续深度遍历
                    }
                }
            }
            else if (System.IO.File.Exists(sParaFile))
            {
                //判断拖动的是文件夹还是文件
                string sExtension = Path.GetExtension(sParaFile);
                // The extension is lowercased before the lookup so "SONG.MP3" and "song.mp3" are
                // treated the same by the gsMusicExtension check.
                sExtension = sExtension.ToLower();
                if (!gsMusicExtension.Contains(sExtension))
                {
                    return;//不是音乐文件提前返回
                }
                // The new row's sequence number is the current row count plus one, so it continues
                // the numbering; subitem 2 holds the full path that btnStartRepeatMusic_Click
                // later joins into the play list.
                ListViewItem listViewItem1 = new ListViewItem();
                listViewItem1.SubItems.Clear();
                int filesCount = 0;
                filesCount = this.listViewRepeatMusic.Items.Count;
                filesCount++;
                listViewItem1.SubItems[0].Text = filesCount.ToString(); //序列
                listViewItem1.SubItems.Add(Path.GetFileName(sParaFile));
                listViewItem1.SubItems.Add(sParaFile);
                this.listViewRepeatMusic.Items.Add(listViewItem1);//向ListView里添加音乐文件
            }
        }

        /// <summary>
        /// 开始重复播放音乐按钮
        /// </summary>
        private void btnStartRepeatMusic_Click(object sender, EventArgs e)
        {
            // Without registration the user is told how many uses remain out of 20; for example
            // gnUseTime 15 gives 5 and the mode still starts, while 20 or more leaves nLeftCount
            // at 0 and the handler returns after the message.
            if (!gbRegistered)
            {
                int nLeftCount = 0;
                if (gnUseTime < 20)
                {
                    nLeftCount = 20 - gnUseTime;
                }
                MessageBox.Show("该软件还没有注册！您还可以使用" + nLeftCount.ToString() + "次！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Information);

                if (nLeftCount == 0)
                {
                    return;
                }
            }
            // Repeat mode refuses to start while random mode is on, and a disabled manual start
            // button is treated as manual tasks running, so only one mode drives playback at a
            // time.
            if (gbRandomStarted)
            {
                MessageBox.Show("已经开启了【随机播放音乐】模式，请先关闭，再开始执行本功能！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            if (!this.btnStartShouDong.Enabled)
            {
                MessageBox.Show("已经开启了【手动播放任务】模式，请先关闭，再开始执行本功能！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            // The delay to the first play is the picker time minus now; Convert.ToInt32 rounds the
            // seconds to the nearest whole number, so 90.6 seconds becomes 91 ticks of countdown.
            TimeSpan tsToStart = this.dtpRepeatMusic.Value - DateTime.Now;
            if (tsToStart.TotalSeconds <= 0)
            {
                MessageBox.Show("不可以设置过去的时间！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            else
            {
                gnToStartRepeatSeconds = Convert.ToInt32(tsToStart.TotalSeconds);
            }
            // The interval is saved and converted to seconds before the file list is checked, so
            // these values are stored even when the handler then returns for an empty list; 2
            // minutes 30 seconds gives 150, kept also in the backup used to reload each cycle.
            cf["RepeatMinutes"] = decimal.ToInt32(nudMinute.Value).ToString();
            cf["RepeatSeconds"] = decimal.ToInt32(nudSecond.Value).ToString();
            gnRepeatSecondsBak = gnRepeatSeconds = decimal.ToInt32(nudMinute.Value) * 60 + decimal.ToInt32(nudSecond.Value);
            int filesCount;
            filesCount = this.listViewRepeatMusic.Items.Count;
            if (filesCount == 0)
            {
                MessageBox.Show("请将多个音乐文件直接拖入下面的音乐列表框！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // The play string is rebuilt on every start from subitem 2 of each row, each path
            // followed by "@@", e.g. "a.mp3@@b.mp3@@"; the trailing separator is dropped later by
            // the split in PlayMusicChongFuMoShi.
            gsRepeatMusicList = string.Empty;
            for (int i = 0; i < filesCount; i++)
            {
                gsRepeatMusicList += this.listViewRepeatMusic.Items[i].SubItems[2].Text;
                gsRepeatMusicList += "@@";
            }
            if (this.cbRepeatMusicStop.Checked == true)
            {
                //停止时间不能小于播放开始时间1分钟
                double dSeconds = (this.dtpRepeatMusicStop.Value - this.dtpRepeatMusic.Value).TotalSeconds;
                if (dSeconds <= 60)
                {
                    MessageBox.Show("停止时间距离播放时间太短！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }
                this.timerRepeatMusicStop.Start();
            }
            // Disabling the start button marks the mode as running; the cancel handler and the
            // stop-timer tick re-enable it.
            this.timerRepeatMusic.Start();
            this.btnStartRepeatMusic.Enabled = false;
        }

        /// <summary>
        /// 取消重复播放音乐按钮
        /// </summary>
        private void btnCancleRepeatMusic_Click(object sender, EventArgs e)
        {
            // Clearing gbRepeatMusicFirstPlayed makes the next start count down to its start time
            // again instead of resuming the repeat interval.
            StopAllMediaPlayers();
            this.timerRepeatMusic.Stop();
            this.timerRepeatMusicStop.Stop();
            this.btnStartRepeatMusic.Enabled = true;
            this.gbRepeatMusicFirstPlayed = false;
            this.lblToRepeatStatus.Text = "您取消了重复播放音乐……";
        }

        /// <summary>
        /// 程序定会器-重复播放音乐
        /// </summary>
        private void timerRepeatMusic_Tick(object sender, EventArgs e)
        {
            // The tick runs in two phases chosen by gbRepeatMusicFirstPlayed: before the first
            // play it counts down gnToStartRepeatSeconds, afterwards it counts down
            // gnRepeatSeconds; each tick counts as one second in both.
            if (this.gbRepeatMusicFirstPlayed)
            {
                // With an interval of 150, the counter shows 149 down to 1 on the following ticks
                // and reaches 0 on the 150th, which reloads 150 from the backup and plays again;
                // an interval of 0 makes every tick replay.
                gnRepeatSeconds--;
                if (gnRepeatSeconds > 0)
                {
                    // TimeSpan splits the remaining seconds for the label; 3725 seconds, for
                    // example, shows as 0 days 1 hour 2 minutes 5 seconds.
                    TimeSpan ts1 = new TimeSpan(0, 0, gnRepeatSeconds);
                    this.lblToRepeatStatus.Text = string.Format("距离下一次播放还有：{0}天{1}小时{2}分钟{3}秒", ts1.Days, ts1.Hours, ts1.Minutes, ts1.Seconds);
                }
                else
                {
                    gnRepeatSeconds = gnRepeatSecondsBak;
                    PlayMusicChongFuMoShi(gsRepeatMusicList, false, false);
                }
            }
            else
            {
                gnToStartRepeatSeconds--;
                if (gnToStartRepeatSeconds > 0)
                {
                    TimeSpan ts1 = new TimeSpan(0, 0, gnToStartRepeatSeconds);
                    this.lblToRepeatStatus.Text = string.Format("距离下一次播放还有：{0}天{1}小时{2}分钟{3}秒", ts1.Days, ts1.Hours, ts1.Minutes, ts1.Seconds);
                }
                else
                {
                    // Setting the flag before playing switches later ticks to the repeat-interval
                    // phase, while gnRepeatSeconds still holds the full interval set by the start
                    // button.
                    this.gbRepeatMusicFirstPlayed = true;
                    PlayMusicChongFuMoShi(gsRepeatMusicList, false, false);
                }
            }
        }

        /// <summary>
        /// 程序定会器-重复播放音乐1-音乐停止时间到了
        /// </summary>
        private void timerRepeatMusicStop_Tick(object sender, EventArgs e)
        {
            // The stop check runs on every tick and fires once the stop time is 3 seconds away or
            // less, so a tick that lands 2.5 seconds early still ends the mode.
            double dSeconds = (this.dtpRepeatMusicStop.Value - DateTime.Now).TotalSeconds;
            if (dSeconds <= 3)
            {
                // This teardown matches the cancel button: players stopped, both timers stopped,
                // start button enabled and the first-play flag cleared, with a different status
                // message.
                StopAllMediaPlayers();
                this.timerRepeatMusic.Stop();
                this.timerRepeatMusicStop.Stop();
                this.btnStartRepeatMusic.Enabled = true;
                this.gbRepeatMusicFirstPlayed = false;
                this.lblToRepeatStatus.Text = "停止时间到，停止重复播放音乐！";
            }
        }

        /// <summary>
        /// 重复模式播放音乐
        /// </summary>
        /// <param name="sMusic"></param>
        /// <param name="bShuffle"></param>
        /// <param name="bLoop"></param>
        protected void PlayMusicChongFuMoShi(string sMusic, bool bShuffle = false, bool bLoop = false)
        {
            // All players are stopped before the new playlist is built, so a repeat cycle starting
            // while the previous one still plays restarts it from the top.
            StopAllMediaPlayers();
            sMusic = sMusic.Trim();
            if (string.IsNullOrEmpty(sMusic)) return;
            // The three channel radio buttons pick the balance value; if none is checked the
            // player's balance is left as it was.
            if (this.rbShengDaoJunHeng.Checked)
            {
                this.axWindowsMediaPlayerChongFu.settings.balance = 0;
            }
            else if (this.rbShengDaoZuo.Checked)
            {
                this.axWindowsMediaPlayerChongFu.settings.balance = -1;
            }
            else if (this.rbShengDaoYou.Checked)
            {
                this.axWindowsMediaPlayerChongFu.settings.balance = 1;
            }

            string sNow = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            // The log line is appended before playback is attempted, so a play that then fails in
            // the try block is still recorded.
            this.rtbRecordRepeat.AppendText(sNow + " " + "播放音乐" + "\r\n");

            try
            {
                // The joined list from the start button always contains "@@" and takes the
                // playlist branch; a bare path without the separator is played directly through
                // URL.
                if (sMusic.Contains("@@"))
                {
                    // RemoveEmptyEntries drops the empty piece after the trailing "@@", so
                    // "a.mp3@@b.mp3@@" yields exactly two items.
                    string[] sMusicFiles = sMusic.Trim().Split(new string[] { "@@" }, StringSplitOptions.RemoveEmptyEntries);
                    this.axWindowsMediaPlayerChongFu.currentPlaylist = this.axWindowsMediaPlayerChongFu.newPlaylist("playlistCF", "");
                    foreach (string sMusicFile in sMusicFiles)
                    {
                        this.axWindowsMediaPlayerChongFu.currentPlaylist.appendItem(this.axWindowsMediaPlayerChongFu.newMedia(sMusicFile));
                    }
                    // Shuffle and loop are both set on every call, true or false, so settings from
                    // an earlier call do not carry over; repeat mode passes false for both.
                    if (bShuffle)
                    {
                        this.axWindowsMediaPlayerChongFu.settings.setMode("shuffle", true);
                    }
                    else
                    {
                        this.axWindowsMediaPlayerChongFu.settings.setMode("shuffle", false);
                    }
                    if (bLoop)
                    {
                        this.axWindowsMediaPlayerChongFu.settings.setMode("loop", true);
                    }
                    else
                    {
                        this.axWindowsMediaPlayerChongFu.settings.setMode("loop", false);
                    }
                    this.axWindowsMediaPlayerChongFu.Ctlcontrols.play();
                }
                else
                {
                    this.axWindowsMediaPlayerChongFu.URL = sMusic;
                    this.axWindowsMediaPlayerChongFu.Ctlcontrols.play();
                }
            }
            catch (System.Exception)
            {
                MessageBox.Show("播放出错！请重新选择音乐文件！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// 手动模式播放音乐试听
        /// </summary>
        /// <param name="sMusic"></param>
        /// <param name="bShuffle"></param>
        /// <param name="bLoop"></param>
        protected void PlayMusicShouDongMoShi(string sMusic, bool bShuffle = false, bool bLoop = false)
        {
            // Unlike the repeat mode, only the manual-mode player is stopped here, so a
            // repeat-mode player is not interrupted by a preview.
            this.axWindowsMediaPlayerShouDong.Ctlcontrols.stop();//2019-02-16修改
            sMusic = sMusic.Trim();
            if (string.IsNullOrEmpty(sMusic)) return;
            if (this.rbShengDaoJunHeng.Checked)
            {
                this.axWindowsMediaPlayerShouDong.settings.balance = 0;
            }
            else if (this.rbShengDaoZuo.Checked)
            {
                this.axWindowsMediaPlayerShouDong.settings.balance = -1;
            }
            else if (this.rbShengDaoYou.Checked)
            {
                this.axWindowsMediaPlayerShouDong.settings.balance = 1;
            }

            try
            {
                // Same branching as the repeat-mode player: a "@@"-joined string becomes a
                // playlist named "playlistSD", and a single path from the preview button goes
                // straight to URL.
                if (sMusic.Contains("@@"))
                {
                    string[] sMusicFiles = sMusic.Trim().Split(new string[] { "@@" }, StringSplitOptions.RemoveEmptyEntries);
                    this.axWindowsMediaPlayerShouDong.currentPlaylist = this.axWindowsMediaPlayerShouDong.newPlaylist("playlistSD", "");
                    foreach (string sMusicFile in sMusicFiles)
                    {
                        this.axWindowsMediaPlayerShouDong.currentPlaylist.appendItem(this.axWindowsMediaPlayerShouDong.newMedia(sMusicFile));
                    }
                    if (bShuffle)
                    {
                        this.axWindowsMediaPlayerShouDong.settings.setMode("shuffle", true);
                    }
                    else
                    {
                        this.axWindowsMediaPlayerShouDong.settings.setMode("shuffle", false);
                    }
                    if (bLoop)
                    {
                        this.axWindowsMediaPlayerShouDong.settings.setMode("loop", true);
                    }
                    else
                    {
                        this.axWindowsMediaPlayerShouDong.settings.setMode("loop", false);
                    }
                    this.axWindowsMediaPlayerShouDong.Ctlcontrols.play();
                }
                else
                {
                    this.axWindowsMediaPlayerShouDong.URL = sMusic;
                    this.axWindowsMediaPlayerShouDong.Ctlcontrols.play();
                }
            }
            catch (System.Exception)
            {
                MessageBox.Show("播放出错！请重新选择音乐文件！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// 浏览音乐文件
        /// </summary>
        private void btnMusicPathShouDong_Click(object sender, EventArgs e)
        {
            string sCurrentPath = System.Windows.Forms.Application.StartupPath;
            OpenFileDialog dialog = new OpenFileDialog();
            string sMusicPath = sCurrentPath + @"\music";
            // The dialog opens in the last folder a file was picked from if it still exists,
            // otherwise in the "music" folder beside the executable, otherwise in the startup
            // folder.
            if (!string.IsNullOrEmpty(gsMusicDialogPath) && Directory.Exists(gsMusicDialogPath))
            {
                dialog.InitialDirectory = gsMusicDialogPath;
            }
            else if (Directory.Exists(sMusicPath))
            {
                dialog.InitialDirectory = sMusicPath;
            }
            else
            {
                dialog.InitialDirectory = sCurrentPath;
            }

            dialog.Filter = "mp3-wav-wma-mp4(*.mp3;*.wav;*.wma;*.mp4)|*.mp3;*.wav;*.wma;*.mp4";
            dialog.RestoreDirectory = true;
            //若按了OK钮，则传回选取档案的完整路径，否则传回空值
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // The chosen file both fills the preview text box and is appended to the manual
                // music list, numbered by count plus one, with its full path in subitem 2.
                string sReturnFile = dialog.FileName;
                this.tbMusicPathShouDong.Text = sReturnFile;

                // Remembering the folder makes the next dialog open where this file was found.
                gsMusicDialogPath = Path.GetDirectoryName(sReturnFile);

                ListViewItem listViewItem1 = new ListViewItem();
                listViewItem1.SubItems.Clear();
                int filesCount = 0;
                filesCount = this.listViewTaskMusicShouDong.Items.Count;
                filesCount++;
                listViewItem1.SubItems[0].Text = filesCount.ToString(); //序列
                listViewItem1.SubItems.Add(Path.GetFileName(sReturnFile));
                listViewItem1.SubItems.Add(sReturnFile);
                this.listViewTaskMusicShouDong.Items.Add(listViewItem1);//向ListView里添加音乐文件
            }
        }

        /// <summary>
        /// 预览音乐文件
        /// </summary>
        private void btnPreviewMusicShouDong_Click(object sender, EventArgs e)
        {
            // A blank or whitespace-only path stops the preview and moves focus to the browse
            // button.
            if (this.tbMusicPathShouDong.Text.Trim() == "")
            {
                MessageBox.Show("请选择需要播放的音乐文件！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                btnMusicPathShouDong.Focus();
                return;
            }
            // A single path carries no "@@", so PlayMusicShouDongMoShi plays it through URL rather
            // than building a playlist.
            PlayMusicShouDongMoShi(this.tbMusicPathShouDong.Text.Trim());

        }

        /// <summary>
        /// 手动播放ListView音乐---拖入事件
        /// </summary>
        private void listViewTaskMusicShouDong_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.All;
            }
        }

        /// <summary>
        /// 手动播放ListView音乐---拖入的音乐分析
        /// </summary>
        private void listViewTaskMusicShouDong_DragDrop(object sender, DragEventArgs e)
        {
            // As with the repeat list, every dropped path is passed to the recursive add method,
            // which expands folders and skips non-music files.
            string[] sFileNames = (string[])e.Data.GetData(DataFormats.FileDrop);//所有拖动过来的文件名

            foreach (string sParaFile in sFileNames)
            {
                AddFileToListViewTaskMusicShouDong(sParaFile);
            }
        }

        /// <summary>
        /// 向手动模式ListView里添加音乐文件
        /// </summary>
        /// <param name="sParaFile"></param>
        private void AddFileToListViewTaskMusicShouDong(string sParaFile)
        {
            // Same depth-first walk as AddFileToListViewRepeatMusic, but rows go to
            // listViewTaskMusicShouDong, whose subitem 2 paths are joined when a task is added or
            // edited.
            bool bSearchSubFolder = true;
            if (Directory.Exists(sParaFile))
            {
                foreach (string sSubFile in Directory.GetFiles(sParaFile))
                {
                    AddFileToListViewTaskMusicShouDong(sSubFile);  ///继续深度遍历
                }
                if (bSearchSubFolder)
                {
                    foreach (string sSubFolder in Directory.GetDirectories(sParaFile))
                    {
                        AddFileToListViewTaskMusicShouDong(sSubFolder);  ///继续深度遍历
                    }
                }
            }
            else if (System.IO.File.Exists(sParaFile))
            {
                //判断拖动的是文件夹还是文件
                string sExtension = Path.GetExtension(sParaFile);
                sExtension = sExtension.ToLower();
                if (!gsMusicExtension.Contains(sExtension))
                {
                    return;//不是音乐文件提前返回
                }
                ListViewItem listViewItem1 = new ListViewItem();
                listViewItem1.SubItems.Clear();
                int filesCount = 0;
                filesCount = this.listViewTaskMusicShouDong.Items.Count;
                filesCount++;
                listViewItem1.SubItems[0].Text = filesCount.ToString(); //序列
                listViewItem1.SubItems.Add(Path.GetFileName(sParaFile));
                listViewItem1.SubItems.Add(sParaFile);
                this.listViewTaskMusicShouDong.Items.Add(listViewItem1);//向ListView里添加音乐文件
            }
        }

        /// <summary>
        /// 手动播放再右键菜单---删除选中行任务
        /// </summary>
        private void toolStripMenuItemShanChuShouDong_Click(object sender, EventArgs e)
        {
            // Deleting is refused while manual tasks run, which is signalled by the disabled start
            // button, and focus moves to the stop button instead.
            if (!btnStartShouDong.Enabled)
            {
                MessageBox.Show("当前手动播放任务已经启动，请先点击【停止播放音乐】按钮，再删除任务！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                btnStopMusicShouDong.Focus();
                return;
            }

            DataGridViewSelectedRowCollection chosenRows = this.dataGridViewShouDong.SelectedRows;
            if (chosenRows.Count == 0)
            {
                return;
            }
            // Button1, Yes, is the default, so pressing Enter confirms the deletion.
            if (MessageBox.Show("是否要删除选中行的任务？", "删除确认",
               MessageBoxButtons.YesNo, MessageBoxIcon.Question,
               MessageBoxDefaultButton.Button1) == DialogResult.Yes)
            {
                string fullAccessPath;
                fullAccessPath = System.Windows.Forms.Application.StartupPath + @"\Tasks.mdb";   //这是存放任务的数据库
                if (!File.Exists(fullAccessPath))
                {
                    MessageBox.Show("删除任务时出错：找不到数据库" + fullAccessPath, "出错提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                // The database file is checked for before the connection is built, so a missing
                // file gives a plain message instead of an exception from Open.
                OleDbConnection oleDbConnection1 = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;" + "Data Source=" + fullAccessPath + ";" + "Jet OLEDB:Database Password=DB_PASSWORD_PLACEHOLDER");
                string sTaskName = "";

                try
                {
                    oleDbConnection1.Open();
                    foreach (DataGridViewRow eachRow in chosenRows)
                    {
                        // Rows are deleted by task name, not by id, so every table row with that
                        // name goes; each command runs at once, so rows deleted before a failure
                        // stay deleted.
                        OleDbCommand oleDbCommand1 = new OleDbCommand("Delete * from ShouDongTasks where Name = ?", oleDbConnection1);
                        oleDbCommand1.Parameters.AddWithValue("@Name", eachRow.Cells["TaskNameShouDong"].Value.ToString());
                        oleDbCommand1.ExecuteNonQuery();
                        //--------------------清空专用文件--------
                        sTaskName = eachRow.Cells["TaskNameShouDong"].Value.ToString();
                        // Blanking the task's entry in cf removes its stored path list along with
                        // the grid row.
                        this.cf[sTaskName] = "";
                        //---------------end--------------------
                        dataGridViewShouDong.Rows.Remove(eachRow);
                    }
                    oleDbConnection1.Close();
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show(ex.Message, "异常提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    oleDbConnection1.Close();
                }
            }
        }

        /// <summary>
        /// 手动播放再右键菜单---清空任务
        /// </summary>
        private void toolStripMenuItemQingKongShouDong_Click(object sender, EventArgs e)
        {
            if (!btnStartShouDong.Enabled)
            {
                MessageBox.Show("当前手动播放任务已经启动，请先点击【停止播放音乐】按钮，再清空任务！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                btnStopMusicShouDong.Focus();
                return;
            }

            // The loop always reads and removes row 0, rowsCount times, because each removal moves
            // the next row to the top.
            int rowsCount = this.dataGridViewShouDong.RowCount;
            if (rowsCount == 0)
            {
                return;
            }
            if (MessageBox.Show("是否要清空所有手动播放任务？", "删除确认",
               MessageBoxButtons.YesNo, MessageBoxIcon.Question,
               MessageBoxDefaultButton.Button1) == DialogResult.Yes)
            {
                string fullAccessPath;
                fullAccessPath = System.Windows.Forms.Application.StartupPath + @"\Tasks.mdb";   //这是存放任务的数据库
                if (!File.Exists(fullAccessPath))
                {
                    MessageBox.Show("清空数据库时出错：找不到数据库" + fullAccessPath, "出错提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                OleDbConnection oleDbConnection1 = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;" + "Data Source=" + fullAccessPath + ";" + "Jet OLEDB:Database Password=DB_PASSWORD_PLACEHOLDER");
                string sTaskName = "";

                try
                {
                    oleDbConnection1.Open();
                    for (int i = 0; i < rowsCount; i++)
                    {
                        sTaskName = dataGridViewShouDong.Rows[0].Cells["TaskNameShouDong"].Value.ToString();
                        // The cf entry is blanked before the database delete, so if the delete
                        // throws, that row's path list is already cleared while its grid row
                        // stays.
                        this.cf[sTaskName] = "";
                        OleDbCommand oleDbCommand1 = new OleDbCommand("Delete * from ShouDongTasks where Name = ?", oleDbConnection1);
                        oleDbCommand1.Parameters.AddWithValue("@Name", sTaskName);
                        oleDbCommand1.ExecuteNonQuery();
                        dataGridViewShouDong.Rows.RemoveAt(0);

                    }
                    oleDbConnection1.Close();
                }
                catch (System.Exception exc)
                {
                    MessageBox.Show(exc.Message, "异常提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    oleDbConnection1.Close();
                }
            }
        }

        /// <summary>
        /// 手动播放再右键菜单---修改任务菜单执行
        /// </summary>
        private void toolStripMenuItemXiuGaiShouDong_Click(object sender, EventArgs e)
        {
            // Switching the button text to "修改任务" is what makes btnAddTaskShouDong_Click take its
            // edit branch; the cancel button is shown so the user can leave that mode.
            if (this.dataGridViewShouDong.RowCount == 0)
            {
                return;
            }
            this.btnAddTaskShouDong.Text = "修改任务";
            this.btnCancelModifyShouDong.Visible = true;
        }

        /// <summary>
        /// 添加手动任务按钮
        /// </summary>
        private void btnAddTaskShouDong_Click(object sender, EventArgs e)
        {
            // The button's text picks add or edit; both branches validate the name, build the
            // "@@"-joined path list and read the stop time and play mode the same way.
            if ("添加任务" == this.btnAddTaskShouDong.Text)
            {
                string sTaskName = this.tbTaskNameShouDong.Text.Trim();
                if (string.IsNullOrEmpty(sTaskName))
                {
                    MessageBox.Show("请输入任务名称！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    tbTaskNameShouDong.Focus();
                    return;
                }
                GetTaskNamesFromTaskList();
                GetTaskNamesFromTaskListShouDong();
                // A new name must not clash with any task in either list; the checks read
                // glistTaskNames and glistTaskNamesShouDong right after the two calls above.
                if (this.glistTaskNames.Contains(sTaskName))
                {
                    MessageBox.Show("定时播放任务列表中已存在该任务名称，请重新输入任务名称！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    tbTaskNameShouDong.Focus();
                    return;
                }
                if (this.glistTaskNamesShouDong.Contains(sTaskName))
                {
                    MessageBox.Show("手动播放任务列表中已存在该任务名称，请重新输入任务名称！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    tbTaskNameShouDong.Focus();
                    return;
                }
                // Names longer than 40 characters are rejected before any row or database entry is
                // created.
                if (sTaskName.Length > 40)
                {
                    MessageBox.Show("任务名称太长（不要超过40个汉字），请重新设置！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                int filesCount;
                filesCount = this.listViewTaskMusicShouDong.Items.Count;
                if (filesCount == 0)
                {
                    MessageBox.Show("请选择音乐文件，或者将音乐文件直接拖入右边的音乐列表框！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    btnMusicPathShouDong.Focus();
                    return;
                }
                string sListMusic;
                sListMusic = string.Empty;
                for (int i = 0; i < filesCount; i++)
                {
                    sListMusic += this.listViewTaskMusicShouDong.Items[i].SubItems[2].Text;
                    sListMusic += "@@";
                }
                //结束播放时间
                string sStopPlayTime;
                // The stop time keeps only a 24-hour clock time such as "18:05:00"; whether it is
                // stored depends on the stop checkbox below.
                sStopPlayTime = this.dtpStopPlayTimeShouDong.Value.ToString("HH:mm:ss");

                //获得播放模式
                string sPlayListMode;
                sPlayListMode = string.Empty;
                // If none of the four mode buttons is checked, the mode is saved as an empty
                // string.
                if (this.rbPlayListShunXuYiCiShouDong.Checked == true)
                {
                    sPlayListMode = "顺序一次";
                }
                else if (this.rbPlayListSuiJiYiCiShouDong.Checked == true)
                {
                    sPlayListMode = "随机一次";
                }
                else if (this.rbPlayListShunXuXunHuanShouDong.Checked == true)
                {
                    sPlayListMode = "顺序循环";
                }
                else if (this.rbPlayListSuiJiXunHuanShouDong.Checked == true)
                {
                    sPlayListMode = "随机循环";
                }

                //往数据库中添加任务

                int n = dataGridViewShouDong.Rows.Add();
                // The grid row is filled before the database insert; the Music column only holds
                // the name plus ".lst", while the actual path list goes under the task name in cf.
                DataGridViewRow newRow = dataGridViewShouDong.Rows[n];//刚增加的
                newRow.Cells["TaskNameShouDong"].Value = sTaskName;
                if (this.cbStopPlayTimeShouDong.Checked == true)
                {
                    newRow.Cells["StopTimeShouDong"].Value = sStopPlayTime;
                }
                else
                {
                    newRow.Cells["StopTimeShouDong"].Value = "";
                }
                newRow.Cells["MusicShouDong"].Value = sTaskName + ".lst";//除去时间点
                cf[sTaskName] = sListMusic;
                newRow.Cells["PlayListModeShouDong"].Value = sPlayListMode;
                // Unticking the stop box after use means the next task starts with no stop time
                // unless the box is ticked again.
                this.cbStopPlayTimeShouDong.Checked = false;//复位

                //保存到数据库中
                //save date to mdb
                string fullAccessPath;
                fullAccessPath = System.Windows.Forms.Application.StartupPath + @"\Tasks.mdb";   //这是存放任务的数据库
                // When the database file is missing the handler returns here, leaving the new grid
                // row and cf entry in place but unsaved.
                if (!File.Exists(fullAccessPath)) return;
                OleDbConnection oleDbConnection1 = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;" + "Data Source=" + fullAccessPath + ";" + "Jet OLEDB:Database Password=DB_PASSWORD_PLACEHOLDER");


                try
                {
                    oleDbConnection1.Open();
                    // OleDb binds "?" markers by position, not by name, so the four AddWithValue
                    // calls must stay in the same order as the column list.
                    OleDbCommand oleDbCommand1 = new OleDbCommand("INSERT INTO ShouDongTasks (Name,Music,StopTime,PlayListMode) values (?,?,?,?)", oleDbConnection1);
                    oleDbCommand1.Parameters.AddWithValue("@Name", newRow.Cells["TaskNameShouDong"].Value.ToString());
                    oleDbCommand1.Parameters.AddWithValue("@Music", newRow.Cells["MusicShouDong"].Value.ToString());
                    oleDbCommand1.Parameters.AddWithValue("@StopTime", newRow.Cells["StopTimeShouDong"].Value.ToString());
                    oleDbCommand1.Parameters.AddWithValue("@PlayListMode", newRow.Cells["PlayListModeShouDong"].Value.ToString());
                    oleDbCommand1.ExecuteNonQuery();
                    oleDbConnection1.Close();
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show("将手动播放任务添加到数据库时出错：" + ex.Message, "异常提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    oleDbConnection1.Close();
                }

                //刷新DataGridview
                this.dataGridViewShouDong.Rows.Clear();
                // The grid is cleared and reloaded from the database so rows carry their stored
                // ids, which the edit branch reads from idShouDong; with more than one row the
                // view scrolls to and selects the last one.
                ReadShouDongTasksFromMdb();
                if (dataGridViewShouDong.Rows.Count > 1)
                {
                    dataGridViewShouDong.FirstDisplayedScrollingRowIndex = dataGridViewShouDong.Rows.Count - 1;
                    dataGridViewShouDong.Rows[dataGridViewShouDong.Rows.Count - 1].Selected = true;
                }
           }
            else if ("修改任务" == this.btnAddTaskShouDong.Text)
            {
                // Editing needs the current row's database id; a row without an id or name leaves
                // the handler without changes.
                if (dataGridViewShouDong.CurrentRow.Cells["idShouDong"].Value == null) return;
                string sId = dataGridViewShouDong.CurrentRow.Cells["idShouDong"].Value.ToString();
                if (string.IsNullOrEmpty(sId)) return;
                string sTaskNameBak = dataGridViewShouDong.CurrentRow.Cells["TaskNameShouDong"].Value.ToString();
                if (string.IsNullOrEmpty(sTaskNameBak)) return;

                //防止修改的时候执行任务，导致修改不成功
                if (!this.btnStartShouDong.Enabled)
                {
                    MessageBox.Show("当前手动播放任务已经启动，请先点击【停止播放音乐】按钮，再修改任务！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    btnStopMusicShouDong.Focus();
                    return;
                }

                string sTaskName = this.tbTaskNameShouDong.Text.Trim();
                if (string.IsNullOrEmpty(sTaskName))
                {
                    MessageBox.Show("请输入手动播放任务名称！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    tbTaskNameShouDong.Focus();
                    return;
                }
                GetTaskNamesFromTaskList();
                GetTaskNamesFromTaskListShouDong();
                // The task's old name is removed from the manual list so that keeping the same
                // name passes the duplicate check; renaming to another existing task's name is
                // still refused.
                this.glistTaskNamesShouDong.Remove(sTaskNameBak);
                if (this.glistTaskNames.Contains(sTaskName))
                {
                    MessageBox.Show("定时播放任务列表中已存在该任务名称，请重新输入任务名称！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    tbTaskNameShouDong.Focus();
                    return;
                }
                if (this.glistTaskNamesShouDong.Contains(sTaskName))
                {
                    MessageBox.Show("手动播放任务列表中已存在该任务名称，请重新输入任务名称！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    tbTaskNameShouDong.Focus();
                    return;
                }
                int filesCount;
                filesCount = this.listViewTaskMusicShouDong.Items.Count;
                if (filesCount == 0)
                {
                    MessageBox.Show("请选择音乐文件，或者将音乐文件直接拖入右边的音乐列表框！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    btnMusicPathShouDong.Focus();
                    return;
                }
                string sListMusic;
                sListMusic = string.Empty;
                for (int i = 0; i < filesCount; i++)
                {
                    sListMusic += this.listViewTaskMusicShouDong.Items[i].SubItems[2].Text;
                    sListMusic += "@@";
                }
                //结束播放时间
                string sStopPlayTime;
                sStopPlayTime = this.dtpStopPlayTimeShouDong.Value.ToString("HH:mm:ss");

                //获得播放模式
                string sPlayListMode;
                sPlayListMode = string.Empty;
                if (this.rbPlayListShunXuYiCiShouDong.Checked == true)
                {
                    sPlayListMode = "顺序一次";
                }
                else if (this.rbPlayListSuiJiYiCiShouDong.Checked == true)
                {
                    sPlayListMode = "随机一次";
                }
                else if (this.rbPlayListShunXuXunHuanShouDong.Checked == true)
                {
                    sPlayListMode = "顺序循环";
                }
                else if (this.rbPlayListSuiJiXunHuanShouDong.Checked == true)
                {
                    sPlayListMode = "随机循环";
                }

                //往数据库中添加任务

                DataGridViewRow row = dataGridViewShouDong.CurrentRow;//当前所选择的
                // As in the add branch, grid cells are updated before the database write.
                row.Cells["TaskNameShouDong"].Value = sTaskName;
                if (this.cbStopPlayTimeShouDong.Checked == true)
                {
                    row.Cells["StopTimeShouDong"].Value = sStopPlayTime;
                }
                else
                {
                    row.Cells["StopTimeShouDong"].Value = "";
                    // The UPDATE below takes sStopPlayTime, so an unticked box must save no time.
                    sStopPlayTime = "";
                }
                row.Cells["MusicShouDong"].Value = sTaskName + ".lst";//除去时间点
                // The old name's entry is blanked before the new one is written; when the name is
                // unchanged the second line puts the new list back, whereas the reverse order
                // would leave it empty.
                cf[sTaskNameBak] = "";
                cf[sTaskName] = sListMusic;
                row.Cells["PlayListModeShouDong"].Value = sPlayListMode;
                this.cbStopPlayTimeShouDong.Checked = false;//复位

                //保存到数据库中
                //save date to mdb
                string fullAccessPath;
                fullAccessPath = System.Windows.Forms.Application.StartupPath + @"\Tasks.mdb";   //这是存放任务的数据库
                if (!File.Exists(fullAccessPath)) return;
                OleDbConnection oleDbConnection1 = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;" + "Data Source=" + fullAccessPath + ";" + "Jet OLEDB:Database Password=DB_PASSWORD_PLACEHOLDER");

                try
                {
                    oleDbConnection1.Open();
                    // The update finds the row by its id, so a renamed task keeps its row; the
                    // five parameters are positional and must follow the SET order, then id.
                    OleDbCommand oleDbCommand1 = new OleDbCommand("UPDATE ShouDongTasks SET Name=?,Music=?,StopTime=?,PlayListMode=? WHERE id=?", oleDbConnection1);
                    oleDbCommand1.Parameters.AddWithValue("@Name", sTaskName);
                    oleDbCommand1.Parameters.AddWithValue("@Music", sTaskName + ".lst");
                    oleDbCommand1.Parameters.AddWithValue("@StopTime", sStopPlayTime);
                    oleDbCommand1.Parameters.AddWithValue("@PlayListMode", sPlayListMode);
                    oleDbCommand1.Parameters.AddWithValue("@id", Convert.ToInt32(sId));
                    oleDbCommand1.ExecuteNonQuery();
                    oleDbConnection1.Close();
                }
                catch (System.Exception ex)
                {
                    // Returning from the catch skips the success message and the reset below, so
                    // the form stays in edit mode after a failed update.
                    MessageBox.Show(ex.Message, "异常提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                finally
                {
                    oleDbConnection1.Close();
                }

                MessageBox.Show("修改任务成功！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                // The button goes back to add mode after an update; a failed one stays in edit mode.
                this.btnAddTaskShouDong.Text = "添加任务";
                this.btnCancelModifyShouDong.Visible = false;
            }
        }
    }
}
