/*
 * Handles the random-play list and its playback, one-time and daily shutdown timers, timed stop
 * times, filling three track lists by drag and drop, and named play lists. Dropped folders are
 * walked recursively, and a file is kept only when its lowercased extension is in
 * gsMusicExtension. Each row is numbered from 1 in list order, and several handlers rely on that
 * number matching the row's position. The random, once-through and looping modes each refuse to
 * start while the repeat or manual start button is disabled, then stop every player and apply the
 * volume box and balance buttons. Paths are joined with a trailing "@@" each, both for PlayMusic
 * and for play lists stored in cf under their prefixed names, with the names themselves kept under
 * cf["PlayList"]. gnRndNum and gbRandomStarted are shared across the random-play handlers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Data;

using System.Management;
using System.Windows.Forms;
using System.IO;
using System.Timers;

using WMPLib;

namespace PlayMusicByTimer
{
    public partial class Form1
    {
        #region Others
        /// <summary>
        /// Removes the selected rows of the random list after a Yes/No confirmation, but not while
        /// the player's status text contains the playing marker checked below. The remaining rows
        /// are then renumbered 1..n in place. For example, deleting row 2 of 4 turns the numbers
        /// 1,3,4 into 1,2,3, so the double-click handler can still turn a row's number into its
        /// index by subtracting one.
        /// </summary>
        private void btnDelete_Click(object sender, EventArgs e)
        {
            if (axWindowsMediaPlayerSuiJi.status.Contains("正在播放"))
            {
                MessageBox.Show("正在播放音乐，不可以删除！请先暂停播放，再删除选中的音乐！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            if (this.listViewSuiJiMusicList.SelectedItems.Count <= 0) return;

            // Button1 is Yes, so pressing Enter at the prompt confirms the removal.
            if (MessageBox.Show("是否要删除？", "删除确认", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
            {
                foreach (ListViewItem lvi in listViewSuiJiMusicList.SelectedItems)
                {
                    listViewSuiJiMusicList.Items.Remove(lvi);
                }

                // When no rows are left, the count field is not refreshed here;
                // btnRandomPlayMusic_Click rereads Items.Count before it uses the field.
                int nCount = listViewSuiJiMusicList.Items.Count;
                if (nCount == 0)
                {
                    return;
                }
                int nNumber = 0;
                for (int i = 0; i < nCount; i++)
                {
                    ListViewItem item = listViewSuiJiMusicList.Items[i];
                    nNumber = i + 1;
                    item.SubItems[0].Text = nNumber.ToString();
                }
                gnlistViewSuiJiMusicCount = listViewSuiJiMusicList.Items.Count;
            }
        }

        #endregion

        ////////////////////////////////////////////随机播放音乐////////////////////////////////////
        #region RandomPlayMusic
        private void btnRandomPlayMusic_Click(object sender, EventArgs e)
        {
            // The messages shown treat a disabled start button as that mode running. In that case
            // random play returns here without touching any player.
            if (btnStartRepeatMusic.Enabled == false)
            {
                MessageBox.Show("已经开启了【重复播放音乐】模式，请先关闭，再开始执行本功能！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            if (btnStartShouDong.Enabled == false)
            {
                MessageBox.Show("已经开启了【手动播放任务】模式，请先关闭，再开始执行本功能！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            // All players are stopped before the empty check, so pressing the button on an empty
            // list still ends any playback.
            StopAllMediaPlayers();

            gnlistViewSuiJiMusicCount = listViewSuiJiMusicList.Items.Count;
            if (gnlistViewSuiJiMusicCount == 0)
            {

                return;
            }

            // Decimal.ToInt32 truncates the box's value toward zero. Balance is 0, -1 or +1 for
            // the three channel radio buttons, and stays as it was if none is checked.
            int nVolumn = Decimal.ToInt32(nudYinLiangSuiJi.Value);
            axWindowsMediaPlayerSuiJi.settings.volume = nVolumn;

            if (rbShengDaoJunHeng.Checked == true)
            {
                axWindowsMediaPlayerSuiJi.settings.balance = 0;  //声道均衡
            }
            else if (rbShengDaoZuo.Checked == true)
            {
                axWindowsMediaPlayerSuiJi.settings.balance = -1; //声道左
            }
            else if (rbShengDaoYou.Checked == true)
            {
                axWindowsMediaPlayerSuiJi.settings.balance = +1; //声道右
            }


            // gnRndNum holds the row highlighted by the last random or double-clicked pick, or -1
            // if there is none. The bounds check skips the reset when deletions have left that
            // index past the end of the list.
            if (gnRndNum != -1 && gnRndNum <= gnlistViewSuiJiMusicCount - 1)
            {
                //上次随机播放的项目背景色设置为白色
                listViewSuiJiMusicList.Items[gnRndNum].BackColor = Color.White;
            }

            // The tick count is cast to int to seed Random. Next(0, n) returns 0..n-1, so with 3
            // rows gnRndNum is 0, 1 or 2, and the same row can be picked twice in a row.
            Random rnd = new Random((int)DateTime.Now.Ticks);  //用时间作为随机种子
            gnRndNum = rnd.Next(0, gnlistViewSuiJiMusicCount);
            listViewSuiJiMusicList.Items[gnRndNum].BackColor = Color.MistyRose;

            // In this list column 1 holds the full path, because AddFileToListViewMusicFolder adds
            // only the number and the path.
            string sMusicPath = listViewSuiJiMusicList.Items[gnRndNum].SubItems[1].Text;
            // A missing file is only logged to the random record box. Nothing is played and
            // gbRandomStarted keeps its previous value.
            if (File.Exists(sMusicPath))
            {
                axWindowsMediaPlayerSuiJi.URL = sMusicPath;
                axWindowsMediaPlayerSuiJi.Ctlcontrols.play();
                gbRandomStarted = true;
            }
            else
            {
                rtbTasksRecordRandom.AppendText("【错误】音乐文件不存在： " + sMusicPath + "\r\n");
            }
        }

        private void axWindowsMediaPlayerSuiJi_PlayStateChange(object sender, AxWMPLib._WMPOCXEvents_PlayStateChangeEvent e)
        {
            // When a track ends while random mode is on, the click handler is re-entered with null
            // event args. It re-runs the mode checks, stops all players and picks a new random
            // track, which makes random mode continuous. A list played through PlayMusic ends
            // random mode, so its tracks follow one another.
            if (e.newState == (int)WMPLib.WMPPlayState.wmppsMediaEnded && gbRandomStarted) // 播放完毕
            {
                // Null event args are passed because the click handler never reads its arguments.
                btnRandomPlayMusic_Click(sender, null);
            }
            else if (e.newState == (int)WMPLib.WMPPlayState.wmppsReady)  //10
            {
                // In the Ready state the player is told to play again if it has a URL. An
                // exception from play() is dropped so it does not escape the event handler.
                if (string.IsNullOrEmpty(axWindowsMediaPlayerSuiJi.URL)) return;
                try
                {
                    axWindowsMediaPlayerSuiJi.Ctlcontrols.play();
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Plays the double-clicked row of the random list at once, after stopping all players and
        /// moving the highlight from the previous row to this one. Setting gbRandomStarted means
        /// that when this track ends, the end-state handler makes a random pick rather than playing
        /// the next row.
        /// </summary>
        private void listViewMusicFolder_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            StopAllMediaPlayers();
            //首先恢复背景色白色
            if (-1 != gnRndNum && gnRndNum < listViewSuiJiMusicList.Items.Count)
            {
                listViewSuiJiMusicList.Items[gnRndNum].BackColor = Color.White;
            }
            //播放选中的歌曲
            listViewSuiJiMusicList.SelectedItems[0].BackColor = Color.MistyRose;

            // The row's displayed number minus one becomes gnRndNum, so row "4" gives index 3.
            // This matches the row's position because adding and deleting keep the numbering
            // contiguous.
            string sIndex = listViewSuiJiMusicList.SelectedItems[0].SubItems[0].Text;
            gnRndNum = Convert.ToInt32(sIndex) - 1;
            string sMusicPath = listViewSuiJiMusicList.SelectedItems[0].SubItems[1].Text;

            if (File.Exists(sMusicPath))
            {
                rtbTasksRecordRandom.AppendText("播放音乐： " + sMusicPath + "\r\n");
                axWindowsMediaPlayerSuiJi.URL = sMusicPath;
                axWindowsMediaPlayerSuiJi.Ctlcontrols.play();

                gbRandomStarted = true;
            }
            else
            {
                MessageBox.Show("待播放的音乐文件不存在！请确认该音乐文件！", "出错提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
        }

        /// <summary>
        /// Clearing gbRandomStarted stops the end-of-track event from starting another random pick.
        /// </summary>
        private void btnStopMusic_Click(object sender, EventArgs e)
        {
            StopAllMediaPlayers();
            gbRandomStarted = false;
        }

        #endregion

        #region playAllMusicOneTime

        //播放全部音乐，每个音乐播放一次
        private void btnPlayMusicYiCi_Click(object sender, EventArgs e)
        {
            // Same mode checks as random play. The whole random list is then handed to PlayMusic
            // in row order instead of one row being picked.
            if (btnStartRepeatMusic.Enabled == false)
            {
                MessageBox.Show("已经开启了【重复播放音乐】模式，请先关闭，再开始执行本功能！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            if (btnStartShouDong.Enabled == false)
            {
                MessageBox.Show("已经开启了【手动播放任务】模式，请先关闭，再开始执行本功能！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            StopAllMediaPlayers();

            int nCount = this.listViewSuiJiMusicList.Items.Count;

            if (nCount == 0)
            {
                return;
            }

            // The volume box's value is handed to PlayMusic, which sets it for the whole run.
            int nVolumn = Decimal.ToInt32(nudYinLiangSuiJi.Value);
            axWindowsMediaPlayerSuiJi.settings.volume = nVolumn;

            // Balance is set the same way as for random play. PlayMusic receives only the volume,
            // not the balance.
            if (rbShengDaoJunHeng.Checked == true)
            {
                axWindowsMediaPlayerSuiJi.settings.balance = 0;  //声道均衡
            }
            else if (rbShengDaoZuo.Checked == true)
            {
                axWindowsMediaPlayerSuiJi.settings.balance = -1; //声道左
            }
            else if (rbShengDaoYou.Checked == true)
            {
                axWindowsMediaPlayerSuiJi.settings.balance = +1; //声道右
            }


            // Each row's path is followed by "@@", so rows a.mp3 and b.mp3 give "a.mp3@@b.mp3@@".
            // The play list code writes the same format and splits it with empty entries removed.
            string sMusicFilesAll = string.Empty;
            for (int i = 0; i < nCount; i++)
            {
                sMusicFilesAll = sMusicFilesAll + this.listViewSuiJiMusicList.Items[i].SubItems[1].Text;
                sMusicFilesAll = sMusicFilesAll + "@@";
            }

            // This handler and btnPlayMusicXunHuan_Click differ only in the last argument to
            // PlayMusic: false here, true there.
            PlayMusic(sMusicFilesAll, nVolumn, false, false);
        }

        /// <summary>
        /// Runs the same mode checks, stop, volume and balance setup, and path building as the
        /// once-through handler.
        /// </summary>
        private void btnPlayMusicXunHuan_Click(object sender, EventArgs e)
        {
            if (btnStartRepeatMusic.Enabled == false)
            {
                MessageBox.Show("已经开启了【重复播放音乐】模式，请先关闭，再开始执行本功能！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            if (btnStartShouDong.Enabled == false)
            {
                MessageBox.Show("已经开启了【手动播放任务】模式，请先关闭，再开始执行本功能！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            StopAllMediaPlayers();

            int nCount = this.listViewSuiJiMusicList.Items.Count;

            if (nCount == 0)
            {
                return;
            }

            int nVolumn = Decimal.ToInt32(nudYinLiangSuiJi.Value);
            axWindowsMediaPlayerSuiJi.settings.volume = nVolumn;

            if (rbShengDaoJunHeng.Checked == true)
            {
                axWindowsMediaPlayerSuiJi.settings.balance = 0;  //声道均衡
            }
            else if (rbShengDaoZuo.Checked == true)
            {
                axWindowsMediaPlayerSuiJi.settings.balance = -1; //声道左
            }
            else if (rbShengDaoYou.Checked == true)
            {
                axWindowsMediaPlayerSuiJi.settings.balance = +1; //声道右
            }

            string sMusicFilesAll = string.Empty;
            for (int i = 0; i < nCount; i++)
            {
                sMusicFilesAll = sMusicFilesAll + this.listViewSuiJiMusicList.Items[i].SubItems[1].Text;
                sMusicFilesAll = sMusicFilesAll + "@@";
            }
            PlayMusic(sMusicFilesAll, nVolumn, false, true);
        }

        #endregion

        private void btnAutoShutdown_Click(object sender, EventArgs e)
        {
            // Only a target later than now starts the countdown. The timer rereads dtpZdsj on
            // every tick, so changing the picker afterwards moves the shutdown time.
            TimeSpan ts = dtpZdsj.Value - DateTime.Now;
            if (ts.TotalMilliseconds <= 0)
            {
                MessageBox.Show("不可以设置过去的时间！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            this.timerAutoShutdown.Start();
            // The start button stays disabled until cancel re-enables it, which blocks a second
            // start.
            this.btnAutoShutdown.Enabled = false;
        }

        private void btnCancelShutdown_Click(object sender, EventArgs e)
        {
            // "shutdown -a" aborts a shutdown already scheduled by the 30-second command. The
            // timer is stopped as well, for when the command has not been sent yet.
            Operate("shutdown -a");
            this.timerAutoShutdown.Stop();

            this.btnAutoShutdown.Enabled = true;
            this.toolStripStatusLabel2.Text = "";
        }

        private void timerAutoShutdown_Tick(object sender, EventArgs e)
        {

            // Once less than 30 s remain, a forced shutdown with a 30 s delay is scheduled and the
            // timer stops, so the command is sent once. For example, a target of 22:00:00 and a
            // tick at 21:59:40 leave 20 s, so Windows is told to shut down at about 22:00:10.
            TimeSpan ts = dtpZdsj.Value - DateTime.Now;
            if (ts.TotalSeconds < 30)
            {
                Operate("shutdown -s -f -t 30");
                this.timerAutoShutdown.Stop();
            }
            // The label is still written on the tick that schedules the shutdown, and it keeps
            // that text because the timer no longer ticks.
            this.toolStripStatusLabel2.Text = string.Format("离关机还有：{0}天{1}小时{2}分钟{3}秒", ts.Days, ts.Hours, ts.Minutes, ts.Seconds);
        }

        /// <summary>
        /// Runs one command line through cmd.exe with no window, no shell execute and all three
        /// standard streams redirected. Nothing here waits for the process or reads its output.
        /// </summary>
        protected void Operate(string sCommand)//执行CMD.EXE
        {
            System.Diagnostics.Process process = new System.Diagnostics.Process();
            process.StartInfo.FileName = "cmd.exe";//指向文件名
            process.StartInfo.RedirectStandardError = true;
            process.StartInfo.RedirectStandardInput = true;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.CreateNoWindow = true;
            // Process.Start is outside the try, so a failure to start cmd.exe is not caught by
            // this method.
            process.Start();
            try
            {
                process.StandardInput.WriteLine(sCommand);
                // At the end of its input the shell exits.
                process.StandardInput.Close();
            }
            catch (Exception exp)
            {
                MessageBox.Show(exp.ToString(), "执行命令出错", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void btnAutoShutDownEveryday_Click(object sender, EventArgs e)
        {
            // Combines today's date with the picker's time of day, then moves the result to
            // tomorrow if that moment is not later than now. For example, at 22:00 a picker set to
            // 21:30 gives tomorrow 21:30, while 23:00 stays today.
            string sTime = dtpAutoShutdownEveryday.Value.ToString(" HH:mm:ss");
            string sDateTime = DateTime.Now.ToString("yyyy-MM-dd ") + sTime;
            gdtShutdown = Convert.ToDateTime(sDateTime);
            if (DateTime.Compare(gdtShutdown, DateTime.Now) <= 0)
            {
                gdtShutdown = gdtShutdown.AddDays(1);
            }

            this.timerAutoShutDownEveryday.Start();
            this.btnAutoShutdownEveryday.Enabled = false;

            // "1" is written under AutoShutdownEveryDay only when the box is checked at the moment
            // of starting. cbAutoShutdown_Click writes "0" when the box is unchecked.
            if (this.cbAutoShutdown.Checked == true)
            {
                cf["AutoShutdownEveryDay"] = "1";
            }
        }

        private void timerAutoShutDownEveryday_Tick(object sender, EventArgs e)
        {
            // Same 30-second rule as the one-time timer, but the target is gdtShutdown, fixed when
            // the button was pressed, not the picker's current value.
            TimeSpan ts = gdtShutdown - DateTime.Now;
            if (ts.TotalSeconds < 30)
            {
                Operate("shutdown -s -f -t 30");
                this.timerAutoShutDownEveryday.Stop();
            }
            this.toolStripStatusLabel2.Text = string.Format("离关机还有：{0}天{1}小时{2}分钟{3}秒", ts.Days, ts.Hours, ts.Minutes, ts.Seconds);
        }

        private void btnCancelShutDownEveryday_Click(object sender, EventArgs e)
        {
            // Cancels any pending shutdown, stops the daily timer and re-enables its button. The
            // AutoShutdownEveryDay value is not changed here.
            Operate("shutdown -a");
            this.timerAutoShutDownEveryday.Stop();

            this.btnAutoShutdownEveryday.Enabled = true;
            this.toolStripStatusLabel2.Text = "";
        }

        private void cbAutoShutdown_Click(object sender, EventArgs e)
        {
            // Only the unchecked case is written here; the "1" is written when the daily shutdown
            // is started with the box checked.
            if (this.cbAutoShutdown.Checked == false)
            {
                cf["AutoShutdownEveryDay"] = "0";
            }
        }

        private void CheckBoxTaskAutoRun_CheckedChanged(object sender, EventArgs e)
        {
            // Mirrors the checkbox under TaskAutoRun as "1" or "0" on every change.
            if (checkBoxTaskAutoRun.Checked == true)
            {
                cf["TaskAutoRun"] = "1";
            }
            else
            {
                cf["TaskAutoRun"] = "0";
            }
        }

        private void CheckBoxSuiJiAutoRun_CheckedChanged(object sender, EventArgs e)
        {
            // Mirrors the checkbox under SuiJiAutoRun as "1" or "0" on every change.
            if (checkBoxSuiJiAutoRun.Checked == true)
            {
                cf["SuiJiAutoRun"] = "1";
            }
            else
            {
                cf["SuiJiAutoRun"] = "0";
            }
        }

        /// <summary>
        /// Stops all players when the clock's HH:mm:ss text equals one of the stored stop times.
        /// This is an exact string compare, so a stop fires only on a tick that falls within that
        /// same second.
        /// </summary>
        private void TimerStopPlayMusic_Tick(object sender, EventArgs e)
        {
            string sTime = DateTime.Now.ToString("HH:mm:ss");
            int nCount = gListStopTimes.Count;
            for (int i = 0; i < nCount; i++)
            {
                if (sTime == gListStopTimes[i])
                {
                    //停止播放
                    StopAllMediaPlayers();
                    rtbTasksRecord.AppendText(sTime + " 停止播放音乐 \r\n");
                }
            }
        }

        /// <summary>
        /// Adds or removes one checkbox's stop time in gListStopTimes, kept as HH:mm:ss text with
        /// no duplicates, and runs timerStopPlayMusic only while the list is not empty. The picker
        /// is locked while its box is checked, so the text removed on uncheck is the text that was
        /// added.
        /// </summary>
        private void StopPlayMusicByTimer(CheckBox cb, DateTimePicker dtp)
        {
            if (cb.Checked == true)
            {
                dtp.Enabled = false;
                string sStopTime = dtp.Value.ToString("HH:mm:ss");
                if (!gListStopTimes.Contains(sStopTime))
                {
                    gListStopTimes.Add(sStopTime);
                }
                if (timerStopPlayMusic.Enabled == false)
                {
                    timerStopPlayMusic.Start();
                }
            }
            else
            {
                dtp.Enabled = true;
                string sStopTime = dtp.Value.ToString("HH:mm:ss");
                gListStopTimes.Remove(sStopTime);
                if (gListStopTimes.Count == 0)
                {
                    timerStopPlayMusic.Stop();
                }
            }
        }

        private void CbStopPlayMusic1_CheckedChanged(object sender, EventArgs e)
        {
            // Each of the eight stop-time checkboxes is paired with its own picker through
            // StopPlayMusicByTimer.
            StopPlayMusicByTimer(this.cbStopPlayMusic1, this.dtpStopPlayMusic1);
        }

        private void CbStopPlayMusic2_CheckedChanged(object sender, EventArgs e)
        {
            StopPlayMusicByTimer(this.cbStopPlayMusic2, this.dtpStopPlayMusic2);
        }

        private void CbStopPlayMusic3_CheckedChanged(object sender, EventArgs e)
        {
            StopPlayMusicByTimer(this.cbStopPlayMusic3, this.dtpStopPlayMusic3);
        }

        private void CbStopPlayMusic4_CheckedChanged(object sender, EventArgs e)
        {
            StopPlayMusicByTimer(this.cbStopPlayMusic4, this.dtpStopPlayMusic4);
        }

        private void CbStopPlayMusic5_CheckedChanged(object sender, EventArgs e)
        {
            StopPlayMusicByTimer(this.cbStopPlayMusic5, this.dtpStopPlayMusic5);
        }

        private void CbStopPlayMusic6_CheckedChanged(object sender, EventArgs e)
        {
            StopPlayMusicByTimer(this.cbStopPlayMusic6, this.dtpStopPlayMusic6);
        }

        private void CbStopPlayMusic7_CheckedChanged(object sender, EventArgs e)
        {
            StopPlayMusicByTimer(this.cbStopPlayMusic7, this.dtpStopPlayMusic7);
        }

        private void CbStopPlayMusic8_CheckedChanged(object sender, EventArgs e)
        {
            StopPlayMusicByTimer(this.cbStopPlayMusic8, this.dtpStopPlayMusic8);
        }


        private void DtpWhenToPlay_ValueChanged(object sender, System.EventArgs e)
        {
            // Nothing changes while btnAddTask shows the caption compared here, so editing a task
            // keeps its tracks and stop time.
            if (this.btnAddTask.Text == "修改任务") return;

            DateTime dt = this.dtpWhenToPlay.Value;
            // 08:00 gives a stop time of 08:15, and AddMinutes also rolls the date, so 23:50 gives
            // 00:05 of the next day.
            this.dtpStopPlayTime.Value = dt.AddMinutes(15);

            int nCount = this.listViewTaskMusic.Items.Count;
            if (nCount == 0) return;

            // Removing Items[0] n times empties the list.
            for (int i = 0; i < nCount; i++)
            {
                this.listViewTaskMusic.Items.Remove(this.listViewTaskMusic.Items[0]);
            }
            // Index 0 is ignored by ComboBoxPlayList_SelectedIndexChanged, so this reset does not
            // reload the list just cleared.
            this.comboBoxPlayList.SelectedIndex = 0;
        }

        private void 清空CToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // Each of these four menu handlers clears one record box: rtbTasksRecord,
            // rtbTasksRecordRandom, rtbRecordRepeat and rtbRecordShouDong.
            this.rtbTasksRecord.Clear();
        }

        private void 清空CToolStripMenuItem2_Click(object sender, EventArgs e)
        {
            this.rtbTasksRecordRandom.Clear();
        }

        private void 清空CToolStripMenuItem4_Click(object sender, EventArgs e)
        {
            this.rtbRecordRepeat.Clear();
        }

        private void 清空CToolStripMenuItem5_Click(object sender, EventArgs e)
        {
            this.rtbRecordShouDong.Clear();
        }


        //////////////////////////////////////////////////////////////////////////////////////////////////////////
        #region DragDropFunction

        void ListViewTaskMusic_DragEnter(object sender, DragEventArgs e)
        {
            // Accepts a drag only when it carries file paths. Other data leaves e.Effect as it
            // was.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.All;
            }
        }

        private void ListViewTaskMusic_DragDrop(object sender, DragEventArgs e)
        {
            // Each dropped path, file or folder, goes through AddFileToListViewTaskMusic. The cast
            // relies on FileDrop data being a string array.
            foreach (string file in (string[])e.Data.GetData(DataFormats.FileDrop))
            {
                AddFileToListViewTaskMusic(file);
            }
        }
        /// <summary>
        /// Adds a file, or every file under a folder, to the task list. A folder's own files come
        /// first, then each subfolder by recursion, since bRecursive is always true. Because the
        /// extension is lowercased before the lookup, ".MP3" and ".mp3" are treated alike.
        /// </summary>
        void AddFileToListViewTaskMusic(string sParaFile)
        {
            bool bRecursive = true;
            //如果是目录
            if (Directory.Exists(sParaFile))
            {
                foreach (string file in Directory.GetFiles(sParaFile))
                {
                    AddFileToListViewTaskMusic(file);
                }

                if (bRecursive)
                {
                    foreach (string file in Directory.GetDirectories(sParaFile))
                    {
                        AddFileToListViewTaskMusic(file);
                    }
                }
            }
            //如果是文件，就显示在列表中
            else if (File.Exists(sParaFile))
            {
                string sExtentsion = System.IO.Path.GetExtension(sParaFile);

                sExtentsion = sExtentsion.ToLower();
                if (!gsMusicExtension.Contains(sExtentsion))
                {
                    return;
                }

                ListViewItem item = new ListViewItem();
                //先清空，避免重复添加        
                item.SubItems.Clear();
                // The row number is the current count plus one, so rows are numbered 1, 2, 3 in
                // the order added. The columns are number, file name and full path.
                int nCount = 0;
                //索引为0，记录音乐文件的序号
                nCount = this.listViewTaskMusic.Items.Count;
                nCount++;
                item.SubItems[0].Text = nCount.ToString();

                //不包含路径的文件名
                item.SubItems.Add(System.IO.Path.GetFileName(sParaFile));
                //包含路径的完整文件名
                item.SubItems.Add(sParaFile);
                //在listview控件中显示音乐文件信息
                this.listViewTaskMusic.Items.Add(item);

            }
        }

        void ListViewMusicFolder_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.All;
            }
        }

        private void ListViewMusicFolder_DragDrop(object sender, DragEventArgs e)
        {
            foreach (string file in (string[])e.Data.GetData(DataFormats.FileDrop))
            {
                AddFileToListViewMusicFolder(file);
            }
            // The helper reads the count before each add, so the count after the last add is taken
            // here.
            gnlistViewSuiJiMusicCount = listViewSuiJiMusicList.Items.Count;
        }
        /// <summary>
        /// Same folder walk and extension filter as the task list, but rows have only two columns,
        /// number and full path. This is why random play reads the path from column 1.
        /// </summary>
        void AddFileToListViewMusicFolder(string sParaFile)
        {
            bool bRecursive = true;
            //如果是目录
            if (Directory.Exists(sParaFile))
            {
                foreach (string file in Directory.GetFiles(sParaFile))
                {
                    AddFileToListViewMusicFolder(file);
                }

                if (bRecursive)
                {
                    foreach (string file in Directory.GetDirectories(sParaFile))
                    {
                        AddFileToListViewMusicFolder(file);
                    }
                }
            }
            //如果是文件，就显示在列表中
            else if (File.Exists(sParaFile))
            {
                // Without gbRegistered, adding stops at 5 rows, and the message repeats for every
                // further file of the drop, music or not, since this check comes before the
                // extension filter. For example, with 3 rows and a folder of 4 tracks, two tracks
                // are added and two messages appear.
                gnlistViewSuiJiMusicCount = listViewSuiJiMusicList.Items.Count;
                if (gnlistViewSuiJiMusicCount >= 5 && gbRegistered == false)
                {
                    MessageBox.Show("该软件还没有注册，只能同时播放5个音乐文件！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                string sExtentsion = System.IO.Path.GetExtension(sParaFile);

                sExtentsion = sExtentsion.ToLower();
                if (!gsMusicExtension.Contains(sExtentsion))
                {
                    return;
                }

                ListViewItem item = new ListViewItem();
                //先清空，避免重复添加        
                item.SubItems.Clear();

                /////////////////////////////////////////

                //索引为0，记录音乐文件的序号
                int nCount = this.listViewSuiJiMusicList.Items.Count;
                nCount++;
                item.SubItems[0].Text = nCount.ToString();

                //包含路径的完整文件名
                item.SubItems.Add(sParaFile);
                //在listview控件中显示音乐文件信息
                this.listViewSuiJiMusicList.Items.Add(item);
            }
        }
        #endregion
        //////////////////////////////////////////////////////////////////////////////////////////////////////////


        #region PlayListManage
        //**************************************************************************//
        //播放列表管理部分//
        private void BtnAddPlayListName_Click(object sender, EventArgs e)
        {
            // The 40-character limit is checked on the trimmed name before the prefix is added, so
            // "Morning" becomes "PlayList_Morning". Names are compared with the prefix against the
            // list box, and a new name is written to storage only when a play list is saved.
            string newName = this.textBoxName.Text.Trim();
            if (string.IsNullOrEmpty(newName)) return;
            //播放列表最长40个汉字
            if (newName.Length > 40)
            {
                MessageBox.Show("播放列表名称太长（不要超过40个汉字），请重新设置！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            newName = "PlayList_" + newName;

            int nCount = this.listBoxPlayListName.Items.Count;
            for (int i = 0; i < nCount; i++)
            {
                if (newName == this.listBoxPlayListName.Items[i].ToString())
                {
                    MessageBox.Show("已经存在该名称，请重新设置名称！", "信息提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    this.textBoxName.Focus();
                    return;
                }
            }
            this.listBoxPlayListName.Items.Add(newName);
            MessageBox.Show("添加名称成功，请继续编辑该播放列表的音乐文件，然后点击【保存】！", "信息提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        //SelectedIndexChanged
        private void ListBoxPlayListName_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            //如果没有数据，函数返回。
            if (this.listBoxPlayListName.Items.Count <= 0) return;

            //点击其中的项目才执行，该判断是为了保证删除多项项目过程中，不再执行本方法。
            if (this.listBoxPlayListName.SelectedIndex == -1) return;


            //先清空，避免重复添加        
            int nCount1 = this.listViewPlayListMusic.Items.Count;
            if (nCount1 > 0)
            {
                for (int i = 0; i < nCount1; i++)
                {
                    this.listViewPlayListMusic.Items.Remove(this.listViewPlayListMusic.Items[0]);
                }
            }

            // The selected name, prefix included, is the key for that list's paths in cf. A null
            // or empty value leaves the track view cleared.
            string sSelectedPlayList = this.listBoxPlayListName.SelectedItems[0].ToString();
            string sPlayList = cf[sSelectedPlayList];
            if (string.IsNullOrEmpty(sPlayList)) return;

            // Splitting on "@@" with empty pieces dropped turns "a.mp3@@b.mp3@@" into two rows,
            // and pieces of only spaces are skipped too. No extension or existence check is made
            // here.
            string[] sMusicFiles = sPlayList.Trim().Split(new string[] { "@@" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string sMusic in sMusicFiles)
            {
                if (string.IsNullOrEmpty(sMusic.Trim())) continue;

                ListViewItem item = new ListViewItem();
                //先清空，避免重复添加        
                item.SubItems.Clear();
                int nCount2 = 0;
                //索引为0，记录音乐文件的序号
                nCount2 = this.listViewPlayListMusic.Items.Count;
                nCount2++;
                item.SubItems[0].Text = nCount2.ToString();

                item.SubItems.Add(System.IO.Path.GetFileName(sMusic));  //不包含路径的文件名
                item.SubItems.Add(sMusic);  //包含路径的完整文件名

                //在listview控件中显示音乐文件信息
                this.listViewPlayListMusic.Items.Add(item);
            }
        }

        //保存播放列表
        private void BtnSavePlayListName_Click(object sender, System.EventArgs e)
        {
            //首先确定播放列表上选中的那个项目
            if (this.listBoxPlayListName.SelectedItems.Count <= 0)
            {
                return;
            }

            //检查右边列表中是否有选中的音乐
            int nCount = this.listViewPlayListMusic.Items.Count;
            if (nCount == 0)
            {
                MessageBox.Show("请将多个音乐文件拖入到右边的播放列表！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }


            // Paths are taken from column 2 in row order, so the order set with the up and down
            // buttons is the order saved.
            string sKey = this.listBoxPlayListName.SelectedItems[0].ToString();

            string newValue = string.Empty;
            for (int i = 0; i < nCount; i++)
            {
                newValue = newValue + this.listViewPlayListMusic.Items[i].SubItems[2].Text;
                newValue = newValue + "@@";
            }

            // This replaces the whole stored value for the list.
            cf[sKey] = newValue;

            MessageBox.Show("该播放列表保存成功！", "信息提示", MessageBoxButtons.OK, MessageBoxIcon.Information);

            // The full list of names is rewritten on every save.
            SavePlayListNames();
        }

        /// <summary>
        /// 保存播放列表名称：按列表框的顺序，每个名称后加 "@@"；没有名称时为空
        /// </summary>
        private void SavePlayListNames()
        {
            // For example, names A and B give "PlayList_A@@PlayList_B@@".
            string sPlayLists = string.Empty;
            for (int i = 0; i < this.listBoxPlayListName.Items.Count; i++)
            {
                sPlayLists = sPlayLists + this.listBoxPlayListName.Items[i].ToString() + "@@";
            }
            cf["PlayList"] = sPlayLists;
        }

        private void 删除DToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // Removes the selected tracks from the view and renumbers the rest from 1. Nothing is
            // stored until the save button writes the list.
            if (this.listViewPlayListMusic.SelectedItems.Count <= 0) return;

            foreach (ListViewItem lvi in this.listViewPlayListMusic.SelectedItems)
            {
                this.listViewPlayListMusic.Items.Remove(lvi);
            }


            int nCount = this.listViewPlayListMusic.Items.Count;
            if (nCount == 0)
            {
                return;
            }
            int nNumber = 0;
            for (int i = 0; i < nCount; i++)
            {
                ListViewItem item = this.listViewPlayListMusic.Items[i];
                nNumber = i + 1;
                item.SubItems[0].Text = nNumber.ToString();
            }
        }

        private void 清空CToolStripMenuItem3_Click(object sender, EventArgs e)
        {
            // Empties the track view only. The stored value for the selected list stays until the
            // list is saved again.
            int nCount = this.listViewPlayListMusic.Items.Count;
            if (nCount == 0)
            {
                return;
            }
            for (int i = 0; i < nCount; i++)
            {
                this.listViewPlayListMusic.Items.Remove(this.listViewPlayListMusic.Items[0]);
            }
        }

        #region DragDrop

        void ListViewPlayListMusic_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.All;
            }
        }

        private void ListViewPlayListMusic_DragDrop(object sender, DragEventArgs e)
        {
            //先检查是否选中了播放列表
            if (this.listBoxPlayListName.SelectedItems.Count <= 0)
            {
                MessageBox.Show("请先选中左边的播放列表名称，再拖入音乐文件！", "信息提示", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            foreach (string file in (string[])e.Data.GetData(DataFormats.FileDrop))
            {
                AddFileToListViewPlayListMusic(file);
            }
        }
        /// <summary>
        /// Same walk and filter as the task list helper, adding number, file name and full path
        /// columns to the play list view.
        /// </summary>
        void AddFileToListViewPlayListMusic(string sParaFile)
        {
            bool bRecursive = true;
            //如果是目录
            if (Directory.Exists(sParaFile))
            {
                foreach (string file in Directory.GetFiles(sParaFile))
                {
                    AddFileToListViewPlayListMusic(file);
                }

                if (bRecursive)
                {
                    foreach (string file in Directory.GetDirectories(sParaFile))
                    {
                        AddFileToListViewPlayListMusic(file);
                    }
                }
            }
            //如果是文件，就显示在列表中
            else if (File.Exists(sParaFile))
            {
                string sExtentsion = System.IO.Path.GetExtension(sParaFile);

                sExtentsion = sExtentsion.ToLower();
                if (!gsMusicExtension.Contains(sExtentsion))
                {
                    return;
                }

                ListViewItem item = new ListViewItem();
                //先清空，避免重复添加        
                item.SubItems.Clear();
                int nCount = 0;
                //索引为0，记录音乐文件的序号
                nCount = this.listViewPlayListMusic.Items.Count;
                nCount++;
                item.SubItems[0].Text = nCount.ToString();

                //不包含路径的文件名
                item.SubItems.Add(System.IO.Path.GetFileName(sParaFile));
                //包含路径的完整文件名
                item.SubItems.Add(sParaFile);
                //在listview控件中显示音乐文件信息
                this.listViewPlayListMusic.Items.Add(item);

            }
        }
        #endregion

        private void 删除DToolStripMenuItem2_Click(object sender, EventArgs e)
        {
            if (this.listBoxPlayListName.Items.Count <= 0) return;

            if (this.listBoxPlayListName.SelectedIndex == -1) return;

            if (MessageBox.Show("是否要删除选中行？", "删除确认", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
            {
                // The stored "PlayList" value is rewritten from the names left.
                this.listBoxPlayListName.Items.Remove(this.listBoxPlayListName.SelectedItem);
                SavePlayListNames();
                if (this.listBoxPlayListName.Items.Count > 0)
                {
                    this.listBoxPlayListName.SelectedIndex = 0;
                }
            }
        }

        private void 清空DToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.listBoxPlayListName.Items.Count <= 0) return;

            if (MessageBox.Show("是否要清空全部播放列表？", "删除确认", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
            {
                // Only the names and the names value are cleared. The track view and each list's
                // own stored paths are not touched here.
                this.listBoxPlayListName.Items.Clear();

                cf["PlayList"] = "";
            }
        }

        private void BtnShangYi_Click(object sender, EventArgs e)
        {
            // Moves each selected row up one place, walking the selection in ascending index
            // order, and only when the first selected row is not row 0. For example, rows 2 and 3
            // selected become rows 1 and 2. Column 0 keeps each row's old number; only the order
            // changes.
            if (this.listViewPlayListMusic.SelectedItems.Count > 0)
            {
                if (this.listViewPlayListMusic.SelectedItems[0].Index != 0)//如果上移不是第一行
                {
                    this.listViewPlayListMusic.BeginUpdate();   //停止呈现
                    foreach (ListViewItem item in this.listViewPlayListMusic.SelectedItems)
                    {
                        int iInsert = item.Index;
                        this.listViewPlayListMusic.Items.RemoveAt(iInsert);
                        this.listViewPlayListMusic.Items.Insert(iInsert - 1, item);
                    }

                    this.listViewPlayListMusic.EndUpdate();   //重新呈现

                }
            }

            this.listViewPlayListMusic.Focus();
        }

        private void BtnXiaYi_Click(object sender, EventArgs e)
        {
            if (this.listViewPlayListMusic.SelectedItems.Count > 0)
            {
                // Only the last selected row needs checking: if it is not the final row, every
                // selected row has room to move down.
                if (this.listViewPlayListMusic.SelectedItems[this.listViewPlayListMusic.SelectedItems.Count - 1].Index
                    < this.listViewPlayListMusic.Items.Count - 1)    //如果下移不是最后一行
                {
                    this.listViewPlayListMusic.BeginUpdate();   //停止呈现
                    // A copy of the selection is walked from the last item to the first and each
                    // index looked up anew: the items move while the loop runs.
                    System.Collections.ArrayList alSelected = new System.Collections.ArrayList(this.listViewPlayListMusic.SelectedItems);
                    // In a 4-row list with rows 1 and 2 selected, row 2 moves to 3 first, then row
                    // 1 moves to 2.
                    alSelected.Reverse();
                    foreach (ListViewItem item in alSelected)
                    {
                        int iInsert = this.listViewPlayListMusic.Items.IndexOf(item);
                        this.listViewPlayListMusic.Items.RemoveAt(iInsert);
                        this.listViewPlayListMusic.Items.Insert(iInsert + 1, item);
                    }

                    this.listViewPlayListMusic.EndUpdate();   //重新呈现
                }
            }
            this.listViewPlayListMusic.Focus();
        }
        #endregion //PlayListManage

        private void ComboBoxPlayList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 loads nothing, which lets DtpWhenToPlay_ValueChanged reset the combo without
            // reloading. Otherwise the combo's text is used as the key for the stored paths, so it
            // must equal a saved name with its prefix.
            if (this.comboBoxPlayList.SelectedIndex == 0) return;

            //先清空，避免重复添加        
            int nCount1 = this.listViewTaskMusic.Items.Count;
            if (nCount1 > 0)
            {
                for (int i = 0; i < nCount1; i++)
                {
                    this.listViewTaskMusic.Items.Remove(this.listViewTaskMusic.Items[0]);
                }
            }

            //***************************
            string[] sMusicFiles = cf[this.comboBoxPlayList.Text].Trim().Split(new string[] { "@@" }, StringSplitOptions.RemoveEmptyEntries);
            string sExtentsion = string.Empty;
            int nCount = 0;
            foreach (string sMusic in sMusicFiles)
            {
                sExtentsion = System.IO.Path.GetExtension(sMusic);

                sExtentsion = sExtentsion.ToLower();
                // Paths whose extension is not in gsMusicExtension are skipped. nCount is reread
                // from the list before each row, so skipped paths leave no gaps in the numbering.
                if (gsMusicExtension.Contains(sExtentsion))
                {
                    ListViewItem item = new ListViewItem();
                    //先清空，避免重复添加        
                    item.SubItems.Clear();

                    //索引为0，记录音乐文件的序号
                    nCount = this.listViewTaskMusic.Items.Count;
                    nCount++;
                    item.SubItems[0].Text = nCount.ToString();

                    //不包含路径的文件名
                    item.SubItems.Add(System.IO.Path.GetFileName(sMusic));
                    //包含路径的完整文件名
                    item.SubItems.Add(sMusic);

                    //在listview控件中显示音乐文件信息
                    this.listViewTaskMusic.Items.Add(item);
                }
            }
        }
   }
}
