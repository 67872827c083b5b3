/*
 * Lets the user view, add, rename and delete named playback schemes kept in the fangan table of
 * Tasks.mdb beside the executable. On load the table fills a three-column list view (running
 * number, name, database id). New schemes go only into the list with an empty id and are inserted
 * when the form closes. Renames and deletes of rows that already have an id go to the database at
 * once. One text box and one button serve both adding and renaming, switched by the button
 * caption, and database changes set the owner's BianJiFangAn flag.
 */
using System;
using System.ComponentModel;
using System.Data.OleDb;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
namespace PlayMusicByTimer
{
	/// <summary>
	/// FormFangAn 的摘要说明。
	/// </summary>
	public class FormFangAn : Form
	{
		/// <summary>
		/// Taken from Owner on load; its BianJiFangAn flag is raised whenever scheme rows are
		/// written or deleted.
		/// </summary>
		private Form1 frmFather;
		/// <summary>
		/// Shared config object; deleting a saved scheme blanks the entry of each of its tasks
		/// here, keyed by task name.
		/// </summary>
		private ConfigFile cf = ConfigFile.Instanse;

		///<summary>
		///必需的设计器变量。
		///</summary>
		private IContainer components;
		private Label label22;
		private Label label21;
		private Label label20;
		private ListView listViewFangAn;
		private ColumnHeader columnHeader17;
		private ColumnHeader columnHeader18;
		private ColumnHeader columnHeader19;
		private Button btnZengJiaFangAn;
		private TextBox textBoxFangAn;
		private Label label17;
		private ContextMenuStrip contextMenuStripFangAn;
		private ToolStripMenuItem 修改MToolStripMenuItem;
		private ToolStripMenuItem toolStripMenuItem删除方案;
		private ToolStripMenuItem toolStripMenuItem清空方案;

		public FormFangAn()
        {
            this.InitializeComponent();
        }

		private void FormFangAn_Load(object sender, EventArgs e)
		{
			// The form must be shown with a Form1 as owner, or this cast throws.
			this.frmFather = (Form1)this.Owner;
            // Sets the config path before any write to cf, which only the delete handler makes.
            this.cf.fileName = AppDomain.CurrentDomain.BaseDirectory + "\\config.lst";
            this.ReadFangAnFromMdb();
        }

		/// <summary>
		/// Rebuilds the list from the table in id order. Column 0 gets a 1-based running number
		/// rather than the id. records[1] is read as the name and records[0] as the id, so the
		/// table's first two columns must be in that order. A missing file leaves the list
		/// untouched.
		/// </summary>
		private void ReadFangAnFromMdb()
		{
			string filename = Application.StartupPath + "\\Tasks.mdb";
			if(!File.Exists(filename))
			{
				MessageBox.Show("找不到数据库：" + filename,"出错提示",MessageBoxButtons.OK, MessageBoxIcon.Hand);	
				return;
			}
			OleDbConnection myConnection = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source="+ filename +";Jet OLEDB:Database Password=<db-password>");
			try
			{
				myConnection.Open();
				OleDbCommand myCommand = myConnection.CreateCommand();
				myCommand.CommandText = "select * from fangan order by id asc";
				OleDbDataReader records = myCommand.ExecuteReader();
				// Runs only after the query has opened, so a failed open keeps the old rows in
				// view.
				listViewFangAn.Items.Clear();

				int num = 0;
				while(records.Read())
				{
					ListViewItem tmpFangAn = new ListViewItem();
					tmpFangAn.SubItems.Clear();   //清空所有子项
					num++;
					tmpFangAn.SubItems[0].Text = num.ToString();
					tmpFangAn.SubItems.Add(records[1].ToString());
					tmpFangAn.SubItems.Add(records[0].ToString());
					listViewFangAn.Items.Add(tmpFangAn);
				}
				myConnection.Close();
			}
			catch(Exception ex)
			{
				MessageBox.Show("软件加载数据库时（播放方案）遇到小问题，请继续：" + ex.Message,"消息提示",MessageBoxButtons.OK, MessageBoxIcon.Hand);	
			}
			finally
			{
				myConnection.Close();
			}
		}

		/// <summary>
		/// Empty input does nothing. A name that exactly matches any row, including the focused
		/// one, is refused, so renaming a scheme to its own name is refused too. After a rename the
		/// caption stays in rename mode until a row is selected again.
		/// </summary>
		private void btnZengJiaFangAn_Click(object sender, EventArgs e)
		{
			string newFangAnName = string.Empty;
			newFangAnName = this.textBoxFangAn.Text.Trim();
			if(string.IsNullOrEmpty(newFangAnName))
			{
				return;
			}

			int count = listViewFangAn.Items.Count;
			for(int i=0; i<count; i++)
			{
				if(newFangAnName == listViewFangAn.Items[i].SubItems[1].Text)
				{
					MessageBox.Show("已经存在该方案名称，请重新设置名称！", "信息提示",MessageBoxButtons.OK,MessageBoxIcon.Information); 
					this.textBoxFangAn.Focus();
					return;
				}
			}
			//限制播放方案名称长度
			if(newFangAnName.Length > 40)
			{
				MessageBox.Show("方案名称太长（不要超过40个汉字），请重新设置！", "消息提示",MessageBoxButtons.OK,MessageBoxIcon.Information); 
				return;
			}

			//增加新方案
			if("增加方案" == this.btnZengJiaFangAn.Text)
			{
				// New row gets the next running number (three rows give "4") and an empty id,
				// which marks it for insertion on close.
				ListViewItem item = new ListViewItem();
				item.SubItems.Clear();   //清空所有子项
				count++;
				item.SubItems[0].Text = count.ToString();
				item.SubItems.Add(newFangAnName);
				item.SubItems.Add("");
				this.listViewFangAn.Items.Add(item);
			}
			else  //修改方案
			{
				// Rename acts on the focused row. A row without an id is renamed only in the list
				// and reaches the database under the new name when the form closes.
				ListViewItem tmpItem = this.listViewFangAn.FocusedItem;
				if(tmpItem == null)
				{
					return;
				}
				string oldFangAnName = tmpItem.SubItems[1].Text;
				tmpItem.SubItems[1].Text = newFangAnName;
				string modifyIdStr = "";
				modifyIdStr = tmpItem.SubItems[2].Text;
				if(!string.IsNullOrEmpty(modifyIdStr))
				{
					string filename = Application.StartupPath + "\\Tasks.mdb";
					if(!File.Exists(filename))
					{
						MessageBox.Show("更新播放方案时出错：找不到数据库" + filename, "出错提示",MessageBoxButtons.OK,MessageBoxIcon.Error);
						return;
					}
					OleDbConnection myConnection = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source="+ filename +";Jet OLEDB:Database Password=<db-password>");
					try
					{
						myConnection.Open();
						// The id comes from the list's third column, which only ReadFangAnFromMdb
						// fills, so it is a table id.
						OleDbCommand myCommand = new OleDbCommand("UPDATE fangan SET MingCheng=? WHERE id="+ modifyIdStr, myConnection);
						myCommand.Parameters.AddWithValue("@MingCheng", newFangAnName);
						myCommand.ExecuteNonQuery();
						myConnection.Close();
						this.frmFather.BianJiFangAn = true;
					}
					catch(Exception ex)
					{
						MessageBox.Show("更新播放方案到数据库时出错：" + ex.Message, "异常提示",MessageBoxButtons.OK,MessageBoxIcon.Hand);	
						// A failed update puts the old name back, so the list keeps matching the
						// database.
						tmpItem.SubItems[1].Text = oldFangAnName;
					}
					finally
					{
						myConnection.Close();
					}
				}
			}
		}

		/// <summary>
		/// Selecting a row copies its name into the box and returns the button to add mode. On
		/// right-click this runs before the rename menu item switches the caption.
		/// </summary>
		private void listViewFangAn_SelectedIndexChanged(object sender, EventArgs e)
		{
			if(this.listViewFangAn.Items.Count <= 0)
			{
				return;
			}
			ListViewItem tmpItem = this.listViewFangAn.FocusedItem;
			if(tmpItem == null)
			{
				return;
			}
			this.textBoxFangAn.Text = tmpItem.SubItems[1].Text;
			this.btnZengJiaFangAn.Text = "增加方案";
		}

		/// <summary>
		/// The default scheme is blocked by exact name match before rename mode is entered.
		/// </summary>
		private void 修改MToolStripMenuItem_Click(object sender, EventArgs e)
		{
			ListViewItem tmpItem = this.listViewFangAn.FocusedItem;
			if(tmpItem == null)
			{
				return;
			}
			string fangAnName = tmpItem.SubItems[1].Text;
			if("默认播放方案" == fangAnName)
			{
				MessageBox.Show("【默认播放方案】不可以修改！", "消息提示",MessageBoxButtons.OK,MessageBoxIcon.Information);	
				return;
			}
			this.textBoxFangAn.Text = tmpItem.SubItems[1].Text;
			this.btnZengJiaFangAn.Text = "修改方案";
		}

		/// <summary>
		/// An unsaved row (empty id) is removed without asking. A saved row is deleted after
		/// confirmation, together with its tasks. The default scheme is refused.
		/// </summary>
		private void toolStripMenuItem删除方案_Click(object sender, EventArgs e)
		{
			if (this.listViewFangAn.SelectedItems.Count <= 0)
			{
				return;
			}
			ListViewItem tmpItem = this.listViewFangAn.FocusedItem;
			if(tmpItem == null)
			{
				return;
			}
			string fangAnName = tmpItem.SubItems[1].Text;
			if("默认播放方案" == fangAnName)
			{
				MessageBox.Show("【默认播放方案】不可以删除！", "消息提示",MessageBoxButtons.OK,MessageBoxIcon.Information);	
				return;
			}

			string deleteIdStr = "";
			deleteIdStr = tmpItem.SubItems[2].Text;
			if(string.IsNullOrEmpty(deleteIdStr))
			{
				this.listViewFangAn.Items.Remove(tmpItem);
			}
			else
			{
				DialogResult dlgr;
				dlgr = MessageBox.Show("该操作会同时删除播放方案和该方案里面的定时播放任务，是否要继续删除？", "删除确认", 
					MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);
				if(dlgr == DialogResult.Yes)
				{
					string filename = Application.StartupPath + "\\Tasks.mdb";
					if(!File.Exists(filename))
					{
						MessageBox.Show("删除播放方案时出错：找不到数据库" + filename, "出错提示",MessageBoxButtons.OK,MessageBoxIcon.Hand);
						return;
					}
					OleDbConnection myConnection = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source="+ filename +";Jet OLEDB:Database Password=<db-password>");
					try
					{
						myConnection.Open();
						OleDbCommand myCommand = myConnection.CreateCommand();
						// The tasks are read before they are deleted, because their names (column
						// 2) are needed to clear their config entries.
						myCommand.CommandText = "select * from tasks where FangAnID = " + deleteIdStr + " order by id asc";
						OleDbDataReader records = myCommand.ExecuteReader();
					
						string taskName = "";
						while(records.Read())
						{
							taskName = records[2].ToString();
							cf[taskName] = "";
						}
						// Tasks go before the scheme row, so no task is left pointing at a deleted
						// scheme.
						myCommand = new OleDbCommand(string.Format("Delete * from tasks where FangAnID = {0}",deleteIdStr), myConnection);
						myCommand.ExecuteNonQuery();
						myCommand = new OleDbCommand(string.Format("Delete * from fangan where id = {0}",deleteIdStr), myConnection);
						myCommand.ExecuteNonQuery();
						this.listViewFangAn.Items.Remove(tmpItem);
						myConnection.Close();
					}
					catch(Exception ex)
					{
						MessageBox.Show(ex.Message, "异常提示",MessageBoxButtons.OK,MessageBoxIcon.Error);
						// On error the row stays in the list and numbering is skipped.
						return;
					}
					finally
					{
						myConnection.Close();
					}
					this.frmFather.BianJiFangAn = true;
					MessageBox.Show("删除播放方案和该方案里面的定时播放任务成功！", "信息提示",MessageBoxButtons.OK,MessageBoxIcon.Information);
				}
			}

			// Renumbers after any path through the method, including a "No" answer. Removing row 2
			// of 3 turns 1,3 into 1,2.
			int count = this.listViewFangAn.Items.Count;
			if(count==0)
			{
				return;
			}
			int number=0;
			for(int i=0; i<count; i++)
			{
				tmpItem = this.listViewFangAn.Items[i];
				number=i+1;
				tmpItem.SubItems[0].Text = number.ToString();
			}
		}

		private void toolStripMenuItem清空方案_Click(object sender, EventArgs e)
		{
			int count = this.listViewFangAn.Items.Count;
			if(count == 0)
			{
				return;
			}
			for(int i=0; i<count; i++)
			{
			}
		}

		/// <summary>
		/// Inserts every row with an empty id. Rows with ids are not written here because their
		/// renames were already saved. New ids are not read back into the list. Errors are shown
		/// but the close still goes ahead.
		/// </summary>
		private void FormFangAn_FormClosing(object sender, FormClosingEventArgs e)
		{
			int count = this.listViewFangAn.Items.Count;
			if(count == 0)
			{
				return;
			}
			string filename = Application.StartupPath + "\\Tasks.mdb";
			if(!File.Exists(filename))
			{
				MessageBox.Show("保存播放方案出错：找不到数据库" + filename, "出错提示",MessageBoxButtons.OK,MessageBoxIcon.Hand);
				return;
			}
			OleDbConnection myConnection = new OleDbConnection("Provider=Microsoft.Jet.OLEDB.4.0;Data Source="+ filename +";Jet OLEDB:Database Password=<db-password>");
			try
			{
				myConnection.Open();

				for(int i=0; i<count; i++)
				{
					ListViewItem tmpItem = this.listViewFangAn.Items[i];
					string idStr = tmpItem.SubItems[2].Text;
					if(string.IsNullOrEmpty(idStr))
					{//增加播放方案
						// MingCheng is the only column set, so the table must supply the id
						// itself.
						OleDbCommand myCommand = new OleDbCommand("INSERT INTO fangan (MingCheng) values (?)", myConnection);
						myCommand.Parameters.AddWithValue("@MingCheng", tmpItem.SubItems[1].Text);
						myCommand.ExecuteNonQuery();
						this.frmFather.BianJiFangAn = true;
					}
				}
				myConnection.Close();  
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message, "异常提示",MessageBoxButtons.OK,MessageBoxIcon.Hand);	
			}
			finally
			{
				myConnection.Close();
			}
		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(FormFangAn));
			this.label22 = new Label();
			this.label21 = new Label();
			this.label20 = new Label();
			this.listViewFangAn = new ListView();
			this.columnHeader17 = new ColumnHeader();
			this.columnHeader18 = new ColumnHeader();
			this.columnHeader19 = new ColumnHeader();
			this.contextMenuStripFangAn = new ContextMenuStrip(this.components);
			this.修改MToolStripMenuItem = new ToolStripMenuItem();
			this.toolStripMenuItem删除方案 = new ToolStripMenuItem();
			this.toolStripMenuItem清空方案 = new ToolStripMenuItem();
			this.btnZengJiaFangAn = new Button();
			this.textBoxFangAn = new TextBox();
			this.label17 = new Label();
			this.contextMenuStripFangAn.SuspendLayout();
			base.SuspendLayout();
			this.label22.AutoSize = true;
			this.label22.Location = new Point(11, 218);
			this.label22.Margin = new Padding(4, 0, 4, 0);
			this.label22.Name = "label22";
			this.label22.Size = new Size(263, 12);
			this.label22.TabIndex = 86;
			this.label22.Text = "删除方案：1单击并右键选择删除菜单 2确认删除";
			this.label21.AutoSize = true;
			this.label21.Location = new Point(11, 198);
			this.label21.Margin = new Padding(4, 0, 4, 0);
			this.label21.Name = "label21";
			this.label21.Size = new Size(383, 12);
			this.label21.TabIndex = 85;
			this.label21.Text = "修改方案：1单击并右键选择修改菜单 2输入新名称 3点击修改方案按钮";
			this.label20.AutoSize = true;
			this.label20.Location = new Point(11, 178);
			this.label20.Margin = new Padding(4, 0, 4, 0);
			this.label20.Name = "label20";
			this.label20.Size = new Size(251, 12);
			this.label20.TabIndex = 84;
			this.label20.Text = "增加方案：1输入方案名称 2点击增加方案按钮";
			this.listViewFangAn.AllowDrop = true;
			this.listViewFangAn.Columns.AddRange(new ColumnHeader[]
			{
				this.columnHeader17,
				this.columnHeader18,
				this.columnHeader19
			});
			this.listViewFangAn.ContextMenuStrip = this.contextMenuStripFangAn;
			this.listViewFangAn.FullRowSelect = true;
			this.listViewFangAn.HideSelection = false;
			this.listViewFangAn.Location = new Point(13, 42);
			this.listViewFangAn.Margin = new Padding(4);
			this.listViewFangAn.MultiSelect = false;
			this.listViewFangAn.Name = "listViewFangAn";
			this.listViewFangAn.Size = new Size(348, 124);
			this.listViewFangAn.TabIndex = 83;
			this.listViewFangAn.UseCompatibleStateImageBehavior = false;
			this.listViewFangAn.View = View.Details;
			this.listViewFangAn.SelectedIndexChanged += new EventHandler(this.listViewFangAn_SelectedIndexChanged);
			this.columnHeader17.Text = "序号";
			this.columnHeader17.Width = 50;
			this.columnHeader18.Text = "播放方案名称";
			this.columnHeader18.Width = 280;
			this.columnHeader19.Text = "IDinDatabase";
			this.columnHeader19.Width = 10;
			this.contextMenuStripFangAn.Items.AddRange(new ToolStripItem[]
			{
				this.修改MToolStripMenuItem,
				this.toolStripMenuItem删除方案,
				this.toolStripMenuItem清空方案
			});
			this.contextMenuStripFangAn.Name = "contextMenuStripPlayListName";
			this.contextMenuStripFangAn.Size = new Size(121, 70);
			this.修改MToolStripMenuItem.Name = "修改MToolStripMenuItem";
			this.修改MToolStripMenuItem.Size = new Size(120, 22);
			this.修改MToolStripMenuItem.Text = "修改(&M)";
			this.修改MToolStripMenuItem.Click += new EventHandler(this.修改MToolStripMenuItem_Click);
			this.toolStripMenuItem删除方案.Name = "toolStripMenuItem删除方案";
			this.toolStripMenuItem删除方案.Size = new Size(120, 22);
			this.toolStripMenuItem删除方案.Text = "删除(&D)";
			this.toolStripMenuItem删除方案.Click += new EventHandler(this.toolStripMenuItem删除方案_Click);
			this.toolStripMenuItem清空方案.Name = "toolStripMenuItem清空方案";
			this.toolStripMenuItem清空方案.Size = new Size(120, 22);
			this.toolStripMenuItem清空方案.Text = "清空(&D)";
			this.toolStripMenuItem清空方案.Visible = false;
			this.toolStripMenuItem清空方案.Click += new EventHandler(this.toolStripMenuItem清空方案_Click);
			this.btnZengJiaFangAn.Location = new Point(299, 3);
			this.btnZengJiaFangAn.Margin = new Padding(5);
			this.btnZengJiaFangAn.Name = "btnZengJiaFangAn";
			this.btnZengJiaFangAn.Size = new Size(62, 31);
			this.btnZengJiaFangAn.TabIndex = 81;
			this.btnZengJiaFangAn.Text = "增加方案";
			this.btnZengJiaFangAn.UseVisualStyleBackColor = true;
			this.btnZengJiaFangAn.Click += new EventHandler(this.btnZengJiaFangAn_Click);
			this.textBoxFangAn.Location = new Point(110, 8);
			this.textBoxFangAn.Margin = new Padding(4);
			this.textBoxFangAn.Name = "textBoxFangAn";
			this.textBoxFangAn.Size = new Size(180, 21);
			this.textBoxFangAn.TabIndex = 80;
			this.label17.AutoSize = true;
			this.label17.Location = new Point(13, 12);
			this.label17.Margin = new Padding(4, 0, 4, 0);
			this.label17.Name = "label17";
			this.label17.Size = new Size(89, 12);
			this.label17.TabIndex = 79;
			this.label17.Text = "播放方案名称：";
			base.AutoScaleDimensions = new SizeF(6f, 12f);
			base.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = SystemColors.Window;
			base.ClientSize = new Size(397, 242);
			base.Controls.Add(this.label22);
			base.Controls.Add(this.label21);
			base.Controls.Add(this.label20);
			base.Controls.Add(this.listViewFangAn);
			base.Controls.Add(this.btnZengJiaFangAn);
			base.Controls.Add(this.textBoxFangAn);
			base.Controls.Add(this.label17);
			base.FormBorderStyle = FormBorderStyle.FixedSingle;
			base.Icon = (Icon)resources.GetObject("$this.Icon");
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			base.Name = "FormFangAn";
			base.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "编辑方案";
			base.FormClosing += new FormClosingEventHandler(this.FormFangAn_FormClosing);
			base.Load += new EventHandler(this.FormFangAn_Load);
			this.contextMenuStripFangAn.ResumeLayout(false);
			base.ResumeLayout(false);
			base.PerformLayout();
		}
		#endregion
	}
}
