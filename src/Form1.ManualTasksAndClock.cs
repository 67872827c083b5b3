/*
 * Handles the form's manual playback tasks, plan switching, digital-clock menu settings, the list
 * of dates with no scheduled playback, and drag-to-reorder of the scheduled-task grid. A manual
 * task's music list is kept in cf under the task name as one string: each full path followed by
 * "@@". The music list view has three columns: number, file name, full path. The add, edit, start
 * and preview handlers all rely on that column order. While a manual task plays, btnStartShouDong
 * is disabled, and timerShouDongTingZhi compares the clock with sStopPlayTimeShouDong. The stop
 * button, the stop-time tick and the play-state handler each stop that timer and re-enable the
 * button. The drag handlers share three fields: indexOfItemUnderMouseToDrag, dragBoxFromMouseDown
 * and indexOfItemUnderMouseOver, and they are set in the order mouse down, mouse move, drag over,
 * drop.
 */
using System;
using System.Collections.Generic;
using System.Management;
using System.Net.NetworkInformation;
using System.IO;
using System.Windows.Forms;
using System.Data.OleDb;
using System.Drawing;
using AxWMPLib;
using SriClocks;

namespace PlayMusicByTimer
{
    /// <summary>
    /// 主窗体
    /// </summary>
    public partial class Form1 : Form
    {
        #region 手动添加任务区

        /// <summary>
        /// 更新任务对应的音乐列表（手动添加的任务）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnUpdateMusicListShouDong_Click(object sender, EventArgs e)
        {

            // The name is trimmed before any check, so a name of only spaces counts as empty and
            // is refused with a message.
            string sTaskName = tbTaskNameShouDong.Text.Trim();
            if (string.IsNullOrEmpty(sTaskName))
            {
                MessageBox.Show("请输入手动播放任务名称！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                tbTaskNameShouDong.Focus();
                return;
            }

            // Rebuilds glistTaskNamesShouDong from the grid before the membership test, so the
            // test sees the grid's current rows rather than an older snapshot.
            this.GetTaskNamesFromTaskListShouDong();

            if (!glistTaskNamesShouDong.Contains(sTaskName))
            {
                MessageBox.Show("待修改音乐列表的任务名字不在手动播放任务列表中！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                tbTaskNameShouDong.Focus();
                return;
            }

            //取出音乐列表
            int iCount = listViewTaskMusicShouDong.Items.Count;
            // An empty music list is refused here, so this handler never writes an empty string
            // into cf for a task.
            if (0 == iCount)
            {
                MessageBox.Show("请选择音乐文件，或者将音乐文件直接拖入右边的音乐列表框！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                btnMusicPathShouDong.Focus();
                return;
            }

            // Each full path from column 2 is followed by "@@". For example, "a.mp3" and "b.mp3"
            // give "a.mp3@@b.mp3@@". The trailing separator is harmless because the cell-click
            // handler splits with RemoveEmptyEntries.
            string sMusicString = string.Empty;//音乐文件列表字符串
            for (int i = 0; i < iCount; i++)
            {
                sMusicString += listViewTaskMusicShouDong.Items[i].SubItems[2].Text;
                sMusicString += "@@";
            }

            // Only the stored music string changes; the grid row itself is not edited here. The
            // cell-click and start handlers read the string back with the same task-name key.
            cf[sTaskName] = sMusicString;
            MessageBox.Show("手动播放任务的音乐列表修改成功！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);


        }

        /// <summary>
        ///从手动播放任务列表中取出手动播放任务名称（保存到系统内存中）
        /// </summary>
        /// <returns></returns>
        private void GetTaskNamesFromTaskListShouDong()
        {
            // The list is cleared first, so a grid with no rows leaves it empty rather than
            // holding names from an earlier call.
            this.glistTaskNamesShouDong.Clear();

            int iRowCount = this.dataGridViewShouDong.RowCount;
            if (0 == iRowCount)
            {
                return;
            }

            foreach (DataGridViewRow dr in this.dataGridViewShouDong.Rows)
            {
                // Takes the TaskNameShouDong cell of every row in grid order, with duplicate names
                // kept as they are.
                glistTaskNamesShouDong.Add(dr.Cells["TaskNameShouDong"].Value.ToString());
            }

        }

        /// <summary>
        /// 手动播放模式列表切换
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rbPlayListShunXuXunHuanShouDong_Click(object sender, EventArgs e)
        {
            // Checked is read after the click, so the warning shows each time this looping mode
            // ends up selected. The two one-shot modes have no such handler here.
            if (this.rbPlayListShunXuXunHuanShouDong.Checked)
            {
                MessageBox.Show("选择该模式时，请设置停止时间！否则，该任务会一直播放音乐！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
        }


        /// <summary>
        /// Same warning as the sequential-loop handler, for the random-loop button.
        /// </summary>
        private void rbPlayListSuiJiXunHuanShouDong_Click(object sender, EventArgs e)
        {
            if (this.rbPlayListSuiJiXunHuanShouDong.Checked)
            {
                MessageBox.Show("选择该模式时，请设置停止时间！否则，该任务会一直播放音乐！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
        }

        /// <summary>
        ///编辑手动播放任务，将选中任务的内容显示到可编辑控件中
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGridViewShouDong_CellClick(object sender, DataGridViewCellEventArgs e)
        {

            // Does nothing unless a whole row is selected. The values themselves are then read
            // from CurrentRow.
            if (this.dataGridViewShouDong.SelectedRows.Count == 0)
            {
                return;
            }

            // Resets the add button's caption and hides the cancel button, leaving any modify
            // state before the fields are refilled from the clicked row.
            btnAddTaskShouDong.Text = "添加任务";
            this.btnCancelModifyShouDong.Visible = false;

            string sTaskName = this.dataGridViewShouDong.CurrentRow.Cells["TaskNameShouDong"].Value.ToString();
            if (string.IsNullOrEmpty(sTaskName))
            {
                return;
            }
            this.tbTaskNameShouDong.Text = sTaskName;

            // A non-empty stop time is parsed with DateTime.Parse in the current culture and ticks
            // the stop-time box. An empty cell only unticks the box and leaves the picker's
            // previous value in place.
            string sStopTime = this.dataGridViewShouDong.CurrentRow.Cells["StopTimeShouDong"].Value.ToString();
            if (!string.IsNullOrEmpty(sStopTime))
            {
                this.dtpStopPlayTimeShouDong.Value = DateTime.Parse(sStopTime);
                this.cbStopPlayTimeShouDong.Checked = true;
            }
            else
            {
                this.cbStopPlayTimeShouDong.Checked = false;
            }


            // The music list is always cleared, so a task without music shows an empty list
            // instead of the previous task's files.
            this.listViewTaskMusicShouDong.Items.Clear();
            string sMusicString;
            // The MusicShouDong cell only decides whether to load. The paths themselves come from
            // cf under the task name, split on "@@" with empty pieces dropped, and pieces that are
            // only blanks are skipped.
            if (!string.IsNullOrEmpty(this.dataGridViewShouDong.CurrentRow.Cells["MusicShouDong"].Value.ToString()))
            {
                sMusicString = cf[sTaskName];
                if (!string.IsNullOrEmpty(sMusicString))
                {
                    string[] arrMusic = sMusicString.Trim().Split(new string[] { "@@" }, StringSplitOptions.RemoveEmptyEntries);

                    foreach (string s in arrMusic)
                    {
                        if (!string.IsNullOrEmpty(s.Trim()))
                        {

                            // Each row is built as number, file name, full path. The number is the
                            // current item count plus one, so rows read 1, 2, 3 in load order.
                            // Deletion reads column 1, and the update and preview handlers read
                            // column 2, so the order must stay as it is.
                            ListViewItem item = new ListViewItem();
                            item.SubItems.Clear();

                            int iCount = 0;
                            iCount = this.listViewTaskMusicShouDong.Items.Count;
                            iCount++;
                            item.SubItems[0].Text = iCount.ToString();

                            item.SubItems.Add(System.IO.Path.GetFileName(s));//音乐名称
                            item.SubItems.Add(s);

                            //添加到ListView中
                            this.listViewTaskMusicShouDong.Items.Add(item);

                        }
                    }
                }
            }

            // Only these four exact strings select a radio button; anything else leaves the
            // previous selection.
            string sPlayListMode = this.dataGridViewShouDong.CurrentRow.Cells["PlayListModeShouDong"].Value.ToString();

            if ("顺序一次" == sPlayListMode)
            {
                this.rbPlayListShunXuYiCiShouDong.Checked = true;
            }
            else if ("随机一次" == sPlayListMode)
            {
                this.rbPlayListSuiJiYiCiShouDong.Checked = true;
            }
            else if ("顺序循环" == sPlayListMode)
            {
                this.rbPlayListShunXuXunHuanShouDong.Checked = true;
            }
            else if ("随机循环" == sPlayListMode)
            {
                this.rbPlayListSuiJiXunHuanShouDong.Checked = true;
            }



        }

        /// <summary>
        /// 执行手动播放任务
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnStartShouDong_Click(object sender, EventArgs e)
        {

            // Does nothing without a selected row, and shows no message in that case.
            if (this.dataGridViewShouDong.SelectedRows.Count == 0)
            {
                return;
            }

            // These three checks stop the manual task from running alongside the other playback
            // modes. A disabled start-tasks button, a set random flag or a disabled repeat button
            // each mean that mode is active.
            if (!this.btnStartTasks.Enabled)
            {
                MessageBox.Show("已经开启了【定时播放任务】模式，请先关闭，再开始执行本功能！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            if (this.gbRandomStarted)
            {
                MessageBox.Show("已经开启了【随机播放音乐】模式，请先关闭，再开始执行本功能！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            if (!this.btnStartRepeatMusic.Enabled)
            {
                MessageBox.Show("已经开启了【重复播放音乐】模式，请先关闭，再开始执行本功能！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            string sTaskName = this.dataGridViewShouDong.CurrentRow.Cells["TaskNameShouDong"].Value.ToString();
            if (string.IsNullOrEmpty(sTaskName))
            {
                return;
            }

            // If no music string is stored for the task, the click returns quietly: nothing plays
            // and nothing is logged.
            string sMusicString = cf[sTaskName];
            if (string.IsNullOrEmpty(sMusicString))
            {
                return;
            }


            // The start time is taken before the player is called and is written to the record
            // afterwards.
            string sStartTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            string sPlayListMode = "";
            sPlayListMode = this.dataGridViewShouDong.CurrentRow.Cells["PlayListModeShouDong"].Value.ToString();


            // The mode text sets the two flags. The second argument is true for the two 随机 modes
            // and the third is true for the two 循环 modes. A string outside these four calls no
            // player, yet the log lines, the disabled button and the stop timer below still
            // follow.
            if ("顺序一次" == sPlayListMode)
            {
                this.PlayMusicShouDongMoShi(sMusicString, false, false);
            }
            else if ("随机一次" == sPlayListMode)
            {
                this.PlayMusicShouDongMoShi(sMusicString, true, false);
            }
            else if ("顺序循环" == sPlayListMode)
            {
                this.PlayMusicShouDongMoShi(sMusicString, false, true);
            }
            else if ("随机循环" == sPlayListMode)
            {
                this.PlayMusicShouDongMoShi(sMusicString, true, true);
            }

            this.rtbRecordShouDong.AppendText(sStartTime + "\r\n");
            this.rtbRecordShouDong.AppendText("执行任务： " + sTaskName + "\r\n");

            // The disabled start button marks the manual task as running until one of the three
            // re-enabling handlers runs.
            this.btnStartShouDong.Enabled = false;

            //获取手动播放停止时间
            this.sStopPlayTimeShouDong = this.dataGridViewShouDong.CurrentRow.Cells["StopTimeShouDong"].Value.ToString();
            if (!string.IsNullOrEmpty(this.sStopPlayTimeShouDong))
            {
                this.timerShouDongTingZhi.Start();
            }

        }

        /// <summary>
        /// 手动播放任务的停止事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnStopMusicShouDong_Click(object sender, EventArgs e)
        {

            // StopAllMediaPlayers is used, not a stop of the manual player alone. The timer is
            // stopped as well, so a later tick cannot log a second stop.
            this.StopAllMediaPlayers();
            this.timerShouDongTingZhi.Stop();
            this.btnStartShouDong.Enabled = true;

        }

        /// <summary>
        /// 手动播放任务的定时器事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timerShouDongTingZhi_Tick(object sender, EventArgs e)
        {

            // This compares text, not times. The stored value must equal the current time
            // formatted "HH:mm:ss" character for character, so it must have been stored in that
            // form and a tick must fall within that second. For example, "18:30:00" matches only
            // on a tick between 18:30:00.000 and 18:30:00.999.
            string sNow = DateTime.Now.ToString("HH:mm:ss");

            if (this.sStopPlayTimeShouDong == sNow)
            {
                this.StopAllMediaPlayers();
                this.timerShouDongTingZhi.Stop();
                this.rtbRecordShouDong.AppendText(sNow + " 停止播放音乐 " + "\r\n");

                this.btnStartShouDong.Enabled = true;
            }


        }

        /// <summary>
        ///手动播放变量改变事件（判断是否结束播放）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void axWindowsMediaPlayerShouDong_PlayStateChange(object sender, AxWMPLib._WMPOCXEvents_PlayStateChangeEvent e)
        {
            // Every state change appends its number as text to gsWindowsMediaPlayerShouDong,
            // building a history. The block below acts only on a stopped or ready state, and only
            // when that history contains the substring "3891"; the history is then emptied so the
            // next run starts fresh.
            this.gsWindowsMediaPlayerShouDong += e.newState.ToString();

            //默认状态和播放结束状态
            if ((int)WMPLib.WMPPlayState.wmppsStopped == e.newState || (int)WMPLib.WMPPlayState.wmppsReady == e.newState)
            {
                // Any exception in the block is caught and ignored, so a failure while logging
                // leaves the timer running and the start button disabled.
                try
                {
                    if (this.gsWindowsMediaPlayerShouDong.Contains("3891"))
                    {

                        this.gsWindowsMediaPlayerShouDong = string.Empty;

                        string sNow = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                        this.rtbRecordShouDong.AppendText(sNow + "\r\n");
                        this.rtbRecordShouDong.AppendText("本次手动播放任务结束\r\n");

                        // This is one of three places that re-enable the start button and stop the
                        // stop-time timer. The others are the stop button and the stop-time tick.
                        this.timerShouDongTingZhi.Stop();
                        this.btnStartShouDong.Enabled = true;
                    }
                }
                catch (Exception)
                {
                }

            }


        }

        /// <summary>
        /// 删除播放列表中的选中项（音乐列表）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void 删除DToolStripMenuItem3_Click(object sender, EventArgs e)
        {

            // Does nothing when no item is selected.
            if (this.listViewTaskMusicShouDong.SelectedItems.Count <= 0)
            {
                return;
            }

            string sFileName = "";

            foreach (ListViewItem lvi in this.listViewTaskMusicShouDong.SelectedItems)//SelectedItems是一组选中的项目，可以遍历
            {
                // Column 1, the file name, is read for each selected item before that item is
                // removed from the list.
                sFileName = lvi.SubItems[1].Text;
                cf[sFileName] = "";
                this.listViewTaskMusicShouDong.Items.Remove(lvi);//items是项目集合
            }


            // The remaining rows are renumbered 1..n in display order. For example, deleting row 2
            // of 4 turns 1, 3, 4 into 1, 2, 3.
            int iCount = this.listViewTaskMusicShouDong.Items.Count;
            if (0 == iCount)
            {
                return;
            }

            int j = 0;
            for (int i = 0; i < iCount; i++)
            {
                ListViewItem lv = this.listViewTaskMusicShouDong.Items[i];

                j = i + 1;
                lv.SubItems[0].Text = j.ToString();
            }

        }

        /// <summary>
        /// 清空播放列表（音乐列表）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void 清空CToolStripMenuItem6_Click(object sender, EventArgs e)
        {

            int iCount = this.listViewTaskMusicShouDong.Items.Count;
            if (0 == iCount)
            {
                return;
            }

            // Asks first, with Yes as the default button. The count is fixed before the loop, and
            // Items[0] is removed that many times, which empties the list one item at a time.
            if (MessageBox.Show("是否要清空所有音乐？", "删除确认", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
            {
                for (int i = 0; i < iCount; i++)
                {
                    this.listViewTaskMusicShouDong.Items.Remove(this.listViewTaskMusicShouDong.Items[0]);
                }

            }

        }

        /// <summary>
        /// 上移音乐列表中的选中项
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void 上移SToolStripMenuItem1_Click(object sender, EventArgs e)
        {

            // Runs only when something is selected and the first selected item is not already at
            // the top. Each selected item, in selection order, is removed and reinserted one place
            // higher. For example, A, B, C with B and C selected becomes B, A, C and then B, C, A.
            if (listViewTaskMusicShouDong.SelectedItems.Count > 0 && listViewTaskMusicShouDong.SelectedItems[0].Index != 0)
            {
                listViewTaskMusicShouDong.BeginUpdate();
                foreach (ListViewItem item in listViewTaskMusicShouDong.SelectedItems)
                {
                        int index = item.Index;
                    listViewTaskMusicShouDong.Items.RemoveAt(index);
                    listViewTaskMusicShouDong.Items.Insert(index - 1, item);

                }
                listViewTaskMusicShouDong.EndUpdate();

            }

            // Renumbering runs whether or not anything moved, inside BeginUpdate/EndUpdate so the
            // list repaints once. Focus returns to the list so the selection stays visible.
            listViewTaskMusicShouDong.BeginUpdate();
            int iCount = this.listViewTaskMusicShouDong.Items.Count;
            if (0 == iCount)
            {
                listViewTaskMusicShouDong.EndUpdate();
                return;
            }

            int j = 0;
            for (int i = 0; i < iCount; i++)
            {
                ListViewItem lv = this.listViewTaskMusicShouDong.Items[i];

                j = i + 1;
                lv.SubItems[0].Text = j.ToString();
            }
            this.listViewTaskMusicShouDong.EndUpdate();
            this.listViewTaskMusicShouDong.Focus();


        }

        /// <summary>
        /// 下移音乐列表中的选中项
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void 下移XToolStripMenuItem1_Click(object sender, EventArgs e)
        {

            // Runs only when something is selected and the last selected item is not already at
            // the bottom.
            if (listViewTaskMusicShouDong.SelectedItems.Count > 0 && listViewTaskMusicShouDong.SelectedItems[listViewTaskMusicShouDong.SelectedItems.Count - 1].Index < listViewTaskMusicShouDong.Items.Count - 1)
            {
                listViewTaskMusicShouDong.BeginUpdate();

                // A copy of the selection is walked from the last item to the first and each index
                // looked up anew: the items move while the loop runs.
                System.Collections.ArrayList alSelected = new System.Collections.ArrayList(listViewTaskMusicShouDong.SelectedItems);
                // For example, A, B, C, D with A and B selected: B moves first, giving A, C, B, D;
                // then A moves, giving C, A, B, D.
                alSelected.Reverse();
                foreach (ListViewItem item in alSelected)
                {
                        int index = listViewTaskMusicShouDong.Items.IndexOf(item);
                    listViewTaskMusicShouDong.Items.RemoveAt(index);
                    // Each selected item is put back one place further on, past the next item.
                    listViewTaskMusicShouDong.Items.Insert(index + 1, item);
                }
                listViewTaskMusicShouDong.EndUpdate();

            }

            // Same renumbering as after a move up; it also runs when the guard above blocked the
            // move.
            listViewTaskMusicShouDong.BeginUpdate();
            int iCount = this.listViewTaskMusicShouDong.Items.Count;
            if (0 == iCount)
            {
                listViewTaskMusicShouDong.EndUpdate();
                return;
            }

            int j = 0;
            for (int i = 0; i < iCount; i++)
            {
                ListViewItem lv = this.listViewTaskMusicShouDong.Items[i];

                j = i + 1;
                lv.SubItems[0].Text = j.ToString();
            }
            this.listViewTaskMusicShouDong.EndUpdate();
            this.listViewTaskMusicShouDong.Focus();

        }

        /// <summary>
        /// 试听音乐列表中的选中项
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void 试听PToolStripMenuItem2_Click(object sender, EventArgs e)
        {

            // Previews only the first selected item. Its single full path is passed as the music
            // string in sequential once mode. The start button is not disabled and no stop timer
            // is started.
            if (this.listViewTaskMusicShouDong.SelectedItems.Count > 0)
            {
                string sMusicPath = this.listViewTaskMusicShouDong.SelectedItems[0].SubItems[2].Text;
                this.PlayMusicShouDongMoShi(sMusicPath, false, false);
            }

        }
        #endregion


        #region 默认播放方案界面

        /// <summary>
        /// 使下拉框选择播放方案时切换播放任务数据表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboBoxPlayFangAn_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The grid is cleared, then loaded with the tasks for the ID mapped to the combo's
            // text. Indexing the dictionary throws KeyNotFoundException if that text is not one of
            // its keys.
            dataGridViewTasks.Rows.Clear();
            ReadTasksFromMdb(this.gdictFangAnNameAndID[this.comboBoxPlayFangAn.Text]);

        }


        /// <summary>
        /// 编辑播放方案名称
        /// </summary>
        public bool BianJiFangAn
        {
            // Wraps gbBianJiFangAn, which this form reads once the plan dialog has closed.
            get { return this.gbBianJiFangAn; }
            set { this.gbBianJiFangAn = value; }
        }
        private void btnBianJiFangAn_Click(object sender, EventArgs e)
        {
            // Editing plans is refused while scheduled tasks run, that is, while the start-tasks
            // button is disabled; focus moves to the cancel button.
            if (!this.btnStartTasks.Enabled)
            {
                MessageBox.Show("当前定时播放任务已经启动，请先点击【取消执行】按钮，再编辑播放方案！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                this.btnCancleTasks.Focus();
                return;
            }

            // ShowDialog is modal with this form as owner, so the check below runs only after the
            // dialog closes.
            FormFangAn frm = new FormFangAn();
            frm.ShowDialog(this);

            // When the flag is true, the plan list is reloaded and the view returns to the default
            // plan with the tasks of ID "1". This method does not reset the flag.
            if (this.BianJiFangAn)
            {
                this.ReadFangAnFromMdb();
                this.comboBoxPlayFangAn.Text = "默认播放方案";
                this.dataGridViewTasks.Rows.Clear();
                this.ReadTasksFromMdb("1");
            }



        }

        #endregion

        #region 数字钟设置菜单
        /// <summary>
        /// 修改时钟显示颜色为红色
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuRed_Click(object sender, EventArgs e)
        {
            // Each color item applies its color to the clock, writes the color name to cf under
            // "Color", and leaves only itself checked among the three.
            this.digitalClockCtrl1.SetDigitalColor = SriClocks.DigitalColor.Red;
            cf["Color"] = "Red";
            this.MenuRed.Checked = true;
            this.MenuGreen.Checked = false;
            this.MenuBlue.Checked = false;

        }

        /// <summary>
        /// 修改时钟显示颜色为绿色
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuGreen_Click(object sender, EventArgs e)
        {
            this.digitalClockCtrl1.SetDigitalColor = SriClocks.DigitalColor.Green;
            cf["Color"] = "Green";
            this.MenuRed.Checked = false;
            this.MenuGreen.Checked = true;
            this.MenuBlue.Checked = false;
        }

        /// <summary>
        /// 修改时钟显示颜色为蓝色
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuBlue_Click(object sender, EventArgs e)
        {
            this.digitalClockCtrl1.SetDigitalColor = SriClocks.DigitalColor.Blue;
            cf["Color"] = "Blue";
            this.MenuRed.Checked = false;
            this.MenuGreen.Checked = false;
            this.MenuBlue.Checked = true;
        }

        /// <summary>
        /// 修改时钟显示格式为12小时制
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuTwelve_Click(object sender, EventArgs e)
        {
            // Only the 24-hour item is unchecked here; this code does not set the 12-hour item's
            // own check state. cf stores "12".
            this.digitalClockCtrl1.ClockDisplayFormat = ClockFormat.Twelves;
            cf["ClockFormat"] = "12";
            this.MenuTwentyFour.Checked = false;

        }

        /// <summary>
        /// 修改时钟显示格式为24小时制
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuTwentyFour_Click(object sender, EventArgs e)
        {
            // Mirrors the 12-hour handler: it unchecks only the 12-hour item and stores "24".
            this.digitalClockCtrl1.ClockDisplayFormat = ClockFormat.TwentyFour;
            cf["ClockFormat"] = "24";
            this.MenuTwelve.Checked = false;

        }

        /// <summary>
        /// 修改时钟亮度无
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuLiangDuWu_Click(object sender, EventArgs e)
        {
            // The four brightness items set SetAnChuLiangDu to 10, 60, 90 or 150. Each checks only
            // itself and writes the same number as text to cf under "LiangDu".
            digitalClockCtrl1.SetAnChuLiangDu = 10; //这影响了背景灰色形成的暗
            menuLiangDuWu.Checked = true;
            menuLiangDuQian.Checked = false;
            menuLiangDuNong.Checked = false;
            menuLiangDuShen.Checked = false;
            cf["LiangDu"] = 10.ToString();
        }

        /// <summary>
        /// 修改时钟亮度浅
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuLiangDuQian_Click(object sender, EventArgs e)
        {
            digitalClockCtrl1.SetAnChuLiangDu = 60; //这影响了背景灰色形成的暗
            menuLiangDuWu.Checked = false;
            menuLiangDuQian.Checked = true;
            menuLiangDuNong.Checked = false;
            menuLiangDuShen.Checked = false;
            cf["LiangDu"] = 60.ToString();
        }

        /// <summary>
        /// 修改时钟亮度浓
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuLiangDuNong_Click(object sender, EventArgs e)
        {
            digitalClockCtrl1.SetAnChuLiangDu = 90; //这影响了背景灰色形成的暗
            menuLiangDuWu.Checked = false;
            menuLiangDuQian.Checked = false;
            menuLiangDuNong.Checked = true;
            menuLiangDuShen.Checked = false;
            cf["LiangDu"] = 90.ToString();
        }

        /// <summary>
        /// 修改时钟亮度深
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuLiangDuShen_Click(object sender, EventArgs e)
        {
            digitalClockCtrl1.SetAnChuLiangDu = 150; //这影响了背景灰色形成的暗
            menuLiangDuWu.Checked = false;
            menuLiangDuQian.Checked = false;
            menuLiangDuNong.Checked = false;
            menuLiangDuShen.Checked = true;
            cf["LiangDu"] = 150.ToString();
        }

        /// <summary>
        /// 显示7位数字钟的小数点右边的计时（及时性）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ShowMicroSec_Click(object sender, EventArgs e)
        {
            // Checked is read after the click. The clock's flag follows it, and cf stores "1" or
            // "0".
            if (this.ShowMicroSec.Checked)
            {
                digitalClockCtrl1.ShowMicroSec = true;
                cf["ShowMicroSec"] = "1";
            }
            else
            {
                digitalClockCtrl1.ShowMicroSec = false;
                cf["ShowMicroSec"] = "0";
            }
        }

        /// <summary>
        /// 启用:使屏幕显示时钟，冒号闪烁
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ColonBlink_Click(object sender, EventArgs e)
        {
            // Same pattern as the fraction-of-second item: the clock's blink follows the box, and
            // cf stores "1" or "0".
            if (this.ColonBlink.Checked)
            {
                digitalClockCtrl1.ColonBlink(true);
                cf["ColonBlink"] = "1";
            }
            else
            {
                digitalClockCtrl1.ColonBlink(false);
                cf["ColonBlink"] = "0";
            }
        }

        #endregion



        /// <summary>
        /// 切换数字钟显示与音乐控制界面的显示状态
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuShowDigitalClock_Click(object sender, EventArgs e)
        {
            // When shown, the splitter is set to 240, the height to 780, and the window is
            // resizable and maximizable. When hidden, a splitter of 1 collapses the clock panel,
            // the height is 515, and the border is fixed with maximize off. cf stores "1" or "0".
            if (this.MenuShowDigitalClock.Checked)
            {
                this.splitContainer1.SplitterDistance = 240;
                this.Height = 780;
                this.MaximizeBox = true;
                cf["ShowDigitalClock"] = "1";
                this.FormBorderStyle = FormBorderStyle.Sizable;

            }
            else
            {
                this.splitContainer1.SplitterDistance = 1;
                this.Height = 515;
                this.MaximizeBox = false;
                this.FormBorderStyle = FormBorderStyle.FixedSingle;
                cf["ShowDigitalClock"] = "0";
            }

        }



        /// <summary>
        /// 设置任务停止时间
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dtpStopPlayTime_ValueChanged(object sender, EventArgs e)
        {
            // Any change of the picker ticks the stop-time box, including a change made from code.
            this.cbStopPlayTime.Checked = true;

        }

        /// <summary>
        /// 设置随机播放的音量
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void nudYinLiangSuiJi_ValueChanged(object sender, EventArgs e)
        {
            // decimal.ToInt32 truncates toward zero. The result is applied to the random player's
            // volume at once and saved to cf as text.
            int iYinLiang = decimal.ToInt32(this.nudYinLiangSuiJi.Value);
            this.axWindowsMediaPlayerSuiJi.settings.volume = iYinLiang;
            cf["YinLiangSuiJi"] = iYinLiang.ToString();
        }

        /// <summary>
        /// 控制是否启用不定时播放日期
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cbNoDingShiBoFang_Click(object sender, EventArgs e)
        {
            // The flag simply mirrors the box's state after the click.
            if (this.cbNoDingShiBoFang.Checked)
            {
                this.gbNoDingShiBoFangRiQi = true;
            }
            else
            {
                this.gbNoDingShiBoFangRiQi = false;
            }
        }

        /// <summary>
        /// 添加不定时播放日期
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAddNoPlayRiQi_Click(object sender, EventArgs e)
        {
            // Only the date counts: today is accepted, whatever the picker's time of day.
            if ((DateTime.Compare(this.dtpNoDingShiBoFang.Value.Date, DateTime.Today)) < 0)
            {
                MessageBox.Show("该日期已经过去，请不要添加！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            // Dates are stored as "yyyy-MM-dd", so the duplicate check ignores time of day: two
            // picks on the same day count as the same date.
            string sNoDingShiBoFangRiQi = this.dtpNoDingShiBoFang.Value.ToString("yyyy-MM-dd");
            if (this.glistsNoDingShiBoFangRiQi.Contains(sNoDingShiBoFangRiQi))
            {
                MessageBox.Show("您已经添加过该日期，请不要重复添加！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            this.glistsNoDingShiBoFangRiQi.Add(sNoDingShiBoFangRiQi);
            // The list is sorted, then the view is rebuilt from it and numbered 1..n. In this
            // fixed-width year-month-day form, string order is calendar order, so the numbering
            // follows the dates.
            this.glistsNoDingShiBoFangRiQi.Sort();//这里需要，避免自动排序打乱序号

            //清空制动排序后的ListView，重新添加ListView（制动排序）
            this.listViewRiQi_NoDingShiBoFang.Items.Clear();

            foreach (string sRiQi in this.glistsNoDingShiBoFangRiQi)
            {
                ListViewItem item = new ListViewItem();
                item.SubItems.Clear();

                int iCount = 0;
                iCount = listViewRiQi_NoDingShiBoFang.Items.Count;
                iCount++;
                item.SubItems[0].Text = iCount.ToString();

                item.SubItems.Add(sRiQi);//日期时间

                this.listViewRiQi_NoDingShiBoFang.Items.Add(item);
            }



        }

        /// <summary>
        /// 不定时播放日期的移除（删除菜单栏）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void 删除DToolStripMenuItem4_Click(object sender, EventArgs e)
        {

            if (this.listViewRiQi_NoDingShiBoFang.SelectedItems.Count <= 0)
            {
                return;
            }


            // Each selected row is removed from the view; the saved list is rebuilt from what
            // remains, below.
            foreach (ListViewItem lvi in this.listViewRiQi_NoDingShiBoFang.SelectedItems)//SelectedItems是一组选中的项目，可以遍历
            {
                listViewRiQi_NoDingShiBoFang.Items.Remove(lvi);//items是项目集合
            }


            // The remaining rows are renumbered 1..n in display order.
            int iCount = this.listViewRiQi_NoDingShiBoFang.Items.Count;

            int j = 0;
            for (int i = 0; i < iCount; i++)
            {
                ListViewItem lv = this.listViewRiQi_NoDingShiBoFang.Items[i];

                j = i + 1;
                lv.SubItems[0].Text = j.ToString();
            }

            //移除删除之后的不定时播放日期，保存
            this.glistsNoDingShiBoFangRiQi.Clear();
            // The saved list is rebuilt from column 1 in display order. Removing rows does not
            // reorder the rest, so the list stays sorted by date.
            iCount = this.listViewRiQi_NoDingShiBoFang.Items.Count;
            if (iCount >= 0)
            {
                for (int i = 0; i < iCount; i++)
                {
                    glistsNoDingShiBoFangRiQi.Add(this.listViewRiQi_NoDingShiBoFang.Items[i].SubItems[1].Text);
                }
            }

        }

        /// <summary>
        /// 不定时播放日期的移除（清空菜单栏）
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void 清空CToolStripMenuItem7_Click(object sender, EventArgs e)
        {

            // Unlike the music list, this clears without confirmation. The saved dates are cleared
            // first, then the view is emptied from the top.
            int iCount = this.listViewRiQi_NoDingShiBoFang.Items.Count;
            if (0 == iCount)
            {
                return;
            }

            this.glistsNoDingShiBoFangRiQi.Clear();//清除保存的不定时播放日期

            for (int i = 0; i < iCount; i++)
            {
                this.listViewRiQi_NoDingShiBoFang.Items.Remove(this.listViewRiQi_NoDingShiBoFang.Items[0]);
            }
        }

        /// <summary>
        /// 拖拽效果实现
        /// </summary>
        /// <param name="rowIndex"></param>
        private void OnRowDragOver(int rowIndex)
        {
            // indexOfItemUnderMouseOver is the row showing the drop marker, and -1 means none.
            // Both the old and the new row are invalidated, so RowPostPaint removes the marker
            // from one and draws it on the other.
            if (indexOfItemUnderMouseOver == rowIndex) return;

            int idx = indexOfItemUnderMouseOver;
            indexOfItemUnderMouseOver = rowIndex;
            if (idx > -1)
                dataGridViewTasks.InvalidateRow(idx);
            if (rowIndex > -1)
                dataGridViewTasks.InvalidateRow(rowIndex);
        }

        /// <summary>
        /// 拖拽效果实现
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGridViewTasks_MouseDown(object sender, MouseEventArgs e)
        {
            DataGridView.HitTestInfo hitTest = dataGridViewTasks.HitTest(e.X, e.Y);

            // Only a press on a cell starts drag tracking. A press on a header or empty area
            // returns before any field changes.
            if (hitTest.Type != DataGridViewHitTestType.Cell) return;

            //返回选中行的行号
            indexOfItemUnderMouseToDrag = hitTest.RowIndex;
            //返回选中行
            if (indexOfItemUnderMouseToDrag > -1)
            {
                //Remember the point where the mouse down occurred.   
                //The DragSize indicates the size that the mouse can move.   
                Size dragSize = SystemInformation.DragSize;

                //Create a rectangle using the DragSize, with the mouse position being   
                //at the center of the rectangle.  
                dragBoxFromMouseDown = new Rectangle(new Point(e.X - (dragSize.Width / 2), e.Y - (dragSize.Height / 2)), dragSize);
            }
            else
            {
                //Reset the rectangle if the mouse is not over an item in the DataGridView.
                dragBoxFromMouseDown = Rectangle.Empty;
            }
        }

        /// <summary>
        /// 拖拽效果实现
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGridViewTasks_MouseMove(object sender, MouseEventArgs e)
        {
            // A drag starts only while the left button is held and the pointer has left the
            // DragSize box around the press point. An empty box, set by mouse up or by a press
            // with no row, blocks it.
            if ((e.Button & MouseButtons.Left) != MouseButtons.Left)
                return;

            if (dragBoxFromMouseDown == Rectangle.Empty || dragBoxFromMouseDown.Contains(e.X, e.Y))
                return;

            if (indexOfItemUnderMouseToDrag < 0) return;
            //拖放选中行
            DataGridViewRow dragItem = dataGridViewTasks.Rows[indexOfItemUnderMouseToDrag];
            // DoDragDrop returns only after the drop or cancel, so the marker is cleared once the
            // whole drag has finished.
            dataGridViewTasks.DoDragDrop(dragItem, DragDropEffects.All);

            OnRowDragOver(-1);
        }

        /// <summary>
        /// 拖拽效果实现
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGridViewTasks_MouseUp(object sender, MouseEventArgs e)
        {
            dragBoxFromMouseDown = Rectangle.Empty;
        }

        /// <summary>
        /// 拖拽效果实现
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGridViewTasks_DragOver(object sender, DragEventArgs e)
        {
            //鼠标指向的行号
            Point point = dataGridViewTasks.PointToClient(new Point(e.X, e.Y));
            // The drag event gives screen coordinates, so they are converted to client coordinates
            // before the hit test.
            DataGridView.HitTestInfo hitTest = dataGridViewTasks.HitTest(point.X, point.Y);

            // Hovering outside a cell, or over the dragged row itself, shows no drop effect and
            // clears the marker.
            if (hitTest.Type != DataGridViewHitTestType.Cell || hitTest.RowIndex == indexOfItemUnderMouseToDrag)
            {
                e.Effect = DragDropEffects.None;
                OnRowDragOver(-1);
                return;
            }

            //Set the effect to move, so the data can be moved.
            e.Effect = DragDropEffects.Move;

            OnRowDragOver(hitTest.RowIndex);
        }

        /// <summary>
        /// 拖拽效果实现
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGridViewTasks_DragDrop(object sender, DragEventArgs e)
        {
            Point point = dataGridViewTasks.PointToClient(new Point(e.X, e.Y));
            DataGridView.HitTestInfo hitTest = dataGridViewTasks.HitTest(point.X, point.Y);

            // A drop outside a cell does nothing.
            if (hitTest.Type != DataGridViewHitTestType.Cell)
            {
                return;
            }
            // A drop on the row just below the dragged row returns early, because the row would
            // land where it already is.
            if (hitTest.RowIndex == indexOfItemUnderMouseToDrag + 1)
            {
                return;
            }

            //Set row index of item being dropped
            indexOfItemUnderMouseToDrop = hitTest.RowIndex;
            //Retrieve item to be dragged and drop.
            DataGridViewRow dragItem = dataGridViewTasks.Rows[indexOfItemUnderMouseToDrag];
            //Remove item and reinsert it.
            dataGridViewTasks.Rows.RemoveAt(indexOfItemUnderMouseToDrag);
            // The dragged row ends up just above the row it was dropped on. Removing an earlier
            // row shifts the target up by one, hence the decrement. For example, dragging row 1
            // onto row 4: after removal the old row 4 sits at 3, and inserting at 3 puts the
            // dragged row right above it. Dragging row 4 onto row 1 needs no change and inserts at
            // 1.
            if (indexOfItemUnderMouseToDrag < indexOfItemUnderMouseToDrop) indexOfItemUnderMouseToDrop--;
            dataGridViewTasks.Rows.Insert(indexOfItemUnderMouseToDrop, dragItem);

        }

        /// <summary>
        /// 拖拽效果实现
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dataGridViewTasks_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            if (e.RowIndex == indexOfItemUnderMouseOver)
            {
                // Draws a 2-pixel red line across the top edge of the marked row, after the row
                // has painted.
                e.Graphics.FillRectangle(Brushes.Red, e.RowBounds.X, e.RowBounds.Y, e.RowBounds.Width, 2);
            }
        }

        /// <summary>
        /// 本机的机器码：第一块网卡的物理地址
        /// </summary>
        public static string GetJiQiMa()
        {
            // Walks the interfaces in the order GetAllNetworkInterfaces returns them. Loopback
            // interfaces are skipped, and so is any whose address text is empty or all zeros,
            // since Trim('0') then leaves "". PhysicalAddress.ToString gives hex digits with no
            // separators. Returns an empty string when no interface qualifies.
            foreach (NetworkInterface ni in NetworkInterface.GetAllNetworkInterfaces())
            {
                string sAddress = ni.GetPhysicalAddress().ToString();
                if (ni.NetworkInterfaceType != NetworkInterfaceType.Loopback && sAddress.Trim('0') != "")
                {
                    return sAddress;
                }
            }
            return string.Empty;
        }

        #region IDisposable Support
        protected override void Dispose(bool disposing)
        {
            // components is disposed only when disposing is true, that is, from Dispose rather
            // than a finalizer. The base call runs in both cases.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #endregion
    }

}
