/*
 * Shows the accounts in a shared UserInfoDictionary by user name and lets the user add, edit and
 * delete them. Adding and editing open a UserAccountEditor dialog placed just below the clicked
 * button or the activated row. An OK result or a confirmed delete rebuilds the list and sets a
 * change flag. When the form closes, the dictionary is saved only if that flag was set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NetHelper;
using RenroVik.Properties;
using XSystem.Core;
using XSystem.WinControls.ListViews;

namespace RenroVik
{
	public class UserAccountsEditor : Form
	{
		private UserInfoDictionary UserInfos;

		/// <summary>
		/// Set after any confirmed add, edit or delete, and read on closing to decide whether to
		/// save.
		/// </summary>
		private bool changesMade;

		private IContainer components = null;

		private FastObjectListView listview;

		private OLVColumn userName_col;

		private Panel panel1;

		private Button button2;

		private Button button1;

		private Label label1;

		public UserAccountsEditor(UserInfoDictionary userInfos)
		{
			UserInfos = userInfos;
			InitializeComponent();
			base.Icon = Resources.renrovikforms;
			userName_col.AspectGetter = ((Object obj) => ((UserInfo)obj).UserName);
			ResetList(focusOnFirst: true);
		}

		private void ResetList(bool focusOnFirst)
		{
			if (UserInfos.Values.Count == 1)
			{
				listview.SetObjects(null);
			}
			listview.SetObjects(UserInfos.Values);
			// Only the constructor's first fill selects row 0; refreshes after changes pass false.
			if (UserInfos.Values.Count > 0 && focusOnFirst)
			{
				listview.SelectedIndex = 0;
			}
		}

		private void listview_ItemActivate(object sender, EventArgs e)
		{
			OLVListItem selectedItem = listview.SelectedItem;
			if (selectedItem != null)
			{
				using UserAccountEditor userAccountEditor = new UserAccountEditor((IOUserInfo)selectedItem.RowObject, UserInfos);
				Rectangle screenPos = selectedItem.GetScreenPos();
				// Shifting down by the row height opens the dialog beneath the row instead of over
				// it.
				screenPos.Y += selectedItem.Bounds.Height;
				userAccountEditor.SetLocation(screenPos);
				if (userAccountEditor.ShowDialog() == DialogResult.OK)
				{
					ResetList(focusOnFirst: false);
					changesMade = true;
				}
			}
		}

		private void listview_KeyUp(object sender, KeyEventArgs e)
		{
			// Only a bare Delete key deletes; with Alt, Ctrl or Shift held nothing happens.
			if (!e.Alt && !e.Control && !e.Shift && e.KeyCode == Keys.Delete)
			{
				DeleteSelected();
			}
		}

		private void DeleteSelected()
		{
			IList selectedObjects = listview.SelectedObjects;
			// Nothing is removed when no row is selected or the question is declined; each
			// selected user is removed by its user name.
			if (selectedObjects.Count > 0 && CoreTools.ShowQuestion($"Are you sure you want to delete the {selectedObjects.Count} selected users?"))
			{
				foreach (UserInfo item in selectedObjects)
				{
					UserInfos.Remove(item.UserName);
				}
				ResetList(focusOnFirst: false);
				changesMade = true;
			}
		}

		private void button2_Click(object sender, EventArgs e)
		{
			DeleteSelected();
		}

		private void button1_Click(object sender, EventArgs e)
		{
			using UserAccountEditor userAccountEditor = new UserAccountEditor(null, UserInfos);
			Control control = (Control)sender;
			Rectangle screenPos = control.GetScreenPos();
			screenPos.Y += control.Height;
			userAccountEditor.SetLocation(screenPos);
			if (userAccountEditor.ShowDialog() == DialogResult.OK)
			{
				ResetList(focusOnFirst: false);
				changesMade = true;
			}
		}

		private void UserAccountsEditor_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (changesMade)
			{
				// Closing without any change writes nothing.
				UserInfos.SaveDefault();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			listview = new FastObjectListView();
			userName_col = new OLVColumn();
			panel1 = new Panel();
			button2 = new Button();
			button1 = new Button();
			label1 = new Label();
			((ISupportInitialize)listview).BeginInit();
			panel1.SuspendLayout();
			SuspendLayout();
			listview.Activation = ItemActivation.TwoClick;
			listview.AllColumns.Add(userName_col);
			listview.BackColor = Color.White;
			listview.CellEditActivation = ObjectListView.CellEditActivateMode.F2Only;
			listview.CheckBoxes = false;
			listview.Columns.AddRange(new ColumnHeader[1] { userName_col });
			listview.Cursor = Cursors.Default;
			listview.Dock = DockStyle.Fill;
			listview.EmptyListMsg = "";
			listview.EmptyListMsgFont = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			listview.ForeColor = Color.Black;
			listview.FullRowSelect = true;
			listview.Location = new Point(10, 10);
			listview.Name = "listview";
			listview.OwnerDraw = true;
			listview.ShowGroups = false;
			listview.Size = new Size(456, 219);
			listview.TabIndex = 0;
			listview.UseCompatibleStateImageBehavior = false;
			listview.UseTranslucentSelection = true;
			listview.View = View.Details;
			listview.VirtualMode = true;
			listview.ItemActivate += listview_ItemActivate;
			listview.KeyUp += listview_KeyUp;
			userName_col.FillsFreeSpace = true;
			userName_col.Text = "UserName";
			userName_col.Width = 300;
			panel1.Controls.Add(label1);
			panel1.Controls.Add(button2);
			panel1.Controls.Add(button1);
			panel1.Dock = DockStyle.Bottom;
			panel1.Location = new Point(10, 229);
			panel1.Name = "panel1";
			panel1.Size = new Size(456, 25);
			panel1.TabIndex = 1;
			button2.Location = new Point(81, 0);
			button2.Name = "button2";
			button2.Size = new Size(75, 23);
			button2.TabIndex = 1;
			button2.Text = "Delete";
			button2.UseVisualStyleBackColor = true;
			button2.Click += button2_Click;
			button1.Location = new Point(0, 0);
			button1.Name = "button1";
			button1.Size = new Size(75, 23);
			button1.TabIndex = 0;
			button1.Text = "New User";
			button1.UseVisualStyleBackColor = true;
			button1.Click += button1_Click;
			label1.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
			label1.Location = new Point(246, 0);
			label1.Name = "label1";
			label1.Size = new Size(207, 23);
			label1.TabIndex = 2;
			label1.Text = "[Enter to edit user info]";
			label1.TextAlign = ContentAlignment.MiddleRight;
			AutoScaleMode = AutoScaleMode.None;
			BackColor = Color.White;
			base.ClientSize = new Size(476, 264);
			base.Controls.Add(listview);
			base.Controls.Add(panel1);
			ForeColor = Color.Black;
			base.Name = "UserAccountsEditor";
			base.Padding = new Padding(10);
			StartPosition = FormStartPosition.CenterScreen;
			Text = "WirelessPC Users";
			FormClosing += UserAccountsEditor_FormClosing;
			((ISupportInitialize)listview).EndInit();
			panel1.ResumeLayout(false);
			ResumeLayout(false);
		}
	}
}
