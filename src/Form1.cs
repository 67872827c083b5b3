/*
 * Main window of a timed music player, covering timed tasks, manual tasks, random play, a digital
 * clock and daily shutdown. Settings live in the key-value store cf, and task and plan rows live
 * in the Access file Tasks.mdb, read and written through OLE DB. Form1_Load restores both into the
 * controls, calling menu and button handlers so their checks and effects match. Adding or editing
 * a timed task writes three things: a grid row, the task's "@@"-joined music list in cf under the
 * task name, and a row in the tasks table. StartTasks copies the ticked rows into glistTasks and
 * starts timerTasks. It also keeps the system awake until btnCancleTasks_Click reverses all three
 * steps.
 */
using AxWMPLib;
using WMPLib;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Windows.Forms;
using SriClocks;
using System.Data.OleDb;
using System.Runtime.InteropServices;

namespace PlayMusicByTimer
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Shared settings store, read and written by string key. Besides fixed keys such as
        /// "UseTime" or "Color", each timed task's name is itself a key whose value is that task's
        /// music files joined and ended by "@@". Form1_Load sets its fileName before any read shown
        /// here.
        /// </summary>
        private ConfigFile cf = ConfigFile.Instanse;

        private bool gbRegistered = false;          // 是否已注册
        private bool gbRandomStarted = false;       // 随机播放模式是否已开启
        private bool gbRepeatMusicFirstPlayed = false;
        private bool gbNoDingShiBoFangRiQi = false; // 是否启用不定时播放日期
        private bool gbBianJiFangAn = false;        // 播放方案是否被编辑过

        private int gnUseTime = 0;                  // 未注册时的使用次数
        private int gnRndNum = -1;                  // 随机播放的项，-1表示没有
        /// <summary>
        /// Number of random-play items right after Form1_Load has filled listViewSuiJiMusicList
        /// from cf["SuiJiMusic"].
        /// </summary>
        private int gnlistViewSuiJiMusicCount = 0;
        private int gnToStartRepeatSeconds = 0;
        private int gnRepeatSeconds = 0;
        private int gnRepeatSecondsBak = 0;
        private int indexOfItemUnderMouseOver = -1;
        private int indexOfItemUnderMouseToDrag = -1;
        private int indexOfItemUnderMouseToDrop = -1;

        private string gsRepeatMusicList = string.Empty;
        /// <summary>
        /// Folder of the last file picked in btnMusicPath_Click, so the next dialog opens there.
        /// While it is empty or no longer exists, the dialog opens in the music folder beside the
        /// executable.
        /// </summary>
        private string gsMusicDialogPath = string.Empty;
        private string sDefaultFilePath = string.Empty;
        private string sStopPlayTimeShouDong = string.Empty;
        private string gsWindowsMediaPlayerShouDong = "";

        // 定时播放任务的每秒比较用
        private DateTime gDS_dt;
        private string gDS_dtyyyMMddHHmmss, gDS_dtyyyMMdd, gDS_dtHHmmss, gDS_sDayOfWeek;
        private string gDS_sRunType, gDS_sTime, gDS_sStopTime, gDS_sMusic, gDS_sPlayListMode;

        private DateTime gdtShutdown;               // 每日自动关机的时间
        private System.Drawing.Rectangle dragBoxFromMouseDown;

        /// <summary>
        /// Names from every row of the tasks table, across all plans, filled by
        /// GetTaskNamesFromTaskList. btnAddTask_Click checks new names against it, because a task
        /// name doubles as its cf key and as the row key for deletion.
        /// </summary>
        private List<string> glistTaskNames = new List<string>();
        /// <summary>
        /// Names of the manual tasks, checked together with glistTaskNames so that a name is not
        /// used in both lists.
        /// </summary>
        private List<string> glistTaskNamesShouDong = new List<string>();
        /// <summary>
        /// Stop times of the tasks loaded by StartTasks, added in the same order as glistTasks, so
        /// index i of both lists refers to the same task. An empty string means the task has no
        /// stop time.
        /// </summary>
        private List<string> gListTaskStopTimes = new List<string>();
        private List<string> gListStopTimes = new List<string>();
        private List<string> glistsNoDingShiBoFangRiQi = new List<string>();
        /// <summary>
        /// The same four extensions that btnMusicPath_Click offers in its file dialog filter.
        /// </summary>
        private List<string> gsMusicExtension = new List<string> { ".mp3", ".wav", ".wma", ".mp4" };
        /// <summary>
        /// Snapshot of the ticked task rows taken by StartTasks. It is rebuilt on each start, so
        /// grid edits made while the timer runs are not seen until the next start.
        /// </summary>
        private List<structTask> glistTasks = new List<structTask>();
        /// <summary>
        /// Plan name mapped to its id text, filled by ReadFangAnFromMdb. If two plans share a name,
        /// the later row's id wins, while the combo box still lists the name twice.
        /// </summary>
        private Dictionary<string, string> gdictFangAnNameAndID = new Dictionary<string, string>();

        /// <summary>
        /// 内存中的定时播放任务
        /// </summary>
        private struct structTask
        {
            public string sName;
            /// <summary>
            /// "HH:mm:ss" when sRunType is "循环", or "yyyy-MM-dd HH:mm:ss" when it is "执行一次", as
            /// built in btnAddTask_Click.
            /// </summary>
            public string sTime;
            /// <summary>
            /// "HH:mm:ss", or an empty string when the task was saved without cbStopPlayTime
            /// ticked.
            /// </summary>
            public string sStopTime;
            public string sRunType;
            /// <summary>
            /// "周" followed by the ticked weekday numbers, from 1 for Monday to 7 for Sunday,
            /// joined by commas. For example, Monday, Wednesday and Friday give "周1,3,5".
            /// </summary>
            public string sWeekly;
            /// <summary>
            /// Only the label "&lt;task name&gt;.lst" taken from the grid; the file list itself is
            /// read from cf under the task name.
            /// </summary>
            public string sMusic;
            /// <summary>
            /// One of "顺序一次", "随机一次", "顺序循环" or "随机循环". It is empty if no play-mode radio button
            /// was checked when the task was saved.
            /// </summary>
            public string sPlayListMode;
            public int nYinLiang;
            public bool bIsPlaying;
        }

        /// <summary>
        /// Win32 call that tells the system the calling thread needs it to stay running.
        /// ZuZhiPCXiuMian calls it from the UI thread, and the request stays bound to that thread.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern uint SetThreadExecutionState(uint esFlags);
        /// <summary>
        /// With ES_CONTINUOUS the state lasts until the next call. Passing it alone clears an
        /// earlier ES_SYSTEM_REQUIRED, which is how ZuZhiPCXiuMian(false) lets sleep happen again.
        /// </summary>
        private const uint ES_CONTINUOUS = 0x80000000;
        private const uint ES_SYSTEM_REQUIRED = 0x00000001;

        public Form1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Restores the whole window from cf and Tasks.mdb in a fixed order. Some later steps call
        /// handlers such as StartTasks or btnRandomPlayMusic_Click, which act on lists and grids
        /// filled earlier in this method.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            // This must come first, since every cf read below goes to this file.
            cf.fileName = AppDomain.CurrentDomain.BaseDirectory + "\\config.lst";

            // 注册检查；未注册时记录使用次数
            gbRegistered = RegistrationCheck.IsValid(GetJiQiMa(), cf["RegistrationCode"].Trim());
            if (!gbRegistered)
            {
                // A missing or non-numeric value leaves gnUseTime at 0, so the stored count
                // becomes 1. A stored "4" becomes "5".
                int.TryParse(cf["UseTime"].Trim(), out gnUseTime);
                cf["UseTime"] = (gnUseTime + 1).ToString();
            }

            // 音乐库文件夹
            string sMusicFolder = Application.StartupPath + @"\music";
            // The music folder beside the executable is also the fallback start folder of the file
            // dialog in btnMusicPath_Click.
            if (!Directory.Exists(sMusicFolder))
            {
                Directory.CreateDirectory(sMusicFolder);
            }

            // 播放方案和任务
            ReadFangAnFromMdb();
            comboBoxPlayFangAn.Text = "默认播放方案";
            ReadShouDongTasksFromMdb();
            // Runs the tab-change handler once, so the starting tab gets the same setup as one the
            // user switches to.
            tabControl1_SelectedIndexChanged(this, EventArgs.Empty);

            // 随机播放列表、重复播放列表
            foreach (string sFile in cf["SuiJiMusic"].Trim().Split(new string[] { "@@" }, StringSplitOptions.RemoveEmptyEntries))
            {
                AddFileToListViewMusicFolder(sFile);
            }
            // Taken after the loop, so it counts only items that AddFileToListViewMusicFolder
            // actually added.
            gnlistViewSuiJiMusicCount = listViewSuiJiMusicList.Items.Count;
            foreach (string sFile in cf["RepeatMusic"].Trim().Split(new string[] { "@@" }, StringSplitOptions.RemoveEmptyEntries))
            {
                AddFileToListViewRepeatMusic(sFile);
            }
            // Unparsable values leave the controls at their designer values. A parsed value must
            // lie within the control's Minimum and Maximum, because NumericUpDown.Value throws
            // when set outside that range.
            decimal dValue;
            if (decimal.TryParse(cf["RepeatMinutes"].Trim(), out dValue)) { nudMinute.Value = dValue; }
            if (decimal.TryParse(cf["RepeatSeconds"].Trim(), out dValue)) { nudSecond.Value = dValue; }
            if (decimal.TryParse(cf["YinLiangSuiJi"].Trim(), out dValue)) { nudYinLiangSuiJi.Value = dValue; }

            sDefaultFilePath = cf["MusicFilePath"].Trim();
            tbSuiJiMusicFilePath.Text = sDefaultFilePath;

            // 播放列表名称
            foreach (string sPlayList in cf["PlayList"].Trim().Split(new string[] { "@@" }, StringSplitOptions.RemoveEmptyEntries))
            {
                listBoxPlayListName.Items.Add(sPlayList);
            }

            // 不按定时播放的日期
            foreach (string sRiQi in cf["RiQi_NoDingShiBoFang"].Trim().Split(new string[] { "@@" }, StringSplitOptions.RemoveEmptyEntries))
            {
                glistsNoDingShiBoFangRiQi.Add(sRiQi);
                // The first column is a 1-based running number: the third date read gets "3".
                ListViewItem item = new ListViewItem((listViewRiQi_NoDingShiBoFang.Items.Count + 1).ToString());
                item.SubItems.Add(sRiQi);
                listViewRiQi_NoDingShiBoFang.Items.Add(item);
            }

            // 每日自动关机
            DateTime dtAutoShutdown;
            if (DateTime.TryParse(cf["AutoShutdownTime"].Trim(), out dtAutoShutdown))
            {
                dtpAutoShutdownEveryday.Value = dtAutoShutdown;
            }
            if ("1" == cf["AutoShutdownEveryDay"].Trim())
            {
                cbAutoShutdown.Checked = true;
                // Goes through the button handler, so the saved shutdown time is armed the same
                // way as a user click.
                btnAutoShutDownEveryday_Click(this, EventArgs.Empty);
            }

            MenuZuiXiaoHua.Checked = ("1" == cf["GuanBiShiZuiXiaoHua"].Trim());

            // 数字钟：通过菜单的事件恢复，使菜单的勾选和时钟一致
            string sColor = cf["Color"].Trim();
            if ("Red" == sColor) { MenuRed_Click(this, EventArgs.Empty); }
            else if ("Green" == sColor) { MenuGreen_Click(this, EventArgs.Empty); }
            else if ("Blue" == sColor) { MenuBlue_Click(this, EventArgs.Empty); }
            // The menu check is set before the click handler runs, so the handler sees the same
            // state as after a user click.
            if ("12" == cf["ClockFormat"].Trim())
            {
                MenuTwelve.Checked = true;
                MenuTwelve_Click(this, EventArgs.Empty);
            }
            else if ("24" == cf["ClockFormat"].Trim())
            {
                MenuTwentyFour.Checked = true;
                MenuTwentyFour_Click(this, EventArgs.Empty);
            }
            // Only these four saved levels are restored; any other value keeps the designer
            // brightness.
            string sLiangDu = cf["LiangDu"].Trim();
            if ("10" == sLiangDu) { menuLiangDuWu_Click(this, EventArgs.Empty); }
            else if ("60" == sLiangDu) { menuLiangDuQian_Click(this, EventArgs.Empty); }
            else if ("90" == sLiangDu) { menuLiangDuNong_Click(this, EventArgs.Empty); }
            else if ("150" == sLiangDu) { menuLiangDuShen_Click(this, EventArgs.Empty); }
            if ("1" == cf["ShowMicroSec"].Trim())
            {
                ShowMicroSec.Checked = true;
                ShowMicroSec_Click(this, EventArgs.Empty);
            }
            if ("1" == cf["ColonBlink"].Trim())
            {
                ColonBlink.Checked = true;
                ColonBlink_Click(this, EventArgs.Empty);
            }
            // 无论显示与否都经过菜单事件，窗体高度由它设定（780 或 515）
            MenuShowDigitalClock.Checked = ("0" != cf["ShowDigitalClock"].Trim());
            MenuShowDigitalClock_Click(this, EventArgs.Empty);

            // 开机自动运行：注册表中是否有该项
            try
            {
                // The Run key under HKEY_LOCAL_MACHINE holds an entry named after the product when
                // autorun is on. If the key cannot be read, the empty catch leaves the checkbox as
                // designed.
                RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run");
                checkBoxAutoRun.Checked = (key != null && key.GetValue(Application.ProductName) != null);
            }
            catch
            {
            }

            // 任务自动运行、随机播放自动运行
            if ("1" == cf["TaskAutoRun"].Trim())
            {
                checkBoxTaskAutoRun.Checked = true;
                // Passing false starts silently: an empty list, past times or no ticked rows just
                // return without a message box at startup.
                StartTasks(false);
            }
            if ("1" == cf["SuiJiAutoRun"].Trim())
            {
                checkBoxSuiJiAutoRun.Checked = true;
                // Random play is started through its button handler, the same path as a user
                // click.
                btnRandomPlayMusic_Click(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// 从数据库读取播放方案
        /// </summary>
        private void ReadFangAnFromMdb()
        {
            // 重新填充时不触发方案切换事件
            comboBoxPlayFangAn.SelectedIndexChanged -= comboBoxPlayFangAn_SelectedIndexChanged;
            gdictFangAnNameAndID.Clear();
            comboBoxPlayFangAn.Items.Clear();
            comboBoxPlayFangAn.SelectedIndexChanged += comboBoxPlayFangAn_SelectedIndexChanged;
            string strMdbPath = Application.StartupPath + "\\Tasks.mdb";
            // Without the file, the map and combo box are left empty, so later lookups by plan
            // name find nothing.
            if (false == File.Exists(strMdbPath))
            {
                MessageBox.Show("找不到数据库：" + strMdbPath, "出错提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            OleDbConnection myConn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + strMdbPath + ";Jet OLEDB:Database Password=YOUR_DATABASE_PASSWORD");
            try
            {
                myConn.Open();
                OleDbCommand myCmd = myConn.CreateCommand();
                myCmd.CommandText = "select * from fangan order by id asc";
                OleDbDataReader myReader = myCmd.ExecuteReader();
                while (myReader.Read())
                {
                    // Column 0 is the plan id and column 1 its name, read in id order, so the
                    // combo box order follows the table.
                    gdictFangAnNameAndID[myReader[1].ToString()] = myReader[0].ToString();
                    comboBoxPlayFangAn.Items.Add(myReader[1].ToString());
                }
                myConn.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("加载数据库时（播放方案表）遇到小问题，请继续：" + ex.Message, "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Close on a connection that is already closed does nothing, so closing both in
                // try and in finally is harmless.
                myConn.Close();
            }
        }

        /// <summary>
        /// 从数据库读取该播放方案的定时播放任务
        /// </summary>
        private void ReadTasksFromMdb(string sFangAnID)
        {
            string strMdbPath = Application.StartupPath + "\\Tasks.mdb";
            if (false == File.Exists(strMdbPath))
            {
                MessageBox.Show("找不到数据库：" + strMdbPath, "出错提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            OleDbConnection myConn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + strMdbPath + ";Jet OLEDB:Database Password=YOUR_DATABASE_PASSWORD");
            try
            {
                myConn.Open();
                // OLE DB binds "?" markers by position, not by parameter name, so the order of the
                // AddWithValue calls is what matters.
                OleDbCommand myCmd = new OleDbCommand("select * from tasks where FangAnID = ? order by id asc", myConn);
                myCmd.Parameters.AddWithValue("@FangAnID", sFangAnID);
                OleDbDataReader myReader = myCmd.ExecuteReader();
                while (myReader.Read())
                {
                    // tasks: id,Checked,Name,TaskTime,RunType,Weekly,Music,StopTime,PlayListMode,FangAnID,YinLiang
                    dataGridViewTasks.Rows.Add(myReader[0], Convert.ToInt32(myReader[1]) == 1, myReader[2], myReader[3], myReader[7],
                        myReader[4], myReader[5], myReader[6], myReader[8], myReader[10]);
                }
                myConn.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("加载数据库时（自动任务表）遇到小问题，请继续：" + ex.Message, "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                myConn.Close();
            }
        }

        /// <summary>
        /// 从数据库读取手动播放任务
        /// </summary>
        private void ReadShouDongTasksFromMdb()
        {
            string strMdbPath = Application.StartupPath + "\\Tasks.mdb";
            if (false == File.Exists(strMdbPath))
            {
                MessageBox.Show("找不到数据库：" + strMdbPath, "出错提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            OleDbConnection myConn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + strMdbPath + ";Jet OLEDB:Database Password=YOUR_DATABASE_PASSWORD");
            try
            {
                myConn.Open();
                OleDbCommand myCmd = myConn.CreateCommand();
                myCmd.CommandText = "select * from ShouDongTasks order by id asc";
                OleDbDataReader myReader = myCmd.ExecuteReader();
                while (myReader.Read())
                {
                    // ShouDongTasks: id,Name,Music,StopTime,PlayListMode
                    dataGridViewShouDong.Rows.Add(myReader[0], myReader[1], myReader[2], myReader[3], myReader[4]);
                }
                myConn.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("加载数据库时（手动任务表）遇到小问题，请继续：" + ex.Message, "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                myConn.Close();
            }
        }

        /// <summary>
        /// 用随机播放的播放器播放音乐：按@@分隔的音乐列表，或者一个音乐文件
        /// </summary>
        protected void PlayMusic(string sMusic, int nYinLiang, bool bShuffle, bool bLoop)
        {
            StopAllMediaPlayers();
            // 播放列表占用了随机播放的播放器，随机播放模式就此结束
            gbRandomStarted = false;
            sMusic = sMusic.Trim();
            if (string.IsNullOrEmpty(sMusic)) return;
            axWindowsMediaPlayerSuiJi.settings.volume = nYinLiang;
            // If none of the three channel buttons is checked, the balance keeps its previous
            // value.
            if (rbShengDaoJunHeng.Checked)
            {
                axWindowsMediaPlayerSuiJi.settings.balance = 0;
            }
            else if (rbShengDaoZuo.Checked)
            {
                axWindowsMediaPlayerSuiJi.settings.balance = -1;
            }
            else if (rbShengDaoYou.Checked)
            {
                axWindowsMediaPlayerSuiJi.settings.balance = 1;
            }
            try
            {
                // A fresh playlist replaces whatever the player held, so a new call never mixes
                // with files from an earlier one.
                axWindowsMediaPlayerSuiJi.currentPlaylist = axWindowsMediaPlayerSuiJi.newPlaylist("playlistSJ", "");
                // Each "@@"-separated path is appended in order; the trailing separator yields no
                // empty entry.
                foreach (string sMusicFile in sMusic.Split(new string[] { "@@" }, StringSplitOptions.RemoveEmptyEntries))
                {
                    axWindowsMediaPlayerSuiJi.currentPlaylist.appendItem(axWindowsMediaPlayerSuiJi.newMedia(sMusicFile));
                }
                axWindowsMediaPlayerSuiJi.settings.setMode("shuffle", bShuffle);
                axWindowsMediaPlayerSuiJi.settings.setMode("loop", bLoop);
                axWindowsMediaPlayerSuiJi.Ctlcontrols.play();
            }
            catch (Exception)
            {
                // Any failure from the player control, such as a path it cannot open, ends up here
                // instead of stopping the program.
                MessageBox.Show("播放出错！请重新选择音乐文件！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// 停止所有播放器
        /// </summary>
        private void StopAllMediaPlayers()
        {
            // The three players (random/playlist, repeat, manual) are stopped together, so only
            // one source plays after a new start.
            axWindowsMediaPlayerSuiJi.Ctlcontrols.stop();
            axWindowsMediaPlayerChongFu.Ctlcontrols.stop();
            axWindowsMediaPlayerShouDong.Ctlcontrols.stop();
        }

        /// <summary>
        /// 阻止电脑休眠：true 阻止；false 恢复
        /// </summary>
        private void ZuZhiPCXiuMian(bool bZuZhi)
        {
            // Each call replaces the thread's previous request, so true then false leaves no
            // request active.
            if (bZuZhi)
            {
                SetThreadExecutionState(ES_CONTINUOUS | ES_SYSTEM_REQUIRED);
            }
            else
            {
                SetThreadExecutionState(ES_CONTINUOUS);
            }
        }

        /// <summary>
        /// 浏览音乐文件，添加到任务的音乐列表
        /// </summary>
        private void btnMusicPath_Click(object sender, EventArgs e)
        {
            // Only the chosen file's folder is remembered, and the file goes to the task music
            // list through AddFileToListViewTaskMusic.
            OpenFileDialog dialog = new OpenFileDialog();
            if (!string.IsNullOrEmpty(gsMusicDialogPath) && Directory.Exists(gsMusicDialogPath))
            {
                dialog.InitialDirectory = gsMusicDialogPath;
            }
            else
            {
                dialog.InitialDirectory = Application.StartupPath + @"\music";
            }
            dialog.Filter = "mp3-wav-wma-mp4(*.mp3;*.wav;*.wma;*.mp4)|*.mp3;*.wav;*.wma;*.mp4";
            // Restores the process working directory after the dialog closes, so relative paths
            // elsewhere are not affected by the folder browsed to.
            dialog.RestoreDirectory = true;
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                gsMusicDialogPath = Path.GetDirectoryName(dialog.FileName);
                AddFileToListViewTaskMusic(dialog.FileName);
            }
        }

        /// <summary>
        /// 收缩或展开任务列表
        /// </summary>
        private void btnSuoFang_Click(object sender, EventArgs e)
        {
            // The button text is the only record of the state: "收缩任务" means the grid is expanded
            // now and the click collapses it to 114 pixels.
            if ("收缩任务" == btnSuoFang.Text)
            {
                dataGridViewTasks.Height = 114;
                btnSuoFang.Text = "展开任务";
            }
            else
            {
                // Expanding fills the parent from the grid's top edge down, leaving a 6-pixel
                // margin at the bottom.
                dataGridViewTasks.Height = dataGridViewTasks.Parent.ClientSize.Height - dataGridViewTasks.Top - 6;
                btnSuoFang.Text = "收缩任务";
            }
        }

        /// <summary>
        /// Puts the manual-task editor back into add mode by restoring the button text that its add
        /// handler checks.
        /// </summary>
        private void btnCancelModifyShouDong_Click(object sender, EventArgs e)
        {
            this.btnAddTaskShouDong.Text = "添加任务";
            this.btnCancelModifyShouDong.Visible = false;
        }

        /// <summary>
        /// One handler for two modes, chosen by the button text: "添加任务" inserts a new row, and
        /// "修改任务" updates dataGridViewTasks.CurrentRow. Both modes validate the fields, build the
        /// same strings, write the music list to cf under the task name and save to Tasks.mdb.
        /// </summary>
        private void btnAddTask_Click(object sender, EventArgs e)
        {
            if ("添加任务" == btnAddTask.Text)
            {
                //添加任务
                int iDataGridViewTasksRowsCount = dataGridViewTasks.RowCount;
                // Unregistered copies may keep at most two rows: a third add is refused once
                // RowCount reaches 2.
                if (false == gbRegistered && iDataGridViewTasksRowsCount >= 2)
                {
                    MessageBox.Show("该软件还没有注册！只可以试用2个播放任务！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }

                // A disabled start button is how the form marks timed tasks as running; StartTasks
                // disables it and btnCancleTasks_Click enables it again.
                if (btnStartTasks.Enabled == false)
                {
                    MessageBox.Show("当前定时播放任务已经启动，请先点击【取消执行】按钮，再添加新任务！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    btnCancleTasks.Focus();
                    return;
                }

                string strTaskName = tbTaskName.Text.Trim();
                if ("" == strTaskName)
                {
                    MessageBox.Show("请输入任务名称！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    tbTaskName.Focus();
                    return;
                }
                if (strTaskName.Length > 40)
                {
                    MessageBox.Show("任务名称太长（不要超过40个汉字），请重新设置！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }

                //得到当前已经定义的任务名称
                GetTaskNamesFromTaskList();
                GetTaskNamesFromTaskListShouDong();
                // Names must be unique across every plan and both task kinds, because a name is
                // the task's cf key and deletion matches rows by name.
                if (glistTaskNames.Contains(strTaskName))
                {
                    MessageBox.Show("定时播放任务列表中已存在该任务名称，请重新输入任务名称！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    tbTaskName.Focus();
                    return;
                }
                if (glistTaskNamesShouDong.Contains(strTaskName))
                {
                    MessageBox.Show("手动播放任务列表中已存在该任务名称，请重新输入任务名称！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    tbTaskName.Focus();
                    return;
                }

                int iMusicFilesCount = listViewTaskMusic.Items.Count;
                if (0 == iMusicFilesCount)
                {
                    MessageBox.Show("请选择音乐文件，或者将音乐文件直接拖入右边的音乐列表框！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    btnMusicPath.Focus();
                    return;
                }
                string strSelectedMusicFiles = string.Empty;
                for (int i = 0; i < iMusicFilesCount; i++)
                {
                    // SubItems[2] holds the file path. Every path is followed by "@@", so two
                    // files give "a.mp3@@b.mp3@@".
                    strSelectedMusicFiles += listViewTaskMusic.Items[i].SubItems[2].Text;
                    strSelectedMusicFiles += "@@";
                }

                string strRunType = "";
                string strTime = "";
                string strWeekly = "周";
                if (rbRunCycle.Checked)
                {
                    strRunType = "循环";
                    // Repeating tasks keep only the time of day; the date part of the picker is
                    // dropped.
                    strTime = dtpWhenToPlay.Value.ToString("HH:mm:ss");
                    if (cbMonday.Checked)
                    {
                        strWeekly = strWeekly + "1,";
                    }
                    if (cbTuesday.Checked)
                    {
                        strWeekly = strWeekly + "2,";
                    }
                    if (cbWednesday.Checked)
                    {
                        strWeekly = strWeekly + "3,";
                    }
                    if (cbThursday.Checked)
                    {
                        strWeekly = strWeekly + "4,";
                    }
                    if (cbFriday.Checked)
                    {
                        strWeekly = strWeekly + "5,";
                    }
                    if (cbSaturday.Checked)
                    {
                        strWeekly = strWeekly + "6,";
                    }
                    if (cbSunday.Checked)
                    {
                        strWeekly = strWeekly + "7,";
                    }
                    // If no weekday was ticked, strWeekly is still the bare "周" prefix.
                    if ("周" == strWeekly)
                    {
                        MessageBox.Show("每周请最少选择一天", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        return;
                    }
                    else
                    {
                        // Cuts the trailing comma: "周1,3,5," becomes "周1,3,5".
                        strWeekly = strWeekly.Substring(0, strWeekly.LastIndexOf(","));
                    }
                }
                else
                {
                    TimeSpan ts = dtpWhenToPlay.Value - DateTime.Now;
                    // A one-time task must lie in the future at the moment of saving; exactly now
                    // counts as past.
                    if (ts.TotalMilliseconds <= 0)
                    {
                        MessageBox.Show("不可以设置过去的时间！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        dtpWhenToPlay.Focus();
                        return;
                    }
                    strRunType = "执行一次";
                    // One-time tasks keep the full date so StartTasks can parse and compare it
                    // with the current time.
                    strTime = dtpWhenToPlay.Value.ToString("yyyy-MM-dd HH:mm:ss");
                }
                string strStopTime = dtpStopPlayTime.Value.ToString("HH:mm:ss");

                //获取当前的音量
                int iYinLiang = decimal.ToInt32(nudYinLiang.Value);

                string strPlayListMode = string.Empty;

                // If none of the four radio buttons is checked, the mode stays empty, and
                // 试听PToolStripMenuItem_Click then plays nothing for this task.
                if (true == rbPlayListShunXuYiCi.Checked)
                {
                    strPlayListMode = "顺序一次";
                }
                else if (true == rbPlayListSuiJiYiCi.Checked)
                {
                    strPlayListMode = "随机一次";
                }
                else if (true == rbPlayListShunXuXunHuan.Checked)
                {
                    strPlayListMode = "顺序循环";
                }
                else if (true == rbPlayListSuiJiXunHuan.Checked)
                {
                    strPlayListMode = "随机循环";
                }

                // The new row has no id yet; it only gets one after the insert and reload below.
                int n = dataGridViewTasks.Rows.Add();
                DataGridViewRow newRow = dataGridViewTasks.Rows[n];
                newRow.Cells["Checked"].Value = true;
                newRow.Cells["TaskName"].Value = strTaskName;
                newRow.Cells["Time"].Value = strTime;
                if (true == cbStopPlayTime.Checked)
                {
                    newRow.Cells["StopTime"].Value = strStopTime;
                }
                else
                {
                    newRow.Cells["StopTime"].Value = "";
                }
                newRow.Cells["RunType"].Value = strRunType;
                newRow.Cells["Weekly"].Value = strWeekly;
                // The grid only shows a "<name>.lst" label; the real file list is the cf entry
                // written next.
                newRow.Cells["Music"].Value = strTaskName + ".lst";

                cf[strTaskName] = strSelectedMusicFiles;

                newRow.Cells["PlayListMode"].Value = strPlayListMode;
                newRow.Cells["YinLiang"].Value = iYinLiang.ToString();

                // Unticked after each save, so the next task has no stop time unless the box is
                // ticked again.
                cbStopPlayTime.Checked = false;

                //保存最新添加的那个任务
                string strFangAnID = string.Empty;
                {
                    DataGridViewRow row = newRow;
                    string strMdbPath = Application.StartupPath + "\\Tasks.mdb";
                    if (false == File.Exists(strMdbPath))
                    {
                        // If the database is gone, this returns without a message, leaving the
                        // grid row and cf entry unsaved.
                        return;
                    }
                    OleDbConnection myConn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + strMdbPath + ";Jet OLEDB:Database Password=YOUR_DATABASE_PASSWORD");
                    try
                    {
                        // An empty plan box files the task under plan id "1". A name missing from
                        // gdictFangAnNameAndID throws KeyNotFoundException, which the catch
                        // reports as an add error.
                        if ("" == comboBoxPlayFangAn.Text)
                        {
                            strFangAnID = "1";
                        }
                        else
                        {
                            strFangAnID = gdictFangAnNameAndID[comboBoxPlayFangAn.Text];
                        }

                        myConn.Open();
                        // The ten "?" markers are filled in the order of the AddWithValue calls
                        // below, which follow the column list.
                        OleDbCommand command = new OleDbCommand("INSERT INTO tasks (Checked,Name,TaskTime,RunType,Weekly,Music,StopTime,PlayListMode,FangAnID,YinLiang) values (?,?,?,?,?,?,?,?,?,?)", myConn);
                        // The ticked state is stored as text: true becomes "1".
                        command.Parameters.AddWithValue("@Checked", Convert.ToInt32(row.Cells["Checked"].Value).ToString());
                        command.Parameters.AddWithValue("@Name", row.Cells["TaskName"].Value.ToString());
                        command.Parameters.AddWithValue("@TaskTime", row.Cells["Time"].Value.ToString());
                        command.Parameters.AddWithValue("@RunType", row.Cells["RunType"].Value.ToString());
                        command.Parameters.AddWithValue("@Weekly", row.Cells["Weekly"].Value.ToString());
                        command.Parameters.AddWithValue("@Music", row.Cells["Music"].Value.ToString());
                        command.Parameters.AddWithValue("@StopTime", row.Cells["StopTime"].Value.ToString());
                        command.Parameters.AddWithValue("@PlayListMode", row.Cells["PlayListMode"].Value.ToString());
                        command.Parameters.AddWithValue("@FangAnID", strFangAnID);
                        command.Parameters.AddWithValue("@YinLiang", row.Cells["YinLiang"].Value.ToString());
                        command.ExecuteNonQuery();
                        myConn.Close();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, "添加任务异常", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    finally
                    {
                        myConn.Close();
                    }
                }

                {
                    // The grid is rebuilt from the table, so the new row gains its database id,
                    // which edit mode needs for its UPDATE.
                    dataGridViewTasks.Rows.Clear();
                    // The plan the task was filed under above, "1" when none was selected.
                    ReadTasksFromMdb(strFangAnID);
                    // With more than one row, the grid scrolls to the last one and selects it.
                    // Rows come back in id order, so that is the task just inserted.
                    if (dataGridViewTasks.Rows.Count > 1)
                    {//如果有多行，那么选中最后一行
                        dataGridViewTasks.FirstDisplayedScrollingRowIndex = dataGridViewTasks.Rows.Count - 1; //滚动条滚到最后一行
                        dataGridViewTasks.Rows[dataGridViewTasks.Rows.Count - 1].Selected = true;
                    }
                }

            }
            else if ("修改任务" == btnAddTask.Text)
            {
                // A row without an id has never been saved, so there is nothing to update.
                if (dataGridViewTasks.CurrentRow.Cells["id"].Value == null)
                {
                    return;
                }
                string strCurrentRowID = dataGridViewTasks.CurrentRow.Cells["id"].Value.ToString();

                if ("" == strCurrentRowID)
                {
                    return;
                }
                string strCurrentRowTaskName = dataGridViewTasks.CurrentRow.Cells["TaskName"].Value.ToString();
                if ("" == strCurrentRowTaskName)
                {
                    return;
                }

                if (btnStartTasks.Enabled == false)
                {
                    MessageBox.Show("当前定时播放任务已经启动，请先点击【取消执行】按钮，再修改任务！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    btnCancleTasks.Focus();
                    return;
                }

                string strTaskName = tbTaskName.Text.Trim();
                if ("" == strTaskName)
                {
                    MessageBox.Show("请输入任务名称！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    tbTaskName.Focus();
                    return;
                }
                //得到当前已经定义的任务名称
                GetTaskNamesFromTaskList();
                GetTaskNamesFromTaskListShouDong();

                // The row's own old name is removed from the list, so saving the task under an
                // unchanged name does not count as a duplicate.
                glistTaskNames.Remove(strCurrentRowTaskName);

                if (glistTaskNames.Contains(strTaskName))
                {
                    MessageBox.Show("定时播放任务列表中已存在该任务名称，请重新输入任务名称！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    tbTaskName.Focus();
                    return;
                }
                if (glistTaskNamesShouDong.Contains(strTaskName))
                {
                    MessageBox.Show("手动播放任务列表中已存在该任务名称，请重新输入任务名称！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    tbTaskName.Focus();
                    return;
                }

                int iMusicFilesCount = listViewTaskMusic.Items.Count;
                if (0 == iMusicFilesCount)
                {
                    MessageBox.Show("请选择音乐文件，或者将音乐文件直接拖入右边的音乐列表框！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    btnMusicPath.Focus();
                    return;
                }
                string strSelectedMusicFiles = string.Empty;
                for (int i = 0; i < iMusicFilesCount; i++)
                {
                    strSelectedMusicFiles += listViewTaskMusic.Items[i].SubItems[2].Text;
                    strSelectedMusicFiles += "@@";
                }

                string strRunType = "";
                string strTime = "";
                string strWeekly = "周";
                if (rbRunCycle.Checked)
                {
                    strRunType = "循环";
                    strTime = dtpWhenToPlay.Value.ToString("HH:mm:ss");
                    if (cbMonday.Checked)
                    {
                        strWeekly = strWeekly + "1,";
                    }
                    if (cbTuesday.Checked)
                    {
                        strWeekly = strWeekly + "2,";
                    }
                    if (cbWednesday.Checked)
                    {
                        strWeekly = strWeekly + "3,";
                    }
                    if (cbThursday.Checked)
                    {
                        strWeekly = strWeekly + "4,";
                    }
                    if (cbFriday.Checked)
                    {
                        strWeekly = strWeekly + "5,";
                    }
                    if (cbSaturday.Checked)
                    {
                        strWeekly = strWeekly + "6,";
                    }
                    if (cbSunday.Checked)
                    {
                        strWeekly = strWeekly + "7,";
                    }
                    if ("周" == strWeekly)
                    {
                        MessageBox.Show("每周请最少选择一天", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        return;
                    }
                    else
                    {
                        strWeekly = strWeekly.Substring(0, strWeekly.LastIndexOf(","));
                    }
                }
                else
                {
                    TimeSpan ts = dtpWhenToPlay.Value - DateTime.Now;
                    if (ts.TotalMilliseconds <= 0)
                    {
                        MessageBox.Show("不可以设置过去的时间！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        dtpWhenToPlay.Focus();
                        return;
                    }
                    strRunType = "执行一次";
                    strTime = dtpWhenToPlay.Value.ToString("yyyy-MM-dd HH:mm:ss");
                }
                string strStopTime = dtpStopPlayTime.Value.ToString("HH:mm:ss");

                //获取当前的音量
                int iYinLiang = decimal.ToInt32(nudYinLiang.Value);

                string strPlayListMode = string.Empty;

                if (true == rbPlayListShunXuYiCi.Checked)
                {
                    strPlayListMode = "顺序一次";
                }
                else if (true == rbPlayListSuiJiYiCi.Checked)
                {
                    strPlayListMode = "随机一次";
                }
                else if (true == rbPlayListShunXuXunHuan.Checked)
                {
                    strPlayListMode = "顺序循环";
                }
                else if (true == rbPlayListSuiJiXunHuan.Checked)
                {
                    strPlayListMode = "随机循环";
                }

                DataGridViewRow row = dataGridViewTasks.CurrentRow;
                row.Cells["Checked"].Value = true;
                row.Cells["TaskName"].Value = strTaskName;
                row.Cells["Time"].Value = strTime;
                if (true == cbStopPlayTime.Checked)
                {
                    row.Cells["StopTime"].Value = strStopTime;
                }
                else
                {
                    row.Cells["StopTime"].Value = "";
                    // Unlike the add branch, which reads the grid cell, this branch sends
                    // strStopTime itself to the database, so it is cleared here to match the empty
                    // cell.
                    strStopTime = "";
                }
                row.Cells["RunType"].Value = strRunType;
                row.Cells["Weekly"].Value = strWeekly;
                row.Cells["Music"].Value = strTaskName + ".lst";

                cf[strTaskName] = strSelectedMusicFiles;

                row.Cells["PlayListMode"].Value = strPlayListMode;
                row.Cells["YinLiang"].Value = iYinLiang.ToString();

                cbStopPlayTime.Checked = false;

                string strMdbPath = Application.StartupPath + "\\Tasks.mdb";
                if (false == File.Exists(strMdbPath))
                {
                    return;
                }
                OleDbConnection myConn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + strMdbPath + ";Jet OLEDB:Database Password=YOUR_DATABASE_PASSWORD");
                try
                {
                    myConn.Open();
                    // The UPDATE also ticks the task, as the grid row was set to ticked above. The
                    // id is the last "?" marker, so it is added last.
                    OleDbCommand command = new OleDbCommand("UPDATE tasks SET Checked='1',Name=?,TaskTime=?,RunType=?,Weekly=?,Music=?,StopTime=?,PlayListMode=?,YinLiang=? WHERE id=?", myConn);
                    command.Parameters.AddWithValue("@Name", strTaskName);
                    command.Parameters.AddWithValue("@TaskTime", strTime);
                    command.Parameters.AddWithValue("@RunType", strRunType);
                    command.Parameters.AddWithValue("@Weekly", strWeekly);
                    command.Parameters.AddWithValue("@Music", strTaskName + ".lst");
                    command.Parameters.AddWithValue("@StopTime", strStopTime);
                    command.Parameters.AddWithValue("@PlayListMode", strPlayListMode);
                    command.Parameters.AddWithValue("@YinLiang", iYinLiang.ToString());
                    command.Parameters.AddWithValue("@id", Convert.ToInt32(strCurrentRowID));
                    command.ExecuteNonQuery();
                    myConn.Close();
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "异常提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Returning here keeps the button in edit mode, so the same values can be
                    // saved again.
                    return;
                }
                finally
                {
                    myConn.Close();
                }

                // A failed UPDATE has returned above, in edit mode.
                MessageBox.Show("修改任务成功！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                // Back to add mode only after a successful save.
                btnAddTask.Text = "添加任务";
                btnCancelModify.Visible = false;
            }
        }

        /// <summary>
        /// Looping plays only end at a stop time or when another task starts, hence the warning as
        /// soon as this mode is picked.
        /// </summary>
        private void RbPlayListShunXuXunHuan_Click(object sender, EventArgs e)
        {
            if (true == this.rbPlayListShunXuXunHuan.Checked)
            {
                MessageBox.Show("选择该模式时，请设置停止时间！否则，该任务会一直播放音乐直到下一个任务开始执行！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Same warning for random looping.
        /// </summary>
        private void RbPlayListSuiJiXunHuan_Click(object sender, EventArgs e)
        {
            if (true == this.rbPlayListSuiJiXunHuan.Checked)
            {
                MessageBox.Show("选择该模式时，请设置停止时间！否则，该任务会一直播放音乐直到下一个任务开始执行！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Leaves edit mode without saving; the grid row keeps its old values.
        /// </summary>
        private void BtnCancelModify_Click(object sender, EventArgs e)
        {
            this.btnAddTask.Text = "添加任务";
            this.btnCancelModify.Visible = false;
        }

        /// <summary>
        /// Deletes the selected rows from the grid, from the tasks table and from cf. It is refused
        /// while tasks run, since glistTasks would still hold them.
        /// </summary>
        private void 删除ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (btnStartTasks.Enabled == false)
            {
                MessageBox.Show("当前定时播放任务已经启动，请先点击【取消执行】按钮，再删除任务！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                btnCancleTasks.Focus();
                return;
            }

            DataGridViewSelectedRowCollection sDRC = dataGridViewTasks.SelectedRows;
            if (sDRC.Count == 0)
            {
                return;
            }

            if (DialogResult.Yes == MessageBox.Show("是否要删除选中行的任务？", "删除确认", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1))
            {
                string strMdbPath = Application.StartupPath + "\\Tasks.mdb";
                if (false == File.Exists(strMdbPath))
                {
                    MessageBox.Show("删除任务时出错：找不到数据库" + strMdbPath, "出错提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                OleDbConnection conn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + strMdbPath + ";Jet OLEDB:Database Password=YOUR_DATABASE_PASSWORD");
                string strTaskName = "";
                try
                {
                    conn.Open();
                    // Rows are deleted by Name, not id; the add and edit paths refuse a name
                    // already in the tasks table, so a name matches one row. Rows handled before
                    // an exception stay deleted.
                    foreach (DataGridViewRow dgvr in sDRC)
                    {
                        strTaskName = dgvr.Cells["TaskName"].Value.ToString();
                        // Clears the task's music list in cf so that the key no longer plays
                        // anything.
                        cf[strTaskName] = "";
                        OleDbCommand cmd = new OleDbCommand("Delete * from tasks where Name = ?", conn);
                        cmd.Parameters.AddWithValue("@Name", dgvr.Cells["TaskName"].Value.ToString());
                        cmd.ExecuteNonQuery();

                        dataGridViewTasks.Rows.Remove(dgvr);

                    }
                    conn.Close();
                }
                catch (Exception exp)
                {
                    MessageBox.Show(exp.Message, "异常提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    conn.Close();
                }
            }
        }
        /// <summary>
        /// Empties the grid, the matching table rows and the cf music lists for every task shown,
        /// which are the rows of the current plan.
        /// </summary>
        private void 清空ToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (btnStartTasks.Enabled == false)
            {
                MessageBox.Show("当前定时播放任务已经启动，请先点击【取消执行】按钮，再清空任务！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                btnCancleTasks.Focus();
                return;
            }

            int iRowCount = dataGridViewTasks.RowCount;
            if (iRowCount == 0)
            {
                return;
            }

            if (DialogResult.Yes == MessageBox.Show("是否要清空所有任务？", "删除确认", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1))
            {
                string strMdbPath = Application.StartupPath + "\\Tasks.mdb";
                if (false == File.Exists(strMdbPath))
                {
                    MessageBox.Show("清空数据库时出错：找不到数据库" + strMdbPath, "出错提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                OleDbConnection conn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + strMdbPath + ";Jet OLEDB:Database Password=YOUR_DATABASE_PASSWORD");
                string strTaskName = "";
                try
                {
                    conn.Open();
                    // Row 0 is taken each pass because RemoveAt(0) shifts the rest up. With 3
                    // rows, the three passes delete the first, second and third original rows.
                    for (int i = 0; i < iRowCount; i++)
                    {
                        strTaskName = dataGridViewTasks.Rows[0].Cells["TaskName"].Value.ToString();
                        cf[strTaskName] = "";
                        OleDbCommand cmd = new OleDbCommand("Delete * from tasks where Name = ?", conn);
                        cmd.Parameters.AddWithValue("@Name", strTaskName);
                        cmd.ExecuteNonQuery();

                        dataGridViewTasks.Rows.RemoveAt(0);
                    }
                    conn.Close();
                }
                catch (Exception exp)
                {
                    MessageBox.Show(exp.Message, "异常提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    conn.Close();
                }
            }
        }

        /// <summary>
        /// Only switches btnAddTask_Click into edit mode. That handler then writes whatever the
        /// input fields hold into dataGridViewTasks.CurrentRow when it is pressed.
        /// </summary>
        private void 修改任务MToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.dataGridViewTasks.RowCount == 0)
            {
                return;
            }

            // Collapses an expanded grid the same way btnSuoFang_Click does.
            if ("收缩任务" == this.btnSuoFang.Text)
            {
                this.dataGridViewTasks.Height = 114;
                this.btnSuoFang.Text = "展开任务";
            }

            this.btnAddTask.Text = "修改任务";
            this.btnCancelModify.Visible = true;
        }

        /// <summary>
        /// Plays the current task now, without the timer, using its saved files, volume and play
        /// mode. It is refused while random, repeat or manual play runs, and appends a line to
        /// rtbTasksRecord.
        /// </summary>
        private void 试听PToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (this.dataGridViewTasks.SelectedRows.Count == 0)
            {
                return;
            }

            if (true == this.gbRandomStarted)
            {
                MessageBox.Show("已经开启了【随机播放音乐】模式，请先关闭，再开始执行本功能！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            // A disabled start button means repeat play is running, just as btnStartShouDong
            // disabled means manual play is running.
            if (false == this.btnStartRepeatMusic.Enabled)
            {
                MessageBox.Show("已经开启了【重复播放音乐】模式，请先关闭，再开始执行本功能！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            if (false == this.btnStartShouDong.Enabled)
            {
                MessageBox.Show("已经开启了【手动播放任务】模式，请先关闭，再开始执行本功能！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            string strTaskName = dataGridViewTasks.CurrentRow.Cells["TaskName"].Value.ToString();
            if ("" == strTaskName)
            {
                return;
            }

            // The task name is the cf key of its "@@"-joined file list; an empty list means
            // nothing to play.
            string strTaskFilesPath = this.cf[strTaskName];
            if (string.IsNullOrEmpty(strTaskFilesPath))
            {
                return;
            }

            int iTaskYinLiang = Convert.ToInt32(dataGridViewTasks.CurrentRow.Cells["YinLiang"].Value.ToString());

            string strLogTime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

            string strPlayListMode = "";
            strPlayListMode = dataGridViewTasks.CurrentRow.Cells["PlayListMode"].Value.ToString();
            // The four modes map onto PlayMusic's shuffle and loop flags: "顺序一次" is neither,
            // "随机一次" shuffle only, "顺序循环" loop only and "随机循环" both. Any other value plays nothing
            // but is still logged below.
            if ("顺序一次" == strPlayListMode)
            {
                PlayMusic(strTaskFilesPath, iTaskYinLiang, false, false);
            }
            else if ("随机一次" == strPlayListMode)
            {
                PlayMusic(strTaskFilesPath, iTaskYinLiang, true, false);
            }
            else if ("顺序循环" == strPlayListMode)
            {
                PlayMusic(strTaskFilesPath, iTaskYinLiang, false, true);
                MessageBox.Show("顺序播放循环模式：建议设置停止时间！否则，该任务会一直播放音乐直到下一个任务开始执行！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            else if ("随机循环" == strPlayListMode)
            {
                PlayMusic(strTaskFilesPath, iTaskYinLiang, true, true);
                MessageBox.Show("随机播放循环模式：建议设置停止时间！否则，该任务会一直播放音乐直到下一个任务开始执行！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }

            this.rtbTasksRecord.AppendText(strLogTime + "\r\n");
            this.rtbTasksRecord.AppendText("试听任务： " + strTaskName + "\r\n");
        }

        /// <summary>
        /// 得到当前已经定义的任务名称
        /// </summary>
        private void GetTaskNamesFromTaskList()
        {
            glistTaskNames.Clear();
            string strMdbPath = Application.StartupPath + "\\Tasks.mdb";
            if (false == File.Exists(strMdbPath))
            {
                MessageBox.Show("找不到数据库：" + strMdbPath, "出错提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            OleDbConnection myConn = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + strMdbPath + ";Jet OLEDB:Database Password=YOUR_DATABASE_PASSWORD");
            try
            {
                myConn.Open();
                OleDbCommand myCmd = myConn.CreateCommand();
                myCmd.CommandText = "select * from tasks order by id asc";
                OleDbDataReader myReader = myCmd.ExecuteReader();
                while (myReader.Read())
                {
                    this.glistTaskNames.Add(myReader[2].ToString());
                }
                myConn.Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show("加载数据库时（自动任务表）遇到小问题，请继续：" + ex.Message, "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                myConn.Close();
            }
        }

        /// <summary>
        /// The timed task timer and manual play are kept apart, so starting from the button is
        /// refused while manual play runs.
        /// </summary>
        private void btnStartTasks_Click(object sender, EventArgs e)
        {
            if (false == this.btnStartShouDong.Enabled)
            {
                MessageBox.Show("已经开启了【手动播放任务】模式，请先关闭，再开始执行本功能！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }

            StartTasks(true);
        }

        /// <summary>
        /// bIsShouDong is true for a button click and false for the autostart in Form1_Load. Only
        /// the click shows messages; the checks and the early returns are the same for both.
        /// </summary>
        private void StartTasks(bool bIsShouDong)
        {
            int iTasksCount = dataGridViewTasks.RowCount;
            if (0 == iTasksCount)
            {
                if (true == bIsShouDong)
                {
                    MessageBox.Show("定时播放任务列表为空，请在下面添加任务！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                return;
            }

            if (false == gbRegistered)
            {
                // Unregistered copies refuse to run more than two rows, even though they might
                // have been created some other way.
                if (iTasksCount > 2)
                {
                    MessageBox.Show("您还没有注册，却多于2个任务，本次定时播放任务不执行，请联系作者！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }
            }

            glistTasks.Clear();
            gListTaskStopTimes.Clear();

            // A click on a 执行 box is committed only when the grid ends its edit.
            dataGridViewTasks.EndEdit();
            for (int i = 0; i < iTasksCount; i++)
            {
                DataGridViewRow row = dataGridViewTasks.Rows[i];
                // Only rows whose Checked box is ticked (true) are loaded. The add and edit paths
                // always tick it.
                if (Convert.ToBoolean(row.Cells["Checked"].Value))
                {
                    structTask task = new structTask();
                    task.sName = "";
                    task.sTime = "";
                    task.sStopTime = "";
                    task.sRunType = "";
                    task.sWeekly = "";
                    task.sMusic = "";
                    task.sPlayListMode = "顺序一次";
                    task.nYinLiang = 100;
                    //自动播放任务都加载到内存后，后续程序就直接从内存取值来执行
                    //不读取文件，也不从数据库查询

                    task.sName = row.Cells["TaskName"].Value.ToString();
                    task.sTime = row.Cells["Time"].Value.ToString();
                    task.sRunType = row.Cells["RunType"].Value.ToString();
                    // Only one-time tasks are parsed here; repeating tasks hold "HH:mm:ss" and are
                    // not compared with now.
                    if ("循环" != task.sRunType)
                    {
                        // One-time tasks already in the past are skipped rather than stopping the
                        // start: with two ticked rows, one of them past, one task still runs.
                        if (Convert.ToDateTime(task.sTime) < DateTime.Now)
                        {
                            if (true == bIsShouDong)
                            {
                                MessageBox.Show(task.sName + "：该任务时间为过去时，无法执行！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                            }
                            continue;
                        }
                    }
                    task.sStopTime = row.Cells["StopTime"].Value.ToString();
                    task.sWeekly = row.Cells["Weekly"].Value.ToString();
                    task.sMusic = row.Cells["Music"].Value.ToString();
                    task.sPlayListMode = row.Cells["PlayListMode"].Value.ToString();
                    // The volume cell is text from the table or from btnAddTask_Click; a
                    // non-number throws here.
                    task.nYinLiang = Convert.ToInt32(row.Cells["YinLiang"].Value.ToString());
                    task.bIsPlaying = false;
                    this.glistTasks.Add(task);
                    this.gListTaskStopTimes.Add(task.sStopTime);
                }
            }
            // No ticked row, or only past ones, means nothing to run. The timer is not started and
            // the button stays enabled.
            if (0 == this.glistTasks.Count)
            {
                if (true == bIsShouDong)
                {
                    MessageBox.Show("您没有选择需要执行的任务，请勾选需要执行的任务！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                return;
            }

            // Disabling the button is the running flag that the add, edit, delete, clear and
            // preview handlers check.
            btnStartTasks.Enabled = false;
            timerTasks.Start();

            if (true == bIsShouDong)
            {
                MessageBox.Show("定时播放方案【" + comboBoxPlayFangAn.Text + "】" + this.glistTasks.Count.ToString() + "个任务已经开始运行！如需停止，请点击【取消执行】！", "消息提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }

            // Locking the plan box keeps the grid on the plan whose tasks were loaded into
            // glistTasks.
            comboBoxPlayFangAn.Enabled = false;

            ZuZhiPCXiuMian(true);
        }

        /// <summary>
        /// Undoes StartTasks: it stops the timer, re-enables the start button and the plan box, and
        /// ends the keep-awake request. glistTasks keeps its items until the next start clears
        /// them.
        /// </summary>
        private void btnCancleTasks_Click(object sender, EventArgs e)
        {
            timerTasks.Stop();
            btnStartTasks.Enabled = true;

            comboBoxPlayFangAn.Enabled = true;

            ZuZhiPCXiuMian(false);
        }
    }
}
