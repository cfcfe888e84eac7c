namespace RenroVik
{
    using NetHelper;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using XSystem.Core;
    using XSystem.WinControls;
    using XSystem.WinControls.HtmlLabelC;
    using XSystem.WinControls.HtmlLabelC.View.Text;

    /// <summary>
    /// Edits the account in Info, or creates a new one when Info is null, and writes the result
    /// into the shared UserInfos dictionary only when OK succeeds.
    /// </summary>
    public class UserAccountEditor : MasterEditor
    {
        private HtmlLabel htmlLabel1;
        private EnumEditor enumEditor1;
        private DirectoriesPermissionsEditor directoriesPermEditor;
        private IContainer components;
        private UserInfoDictionary UserInfos;
        private Label label3;
        private XSystem.Skin.XButton xButton1;
        private XTextBox xTextBox1;
        private Label label1;
        private XTextBox xTextBox2;
        private Label label2;

        public IOUserInfo Info { get; set; }

        public UserAccountEditor(IOUserInfo info, UserInfoDictionary userInfos)
        {
            this.Info = info;
            this.UserInfos = userInfos;
            this.InitializeComponent();
            base.Icon = Properties.Resources.renrovikforms;
            this.enumEditor1.EnumType = typeof(PermissionTypes);
            if (this.Info != null)
            {
                this.xTextBox1.Text = info.UserName;
                this.xTextBox2.Text = info.Password;
                this.enumEditor1.EnumValue = (long) info.Permissions;
            }
            else
            {
                // New accounts start with the default permissions.
                this.enumEditor1.EnumValue = (long) IOUserInfo.DEFAULT_REQUIRED_PERMISSIONS;
            }
            this.ActiveControl = this.xTextBox1;
            // This runs after InitializeComponent so it wraps the designer text, giving the label
            // the form's own text colour.
            this.htmlLabel1.Text = string.Format("<!DOCTYPE html><html><body><font size=2 color={0}>{1}</font></body></html>", ColorTranslator.ToHtml(this.ForeColor), this.htmlLabel1.Text);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void enumEditor1_Change(object sender, EventArgs e)
        {
            this.OnEnumValueChanged();
        }

        private void htmlLabel1_AnchorClicked(GEventArgs args)
        {
            GAnchorClickEventData data = (GAnchorClickEventData) args.Data;
            CoreTools.RunProcess(data.Href);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager manager = new ComponentResourceManager(typeof(UserAccountEditor));
            this.xTextBox1 = new XTextBox();
            this.label1 = new Label();
            this.xTextBox2 = new XTextBox();
            this.label2 = new Label();
            this.enumEditor1 = new EnumEditor();
            this.label3 = new Label();
            this.htmlLabel1 = new HtmlLabel();
            this.xButton1 = new XSystem.Skin.XButton();
            base.SuspendLayout();
            this.okay_BTN.FlatAppearance.BorderSize = 0;
            this.okay_BTN.FlatAppearance.MouseDownBackColor = Color.Transparent;
            this.okay_BTN.FlatAppearance.MouseOverBackColor = Color.Transparent;
            this.okay_BTN.Location = new Point(0xe4, 0);
            this.okay_BTN.Click += new EventHandler(this.okay_BTN_Click);
            this.cancel_BTN.FlatAppearance.BorderSize = 0;
            this.cancel_BTN.FlatAppearance.MouseDownBackColor = Color.Transparent;
            this.cancel_BTN.FlatAppearance.MouseOverBackColor = Color.Transparent;
            this.cancel_BTN.Location = new Point(0x11d, 0);
            this.xTextBox1.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            this.xTextBox1.CaretColor = Color.FromArgb(0x99, 0x99, 0x99);
            this.xTextBox1.CaretWidth = 2;
            this.xTextBox1.Cursor = Cursors.IBeam;
            this.xTextBox1.Image = null;
            this.xTextBox1.ImageMargin = new Padding(3);
            this.xTextBox1.Location = new Point(0x73, 12);
            this.xTextBox1.MaxLength = 0x7fffffff;
            this.xTextBox1.Name = "userName_TB";
            this.xTextBox1.Padding = new Padding(4);
            this.xTextBox1.Size = new Size(0xda, 0x15);
            this.xTextBox1.TabIndex = 0;
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 0x10);
            this.label1.Name = "label1";
            this.label1.Size = new Size(60, 13);
            this.label1.TabIndex = 0x7d1;
            this.label1.Text = "Username";
            this.xTextBox2.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            this.xTextBox2.CaretColor = Color.FromArgb(0x99, 0x99, 0x99);
            this.xTextBox2.CaretWidth = 2;
            this.xTextBox2.Cursor = Cursors.IBeam;
            this.xTextBox2.Image = null;
            this.xTextBox2.ImageMargin = new Padding(3);
            this.xTextBox2.Location = new Point(0x73, 0x27);
            this.xTextBox2.MaxLength = 0x7fffffff;
            this.xTextBox2.Name = "pass_TB";
            this.xTextBox2.Padding = new Padding(4);
            this.xTextBox2.PasswordChar = '●';
            this.xTextBox2.Size = new Size(0xda, 0x15);
            this.xTextBox2.TabIndex = 1;
            this.xTextBox2.UseSystemPasswordChar = true;
            this.label2.AutoSize = true;
            this.label2.Location = new Point(12, 0x2b);
            this.label2.Name = "label2";
            this.label2.Size = new Size(0x35, 13);
            this.label2.TabIndex = 0x7d3;
            this.label2.Text = "Password";
            this.enumEditor1.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top | AnchorStyles.Bottom;
            this.enumEditor1.AutoScroll = true;
            this.enumEditor1.Enums = null;
            this.enumEditor1.EnumType = null;
            this.enumEditor1.EnumValue = 0L;
            this.enumEditor1.ExcludeEnum = null;
            this.enumEditor1.FlowDirection = FlowDirection.TopDown;
            this.enumEditor1.LableFormat = "& ";
            this.enumEditor1.Location = new Point(0x73, 0x42);
            this.enumEditor1.Name = "enumEditor1";
            this.enumEditor1.Size = new Size(0xda, 0x93);
            this.enumEditor1.TabIndex = 2;
            this.enumEditor1.WrapContents = false;
            this.enumEditor1.Change += new EventHandler(this.enumEditor1_Change);
            this.label3.AutoSize = true;
            this.label3.Location = new Point(12, 0x42);
            this.label3.Name = "label3";
            this.label3.Size = new Size(0x3e, 13);
            this.label3.TabIndex = 0x7d6;
            this.label3.Text = "Permissions";
            this.htmlLabel1.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.htmlLabel1.CustomErrorMessage = "";
            this.htmlLabel1.Location = new Point(0x73, 250);
            this.htmlLabel1.Name = "htmlLabel1";
            this.htmlLabel1.Size = new Size(0xda, 30);
            this.htmlLabel1.TabIndex = 0x7d9;
            this.htmlLabel1.Text = "Learn more about permissions <a href=\"http://docs.example/Server:_Permissions\">here</a>";
            this.htmlLabel1.AnchorClicked += new GEventHandler(this.htmlLabel1_AnchorClicked);
            this.xButton1.AutoSize = true;
            this.xButton1.BorderColor = Color.FromArgb(0x1a, 0x1a, 0x1a);
            this.xButton1.CornersInfo = new XSystem.Drawing.CornersInfo(5f);
            this.xButton1.FlatAppearance.BorderSize = 0;
            this.xButton1.FlatAppearance.MouseDownBackColor = Color.Transparent;
            this.xButton1.FlatAppearance.MouseOverBackColor = Color.Transparent;
            this.xButton1.FlatStyle = FlatStyle.Flat;
            this.xButton1.ForeColor = Color.FromArgb(0x1a, 0x1a, 0x1a);
            this.xButton1.Image = null;
            this.xButton1.ImageHover = (Image) manager.GetObject("xButton1.ImageHover");
            this.xButton1.ImageNormal = (Image) manager.GetObject("xButton1.ImageNormal");
            this.xButton1.ImagePressed = (Image) manager.GetObject("xButton1.ImagePressed");
            this.xButton1.Location = new Point(0x73, 0xdb);
            this.xButton1.Name = "directoriesPref_BTN";
            this.xButton1.ShowBorder = true;
            this.xButton1.Size = new Size(0xce, 0x17);
            this.xButton1.TabIndex = 0x7da;
            this.xButton1.Text = "Advanced Permissions";
            this.xButton1.TImage = (Image) manager.GetObject("xButton1.TImage");
            this.xButton1.UseVisualStyleBackColor = true;
            this.xButton1.Click += new EventHandler(this.xButton1_Click);
            base.ClientSize = new Size(0x159, 0x13a);
            base.Controls.Add(this.xButton1);
            base.Controls.Add(this.htmlLabel1);
            base.Controls.Add(this.label3);
            base.Controls.Add(this.enumEditor1);
            base.Controls.Add(this.xTextBox2);
            base.Controls.Add(this.label2);
            base.Controls.Add(this.xTextBox1);
            base.Controls.Add(this.label1);
            base.Name = "UserAccountEditor";
            base.Controls.SetChildIndex(this.label1, 0);
            base.Controls.SetChildIndex(this.xTextBox1, 0);
            base.Controls.SetChildIndex(this.label2, 0);
            base.Controls.SetChildIndex(this.xTextBox2, 0);
            base.Controls.SetChildIndex(this.enumEditor1, 0);
            base.Controls.SetChildIndex(this.label3, 0);
            base.Controls.SetChildIndex(this.htmlLabel1, 0);
            base.Controls.SetChildIndex(this.xButton1, 0);
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        private void okay_BTN_Click(object sender, EventArgs e)
        {
            string userName = this.xTextBox1.Text.Trim();
            // Because the name is trimmed first, a name of only spaces is rejected.
            if (string.IsNullOrEmpty(userName) || (userName.Length == 0))
            {
                CoreTools.ShowInfo("A username is required.");
            }
            else
            {
                if (this.Info != null)
                {
                    string key = this.Info.UserName;
                    // The comparison ignores case, so changing only the case of the account's own
                    // name skips the duplicate check.
                    if (!userName.Equals(key, StringComparison.OrdinalIgnoreCase) && this.UserInfos.ContainsKey(userName))
                    {
                        CoreTools.ShowInfo(string.Format("The username \"{0}\" is already taken.", userName));
                        return;
                    }
                    // The old entry is removed before re-adding so a rename does not leave the old
                    // name behind.
                    this.UserInfos.Remove(key);
                }
                else
                {
                    if (this.UserInfos.ContainsKey(userName))
                    {
                        CoreTools.ShowInfo(string.Format("The username \"{0}\" is already taken.", userName));
                        return;
                    }
                    this.Info = new IOUserInfo();
                }
                this.Info.UserName = userName;
                this.Info.Password = this.xTextBox2.Text;
                this.Info.Permissions = (int) this.enumEditor1.EnumValue;
                this.UserInfos.AddUserInfo(this.Info);
                // Folder permissions are applied only if the advanced editor was opened.
                if (this.directoriesPermEditor != null)
                {
                    this.directoriesPermEditor.Update(this.Info);
                }
                base.DialogResult = DialogResult.OK;
            }
        }

        private void OnEnumValueChanged()
        {
            // The advanced button is shown only while directory listing is allowed.
            this.xButton1.Visible = IOUserInfo.GetPermission((int) this.enumEditor1.EnumValue, PermissionTypes.CanGetDirectoryContent);
        }

        private void xButton1_Click(object sender, EventArgs e)
        {
            if (this.directoriesPermEditor == null)
            {
                // Created once and reused, so changes made across several openings are kept until
                // OK.
                this.directoriesPermEditor = new DirectoriesPermissionsEditor(this.Info);
            }
            this.directoriesPermEditor.ShowDialog();
        }
    }
}
