using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Mono.Data.Sqlite;

namespace PlayMusicByTimer.Tests
{
    /// <summary>
    /// The real Form1, shown as Program shows it, used as a user does: controls are reached by
    /// reflection, message boxes are answered (Yes/OK unless told otherwise) and recorded, and
    /// other dialogs are handed to OnDialog.
    /// </summary>
    public sealed class App : IDisposable
    {
        public static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;
        public static readonly string CmdLog = Path.Combine(Environment.CurrentDirectory, "cmd.log");
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;

        public readonly Form1 Form;
        public readonly List<string> Messages = new List<string>();
        public readonly Queue<DialogResult> Answers = new Queue<DialogResult>();
        public Action<Form> OnDialog;
        private readonly System.Windows.Forms.Timer watcher = new System.Windows.Forms.Timer();
        private readonly HashSet<Form> handled = new HashSet<Form>();

        /// <summary>Starts from a fresh Tasks.mdb, music folder and a config.lst holding these lines.</summary>
        public App(params string[] configLines) : this(true, configLines)
        {
        }

        /// <summary>With fresh false, starts again on what the last run left.</summary>
        public App(bool fresh, params string[] configLines)
        {
            if (fresh) Fresh(configLines);
            watcher.Interval = 30;
            watcher.Tick += Watch;
            watcher.Start();
            Form = new Form1();
            Form.Show();
            Pump(100);
        }

        /// <summary>A fresh Tasks.mdb, no music folder, no cmd.log and a config.lst holding these lines.</summary>
        public static void Fresh(params string[] configLines)
        {
            File.Copy(Path.Combine(Dir, "Tasks.clean.mdb"), Path.Combine(Dir, "Tasks.mdb"), true);
            File.WriteAllLines(Path.Combine(Dir, "config.lst"), configLines);
            if (Directory.Exists(Path.Combine(Dir, "music"))) Directory.Delete(Path.Combine(Dir, "music"), true);
            File.Delete(CmdLog);
        }

        private void Watch(object sender, EventArgs e)
        {
            foreach (Form f in Application.OpenForms.Cast<Form>().ToList())
            {
                if (!f.Visible || f is Form1 || !handled.Add(f)) continue;
                if (f.GetType().Name == "MessageBoxForm")
                {
                    Messages.Add(f.Text + "|" + f.GetType().GetField("msgbox_text", Private).GetValue(f));
                    f.DialogResult = Answers.Count > 0 ? Answers.Dequeue() : DialogResult.Yes;
                    f.Close();
                }
                else if (OnDialog != null)
                {
                    // Run from the dialog's own loop, so message boxes it shows are answered too.
                    f.BeginInvoke(new Action(() => OnDialog(f)));
                }
            }
        }

        public bool Said(string part)
        {
            return Messages.Any(m => m.Contains(part));
        }

        public T Get<T>(string name)
        {
            return (T)Form.GetType().GetField(name, Private).GetValue(Form);
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, Private).GetValue(owner);
        }

        public object Call(string method, params object[] args)
        {
            return Form.GetType().GetMethod(method, Private).Invoke(Form, args);
        }

        public void Click(string name)
        {
            object control = Form.GetType().GetField(name, Private).GetValue(Form);
            if (control is ToolStripItem)
            {
                ((ToolStripItem)control).PerformClick();
            }
            else
            {
                // A user first opens the tab the button is on.
                Control page = (Control)control;
                while (page != null && !(page is TabPage)) page = page.Parent;
                if (page != null) Get<TabControl>("tabControl1").SelectedTab = (TabPage)page;
                ((Button)control).PerformClick();
            }
            Pump(20);
        }

        /// <summary>Drops files on a control through the handler its DragDrop event runs.</summary>
        public void Drop(string handler, params string[] files)
        {
            Call(handler, Form, new DragEventArgs(new DataObject(DataFormats.FileDrop, files), 0, 0, 0, DragDropEffects.All, DragDropEffects.All));
        }

        /// <summary>Clicks a cell of a grid as a user does: the cell becomes current, then CellClick.</summary>
        public void ClickRow(string grid, int row)
        {
            DataGridView view = Get<DataGridView>(grid);
            view.ClearSelection();
            view.CurrentCell = view.Rows[row].Cells.Cast<DataGridViewCell>().First(c => c.Visible);
            view.Rows[row].Selected = true;
            Call(grid + "_CellClick", view, new DataGridViewCellEventArgs(view.CurrentCell.ColumnIndex, row));
        }

        /// <summary>A mouse click in the middle of a grid cell, through the grid's own mouse handling.</summary>
        public void ClickCell(string grid, string column, int row)
        {
            DataGridView view = Get<DataGridView>(grid);
            Rectangle cell = view.GetCellDisplayRectangle(view.Columns[column].Index, row, false);
            MouseEventArgs mouse = new MouseEventArgs(MouseButtons.Left, 1, cell.X + cell.Width / 2, cell.Y + cell.Height / 2, 0);
            foreach (string handler in new[] { "OnMouseDown", "OnMouseUp", "OnMouseClick" })
            {
                view.GetType().GetMethod(handler, Private, null, new[] { typeof(MouseEventArgs) }, null).Invoke(view, new object[] { mouse });
            }
            Pump(20);
        }

        public void SelectItems(string listView, params int[] indexes)
        {
            ListView view = Get<ListView>(listView);
            foreach (ListViewItem item in view.Items) item.Selected = indexes.Contains(item.Index);
        }

        public List<string> Column(string view, int column)
        {
            return Get<ListView>(view).Items.Cast<ListViewItem>().Select(i => i.SubItems[column].Text).ToList();
        }

        public List<string> Cells(string grid, string column)
        {
            return Get<DataGridView>(grid).Rows.Cast<DataGridViewRow>().Select(r => Convert.ToString(r.Cells[column].Value)).ToList();
        }

        public int Count(string listField)
        {
            return ((IList)Get<object>(listField)).Count;
        }

        public string Config(string key)
        {
            return ConfigFile.Instanse[key];
        }

        public static void Pump(int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            do
            {
                Application.DoEvents();
                Thread.Sleep(10);
            } while (DateTime.Now < end);
        }

        public static bool WaitUntil(Func<bool> condition, int milliseconds = 8000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (!condition())
            {
                if (DateTime.Now > end) return false;
                Pump(20);
            }
            return true;
        }

        /// <summary>A silent WAV file of the given length, so the player stand-in times it.</summary>
        public static string Wav(string name, int milliseconds)
        {
            string folder = Path.Combine(Dir, "wav");
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, name);
            int bytes = 8000 * milliseconds / 1000;
            using (BinaryWriter writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write("RIFF".ToCharArray());
                writer.Write(36 + bytes);
                writer.Write("WAVEfmt ".ToCharArray());
                writer.Write(16);
                writer.Write((short)1);
                writer.Write((short)1);
                writer.Write(8000);
                writer.Write(8000);
                writer.Write((short)1);
                writer.Write((short)8);
                writer.Write("data".ToCharArray());
                writer.Write(bytes);
                writer.Write(new byte[bytes]);
            }
            return path;
        }

        /// <summary>Runs SQL on Tasks.mdb; returns the rows of a query, each row's fields joined by '|'.</summary>
        public static List<string> Sql(string sql, params object[] values)
        {
            List<string> rows = new List<string>();
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + Path.Combine(Dir, "Tasks.mdb")))
            {
                connection.Open();
                SqliteCommand command = new SqliteCommand(sql, connection);
                for (int i = 0; i < values.Length; i++) command.Parameters.AddWithValue("@" + i, values[i]);
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        rows.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(i => Convert.ToString(reader[i]))));
                    }
                }
            }
            return rows;
        }

        /// <summary>A scheduled task as the add button stores it, with its music list in config.lst.</summary>
        public static void SeedTask(string name, string time, string runType, string weekly, string stopTime, string music, int fangAnId = 1)
        {
            Sql("INSERT INTO tasks (Checked,Name,TaskTime,RunType,Weekly,Music,StopTime,PlayListMode,FangAnID,YinLiang) values (1,@0,@1,@2,@3,@4,@5,'顺序一次',@6,80)",
                name, time, runType, weekly, name + ".lst", stopTime, fangAnId);
            ConfigFile.Instanse.fileName = Path.Combine(Dir, "config.lst");
            ConfigFile.Instanse[name] = music;
        }

        /// <summary>Fills the scheduled tab's fields as a user does: name, run type, time, then music.</summary>
        public void FillTask(string name, DateTime when, bool cycle, params string[] music)
        {
            Get<TextBox>("tbTaskName").Text = name;
            Get<RadioButton>(cycle ? "rbRunCycle" : "rbRunOnce").Checked = true;
            Get<DateTimePicker>("dtpWhenToPlay").Value = when;
            Drop("ListViewTaskMusic_DragDrop", music);
        }

        public static string Weekday(DateTime dt)
        {
            return dt.DayOfWeek == DayOfWeek.Sunday ? "7" : ((int)dt.DayOfWeek).ToString();
        }

        public void Dispose()
        {
            watcher.Stop();
            watcher.Dispose();
            if (!Form.IsDisposed) Form.Dispose();
            Pump(20);
        }
    }
}
