/*
 * UI tests that drive the real main form through the App helper. Each test clicks buttons, drops
 * files into list handlers, sets controls and then checks control state, the log box, the config
 * values, the task table or the command log. App.WaitUntil polls for results that depend on
 * timers. Tests that check persistence close the first form and open a new App(false). Values set
 * in the first session are expected back in the second, which shows that closing saves the
 * settings and starting loads them.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AxWMPLib;
using Microsoft.Win32;
using SriClocks;
using Xunit;

namespace PlayMusicByTimer.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void StopPlayTime_StopsThePlayersAtItsTime()
        {
            // Only the one dropped long file is queued, so playback status is checked on the same
            // player that the stop timer must later halt.
            using (App app = new App())
            {
                app.Drop("ListViewMusicFolder_DragDrop", App.Wav("long.wav", 20000));
                app.Click("btnPlayMusicYiCi");
                AxWindowsMediaPlayer player = app.Get<AxWindowsMediaPlayer>("axWindowsMediaPlayerSuiJi");
                Assert.Contains("正在播放", player.status);

                // The stop time is two seconds ahead. Checking the box must lock the picker, and
                // the timer has to stop the player on its own within the wait.
                app.Get<DateTimePicker>("dtpStopPlayMusic1").Value = DateTime.Now.AddSeconds(2);
                app.Get<CheckBox>("cbStopPlayMusic1").Checked = true;
                Assert.False(app.Get<DateTimePicker>("dtpStopPlayMusic1").Enabled);
                Assert.True(App.WaitUntil(() => !player.status.Contains("正在播放")));
                Assert.Contains("停止播放音乐", app.Get<RichTextBox>("rtbTasksRecord").Text);

                // Unchecking must remove the stored stop time and turn off its timer. Otherwise a
                // stale entry could stop playback again later.
                app.Get<CheckBox>("cbStopPlayMusic1").Checked = false;
                Assert.Equal(0, app.Count("gListStopTimes"));
                Assert.False(app.Get<Timer>("timerStopPlayMusic").Enabled);
            }
        }

        [Fact]
        public void Shutdown_SendsTheCommandUnderThirtySecondsAndCancels()
        {
            using (App app = new App())
            {
                // A time in the past is rejected with a message, and the button stays usable for
                // the valid attempt that follows.
                DateTimePicker when = app.Get<DateTimePicker>("dtpZdsj");
                when.Value = DateTime.Now.AddMinutes(-1);
                app.Click("btnAutoShutdown");
                Assert.True(app.Said("不可以设置过去的时间！"));

                // With 32 seconds left, the countdown label must reach the 30s range. The shutdown
                // command with a 30 second delay then appears in the command log once the
                // remaining time falls under thirty seconds, as the test name states.
                when.Value = DateTime.Now.AddSeconds(32);
                app.Click("btnAutoShutdown");
                Assert.False(app.Get<Button>("btnAutoShutdown").Enabled);
                ToolStripStatusLabel label = app.Get<ToolStripStatusLabel>("toolStripStatusLabel2");
                Assert.True(App.WaitUntil(() => label.Text.StartsWith("离关机还有：0天0小时0分钟3")));
                Assert.True(App.WaitUntil(() => File.Exists(App.CmdLog) && File.ReadAllText(App.CmdLog).Contains("shutdown -s -f -t 30")));
                // Cancelling must send the abort command and clear the label. The count check then
                // shows that the shutdown line was written only once, not once per timer tick.
                app.Click("btnCancelShutdown");
                Assert.True(App.WaitUntil(() => File.ReadAllText(App.CmdLog).Contains("shutdown -a")));
                Assert.Equal("", label.Text);
                Assert.Equal(1, File.ReadAllLines(App.CmdLog).Count(l => l == "shutdown -s -f -t 30"));

                // The daily shutdown at 31 seconds ahead goes through the same path, so a second
                // identical command line is expected. The enabled box is also saved as "1".
                app.Get<DateTimePicker>("dtpAutoShutdownEveryday").Value = DateTime.Now.AddSeconds(31);
                app.Get<CheckBox>("cbAutoShutdown").Checked = true;
                app.Click("btnAutoShutdownEveryday");
                Assert.Equal("1", app.Config("AutoShutdownEveryDay"));
                Assert.True(App.WaitUntil(() => File.ReadAllLines(App.CmdLog).Count(l => l == "shutdown -s -f -t 30") == 2));
                app.Form.Close();
            }
            // After the restart the daily shutdown is still armed, with the box checked and the
            // button disabled, until it is cancelled.
            using (App app = new App(false))
            {
                Assert.True(app.Get<CheckBox>("cbAutoShutdown").Checked);
                Assert.False(app.Get<Button>("btnAutoShutdownEveryday").Enabled);
                app.Click("btnCancelShutDownEveryday");
                Assert.True(app.Get<Button>("btnAutoShutdownEveryday").Enabled);
            }
        }

        [Fact]
        public void SkipDate_KeepsARecurringTaskFromPlayingThatDay()
        {
            App.Fresh();
            DateTime now = DateTime.Now;
            // The seeded task is due three seconds from now on today's weekday. It would play
            // today unless the skip date stops it.
            App.SeedTask("课间", now.AddSeconds(3).ToString("HH:mm:ss"), "循环", "周" + App.Weekday(now), "", App.Wav("a.wav", 2000) + "@@");
            using (App app = new App(false))
            {
                // Adding, deleting and re-adding today checks that deleting clears the
                // duplicate-date check, so no "already added" message appears.
                app.Get<DateTimePicker>("dtpNoDingShiBoFang").Value = DateTime.Today;
                app.Click("btnAddNoPlayRiQi");
                app.SelectItems("listViewRiQi_NoDingShiBoFang", 0);
                app.Click("删除DToolStripMenuItem4");
                app.Click("btnAddNoPlayRiQi");
                Assert.False(app.Said("您已经添加过该日期"));
                Assert.Equal(new[] { DateTime.Today.ToString("yyyy-MM-dd") }, app.Column("listViewRiQi_NoDingShiBoFang", 1));
                CheckBox enable = app.Get<CheckBox>("cbNoDingShiBoFang");
                enable.Checked = true;
                // Setting Checked in code does not raise a WinForms Click event, so the Click
                // handler is called directly to apply the option.
                app.Call("cbNoDingShiBoFang_Click", enable, EventArgs.Empty);
                app.Click("btnStartTasks");

                RichTextBox log = app.Get<RichTextBox>("rtbTasksRecord");
                Assert.True(App.WaitUntil(() => log.Text.Contains("不需要执行任务： 课间")));
                // The skip message contains the execute message as a substring. It is removed
                // first, so any real run of the task would still be caught.
                Assert.DoesNotContain("执行任务： 课间", log.Text.Replace("不需要执行任务： 课间", ""));
                Assert.DoesNotContain("正在播放", app.Get<AxWindowsMediaPlayer>("axWindowsMediaPlayerSuiJi").status);
            }
        }

        [Fact]
        public void AutoRun_StartsTasksAndRandomPlayAtTheNextStart()
        {
            App.Fresh();
            App.SeedTask("课间", "10:00:00", "循环", "周1,2,3,4,5,6,7", "", "a.wav@@");
            using (App app = new App(false))
            {
                // Each of the three auto-run boxes is saved when it is checked. Two of them are
                // confirmed in the config before the form closes.
                app.Get<CheckBox>("checkBoxAutoRun").Checked = true;
                app.Get<CheckBox>("checkBoxTaskAutoRun").Checked = true;
                app.Get<CheckBox>("checkBoxSuiJiAutoRun").Checked = true;
                app.Drop("ListViewMusicFolder_DragDrop", App.Wav("long.wav", 20000));
                Assert.Equal("1", app.Config("TaskAutoRun"));
                Assert.Equal("1", app.Config("SuiJiAutoRun"));
                app.Form.Close();
            }
            using (App app = new App(false))
            {
                // At the next start, the task scheduler and the list play must already be running,
                // with a disabled start button and a playing player. No message box may appear.
                Assert.False(app.Get<Button>("btnStartTasks").Enabled);
                Assert.True(app.Get<bool>("gbRandomStarted"));
                Assert.Contains("正在播放", app.Get<AxWindowsMediaPlayer>("axWindowsMediaPlayerSuiJi").status);
                Assert.True(app.Get<CheckBox>("checkBoxAutoRun").Checked);
                Assert.Empty(app.Messages);
                // Unchecking auto-run must delete the program's value under the machine-wide Run
                // registry key.
                app.Get<CheckBox>("checkBoxAutoRun").Checked = false;
                Assert.Null(Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run").GetValue(Application.ProductName));
                app.Click("btnCancleTasks");
            }
        }

        [Fact]
        public void MusicLibrary_CopiesDroppedFilesAndDeletesOnlyTheCopies()
        {
            using (App app = new App())
            {
                string original = App.Wav("lib.wav", 300);
                string copy = Path.Combine(App.Dir, "music", "lib.wav");
                // The library tab is selected before the drop into the library list.
                app.Get<TabControl>("tabControl1").SelectedIndex = 6;
                app.Drop("listViewMusic_DragDrop", original);
                Assert.True(File.Exists(copy));
                // A file from the music folder itself cannot be copied onto itself: told, not listed twice.
                app.Drop("listViewMusic_DragDrop", copy);
                Assert.True(app.Said("复制音乐文件出错"));
                Assert.Single(app.Column("listViewMusic", 1));
                app.SelectItems("listViewMusic", 0);
                // Deleting a selected entry removes the copy in the music folder as well as the
                // list row.
                app.Click("btnDeleteMusic");
                Assert.False(File.Exists(copy));
                Assert.Empty(app.Column("listViewMusic", 1));

                app.Drop("listViewMusic_DragDrop", original);
                // Clearing removes every copied file but leaves the dropped source file in place.
                app.Click("btnClearMusic");
                Assert.False(File.Exists(copy));
                Assert.True(File.Exists(original));
            }
        }

        [Fact]
        public void ClockMenu_ChangesTheClockAndComesBackAtTheNextStart()
        {
            using (App app = new App())
            {
                // Each menu click toggles one clock option. The last click hides the digital
                // clock, which collapses the splitter.
                foreach (string item in new[] { "MenuGreen", "MenuTwelve", "menuLiangDuShen", "ShowMicroSec", "ColonBlink", "MenuShowDigitalClock" })
                {
                    app.Click(item);
                }
                AssertClock(app);
                app.Form.Close();
            }
            using (App app = new App(false))
            {
                AssertClock(app);
                // Showing the clock again must restore the top panel to 240 pixels.
                app.Click("MenuShowDigitalClock");
                Assert.Equal(240, app.Get<SplitContainer>("splitContainer1").Panel1.Height);
            }
        }

        /// <summary>
        /// Checks both the clock control's properties and the menu check marks. The paired items,
        /// such as MenuGreen and MenuRed, must act as exclusive choices. A SplitterDistance of 1
        /// shows that the hidden clock panel was restored.
        /// </summary>
        private static void AssertClock(App app)
        {
            DigitalClockCtrl clock = app.Get<DigitalClockCtrl>("digitalClockCtrl1");
            Assert.Equal(DigitalColor.Green, clock.SetDigitalColor);
            Assert.Equal(ClockFormat.Twelves, clock.ClockDisplayFormat);
            // After menuLiangDuShen is chosen, the control is expected to report 150.
            Assert.Equal(150, clock.SetAnChuLiangDu);
            Assert.True(clock.ShowMicroSec);
            Assert.True(app.Get<ToolStripMenuItem>("MenuGreen").Checked && !app.Get<ToolStripMenuItem>("MenuRed").Checked);
            Assert.True(app.Get<ToolStripMenuItem>("MenuTwelve").Checked && !app.Get<ToolStripMenuItem>("MenuTwentyFour").Checked);
            Assert.True(app.Get<ToolStripMenuItem>("menuLiangDuShen").Checked && !app.Get<ToolStripMenuItem>("menuLiangDuQian").Checked);
            Assert.True(app.Get<ToolStripMenuItem>("ColonBlink").Checked);
            Assert.False(app.Get<ToolStripMenuItem>("MenuShowDigitalClock").Checked);
            Assert.Equal(1, app.Get<SplitContainer>("splitContainer1").SplitterDistance);
        }

        [Fact]
        public void AboutAndRegister_OpenAndEveryCodeIsRefused()
        {
            using (App app = new App())
            {
                app.Click("关于AToolStripMenuItem");
                Form about = Application.OpenForms.OfType<About>().Single();
                Assert.Equal("PlayMusicByTimer", App.Field<Label>(about, "labelName").Text);
                App.Field<Button>(about, "btnClose").PerformClick();
                // Pumping messages lets the close finish before the open forms are counted.
                App.Pump(50);
                Assert.Empty(Application.OpenForms.OfType<About>());

                app.Click("注册RToolStripMenuItem");
                Form register = Application.OpenForms.OfType<Register>().Single();
                App.Pump(50);
                // The register form is expected to show the value returned by Form1.GetJiQiMa.
                Assert.Equal(Form1.GetJiQiMa(), App.Field<TextBox>(register, "tbJiQiMa").Text);
                App.Field<Button>(register, "btnZhuCe").PerformClick();
                Assert.True(app.Said("请输入注册码！"));
                // An empty code and a made-up code are both refused, and RegistrationCode stays
                // empty in the config.
                App.Field<TextBox>(register, "tbZhuCeMa").Text = "ABCD-1234-EFGH";
                App.Field<Button>(register, "btnZhuCe").PerformClick();
                Assert.True(app.Said("注册码错误"));
                Assert.Equal("", app.Config("RegistrationCode"));
                register.Close();
            }
        }

        [Fact]
        public void TrialLimits_TwoTasksFiveRandomFilesTwentyRepeatUses()
        {
            // UseTime starts at 20 and two tasks are seeded. Together these reach the trial limits
            // the test name gives: two tasks and twenty uses.
            App.Fresh("UseTime=20");
            App.SeedTask("早操", "08:00:00", "循环", "周1", "", "a.wav@@");
            App.SeedTask("午休", "12:00:00", "循环", "周1", "", "a.wav@@");
            using (App app = new App(false))
            {
                app.FillTask("第三", DateTime.Today.AddHours(15), true, App.Wav("a.wav", 300));
                app.Get<CheckBox>("cbMonday").Checked = true;
                // A third task is refused with the trial message, and the tasks table still holds
                // exactly two rows.
                app.Click("btnAddTask");
                Assert.True(app.Said("该软件还没有注册！只可以试用2个播放任务！"));
                Assert.Equal(2, App.Sql("select Name from tasks").Count);

                // Of the six dropped files only five are listed, and the limit is reported.
                app.Drop("ListViewMusicFolder_DragDrop", Enumerable.Range(1, 6).Select(i => App.Wav(i + ".wav", 300)).ToArray());
                Assert.Equal(5, app.Column("listViewSuiJiMusicList", 1).Count);
                Assert.True(app.Said("只能同时播放5个音乐文件"));

                // At 20 uses one more start is refused with zero uses left. The button stays
                // enabled, yet UseTime is still raised to 21.
                app.Click("btnStartRepeatMusic");
                Assert.True(app.Said("您还可以使用0次"));
                Assert.True(app.Get<Button>("btnStartRepeatMusic").Enabled);
                Assert.Equal("21", app.Config("UseTime"));
            }
        }

        [Fact]
        public void Close_SavesListsAndSettingsThatTheNextStartRestores()
        {
            // Both files are created before the first session, so the restored lists can be
            // compared with the same paths.
            string a = App.Wav("a.wav", 300), b = App.Wav("b.wav", 300);
            string riQi = DateTime.Today.AddDays(1).ToString("yyyy-MM-dd");
            using (App app = new App())
            {
                app.Drop("ListViewMusicFolder_DragDrop", a, b);
                app.Drop("listViewRepeatMusic_DragDrop", b);
                app.Get<DateTimePicker>("dtpRepeatMusic").Value = DateTime.Now.AddMinutes(5);
                app.Get<NumericUpDown>("nudMinute").Value = 3;
                app.Get<NumericUpDown>("nudSecond").Value = 7;
                // Starting and then cancelling the repeat play is expected to save the 3 minute
                // and 7 second values, which come back after the restart.
                app.Click("btnStartRepeatMusic");
                app.Click("btnCancleRepeatMusic");
                app.Get<NumericUpDown>("nudYinLiangSuiJi").Value = 40;
                app.Get<TextBox>("textBoxName").Text = "早操";
                // A playlist named 早操 is listed again after the restart as PlayList_早操.
                app.Click("btnAddPlayListName");
                app.Get<ListBox>("listBoxPlayListName").SelectedIndex = 0;
                app.Drop("ListViewPlayListMusic_DragDrop", a);
                app.Click("btnSavePlayListName");
                app.Get<DateTimePicker>("dtpNoDingShiBoFang").Value = DateTime.Today.AddDays(1);
                app.Click("btnAddNoPlayRiQi");
                // Adding 22.5 hours to today gives 22:30:00, the time checked after the restart.
                app.Get<DateTimePicker>("dtpAutoShutdownEveryday").Value = DateTime.Today.AddHours(22.5);
                // Two clicks toggle the minimize item on and back off, so it must come back
                // unchecked.
                app.Click("MenuZuiXiaoHua");
                app.Click("MenuZuiXiaoHua");
                app.Form.Close();
            }
            using (App app = new App(false))
            {
                Assert.Equal(new[] { a, b }, app.Column("listViewSuiJiMusicList", 1));
                Assert.Equal(new[] { b }, app.Column("listViewRepeatMusic", 2));
                Assert.Equal(3, app.Get<NumericUpDown>("nudMinute").Value);
                Assert.Equal(7, app.Get<NumericUpDown>("nudSecond").Value);
                Assert.Equal(40, app.Get<NumericUpDown>("nudYinLiangSuiJi").Value);
                Assert.Equal(new[] { "PlayList_早操" }, app.Get<ListBox>("listBoxPlayListName").Items.Cast<string>());
                Assert.Equal(new[] { riQi }, app.Column("listViewRiQi_NoDingShiBoFang", 1));
                // The restored skip date must be in the list view and in the in-memory list, with
                // one entry in each.
                Assert.Equal(1, app.Count("glistsNoDingShiBoFangRiQi"));
                Assert.Equal("22:30:00", app.Get<DateTimePicker>("dtpAutoShutdownEveryday").Value.ToString("HH:mm:ss"));
                Assert.False(app.Get<ToolStripMenuItem>("MenuZuiXiaoHua").Checked);
            }

            // Windows shutting down saves the lists as a user's close does.
            using (App app = new App(false))
            {
                string c = App.Wav("c.wav", 300);
                app.Drop("ListViewMusicFolder_DragDrop", c);
                // The closing handler is called directly with the WindowsShutDown reason. The
                // saved list then gets each path followed by "@@", for example a@@b@@c@@ for the
                // three files.
                app.Call("OnFormClosing", new FormClosingEventArgs(CloseReason.WindowsShutDown, false));
                Assert.Equal(a + "@@" + b + "@@" + c + "@@", app.Config("SuiJiMusic"));
            }
        }
    }
}
