using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace RenroVik
{
    /// <summary>
    /// Edits an account's allowed and blocked folders, one path a line. The lists reach the
    /// account only through Update, which the account editor calls on OK.
    /// </summary>
    public class DirectoriesPermissionsEditor : Form
    {
        #region ' Designer-Code '

        private IContainer components;
        private Label label1;
        private TextBox allowed_TB;
        private Label label2;
        private TextBox blocked_TB;
        private Button okay_BTN;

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
            this.label1 = new Label();
            this.allowed_TB = new TextBox();
            this.label2 = new Label();
            this.blocked_TB = new TextBox();
            this.okay_BTN = new Button();
            this.SuspendLayout();
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new Size(200, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Allowed folders (none: no limit)";
            this.allowed_TB.AcceptsReturn = true;
            this.allowed_TB.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.allowed_TB.Location = new Point(12, 25);
            this.allowed_TB.Multiline = true;
            this.allowed_TB.Name = "allowed_TB";
            this.allowed_TB.ScrollBars = ScrollBars.Both;
            this.allowed_TB.Size = new Size(360, 100);
            this.allowed_TB.TabIndex = 1;
            this.allowed_TB.WordWrap = false;
            this.label2.AutoSize = true;
            this.label2.Location = new Point(12, 135);
            this.label2.Name = "label2";
            this.label2.Size = new Size(200, 13);
            this.label2.TabIndex = 2;
            this.label2.Text = "Blocked folders";
            this.blocked_TB.AcceptsReturn = true;
            this.blocked_TB.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.blocked_TB.Location = new Point(12, 151);
            this.blocked_TB.Multiline = true;
            this.blocked_TB.Name = "blocked_TB";
            this.blocked_TB.ScrollBars = ScrollBars.Both;
            this.blocked_TB.Size = new Size(360, 100);
            this.blocked_TB.TabIndex = 3;
            this.blocked_TB.WordWrap = false;
            this.okay_BTN.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.okay_BTN.DialogResult = DialogResult.OK;
            this.okay_BTN.Location = new Point(297, 261);
            this.okay_BTN.Name = "okay_BTN";
            this.okay_BTN.Size = new Size(75, 23);
            this.okay_BTN.TabIndex = 4;
            this.okay_BTN.Text = "OK";
            this.okay_BTN.UseVisualStyleBackColor = true;
            this.AcceptButton = this.okay_BTN;
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.White;
            this.ClientSize = new Size(384, 294);
            this.Controls.Add(this.okay_BTN);
            this.Controls.Add(this.blocked_TB);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.allowed_TB);
            this.Controls.Add(this.label1);
            this.ForeColor = Color.Black;
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "DirectoriesPermissionsEditor";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Folder Permissions";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        public DirectoriesPermissionsEditor(IOUserInfo info)
        {
            this.InitializeComponent();
            this.Icon = Properties.Resources.renrovikforms;
            // A null info leaves both lists empty.
            if (info != null)
            {
                this.allowed_TB.Lines = GetPaths(info.WhiteParts);
                this.blocked_TB.Lines = GetPaths(info.BlackParts);
            }
        }

        /// <summary>
        /// Unlike the constructor, this needs a non-null info. The lines are taken as they stand at
        /// the time of the call.
        /// </summary>
        public void Update(IOUserInfo info)
        {
            IOUserInfo.FillPathParts(this.allowed_TB.Lines, info.WhiteParts);
            IOUserInfo.FillPathParts(this.blocked_TB.Lines, info.BlackParts);
        }

        /// <summary>
        /// One full path for each leaf of the tree. The tree holds no root, so "/" is put back
        /// where it is the separator.
        /// </summary>
        private static string[] GetPaths(IOUserInfo.PathPartInfoDictionary parts)
        {
            List<string> paths = new List<string>();
            // A part "home" holding "me" gives "/home/me" where '/' is the separator, and
            // "home\me" where '\' is.
            AddPaths(parts, Path.DirectorySeparatorChar == '/' ? "/" : "", paths);
            return paths.ToArray();
        }

        private static void AddPaths(IOUserInfo.PathPartInfoDictionary parts, string prefix, List<string> paths)
        {
            // Lines follow the dictionary's enumeration order.
            foreach (IOUserInfo.PathPartInfo part in parts.Values)
            {
                // Only leaves become lines; a part with children gives no line of its own.
                if (part.Parts.Count == 0)
                    paths.Add(prefix + part.Name);
                else
                    AddPaths(part.Parts, prefix + part.Name + Path.DirectorySeparatorChar, paths);
            }
        }
    }
}
