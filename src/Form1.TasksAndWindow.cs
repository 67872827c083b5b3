/*
 * Runs the once-per-second schedule check that starts and stops playback of timed tasks, and
 * handles the main window's other events: filling the music library page, copying dropped files
 * into the music folder under the startup path, editing a task's track queue, the startup registry
 * entry, hiding to the tray and closing. Scheduled tasks come from glistTasks, and each task's
 * queue is read from cf under the task's name. btnUpdateMusicList_Click writes that same key as
 * full paths, each followed by "@@". Closing goes through DoSomethingBeforeClosing, which stops
 * the timers, writes the random, repeat and skipped-date lists to cf in the same "@@" form, and
 * then runs StartUpdate. Track lists number their rows from 1 in the first column, and the delete
 * and move handlers rewrite that column after they change the rows.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Media;
using System.ComponentModel;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Win32;

using System.Management; 

namespace PlayMusicByTimer
{
    public partial class Form1 : System.Windows.Forms.Form
    {
        // 每秒执行的任务
        private void timerTasks_Tick(object sender, System.EventArgs e)
        {
            // Every time string below comes from this single reading of the clock, so all
            // comparisons in one tick see the same second even if the loop takes a while.
            gDS_dt = System.DateTime.Now;

            // Tasks are matched by exact string equality. A recurring task's sTime is compared
            // with the HH:mm:ss form, a one-off task's with the full date-time form, and skip
            // dates with the yyyy-MM-dd form. A task therefore starts only on a tick whose
            // formatted second equals its time.
            gDS_dtyyyMMddHHmmss = gDS_dt.ToString("yyyy-MM-dd HH:mm:ss");
            gDS_dtyyyMMdd = gDS_dt.ToString("yyyy-MM-dd");
            gDS_dtHHmmss = gDS_dt.ToString("HH:mm:ss");

            // Every DayOfWeek value has a case below, so this "0" is always replaced before the
            // tasks are checked.
            gDS_sDayOfWeek = "0";

            int nLength;

            // ComBox中的星期是从1（星期1）开始到7（星期日）
            // System.DateTime格式的星期是从0（星期天）开始的，
            // 所以从1（开始到6）
            // 星期天就是7
            switch (gDS_dt.DayOfWeek)
            {
                // Example: on a Wednesday this gives "3", and a task whose sWeekly is "135"
                // matches because Contains finds that digit in the string.
                case System.DayOfWeek.Monday: gDS_sDayOfWeek = "1"; break;
                case System.DayOfWeek.Tuesday: gDS_sDayOfWeek = "2"; break;
                case System.DayOfWeek.Wednesday: gDS_sDayOfWeek = "3"; break;
                case System.DayOfWeek.Thursday: gDS_sDayOfWeek = "4"; break;
                case System.DayOfWeek.Friday: gDS_sDayOfWeek = "5"; break;
                case System.DayOfWeek.Saturday: gDS_sDayOfWeek = "6"; break;
                case System.DayOfWeek.Sunday: gDS_sDayOfWeek = "7"; break;
            }

            // nLength is read again whenever a one-off task is removed, so the loop bound follows
            // the shrinking list.
            nLength = glistTasks.Count;
            for (int i = 0; i < nLength; i++)
            {
                // The gDS_ fields hold the values of the task being examined and are overwritten
                // for each task in turn.
                gDS_sRunType = glistTasks[i].sRunType;

                gDS_sTime = glistTasks[i].sTime;
                gDS_sStopTime = glistTasks[i].sStopTime;

                // ***************** 循 环 执 行 *******************
                if (gDS_sRunType == "循环")
                {
                    // 可以循环执行，有多个任务要执行
                    if ((gDS_dtHHmmss == gDS_sTime)
                        && (glistTasks[i].sWeekly.Contains(gDS_sDayOfWeek)))
                    {
                        // 循环执行任务中，如果启用了不播放日期功能，而且当前的任务的星期匹配，并且是不播放日期中含有的日期，则自动跳过，不播放
                        if (gbNoDingShiBoFangRiQi && glistsNoDingShiBoFangRiQi.Contains(gDS_dtyyyMMdd))
                        {
                            // The skipped task still gets a log entry with the time. The continue
                            // also skips that task's stop-time check for this tick.
                            rtbTasksRecord.AppendText(gDS_dtyyyMMddHHmmss + "\r\n");
                            rtbTasksRecord.AppendText("不需要执行任务： " + glistTasks[i].sName + "\r\n");

                            continue;
                        }

                        // The queue is looked up in cf by the task name, the key
                        // btnUpdateMusicList_Click saves it under.
                        gDS_sMusic = cf[glistTasks[i].sName];

                        gDS_sPlayListMode = glistTasks[i].sPlayListMode;
                        // The third PlayMusic argument is true for the random modes (随机) and the
                        // fourth for the looping modes (循环). A mode outside these four plays
                        // nothing but is still logged as executed below.
                        if ("顺序一次" == gDS_sPlayListMode)
                        { PlayMusic(gDS_sMusic, glistTasks[i].nYinLiang, false, false); }
                        else if ("随机一次" == gDS_sPlayListMode)
                        { PlayMusic(gDS_sMusic, glistTasks[i].nYinLiang, true, false); }
                        else if ("顺序循环" == gDS_sPlayListMode)
                        { PlayMusic(gDS_sMusic, glistTasks[i].nYinLiang, false, true); }
                        else if ("随机循环" == gDS_sPlayListMode)
                        { PlayMusic(gDS_sMusic, glistTasks[i].nYinLiang, true, true); }

                        rtbTasksRecord.AppendText(gDS_dtyyyMMddHHmmss + "\r\n");
                        rtbTasksRecord.AppendText("执行任务： " + glistTasks[i].sName + "\r\n");
                    }

                    // ****************
                    if ((gDS_dtHHmmss == gDS_sStopTime)
                        && (glistTasks[i].sWeekly.Contains(gDS_sDayOfWeek)))
                    {
                        StopAllMediaPlayers();

                        rtbTasksRecord.AppendText(gDS_dtyyyMMddHHmmss + "\r\n");
                        rtbTasksRecord.AppendText("停止播放： " + glistTasks[i].sName + "\r\n");
                    }
                    // ****************
                }
                else
                {
                    // 只执行一次的任务，有多个任务要执行
                    if (gDS_dtyyyMMddHHmmss == gDS_sTime)
                    {
                        // 只执行一次中，如果启用了不播放日期功能，而且当前的任务是不播放日期中含有的日期，则自动跳过，不播放
                        if (gbNoDingShiBoFangRiQi && glistsNoDingShiBoFangRiQi.Contains(gDS_dtyyyMMdd))
                        {
                            rtbTasksRecord.AppendText(gDS_dtyyyMMddHHmmss + "\r\n");
                            rtbTasksRecord.AppendText("不需要执行任务： " + glistTasks[i].sName + "\r\n");

                            continue;
                        }

                        // Same queue lookup and mode-to-argument mapping as in the recurring
                        // branch.
                        gDS_sMusic = cf[glistTasks[i].sName];

                        gDS_sPlayListMode = glistTasks[i].sPlayListMode;
                        if ("顺序一次" == gDS_sPlayListMode)
                        { PlayMusic(gDS_sMusic, glistTasks[i].nYinLiang, false, false); }
                        else if ("随机一次" == gDS_sPlayListMode)
                        { PlayMusic(gDS_sMusic, glistTasks[i].nYinLiang, true, false); }
                        else if ("顺序循环" == gDS_sPlayListMode)
                        { PlayMusic(gDS_sMusic, glistTasks[i].nYinLiang, false, true); }
                        else if ("随机循环" == gDS_sPlayListMode)
                        { PlayMusic(gDS_sMusic, glistTasks[i].nYinLiang, true, true); }

                        rtbTasksRecord.AppendText(gDS_dtyyyMMddHHmmss + "\r\n");
                        rtbTasksRecord.AppendText("执行任务： " + glistTasks[i].sName + "\r\n");

                        // **********************
                        // 没有设置停止播放时间--从定时播放任务表中删除该条任务
                        if (string.IsNullOrEmpty(gDS_sStopTime))
                        {
                            // After RemoveAt, the i-- makes the next pass revisit index i, which
                            // now holds the following task, so no task is skipped.
                            glistTasks.RemoveAt(i);
                            nLength = glistTasks.Count;
                            i--;
                        }
                        else // 设置了停止播放时间--备份这条任务的【正在播放】标志
                        {
                            // The task is read out, its flag is set, and it is written back into
                            // the same slot. This keeps its position, and the stop check below and
                            // later ticks read bIsPlaying from the list.
                            structTask myTask = new structTask();
                            myTask = glistTasks[i];
                            myTask.bIsPlaying = true;

                            glistTasks.RemoveAt(i);
                            glistTasks.Insert(i, myTask);
                        }
                        // **********************
                    }

                    // **********************
                    // 设置了停止播放时间，而且现在已经到了播放时间，而且【正在播放】标志为 true
                    if ((gDS_dtHHmmss == gDS_sStopTime) && (glistTasks[i].bIsPlaying))
                    {
                        StopAllMediaPlayers();

                        rtbTasksRecord.AppendText(gDS_dtyyyMMddHHmmss + "\r\n");
                        rtbTasksRecord.AppendText("停止播放： " + glistTasks[i].sName + "\r\n");

                        glistTasks.RemoveAt(i);
                        nLength = glistTasks.Count;
                        i--;
                    }
                    // **********************
                }
                // ***************** 只 执 行 一 次 *******************
            }

        }

        private void tabControl1_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            // Index 0 is the task page. Entering it rebuilds the playlist combo box from the
            // PlayList entry in cf.
            if (tabControl1.TabPages[0] == tabControl1.SelectedTab) // 播放任务管理页
            {
                comboBoxPlayList.Items.Clear();

                string sPlayList = cf["PlayList"];
                if (!string.IsNullOrEmpty(sPlayList))
                {
                    // Entries are split on "@@" and blank ones are dropped. The entries that are
                    // kept are added without trimming.
                    string[] sPlayLists = sPlayList.Trim().Split(new string[] { "@@" }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string sPlayListStringTemp in sPlayLists)
                    {
                        if (!string.IsNullOrEmpty(sPlayListStringTemp.Trim()))
                        {
                            comboBoxPlayList.Items.Add(sPlayListStringTemp);
                        }
                    }

                }

                // The placeholder is always put at index 0 and selected;
                // dataGridViewTasks_CellClick selects index 0 to return to it.
                comboBoxPlayList.Items.Insert(0, "当前任务的音乐播放列表");
                comboBoxPlayList.SelectedIndex = 0;
            }
            else if (tabControl1.TabPages[6] == tabControl1.SelectedTab)  // 音乐库页
            {
                // 先清空listViewMusic中的项
                listViewMusic.Items.Clear();

                // 从music子文件夹中添加所有文件
                string sMusicFolder = Application.StartupPath + @"\music";
                if (!Directory.Exists(sMusicFolder)) { return; }    // 默认创建了music这个文件夹，在这里进行判断主要是为了程序的健壮性

                // 遍历运行路径下music子文件夹下面的所有文件
                foreach (string sFileNameFullTemp in Directory.GetFiles(sMusicFolder))
                {
                    // 取得待选择的音乐文件后缀名
                    string sExtension = Path.GetExtension(sFileNameFullTemp);
                    // The extension is lower-cased before the gsMusicExtension lookup, so ".MP3"
                    // and ".mp3" are treated alike.
                    sExtension = sExtension.ToLower();

                    // 如果取得的文本是音乐文件
                    if (gsMusicExtension.Contains(sExtension))
                    {
                        // Each library row has two columns: a 1-based number and the full path.
                        // btnDeleteMusic_Click deletes the file named in SubItems[1].
                        ListViewItem myListViewItem1 = new ListViewItem();   // 列表框的项
                        myListViewItem1.SubItems.Clear(); // 清空
                        int iNumber = listViewMusic.Items.Count;  // 取得列表框现在的项的数量
                        iNumber++;
                        myListViewItem1.SubItems[0].Text = iNumber.ToString();
                        myListViewItem1.SubItems.Add(sFileNameFullTemp);    // 音乐文件全路径文件名
                        listViewMusic.Items.Add(myListViewItem1);       // 将该项添加到列表框中
                    }
                }
            }
        }

        private void listViewMusic_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
        {
            // Only file drops get an effect. Any other data leaves the effect at None, so the drop
            // is refused.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.All;
            }
        }

        private void listViewMusic_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
        {
            // 得到路径下的所有文件名，把文件夹里面的所有文件都取出来
            string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);

            // The trailing backslash lets the destination be built by appending the file name; for
            // example, a dropped song.mp3 becomes the music folder path followed by song.mp3.
            string sMusicFolder = Application.StartupPath + @"\music\";   // 文件夹路径

            // 遍历所有拖入的的目录和文件
            foreach (string sFileNameFullTemp in files)
            {
                // 取得待选择的音乐文件后缀名
                string sExtension = Path.GetExtension(sFileNameFullTemp);
                sExtension = sExtension.ToLower();

                // 如果取得的文本是音乐文件
                if (gsMusicExtension.Contains(sExtension))
                {
                    // The row is added before the copy and shows the destination path, not the
                    // dropped one. The catch below removes the row again if the copy throws.
                    ListViewItem myListViewItem1 = new ListViewItem();   // 列表框的项
                    myListViewItem1.SubItems.Clear(); // 清空
                    int iNumber = listViewMusic.Items.Count;  // 取得列表框现在的项的数量
                    iNumber++;
                    myListViewItem1.SubItems[0].Text = iNumber.ToString();

                    string sFileName1 = sMusicFolder + Path.GetFileName(sFileNameFullTemp);
                    myListViewItem1.SubItems.Add(sFileName1);    // 音乐文件（复制到音乐文件夹后的路径）

                    listViewMusic.Items.Add(myListViewItem1);       // 将该项添加到列表框中

                    // With overwrite set, a same-named file already in the music folder is
                    // replaced. A file that cannot be copied (one from the music folder itself, a
                    // locked one) is taken off the list again.
                    try
                    {
                        new FileInfo(sFileNameFullTemp).CopyTo(sFileName1, true);
                    }
                    catch (Exception ex)
                    {
                        listViewMusic.Items.Remove(myListViewItem1);
                        MessageBox.Show(ex.Message, "复制音乐文件出错", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        private void btnDeleteMusic_Click(object sender, EventArgs e)
        {
            // Nothing happens without a selection, and files are deleted only after the user
            // answers Yes.
            if (listViewMusic.SelectedItems.Count <= 0)
            {
                return;
            }

            if (MessageBox.Show("该操作会删除文件夹里面的音乐文件，是否要继续删除？", "删除确认",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                MessageBoxDefaultButton.Button1) == DialogResult.Yes)
            {
                foreach (ListViewItem item_temp in listViewMusic.SelectedItems)
                {
                    // The file named in the row's path column is deleted from disk, then the row
                    // itself is removed.
                    File.Delete(item_temp.SubItems[1].Text);
                    listViewMusic.Items.Remove(item_temp);
                }

                int iCount = listViewMusic.Items.Count;   // 取得列表框现在的项的数量
                if (iCount == 0) { return; }

                // The remaining rows are renumbered from 1 so the number column has no gaps; for
                // example, deleting row 2 of 3 leaves rows numbered 1 and 2.
                int iNumber = 0;
                for (int i = 0; i < iCount; i++)
                {
                    ListViewItem myListViewItem1 = listViewMusic.Items[i];
                    iNumber = i + 1;
                    myListViewItem1.SubItems[0].Text = iNumber.ToString();
                }


            }


        }

        private void btnClearMusic_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("该操作会删除文件夹里面的音乐文件，是否要继续清空？", "清空确认",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                MessageBoxDefaultButton.Button1) == DialogResult.Yes)
            {
                // The count is taken once and the first row is removed that many times, with its
                // file deleted each time, so the list ends empty.
                int iCount = listViewMusic.Items.Count;   // 取得列表框现在的项的数量
                if (iCount == 0) { return; }

                for (int i = 0; i < iCount; i++)
                {
                    File.Delete(listViewMusic.Items[0].SubItems[1].Text);
                    listViewMusic.Items.Remove(listViewMusic.Items[0]);
                }
                              

            }

        }

        #region //设置自动运行
        private void checkBoxAutoRun_CheckedChanged(object sender, EventArgs e)
        {
            try
            {
                // The registry value is named after the product name and holds the executable
                // path. The returned flag and any exception are both discarded here.
                runWhenStart(checkBoxAutoRun.Checked, Application.ProductName, Application.ExecutablePath);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 设置是否开机自动运行
        /// </summary>
        /// <param name="started">true:开启; false:关闭</param>
        /// <returns>true: 操作成功; false: 操作失败</returns>
        public static bool runWhenStart(bool started, string exeName, string path)
        {
            // Opens the machine-wide Run key for writing, and creates it when it cannot be opened.
            RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);
            if (key == null)
            {
                // 创建子项
                key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run");
            }

            // Enabling writes a value named exeName that holds path; disabling deletes that value.
            // Either way the key is closed, and an exception from the write or delete is turned
            // into a false result.
            if (started)
            {
                try
                {
                    key.SetValue(exeName, path);
                    key.Close();
                }
                catch
                {
                    key.Close();
                    return false;
                }
            }
            else
            {
                try
                {
                    // DeleteValue throws when the value does not exist, so turning off an entry
                    // that was never set returns false.
                    key.DeleteValue(exeName);
                    key.Close();
                }
                catch
                {
                    key.Close();
                    return false;
                }
            }

            return true;
        }
        #endregion //设置自动运行

        private void btnZhiFuBao_Click(object sender, EventArgs e)
        {
            // Puts a fixed text on the clipboard, tells the user, then opens the payment site
            // through the shell.
            Clipboard.SetText("donate@support.example");
            MessageBox.Show("donate@support.example复制成功，请打开支付宝页面！", "感谢您的支持",
                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

            System.Diagnostics.Process.Start("www.alipay.com");
        }

        private void btnCaiFuTong_Click(object sender, EventArgs e)
        {
            // Same steps as the other donation button, with a different text and site.
            Clipboard.SetText("123456789");
            MessageBox.Show("123456789复制成功，请打开财付通页面！", "感谢您的支持",
                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

            System.Diagnostics.Process.Start("www.tenpay.com");
        }

        private void 定时播放ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Menu items select tab pages by the fixed indices 0 to 6, so these indices must
            // follow the tab order. Choosing page 0 or 6 also runs the refreshes in
            // tabControl1_SelectedIndexChanged when the selection changes.
            tabControl1.SelectedTab = tabControl1.TabPages[0];
        }

        private void 随机播放RToolStripMenuItem_Click(object sender, EventArgs e)
        {
            tabControl1.SelectedTab = tabControl1.TabPages[1];
        }

        private void 重复播放音乐CToolStripMenuItem_Click(object sender, EventArgs e)
        {
            tabControl1.SelectedTab = tabControl1.TabPages[2];
        }

        private void 手动播放任务MToolStripMenuItem_Click(object sender, EventArgs e)
        {
            tabControl1.SelectedTab = tabControl1.TabPages[3];
        }

        private void 播放列表管理PToolStripMenuItem_Click(object sender, EventArgs e)
        {
            tabControl1.SelectedTab = tabControl1.TabPages[4];
        }

        private void 设置SToolStripMenuItem_Click(object sender, EventArgs e)
        {
            tabControl1.SelectedTab = tabControl1.TabPages[5];
        }

        private void 音乐库MToolStripMenuItem_Click(object sender, EventArgs e)
        {
            tabControl1.SelectedTab = tabControl1.TabPages[6];
        }

        private void MenuZuiXiaoHua_Click(object sender, EventArgs e)
        {
            // Checked is read after the click, so the stored "1" or "0" follows the menu's current
            // tick. Form1_FormClosing reads the same Checked state.
            if (MenuZuiXiaoHua.Checked)
            {
                cf["GuanBiShiZuiXiaoHua"] = "1";
            }
            else
            {
                cf["GuanBiShiZuiXiaoHua"] = "0";
            }
        }

        private void 关于AToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Shown modeless with this form as owner, so it stays above the main window.
            About frm = new About();
            frm.Owner = this;
            frm.Show();

        }

        private void notifyIconNI_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Only makes a hidden form visible again; a form that is already visible is left as it
            // is.
            if (!this.Visible) { this.Visible = true; }
        }

        private void 显示SToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!this.Visible) { this.Visible = true; }
        }

        private void 退出QToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // A disabled btnStartTasks is taken to mean the schedule is running, so the user is
            // asked before exiting.
            if (!btnStartTasks.Enabled)
            {
                // 关闭时，没有暂停定时播放
                if (MessageBox.Show("定时播放任务正在执行，是否继续关闭？", "关闭确认",
                        MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                        MessageBoxDefaultButton.Button1) == DialogResult.No)
                {
                    return;
                }
            }

            // Saving runs here because Application.Exit raises FormClosing with
            // ApplicationExitCall, which Form1_FormClosing does not handle. Without this call an
            // exit from the menu would save nothing.
            DoSomethingBeforeClosing();
            Application.Exit();
        }

        /// <summary>
        /// Only user closes and Windows shutdown are handled. Any other close reason, including the
        /// ApplicationExitCall from the exit menu, passes through without saving here.
        /// </summary>
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            // e.CloseReason.UserClosing--用户点击关闭窗口按钮或调用Close()关闭窗体。
            // e.CloseReason.ApplicationExitCall--应用程序调用Application.Exit()
            
            if (e.CloseReason == CloseReason.UserClosing)
            {
                // 若启用 MenuZuiXiaoHua 菜单并设置为 Check,就最小化至任务栏
                if (MenuZuiXiaoHua.Checked)
                {
                    // When closing to the tray is enabled, the close is cancelled and the window
                    // is hidden instead; the tip is shown for 5000 ms.
                    notifyIconNI.ShowBalloonTip(5000, "海鸥音乐定时播放器", "最小化到右下角任务栏！", ToolTipIcon.Info);

                    e.Cancel = true; // 取消一个关闭事件
                    ShowInTaskbar = false;   // 从 Windows 任务栏中删除窗体
                    this.Hide();     // 强制控件不可见并且不响应用户交互
                }
                else
                {
                    // Otherwise the same running-schedule question as the exit menu applies: No
                    // cancels the close, and Yes saves before the form closes.
                    if (!btnStartTasks.Enabled)
                    {
                        // 关闭时，没有暂停定时播放
                        if (MessageBox.Show("定时播放任务正在执行，是否继续关闭？", "关闭确认",
                            MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                            MessageBoxDefaultButton.Button1) == DialogResult.No)
                        {
                            e.Cancel = true;
                            return;
                        }
                    }

                    DoSomethingBeforeClosing();
                }
            }
            else if (e.CloseReason == CloseReason.WindowsShutDown)
            {
                // Windows shutting down, also by the timed shutdowns, saves as a user's close does.
                DoSomethingBeforeClosing();
            }
        }

        private void DoSomethingBeforeClosing()
        {
            // The four timers are stopped first so that no schedule, repeat or shutdown tick runs
            // once closing has begun.
            timerTasks.Stop();
            timerRepeatMusic.Stop();
            timerShouDongTingZhi.Stop();
            timerAutoShutdown.Stop();

            // 随机播放列表
            int iCount1 = listViewSuiJiMusicList.Items.Count;
            // Each list is saved with "@@" after every entry; for example, paths A and B give
            // "A@@B@@". The splits in this file use RemoveEmptyEntries, so the trailing separator
            // adds no empty entry.
            if (iCount1 > 0)
            {
                string sSuiJiMusic = string.Empty;
                for (int i1 = 0; i1 < iCount1; i1++)
                {
                    sSuiJiMusic += listViewSuiJiMusicList.Items[i1].SubItems[1].Text;
                    sSuiJiMusic += "@@";
                }
                cf["SuiJiMusic"] = sSuiJiMusic;
            }
            else
            {
                cf["SuiJiMusic"] = "";
            }

            // 重复播放音乐播放列表
            int iCount2 = listViewRepeatMusic.Items.Count;
            if (iCount2 > 0)
            {
                string sRepeatMusic = string.Empty;
                for (int i2 = 0; i2 < iCount2; i2++)
                {
                    // The repeat list keeps its path in the third column, while the random list
                    // keeps it in the second.
                    sRepeatMusic += listViewRepeatMusic.Items[i2].SubItems[2].Text;
                    sRepeatMusic += "@@";
                }
                cf["RepeatMusic"] = sRepeatMusic;
            }
            else
            {
                cf["RepeatMusic"] = "";
            }

            // 每日自动关机时间
            string sAutoShutdownTime = dtpAutoShutdownEveryday.Value.ToString("HH:mm:ss");
            // Only the time of day is stored; the date part of the picker is dropped.
            cf["AutoShutdownTime"] = sAutoShutdownTime;

            // 不按定时播放的日期
            int iCount3 = listViewRiQi_NoDingShiBoFang.Items.Count;
            if (iCount3 >= 0)
            {
                string sRiQi = string.Empty;
                for (int i3 = 0; i3 < iCount3; i3++)
                {
                    sRiQi += listViewRiQi_NoDingShiBoFang.Items[i3].SubItems[1].Text;
                    sRiQi += "@@";
                }
                // An empty date list stores an empty string, because the loop adds nothing.
                cf["RiQi_NoDingShiBoFang"] = sRiQi;
            }

            // Called with false just before the update check, which is the last step of closing.
            ZuZhiPCXiuMian(false);
            StartUpdate();
        }

        // **********************
        // 升级
        protected void StartUpdate()
        {
            string sPath = Application.StartupPath;
            string sUpdateFile = sPath + "\\\\update.exe";

            // 先检测升级文件，并进行替换
            RenameNewFile("update.exe");

            if (!File.Exists(sUpdateFile))
            {
                return;
            }

            // The updater is started minimized with the startup folder as its working directory. A
            // Win32Exception from starting it is ignored, so closing still goes on.
            ProcessStartInfo startInfo = new ProcessStartInfo();
            startInfo.FileName = sUpdateFile;
            startInfo.Arguments = "电脑自动关机软件:AutoShutdown";
            startInfo.WindowStyle = ProcessWindowStyle.Minimized;
            startInfo.WorkingDirectory = sPath;
            try
            {
                Process.Start(startInfo);
            }
            catch (Win32Exception)
            {

            }
        }

        /// <summary>
        /// 重名名.new文件的方法
        /// </summary>
        /// <param name="sFileName">需要重命名的文件名</param>
        protected void RenameNewFile(string sFileName)
        {
            // Example: for "update.exe" the pending file is update.exe.new in the startup folder;
            // when it does not exist, nothing changes.
            string sNewName = sFileName + ".new";
            string sPath = Application.StartupPath;
            string sOldFileName = sPath + "\\" + sFileName;
            string sNewFileName = sPath + "\\" + sNewName;
            if (!File.Exists(sNewFileName))
            {
                return;
            }

            // FileInfo.MoveTo throws when the destination exists, so an existing file is deleted
            // before the move.
            if (!File.Exists(sOldFileName))
            {
                new FileInfo(sNewFileName).MoveTo(sOldFileName);
            }
            else
            {
                // 先删掉原有文件
                File.Delete(sOldFileName);

                // 再移动升级文件
                new FileInfo(sNewFileName).MoveTo(sOldFileName);
            }
        }
        // **********************

        private void 删除DToolStripMenuItemMusicListView_Click(object sender, EventArgs e)
        {
            if (listViewTaskMusic.SelectedItems.Count <= 0)
            {
                return;
            }

            // Removes the selected rows from the task queue only; unlike the library delete, no
            // file on disk is touched.
            foreach (ListViewItem item_temp in listViewTaskMusic.SelectedItems)
            {
                listViewTaskMusic.Items.Remove(item_temp);
            }

            int iCount = listViewTaskMusic.Items.Count;   // 取得列表框现在的项的数量
            if (iCount == 0) { return; }

            // Renumbered from 1 so the number column stays continuous.
            int iNumber = 0;
            for (int i = 0; i < iCount; i++)
            {
                ListViewItem myListViewItem1 = listViewTaskMusic.Items[i];
                iNumber = i + 1;
                myListViewItem1.SubItems[0].Text = iNumber.ToString();
            }

        }

        private void 清空CToolStripMenuItemMusicListView_Click(object sender, EventArgs e)
        {
            int iCount = listViewTaskMusic.Items.Count;   // 取得列表框现在的项的数量
            if (iCount == 0) { return; }

            if (MessageBox.Show("是否要清空所有音乐？", "删除确认",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question,
                MessageBoxDefaultButton.Button1) == DialogResult.Yes)
            {
                // Removes the first row iCount times, which empties the list. The count was read
                // before the question was asked.
                for (int i = 0; i < iCount; i++)
                {
                    listViewTaskMusic.Items.Remove(listViewTaskMusic.Items[0]);
                }
            }
        }

        private void 上移SToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Moving up is refused when the first selected row is already at the top, so no row is
            // inserted at index -1. Each selected row moves one place, in selection order.
            if (listViewTaskMusic.SelectedItems.Count > 0 && listViewTaskMusic.SelectedItems[0].Index != 0)
            {
                listViewTaskMusic.BeginUpdate();    // 启动上下移动
                foreach (ListViewItem item in listViewTaskMusic.SelectedItems)
                {
                    int index = item.Index;

                    listViewTaskMusic.Items.RemoveAt(index);
                    listViewTaskMusic.Items.Insert(index - 1, item);
                }
                listViewTaskMusic.EndUpdate();      // 结束上下移动
            }

            // Renumbering runs whether or not anything moved, inside its own update block.
            listViewTaskMusic.BeginUpdate();
            int iCount = listViewTaskMusic.Items.Count;   // 取得列表框现在的项的数量
            if (iCount == 0) { listViewTaskMusic.EndUpdate(); return; }

            int iNumber = 0;
            for (int i = 0; i < iCount; i++)
            {
                ListViewItem myListViewItem1 = listViewTaskMusic.Items[i];
                iNumber = i + 1;
                myListViewItem1.SubItems[0].Text = iNumber.ToString();
            }

            listViewTaskMusic.EndUpdate();
            listViewTaskMusic.Focus();
        }

        private void 下移XToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The mirror of moving up: it is refused when the last selected row is already at the
            // bottom.
            if (listViewTaskMusic.SelectedItems.Count > 0 && listViewTaskMusic.SelectedItems[listViewTaskMusic.SelectedItems.Count - 1].Index < listViewTaskMusic.Items.Count - 1)
            {
                listViewTaskMusic.BeginUpdate();    // 启动上下移动
                // A copy of the selection is walked from the last item to the first and each index
                // looked up anew: the items move while the loop runs.
                System.Collections.ArrayList alSelected = new System.Collections.ArrayList(listViewTaskMusic.SelectedItems);
                alSelected.Reverse();
                foreach (ListViewItem item in alSelected)
                {
                    int index = listViewTaskMusic.Items.IndexOf(item);

                    listViewTaskMusic.Items.RemoveAt(index);
                    listViewTaskMusic.Items.Insert(index + 1, item);
                }
                listViewTaskMusic.EndUpdate();      // 结束上下移动
            }

            listViewTaskMusic.BeginUpdate();
            int iCount = listViewTaskMusic.Items.Count;   // 取得列表框现在的项的数量
            if (iCount == 0) { listViewTaskMusic.EndUpdate(); return; }

            int iNumber = 0;
            for (int i = 0; i < iCount; i++)
            {
                ListViewItem myListViewItem1 = listViewTaskMusic.Items[i];
                iNumber = i + 1;
                myListViewItem1.SubItems[0].Text = iNumber.ToString();
            }

            listViewTaskMusic.EndUpdate();
            listViewTaskMusic.Focus();
        }

        private void 试听PToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            if (listViewTaskMusic.SelectedItems.Count > 0)
            {
                // Plays the full path from the third column at volume 100, neither random nor
                // looping.
                string sSelectedMusic = listViewTaskMusic.SelectedItems[0].SubItems[2].Text;
                PlayMusic(sSelectedMusic, 100, false, false);
            }
        }

        private void 置顶TToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MoveTaskMusicToEnd(true);
        }

        private void 置底ZToolStripMenuItem_Click(object sender, EventArgs e)
        {
            MoveTaskMusicToEnd(false);
        }

        /// <summary>
        /// 把选中的音乐移到列表的最前面（bTop）或最后面，并重新编号
        /// </summary>
        private void MoveTaskMusicToEnd(bool bTop)
        {
            if (listViewTaskMusic.SelectedItems.Count <= 0) { return; }

            // The selection is copied first because removing items changes SelectedItems while the
            // loop runs.
            ListViewItem[] selectedItems = new ListViewItem[listViewTaskMusic.SelectedItems.Count];
            listViewTaskMusic.SelectedItems.CopyTo(selectedItems, 0);

            listViewTaskMusic.BeginUpdate();
            int iInsert = 0;
            // Example: rows A B C D with B and D selected become B D A C when moved to the top and
            // A C B D when moved to the bottom; the selected rows keep their relative order.
            foreach (ListViewItem item in selectedItems)
            {
                listViewTaskMusic.Items.Remove(item);
                if (bTop)
                {
                    listViewTaskMusic.Items.Insert(iInsert++, item);
                }
                else
                {
                    listViewTaskMusic.Items.Add(item);
                }
            }
            for (int i = 0; i < listViewTaskMusic.Items.Count; i++)
            {
                listViewTaskMusic.Items[i].SubItems[0].Text = (i + 1).ToString();
            }
            listViewTaskMusic.EndUpdate();
            listViewTaskMusic.Focus();
        }

        private void dataGridViewTasks_CellClick(object sender, DataGridViewCellEventArgs e)
        {

            // Clicking a row leaves modify mode: the button text returns to adding and the cancel
            // button is hidden, even when the row turns out to have no task name.
            if (dataGridViewTasks.SelectedRows.Count == 0)
            {
                return;
            }

            // 修改任务时
            btnAddTask.Text = "添加任务";
            btnCancelModify.Visible = false;

            // 任务显示播放列表切换为--当前任务的音乐播放列表
            comboBoxPlayList.SelectedIndex = 0;

            // 任务名称
            string sTaskName = dataGridViewTasks.CurrentRow.Cells["TaskName"].Value.ToString();
            // An empty name stops here, after the reset above but before any editor field is
            // changed.
            if (string.IsNullOrEmpty(sTaskName))
            {
                return;
            }
            tbTaskName.Text = sTaskName;

            string sRunType = dataGridViewTasks.CurrentRow.Cells["RunType"].Value.ToString();

            string sWeekly = dataGridViewTasks.CurrentRow.Cells["Weekly"].Value.ToString();

            string sTime = dataGridViewTasks.CurrentRow.Cells["Time"].Value.ToString();

            // Recurring tasks tick the weekday boxes from the digits in sWeekly (for example, "16"
            // ticks Monday and Saturday) and use a time-only picker format.
            if ("循环" == sRunType)
            {
                rbRunCycle.Checked = true;

                if (sWeekly.Contains("1")) { cbMonday.Checked = true; }
                else { cbMonday.Checked = false; }

                if (sWeekly.Contains("2")) { cbTuesday.Checked = true; }
                else { cbTuesday.Checked = false; }

                if (sWeekly.Contains("3")) { cbWednesday.Checked = true; }
                else { cbWednesday.Checked = false; }

                if (sWeekly.Contains("4")) { cbThursday.Checked = true; }
                else { cbThursday.Checked = false; }

                if (sWeekly.Contains("5")) { cbFriday.Checked = true; }
                else { cbFriday.Checked = false; }

                if (sWeekly.Contains("6")) { cbSaturday.Checked = true; }
                else { cbSaturday.Checked = false; }

                if (sWeekly.Contains("7")) { cbSunday.Checked = true; }
                else { cbSunday.Checked = false; }

                dtpWhenToPlay.CustomFormat = "HH:mm:ss";

                // DateTime.Parse of an HH:mm:ss string gives today's date at that time, and the
                // picker shows only the time part.
                dtpWhenToPlay.Value = DateTime.Parse(sTime);
            }
            else
            {
                // One-off tasks keep a full date and time, shown with the full picker format.
                rbRunOnce.Checked = true;
                dtpWhenToPlay.CustomFormat = "yyyy-MM-dd HH:mm:ss";
                dtpWhenToPlay.Value = DateTime.Parse(sTime);
            }

            string sStopTime = dataGridViewTasks.CurrentRow.Cells["StopTime"].Value.ToString();
            // An empty stop time unticks the stop box and leaves the picker's earlier value in
            // place.
            if (!string.IsNullOrEmpty(sStopTime))
            {
                dtpStopPlayTime.Value = DateTime.Parse(sStopTime);
                cbStopPlayTime.Checked = true;
            }
            else
            {
                cbStopPlayTime.Checked = false;
            }

            // 删掉音乐队列的内容
            listViewTaskMusic.Items.Clear();

            // 播放的音乐队列
            if (!string.IsNullOrEmpty(dataGridViewTasks.CurrentRow.Cells["Music"].Value.ToString()))
            {
                // 从任务名取得队列内容
                string sPlayList = cf[sTaskName];
                // The queue is loaded from cf under the task name only when the row's Music cell
                // is non-empty. Each entry gets a number, its file name and its full path; the
                // full path in the third column is what the save and preview code read.
                if (!string.IsNullOrEmpty(sPlayList))
                {
                    // 按@@分离每个文件
                    string[] sPlayLists = sPlayList.Trim().Split(new string[] { "@@" }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string sPlayListStringTemp in sPlayLists)
                    {
                        if (!string.IsNullOrEmpty(sPlayListStringTemp.Trim()))
                        {
                            // 加到音乐队列视图listViewTaskMusic中
                            ListViewItem myListViewItem1 = new ListViewItem();   // 列表框的项
                            myListViewItem1.SubItems.Clear(); // 清空

                            int iNumber = 0;
                            iNumber = listViewTaskMusic.Items.Count;  // 取得列表框现在的项的数量
                            iNumber++;

                            myListViewItem1.SubItems[0].Text = iNumber.ToString();
                            myListViewItem1.SubItems.Add(Path.GetFileName(sPlayListStringTemp));   // 文件名
                            myListViewItem1.SubItems.Add(sPlayListStringTemp);  // 全路径文件名

                            listViewTaskMusic.Items.Add(myListViewItem1);       // 将该项添加到列表框中
                        }
                    }
                }
            }

            // 音量
            string sYinLiang = dataGridViewTasks.CurrentRow.Cells["YinLiang"].Value.ToString();
            try
            {
                // A volume that is not a number, or that lies outside the control's range, throws
                // here. The error is ignored and the previous volume stays.
                nudYinLiang.Value = Convert.ToDecimal(sYinLiang);
            }
            catch (Exception) { }

            string sPlayListMode = dataGridViewTasks.CurrentRow.Cells["PlayListMode"].Value.ToString();
            // A mode outside these four leaves the radio buttons as they were.
            if ("顺序一次" == sPlayListMode)
            {
                rbPlayListShunXuYiCi.Checked = true;
            }
            else if ("随机一次" == sPlayListMode)
            {
                rbPlayListSuiJiYiCi.Checked = true;
            }
            else if ("顺序循环" == sPlayListMode)
            {
                rbPlayListShunXuXunHuan.Checked = true;
            }
            else if ("随机循环" == sPlayListMode)
            {
                rbPlayListSuiJiXunHuan.Checked = true;
            }
        }

        private void 注册RToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Opened modeless and owned by the main form.
            Register frm = new Register();
            frm.Owner = this;
            frm.Show();
        }

        private void btnUpdateMusicList_Click(object sender, EventArgs e)
        {
            // 取得定时播放任务表的名字
            string sTaskName = tbTaskName.Text;
            // Saving needs a name, a name that is in the task list, and at least one track,
            // checked in that order.
            if (sTaskName == "")
            {
                MessageBox.Show("请在播放任务表中选择需要修改播放音乐列表的任务名字", "消息提示",
                                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                tbTaskName.Focus();
                return;
            }

            // GetTaskNamesFromTaskList refreshes glistTaskNames before the lookup.
            GetTaskNamesFromTaskList();
            if (!glistTaskNames.Contains(sTaskName))
            {
                MessageBox.Show("待修改播放音乐列表的任务名字不在播放任务列表中！", "消息提示",
                                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                tbTaskName.Focus();
                return;
            }

            int iNumber = listViewTaskMusic.Items.Count;  // 取得待播放音乐列表框现在的项的数量
            if (iNumber == 0)
            {
                MessageBox.Show("请选择音乐文件", "消息提示",
                                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                btnMusicPath.Focus();
                return;
            }

            // Full paths from the third column are joined with "@@" after each one, the form the
            // schedule tick reads back under the same task name.
            string sSelectedFile = string.Empty;
            for (int i = 0; i < iNumber; i++)
            {
                sSelectedFile += listViewTaskMusic.Items[i].SubItems[2].Text;
                sSelectedFile += "@@";
            }

            // 将所有按@@分离的歌曲序列，保存到任务名对应的项中
            cf[sTaskName] = sSelectedFile;

            MessageBox.Show("定时播放任务的音乐列表修改成功！", "消息提示",
                          MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        private void btnOpenMusicFolder_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            dialog.Description = "请选择待播放的音乐文件路径";
            // The dialog opens at the last chosen folder. A new choice becomes the default and is
            // stored under MusicFilePath before any files are read.
            if (!string.IsNullOrEmpty(sDefaultFilePath))
            {
                dialog.SelectedPath = sDefaultFilePath;
            }
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // 取得当前选中的路径，把这个路径下的所有音乐文件加入到随机播放列表中
                string sSelectedFolder = dialog.SelectedPath;
                tbSuiJiMusicFilePath.Text = sSelectedFolder;    // 把选定的文件夹的路径显示出来

                sDefaultFilePath = dialog.SelectedPath; // 把新的路径赋值给默认路径

                cf["MusicFilePath"] = sSelectedFolder;

                // 如果选择文件夹不存在，则直接返回
                if (!Directory.Exists(sSelectedFolder)) { return; }

                // 遍历选定文件夹中的所有文件
                foreach (string sFileNameFullTemp in Directory.GetFiles(sSelectedFolder))
                {
                    // 正式注册之前，随机器只能添加5首歌
                    gnlistViewSuiJiMusicCount = listViewSuiJiMusicList.Items.Count;
                    // The limit is checked before each file against the rows already listed.
                    // Example: with 3 rows and a folder of 4 music files, an unregistered copy
                    // adds 2 and then shows the message and stops.
                    if (gnlistViewSuiJiMusicCount >= 5)
                    {
                        if (!gbRegistered)
                        {
                            MessageBox.Show("该软件还没有注册，只能同时播放5个音乐文件！", "消息提示",
                                MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            return;
                        }
                    }

                    // 取得待选择的音乐文件后缀名
                    string sExtension = Path.GetExtension(sFileNameFullTemp);
                    sExtension = sExtension.ToLower();

                    // 如果取得的文本是音乐文件
                    if (gsMusicExtension.Contains(sExtension))
                    {
                        ListViewItem myListViewItem1 = new ListViewItem();   // 列表框的项
                        myListViewItem1.SubItems.Clear(); // 清空
                        // Files are appended after the existing rows, so choosing the same folder
                        // again adds its files a second time.
                        int iNumber = listViewSuiJiMusicList.Items.Count;  // 取得列表框现在的项的数量
                        iNumber++;
                        myListViewItem1.SubItems[0].Text = iNumber.ToString();
                        myListViewItem1.SubItems.Add(sFileNameFullTemp);    // 音乐文件全路径文件名

                        listViewSuiJiMusicList.Items.Add(myListViewItem1);       // 将该项添加到列表框中
                    }
                }

                // The count is refreshed after the loop; the early return above leaves it at the
                // value read just before the message.
                gnlistViewSuiJiMusicCount = listViewSuiJiMusicList.Items.Count;
            }
        }

    }
}
