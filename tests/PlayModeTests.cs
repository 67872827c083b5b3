/*
 * Exercises the random, repeat, manual-task and play-list tabs of the music form through the App
 * harness. The harness clicks controls by name, drops generated WAV files into lists and reads
 * back control state, message boxes, database rows and saved settings. Each test opens its own App
 * in a using block, so the form is disposed when the test ends. Checks that depend on timing poll
 * with App.WaitUntil instead of asserting at once.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AxWMPLib;
using Xunit;

namespace PlayMusicByTimer.Tests
{
    public class PlayModeTests
    {
        [Fact]
        public void RandomPlay_GoesOnAfterEachTrackWhileTheListPlaysOnceThrough()
        {
            using (App app = new App())
            {
                app.Drop("ListViewMusicFolder_DragDrop", App.Wav("a.wav", 300), App.Wav("b.wav", 300));
                AxWindowsMediaPlayer player = app.Get<AxWindowsMediaPlayer>("axWindowsMediaPlayerSuiJi");
                int started = 0;
                // Only transitions into state 3 are counted, which the Windows Media Player
                // control reports as Playing. With two dropped files, each track start adds one.
                player.PlayStateChange += (sender, e) => { if (e.newState == 3) started++; };

                app.Click("btnRandomPlayMusic");
                // Three or more starts from a two-file list show that random play carried on past
                // the last track instead of stopping.
                Assert.True(App.WaitUntil(() => started >= 3));
                app.Click("btnStopMusic");

                // Setting the spinner alone is not checked; the assert after the click shows the
                // click copies 40 into the player's volume.
                app.Get<NumericUpDown>("nudYinLiangSuiJi").Value = 40;
                app.Click("btnPlayMusicXunHuan");
                Assert.Equal(40, player.settings.volume);
                app.Click("btnStopMusic");

                started = 0;
                // Volume is pushed back to 100 so the next assert proves btnPlayMusicYiCi applies
                // the spinner's 40 again rather than keeping the earlier value.
                player.settings.volume = 100;
                app.Click("btnPlayMusicYiCi");
                Assert.Equal(40, player.settings.volume);
                // Waits for play to end, then pumps another 500 ms so a late restart would still
                // be counted. Exactly 2 starts means each track played once and nothing followed.
                Assert.True(App.WaitUntil(() => !player.status.Contains("正在播放")));
                App.Pump(500);
                Assert.Equal(2, started);
            }
        }

        [Fact]
        public void RepeatPlay_PlaysAfterItsDelayAndStopsAtItsStopTime()
        {
            using (App app = new App())
            {
                app.Drop("listViewRepeatMusic_DragDrop", App.Wav("a.wav", 300));
                DateTimePicker start = app.Get<DateTimePicker>("dtpRepeatMusic");
                // Start is 2 s ahead. The delay is 0 min 1 s, and the stop time is 61 s after
                // start so it cannot end the run early.
                start.Value = DateTime.Now.AddSeconds(2);
                app.Get<NumericUpDown>("nudMinute").Value = 0;
                app.Get<NumericUpDown>("nudSecond").Value = 1;
                app.Get<CheckBox>("cbRepeatMusicStop").Checked = true;
                DateTimePicker stop = app.Get<DateTimePicker>("dtpRepeatMusicStop");
                stop.Value = start.Value.AddSeconds(61);
                app.Click("btnStartRepeatMusic");
                Assert.True(app.Said("您还可以使用20次"));

                AxWindowsMediaPlayer player = app.Get<AxWindowsMediaPlayer>("axWindowsMediaPlayerChongFu");
                // Nothing may play before the start time, even though the run has been started.
                Assert.DoesNotContain("正在播放", player.status);
                Assert.True(App.WaitUntil(() => player.status.Contains("正在播放")));
                Assert.Contains("播放音乐", app.Get<RichTextBox>("rtbRecordRepeat").Text);

                // The stop picker is moved while the run is going. Reaching the stop message
                // within the wait shows the running code reads the picker's current value.
                stop.Value = DateTime.Now.AddSeconds(4);
                Assert.True(App.WaitUntil(() => app.Get<Label>("lblToRepeatStatus").Text == "停止时间到，停止重复播放音乐！"));
                Assert.True(app.Get<Button>("btnStartRepeatMusic").Enabled);
                // The minute and second spinners are stored as the strings "0" and "1" under these
                // setting keys.
                Assert.Equal("0", app.Config("RepeatMinutes"));
                Assert.Equal("1", app.Config("RepeatSeconds"));
            }
        }

        [Fact]
        public void ManualTask_SavesItsOwnModePlaysAndLogsTheEndOfItsList()
        {
            using (App app = new App())
            {
                // 上移 and 下移 on the empty list leave it drawing: a file dropped next is laid out.
                app.Get<TabControl>("tabControl1").SelectedIndex = 3;
                foreach (string move in new[] { "上移SToolStripMenuItem1", "下移XToolStripMenuItem1" })
                {
                    app.Click("清空CToolStripMenuItem6");
                    app.Click(move);
                    app.Drop("listViewTaskMusicShouDong_DragDrop", App.Wav("a.wav", 300));
                    Assert.NotEqual(Rectangle.Empty, app.Get<ListView>("listViewTaskMusicShouDong").Items[0].Bounds);
                }
                app.Click("清空CToolStripMenuItem6");

                app.Get<TextBox>("tbTaskNameShouDong").Text = "升旗";
                app.Drop("listViewTaskMusicShouDong_DragDrop", App.Wav("a.wav", 300));
                app.Get<RadioButton>("rbPlayListSuiJiYiCiShouDong").Checked = true;
                app.Get<CheckBox>("cbStopPlayTimeShouDong").Checked = true;
                app.Get<DateTimePicker>("dtpStopPlayTimeShouDong").Value = DateTime.Today.AddHours(23);
                app.Click("btnAddTaskShouDong");
                // One row per saved task: the name, a play list file named after the task with
                // .lst, the 23:00 stop time and the mode from the ticked radio button.
                Assert.Equal(new[] { "升旗|升旗.lst|23:00:00|随机一次" }, App.Sql("select Name,Music,StopTime,PlayListMode from ShouDongTasks"));

                // Another mode is ticked first, so the assert after the row click proves the saved
                // mode is loaded back from the row rather than left as it was.
                app.Get<RadioButton>("rbPlayListShunXuYiCiShouDong").Checked = true;
                app.ClickRow("dataGridViewShouDong", 0);
                Assert.True(app.Get<RadioButton>("rbPlayListSuiJiYiCiShouDong").Checked);

                app.Click("btnStartShouDong");
                // While the task runs, its start button is disabled and the stop timer is on. Both
                // are restored once the end message is logged.
                Assert.False(app.Get<Button>("btnStartShouDong").Enabled);
                Assert.True(app.Get<Timer>("timerShouDongTingZhi").Enabled);
                Assert.True(App.WaitUntil(() => app.Get<RichTextBox>("rtbRecordShouDong").Text.Contains("本次手动播放任务结束")));
                Assert.True(app.Get<Button>("btnStartShouDong").Enabled);
                Assert.False(app.Get<Timer>("timerShouDongTingZhi").Enabled);
            }
        }

        [Fact]
        public void ManualTask_EditWithoutStopTimeSavesNone()
        {
            App.Fresh();
            // The row is seeded before the form opens, so row 0 of the grid is this task at
            // startup.
            App.Sql("INSERT INTO ShouDongTasks (Name,Music,StopTime,PlayListMode) values ('升旗','升旗.lst','08:10:00','顺序一次')");
            using (App app = new App(false))
            {
                app.ClickRow("dataGridViewShouDong", 0);
                app.Drop("listViewTaskMusicShouDong_DragDrop", App.Wav("a.wav", 300));
                app.Click("toolStripMenuItemXiuGaiShouDong");
                // Cancelling the edit resets the add button's text and hides the cancel button.
                app.Click("btnCancelModifyShouDong");
                Assert.Equal("添加任务", app.Get<Button>("btnAddTaskShouDong").Text);
                Assert.False(app.Get<Button>("btnCancelModifyShouDong").Visible);
                app.Click("toolStripMenuItemXiuGaiShouDong");
                // With the stop time unticked, saving the edit stores an empty StopTime in place
                // of the seeded 08:10:00.
                app.Get<CheckBox>("cbStopPlayTimeShouDong").Checked = false;
                app.Click("btnAddTaskShouDong");
                Assert.True(app.Said("修改任务成功！"));
                Assert.Equal(new[] { "升旗|" }, App.Sql("select Name,StopTime from ShouDongTasks"));
            }
        }

        [Fact]
        public void PlayList_IsSavedAndLoadsIntoTheTaskMusicList()
        {
            using (App app = new App())
            {
                string a = App.Wav("a.wav", 300), b = App.Wav("b.wav", 300);
                app.Get<TextBox>("textBoxName").Text = "早操";
                app.Click("btnAddPlayListName");
                ListBox names = app.Get<ListBox>("listBoxPlayListName");
                // The typed name is stored with the prefix "PlayList_".
                Assert.Equal(new[] { "PlayList_早操" }, names.Items.Cast<string>());
                names.SelectedIndex = 0;
                app.Drop("ListViewPlayListMusic_DragDrop", a, b);
                app.Click("btnSavePlayListName");
                // Each path is followed by "@@", the last one included. The PlayList key lists the
                // saved names in the same form.
                Assert.Equal(a + "@@" + b + "@@", app.Config("PlayList_早操"));
                Assert.Equal("PlayList_早操@@", app.Config("PlayList"));

                // 保存 with an empty music list only says so and keeps the saved list.
                app.Click("清空CToolStripMenuItem3");
                // Cleared so that only the message raised by this save attempt is compared.
                app.Messages.Clear();
                app.Click("btnSavePlayListName");
                Assert.Equal(new[] { "消息提示|请将多个音乐文件拖入到右边的播放列表！" }, app.Messages);
                Assert.Equal(a + "@@" + b + "@@", app.Config("PlayList_早操"));

                // 删除 a saved name: the stored names are those left, so the tasks tab no longer offers it.
                app.Get<TextBox>("textBoxName").Text = "课间";
                app.Click("btnAddPlayListName");
                // Index 1 is the newly added 课间 entry; the delete below acts on this selection.
                names.SelectedIndex = 1;
                app.Drop("ListViewPlayListMusic_DragDrop", a);
                app.Click("btnSavePlayListName");
                Assert.Equal("PlayList_早操@@PlayList_课间@@", app.Config("PlayList"));
                app.Click("删除DToolStripMenuItem2");
                Assert.Equal("PlayList_早操@@", app.Config("PlayList"));

                TabControl tabs = app.Get<TabControl>("tabControl1");
                // Switching to tab 4 and back to tab 0 refreshes the combo box. Its first item is
                // a fixed entry, followed by the names still stored.
                tabs.SelectedIndex = 4;
                tabs.SelectedIndex = 0;
                Assert.Equal(new[] { "当前任务的音乐播放列表", "PlayList_早操" }, app.Get<ComboBox>("comboBoxPlayList").Items.Cast<string>());
                app.Get<ComboBox>("comboBoxPlayList").SelectedItem = "PlayList_早操";
                // Choosing a saved list fills column 2 of the task music list with the full paths
                // in their saved order.
                Assert.Equal(new[] { a, b }, app.Column("listViewTaskMusic", 2));
            }
        }
    }
}
