/*
 * Covers the timed-task tab: startup state, adding, editing, deleting, previewing and reordering
 * task music, play plans, add validation, and running tasks against the clock. The assembly
 * attribute turns off parallel test runs, because every test reads and resets the same database
 * and settings through App's static helpers. Tests that need existing rows call App.Fresh, seed
 * rows with App.SeedTask or App.Sql, and then open the form with App(false) so it loads those
 * rows. Checks that depend on timing start tasks a few seconds ahead and poll the player status or
 * the log.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AxWMPLib;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PlayMusicByTimer.Tests
{
    public class ScheduledTaskTests
    {
        [Fact]
        public void Start_ShowsClockSevenTabsAndTheDefaultPlanWithItsTasks()
        {
            App.Fresh();
            // Going by the values passed throughout these tests, the arguments are name, time, run
            // type, weekdays, stop time and the music list joined with "@@". An optional seventh
            // argument gives the plan id.
            App.SeedTask("早操", "08:00:00", "循环", "周1,2,3,4,5", "", App.Wav("a.wav", 300) + "@@");
            using (App app = new App(false))
            {
                // The seven tabs appear in this order; the tab indexes used in PlayModeTests
                // depend on it.
                Assert.Equal(new[] { "定时播放", "随机播放", "重复播放", "手动播放任务", "播放列表管理", "设置", "音乐库" },
                    app.Get<TabControl>("tabControl1").TabPages.Cast<TabPage>().Select(p => p.Text));
                Assert.True(app.Get<Control>("digitalClockCtrl1").Visible);
                Assert.Equal("默认播放方案", app.Get<ComboBox>("comboBoxPlayFangAn").Text);
                Assert.Equal(new[] { "早操" }, app.Cells("dataGridViewTasks", "TaskName"));
                // Starting with a seeded task raises no message box.
                Assert.Empty(app.Messages);
            }
        }

        [Fact]
        public void AddTask_SavesTheRowAndItsMusicList()
        {
            using (App app = new App())
            {
                string wav = App.Wav("a.wav", 300);
                // With true here the saved RunType is 循环, and the weekday box ticked next becomes
                // 周3.
                app.FillTask("午休", DateTime.Today.AddHours(12), true, wav);
                app.Get<CheckBox>("cbWednesday").Checked = true;
                app.Click("btnAddTask");

                Assert.Equal(new[] { "午休" }, app.Cells("dataGridViewTasks", "TaskName"));
                // A non-empty id shows the grid was reloaded with the id the database gave the new
                // row.
                Assert.NotEqual("", app.Cells("dataGridViewTasks", "id")[0]);
                // The values not set directly (stop time 12:15:00, mode 顺序一次, plan 1, volume 100)
                // are those left on the form by FillTask and its defaults.
                Assert.Equal(new[] { "1|午休|12:00:00|循环|周3|午休.lst|12:15:00|顺序一次|1|100" },
                    App.Sql("select Checked,Name,TaskTime,RunType,Weekly,Music,StopTime,PlayListMode,FangAnID,YinLiang from tasks"));
                // The task's music list is stored as a setting keyed by the task name.
                Assert.Equal(wav + "@@", app.Config("午休"));
            }

            // No 默认播放方案 row: the plan box comes up empty and a new task is filed under plan 1.
            App.Sql("UPDATE fangan SET MingCheng='工作日' WHERE id=1");
            using (App app = new App(false))
            {
                Assert.Equal("", app.Get<ComboBox>("comboBoxPlayFangAn").Text);
                app.FillTask("晚饭", DateTime.Today.AddHours(18), true, App.Wav("a.wav", 300));
                app.Get<CheckBox>("cbFriday").Checked = true;
                app.Click("btnAddTask");
                Assert.Equal(new[] { "午休", "晚饭" }, app.Cells("dataGridViewTasks", "TaskName"));
                // Even when no plan is named 默认播放方案, the new task gets FangAnID 1.
                Assert.Equal(new[] { "晚饭|1" }, App.Sql("select Name,FangAnID from tasks where Name='晚饭'"));
            }
        }

        [Fact]
        public void EditTask_UpdatesTheChosenRow()
        {
            App.Fresh();
            string wav = App.Wav("a.wav", 300);
            App.SeedTask("午休", "12:00:00", "循环", "周3", "", wav + "@@");
            using (App app = new App(false))
            {
                app.ClickRow("dataGridViewTasks", 0);
                // Clicking a row loads that task's music paths into column 2 of the task music
                // list.
                Assert.Equal(new[] { wav }, app.Column("listViewTaskMusic", 2));
                DataGridView grid = app.Get<DataGridView>("dataGridViewTasks");
                // Expanding makes the grid taller than 114. Choosing edit sets it back to 114 and
                // resets the toggle's text.
                app.Click("btnSuoFang");
                Assert.Equal("收缩任务", app.Get<Button>("btnSuoFang").Text);
                Assert.True(grid.Height > 114);
                app.Click("修改任务MToolStripMenuItem");
                Assert.Equal(114, grid.Height);
                Assert.Equal("展开任务", app.Get<Button>("btnSuoFang").Text);
                Assert.Equal("修改任务", app.Get<Button>("btnAddTask").Text);
                app.Get<TextBox>("tbTaskName").Text = "午睡";
                app.Click("btnAddTask");

                Assert.True(app.Said("修改任务成功！"));
                // StopTime stays empty because the seeded task had none; only the name changes.
                Assert.Equal(new[] { "午睡|12:00:00|周3|" }, App.Sql("select Name,TaskTime,Weekly,StopTime from tasks"));
                // The music setting moves to the key of the new name.
                Assert.Equal(wav + "@@", app.Config("午睡"));
                Assert.Equal("添加任务", app.Get<Button>("btnAddTask").Text);
            }
        }

        [Fact]
        public void DeleteAndClear_RemoveTasksFromGridDatabaseAndSettings()
        {
            App.Fresh();
            App.SeedTask("早操", "08:00:00", "循环", "周1", "", "a.wav@@");
            App.SeedTask("午休", "12:00:00", "循环", "周1", "", "b.wav@@");
            using (App app = new App(false))
            {
                app.ClickRow("dataGridViewTasks", 0);
                app.Click("删除ToolStripMenuItem");
                Assert.Equal(new[] { "午休" }, app.Cells("dataGridViewTasks", "TaskName"));
                Assert.Equal(new[] { "午休" }, App.Sql("select Name from tasks"));
                // Deleting a task also removes its music setting, which then reads back as "".
                Assert.Equal("", app.Config("早操"));

                app.Click("清空ToolStripMenuItem");
                Assert.Empty(app.Cells("dataGridViewTasks", "TaskName"));
                Assert.Empty(App.Sql("select Name from tasks"));
                Assert.Equal("", app.Config("午休"));
            }
        }

        [Fact]
        public void Preview_PlaysTheChosenTask()
        {
            App.Fresh();
            App.SeedTask("午休", "12:00:00", "循环", "周3", "", App.Wav("long.wav", 5000) + "@@");
            using (App app = new App(false))
            {
                app.ClickRow("dataGridViewTasks", 0);
                app.Click("试听PToolStripMenuItem");
                // The preview plays through the same player control the running tasks use, and its
                // status names the file.
                Assert.Contains("正在播放：long.wav", app.Get<AxWindowsMediaPlayer>("axWindowsMediaPlayerSuiJi").status);
                Assert.Contains("试听任务： 午休", app.Get<RichTextBox>("rtbTasksRecord").Text);
            }
        }

        [Fact]
        public void TaskMusicList_MovesRenumbersAndUpdatesTheTaskList()
        {
            App.Fresh();
            App.SeedTask("午休", "12:00:00", "循环", "周3", "", "old.wav@@");
            using (App app = new App(false))
            {
                string a = App.Wav("a.wav", 300), b = App.Wav("b.wav", 300), c = App.Wav("c.wav", 300);
                app.Drop("ListViewTaskMusic_DragDrop", a, b, c);
                app.SelectItems("listViewTaskMusic", 2);
                // Top moves c from index 2 to index 0, giving c, a, b. The number column is
                // renumbered 1 to 3.
                app.Click("置顶TToolStripMenuItem");
                Assert.Equal(new[] { "c.wav", "a.wav", "b.wav" }, app.Column("listViewTaskMusic", 1));
                Assert.Equal(new[] { "1", "2", "3" }, app.Column("listViewTaskMusic", 0));
                app.SelectItems("listViewTaskMusic", 0);
                // Bottom moves c from index 0 to the end, giving a, b, c.
                app.Click("置底ZToolStripMenuItem");
                Assert.Equal(new[] { "a.wav", "b.wav", "c.wav" }, app.Column("listViewTaskMusic", 1));
                app.SelectItems("listViewTaskMusic", 1);
                // Up moves b from index 1 to index 0, giving b, a, c.
                app.Click("上移SToolStripMenuItem");
                Assert.Equal(new[] { "b.wav", "a.wav", "c.wav" }, app.Column("listViewTaskMusic", 1));
                app.SelectItems("listViewTaskMusic", 0);
                // Down moves b from index 0 back to index 1, giving a, b, c.
                app.Click("下移XToolStripMenuItem");
                Assert.Equal(new[] { "a.wav", "b.wav", "c.wav" }, app.Column("listViewTaskMusic", 1));
                app.SelectItems("listViewTaskMusic", 0, 1);
                // With a and b selected together, both move down one place and c rises above them,
                // giving c, a, b.
                app.Click("下移XToolStripMenuItem");
                Assert.Equal(new[] { "c.wav", "a.wav", "b.wav" }, app.Column("listViewTaskMusic", 1));
                // Selected items apart each move down one place.
                string d = App.Wav("d.wav", 300), e = App.Wav("e.wav", 300);
                app.Drop("ListViewTaskMusic_DragDrop", d, e);
                // After the drop the list is c, a, b, d, e. With c and d selected, each swaps with
                // the item below it, giving a, c, b, e, d.
                app.SelectItems("listViewTaskMusic", 0, 3);
                app.Click("下移XToolStripMenuItem");
                Assert.Equal(new[] { "a.wav", "c.wav", "b.wav", "e.wav", "d.wav" }, app.Column("listViewTaskMusic", 1));
                Assert.Equal(new[] { "1", "2", "3", "4", "5" }, app.Column("listViewTaskMusic", 0));

                app.Get<TextBox>("tbTaskName").Text = "午休";
                app.Click("btnUpdateMusicList");
                // The setting under the name in tbTaskName is overwritten with the list in its
                // shown order; the seeded old.wav is not kept.
                Assert.Equal(a + "@@" + c + "@@" + b + "@@" + e + "@@" + d + "@@", app.Config("午休"));
            }
        }

        [Fact]
        public void RunTasks_PlaysAtItsTimeAndStopsAtItsStopTime()
        {
            using (App app = new App())
            {
                DateTime start = DateTime.Now.AddSeconds(2);
                app.FillTask("课间", start, false, App.Wav("long.wav", 20000));
                // The file outlasts the two seconds between start and stop, so play ending proves
                // the stop time ended it, not the file.
                app.Get<DateTimePicker>("dtpStopPlayTime").Value = start.AddSeconds(2);
                app.Click("btnAddTask");
                app.Click("btnStartTasks");
                Assert.True(app.Said("1个任务已经开始运行"));
                // The start button stays disabled while tasks run; cancelling re-enables it.
                Assert.False(app.Get<Button>("btnStartTasks").Enabled);

                AxWindowsMediaPlayer player = app.Get<AxWindowsMediaPlayer>("axWindowsMediaPlayerSuiJi");
                RichTextBox log = app.Get<RichTextBox>("rtbTasksRecord");
                Assert.True(App.WaitUntil(() => player.status.Contains("正在播放")));
                Assert.Contains("执行任务： 课间", log.Text);
                Assert.True(App.WaitUntil(() => !player.status.Contains("正在播放")));
                Assert.Contains("停止播放： 课间", log.Text);

                app.Click("btnCancleTasks");
                Assert.True(app.Get<Button>("btnStartTasks").Enabled);
            }
        }

        [Fact]
        public void DragRow_MovesItBeforeTheRowItIsDroppedOn()
        {
            App.Fresh();
            foreach (string name in new[] { "A", "B", "C" })
            {
                App.SeedTask(name, "08:00:00", "循环", "周1", "", "a.wav@@");
            }
            using (App app = new App(false))
            {
                DataGridView grid = app.Get<DataGridView>("dataGridViewTasks");
                Rectangle from = grid.GetCellDisplayRectangle(2, 0, false), to = grid.GetCellDisplayRectangle(2, 2, false);
                // The press is on row 0 at column 2. The drop point is converted to screen
                // coordinates because DragEventArgs carries screen positions.
                app.Call("dataGridViewTasks_MouseDown", grid, new MouseEventArgs(MouseButtons.Left, 1, from.X + 5, from.Y + 5, 0));
                Point drop = grid.PointToScreen(new Point(to.X + 5, to.Y + 5));
                app.Call("dataGridViewTasks_DragDrop", grid, new DragEventArgs(null, 0, drop.X, drop.Y, DragDropEffects.Move, DragDropEffects.Move));
                // Row A is taken out and put back before C, the row it was dropped on, giving B,
                // A, C.
                Assert.Equal(new[] { "B", "A", "C" }, app.Cells("dataGridViewTasks", "TaskName"));
            }
        }

        [Fact]
        public void Plans_SwitchShowsTheirTasksAndTheDialogAddsRenamesAndDeletes()
        {
            App.Fresh();
            App.Sql("INSERT INTO fangan (MingCheng) values ('周末方案')");
            App.SeedTask("早操", "08:00:00", "循环", "周1", "", "a.wav@@");
            // This task belongs to plan 2, the 周末方案 row inserted above.
            App.SeedTask("晨跑", "07:00:00", "循环", "周6", "", "b.wav@@", 2);
            using (App app = new App(false))
            {
                ComboBox plans = app.Get<ComboBox>("comboBoxPlayFangAn");
                plans.SelectedItem = "周末方案";
                // Switching plans shows only the tasks of the chosen plan.
                Assert.Equal(new[] { "晨跑" }, app.Cells("dataGridViewTasks", "TaskName"));

                // OnDialog works on the dialog that btnBianJiFangAn opens. App.Field reads the
                // dialog's controls by field name.
                app.OnDialog = dialog =>
                {
                    App.Field<TextBox>(dialog, "textBoxFangAn").Text = "假期方案";
                    App.Field<Button>(dialog, "btnZengJiaFangAn").PerformClick();
                    dialog.Close();
                };
                app.Click("btnBianJiFangAn");
                Assert.Equal(new[] { "默认播放方案", "周末方案", "假期方案" }, plans.Items.Cast<string>());
                // The new plan is appended to the combo box, while the plan shown stays the
                // default one.
                Assert.Equal("默认播放方案", plans.Text);

                app.OnDialog = dialog =>
                {
                    // Row 1 is 周末方案 (id 2). It is renamed through the same add button and then
                    // deleted together with its tasks.
                    ListViewItem item = App.Field<ListView>(dialog, "listViewFangAn").Items[1];
                    item.Selected = item.Focused = true;
                    App.Field<ToolStripMenuItem>(dialog, "修改MToolStripMenuItem").PerformClick();
                    App.Field<TextBox>(dialog, "textBoxFangAn").Text = "周六方案";
                    App.Field<Button>(dialog, "btnZengJiaFangAn").PerformClick();
                    App.Field<ToolStripMenuItem>(dialog, "toolStripMenuItem删除方案").PerformClick();
                    dialog.Close();
                };
                app.Click("btnBianJiFangAn");
                Assert.True(app.Said("删除播放方案和该方案里面的定时播放任务成功！"));
                // Only ids 1 and 3 remain. 晨跑 is gone from the tasks table and its music setting
                // is cleared.
                Assert.Equal(new[] { "1|默认播放方案", "3|假期方案" }, App.Sql("select id,MingCheng from fangan order by id"));
                Assert.Equal(new[] { "早操" }, App.Sql("select Name from tasks"));
                Assert.Equal("", app.Config("晨跑"));
            }
        }

        [Fact]
        public void AddTask_RefusesEmptyLongDuplicateNoMusicNoWeekdayAndPastTime()
        {
            App.Fresh();
            App.SeedTask("早操", "08:00:00", "循环", "周1", "", "a.wav@@");
            // The manual task is seeded so a timed task with the same name is refused.
            App.Sql("INSERT INTO ShouDongTasks (Name,Music,StopTime,PlayListMode) values ('升旗','升旗.lst','','顺序一次')");
            using (App app = new App(false))
            {
                string wav = App.Wav("a.wav", 300);
                TextBox name = app.Get<TextBox>("tbTaskName");
                app.Get<RadioButton>("rbRunCycle").Checked = true;
                // Each attempt pairs a name with the message it must raise. A name of 41
                // characters counts as too long, and the last name passes the name checks only to
                // fail on the empty music list.
                foreach (var attempt in new[]
                {
                    Tuple.Create("", "请输入任务名称！"),
                    Tuple.Create(new string('长', 41), "任务名称太长"),
                    Tuple.Create("早操", "定时播放任务列表中已存在该任务名称"),
                    Tuple.Create("升旗", "手动播放任务列表中已存在该任务名称"),
                    Tuple.Create("新任务", "请选择音乐文件"),
                })
                {
                    name.Text = attempt.Item1;
                    app.Click("btnAddTask");
                    Assert.True(app.Said(attempt.Item2), attempt.Item2);
                }

                app.Drop("ListViewTaskMusic_DragDrop", wav);
                app.Click("btnAddTask");
                // Music alone is not enough for a cycle task; at least one weekday must be ticked.
                Assert.True(app.Said("每周请最少选择一天"));

                // FillTask with false and a time one minute ago is refused as a past time. The
                // tasks table still holds only 早操, so none of the refused attempts were saved.
                app.FillTask("新任务", DateTime.Now.AddMinutes(-1), false, wav);
                app.Click("btnAddTask");
                Assert.True(app.Said("不可以设置过去的时间！"));
                Assert.Equal(new[] { "早操" }, App.Sql("select Name from tasks"));

                // A cleared manual task's name is free again.
                app.Click("toolStripMenuItemQingKongShouDong");
                // After the manual tasks are cleared, 升旗 is accepted as a timed task name.
                app.FillTask("升旗", DateTime.Now.AddHours(1), false, wav);
                app.Click("btnAddTask");
                Assert.Equal(new[] { "早操", "升旗" }, App.Sql("select Name from tasks"));
            }
        }

        [Fact]
        public void StartTasks_LeavesOutPastOneShotsAndRefusesMoreThanTwoUnregistered()
        {
            App.Fresh();
            // The one-shot's time is a full date and time an hour ago, with the weekday value just
            // "周".
            App.SeedTask("过去", DateTime.Now.AddHours(-1).ToString("yyyy-MM-dd HH:mm:ss"), "执行一次", "周", "", "a.wav@@");
            App.SeedTask("每天", "08:00:00", "循环", "周1,2,3,4,5,6,7", "", "a.wav@@");
            using (App app = new App(false))
            {
                app.Click("btnStartTasks");
                Assert.True(app.Said("过去：该任务时间为过去时，无法执行！"));
                Assert.True(app.Said("1个任务已经开始运行"));
                // The past one-shot is reported and left out, so glistTasks holds only the daily
                // task.
                Assert.Equal(1, app.Count("glistTasks"));
                app.Click("btnCancleTasks");
            }

            // Added without App.Fresh, which brings the table to three tasks.
            App.SeedTask("第三", "09:00:00", "循环", "周1", "", "a.wav@@");
            using (App app = new App(false))
            {
                app.Click("btnStartTasks");
                Assert.True(app.Said("您还没有注册，却多于2个任务"));
                // With more than two tasks and no registration, starting is refused and the button
                // stays enabled.
                Assert.True(app.Get<Button>("btnStartTasks").Enabled);
            }
        }

        [Fact]
        public void ExecuteColumn_ShowsTasksTickedAndAnUntickedTaskIsLeftOutOfStart()
        {
            App.Fresh();
            App.SeedTask("早操", "08:00:00", "循环", "周1", "", "a.wav@@");
            App.SeedTask("午休", "12:00:00", "循环", "周1", "", "a.wav@@");
            using (App app = new App(false))
            {
                DataGridView grid = app.Get<DataGridView>("dataGridViewTasks");
                // The stored Checked value 1 shows as ticked for every row.
                Assert.All(grid.Rows.Cast<DataGridViewRow>(), row => Assert.Equal(true, row.Cells["Checked"].FormattedValue));

                // Unticking row 1 (午休) leaves only 早操 in glistTasks, read through its sName field.
                app.ClickCell("dataGridViewTasks", "Checked", 1);
                app.Click("btnStartTasks");
                Assert.True(app.Said("1个任务已经开始运行"));
                Assert.Equal("早操", App.Field<string>(app.Get<System.Collections.IList>("glistTasks")[0], "sName"));
                Assert.Equal(1, app.Count("glistTasks"));
                app.Click("btnCancleTasks");

                app.ClickCell("dataGridViewTasks", "Checked", 1);
                app.Click("btnStartTasks");
                Assert.True(app.Said("2个任务已经开始运行"));
                app.Click("btnCancleTasks");
                // After ticking row 1 again, both rows are stored with Checked 1.
                Assert.Equal(new[] { "1", "1" }, App.Sql("select Checked from tasks"));
            }
        }

        [Fact]
        public void Tick_SkipsOtherWeekdaysAndStopsAOneShotOnlyAfterItPlayed()
        {
            App.Fresh();
            string wav = App.Wav("long.wav", 30000);
            DateTime now = DateTime.Now;
            // The cycle task is due in 3 s but only on tomorrow's weekday. The one-shot is due in
            // 6 s with a stop time of 4 s from now, before its own start.
            App.SeedTask("别的日子", now.AddSeconds(3).ToString("HH:mm:ss"), "循环", "周" + App.Weekday(now.AddDays(1)),
                now.AddSeconds(4).ToString("HH:mm:ss"), wav + "@@");
            App.SeedTask("一次", now.AddSeconds(6).ToString("yyyy-MM-dd HH:mm:ss"), "执行一次", "周",
                now.AddSeconds(4).ToString("HH:mm:ss"), wav + "@@");
            using (App app = new App(false))
            {
                AxWindowsMediaPlayer player = app.Get<AxWindowsMediaPlayer>("axWindowsMediaPlayerSuiJi");
                RichTextBox log = app.Get<RichTextBox>("rtbTasksRecord");
                app.Drop("ListViewTaskMusic_DragDrop", wav);
                app.SelectItems("listViewTaskMusic", 0);
                // Previewing the long file keeps the player busy, so a stop applied early to the
                // one-shot would show in the player status.
                app.Click("试听PToolStripMenuItem1");
                app.Click("btnStartTasks");

                // At 5.2 s the cycle time has passed with nothing logged, so the other weekday was
                // skipped. The player still plays past the one-shot's 4 s stop time because that
                // task had not yet played.
                App.WaitUntil(() => DateTime.Now > now.AddSeconds(5.2));
                Assert.Contains("正在播放", player.status);
                Assert.Equal("", log.Text);

                Assert.True(App.WaitUntil(() => log.Text.Contains("执行任务： 一次")));
                // The one-shot runs at its own time, and the other-weekday task still never
                // appears in the log.
                Assert.DoesNotContain("别的日子", log.Text);
            }
        }

        [Fact]
        public void Tick_DropsAOneShotWithoutStopTimeOnceItPlayed()
        {
            App.Fresh();
            App.SeedTask("一次", DateTime.Now.AddSeconds(3).ToString("yyyy-MM-dd HH:mm:ss"), "执行一次", "周", "", App.Wav("a.wav", 300) + "@@");
            using (App app = new App(false))
            {
                app.Click("btnStartTasks");
                // Before the run, the one-shot without a stop time is the only entry in
                // glistTasks.
                Assert.Equal(1, app.Count("glistTasks"));
                Assert.True(App.WaitUntil(() => app.Get<RichTextBox>("rtbTasksRecord").Text.Contains("执行任务： 一次")));
                // Once it has played, the one-shot is removed from glistTasks.
                Assert.Equal(0, app.Count("glistTasks"));
            }
        }
    }
}
