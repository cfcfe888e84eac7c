/*
 * Dialog for creating or editing one user account: a name, a password, and a set of permission
 * flags chosen through an enum editor. On OK it checks the name against the shared account
 * dictionary, replaces or adds the account object there, and passes it to the
 * directory-permissions editor if that editor was opened. The Advanced Permissions button is meant
 * to be visible only while the directory-content permission is selected. A null info means a new
 * account, and Info holds the created account after OK.
 */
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

    public class UserAccountEditor : MasterEditor
    {
        private HtmlLabel htmlLabel1;
        private EnumEditor enumEditor1;
        /// <summary>
        /// Null until the Advanced Permissions button is first clicked, then reused for every later
        /// opening.
        /// </summary>
        private DirectoriesPermissionsEditor directoriesPermEditor;
        private IContainer components;
        /// <summary>
        /// Shared dictionary supplied by the caller; the OK handler removes and adds entries in it
        /// directly.
        /// </summary>
        private UserInfoDictionary UserInfos;
        private Label label3;
        private XSystem.Skin.XButton directoriesPref_BTN;
        private XTextBox userName_TB;
        private Label label1;
        private XTextBox pass_TB;
        private Label label2;

        /// <summary>
        /// Null for a new account until OK succeeds, when it refers to the newly created account.
        /// </summary>
        public IOUserInfo Info { get; set; }

        public UserAccountEditor(IOUserInfo info, UserInfoDictionary userInfos)
        {
            this.Info = info;
            this.UserInfos = userInfos;
            this.InitializeComponent();
            base.Icon = Properties.Resources.renrovikforms;
            // PermissionTypes flags are edited as a long and cast to int when saved.
            this.enumEditor1.EnumType = typeof(PermissionTypes);
            if (this.Info != null)
            {
                this.userName_TB.Text = info.UserName;
                this.pass_TB.Text = info.Password;
                this.enumEditor1.EnumValue = (long) info.Permissions;
            }
            else
            {
                // New accounts start with the default permissions.
                this.enumEditor1.EnumValue = (long) IOUserInfo.DEFAULT_REQUIRED_PERMISSIONS;
            }
            this.ActiveControl = this.userName_TB;
            // Wraps the designer text in an HTML page so the link text uses the form's fore color
            // at a small size.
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
            this.userName_TB = new XTextBox();
            this.label1 = new Label();
            this.pass_TB = new XTextBox();
            this.label2 = new Label();
            this.enumEditor1 = new EnumEditor();
            this.label3 = new Label();
            this.htmlLabel1 = new HtmlLabel();
            this.directoriesPref_BTN = new XSystem.Skin.XButton();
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
            this.userName_TB.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            this.userName_TB.CaretColor = Color.FromArgb(0x99, 0x99, 0x99);
            this.userName_TB.CaretWidth = 2;
            this.userName_TB.Cursor = Cursors.IBeam;
            this.userName_TB.Image = null;
            this.userName_TB.ImageMargin = new Padding(3);
            this.userName_TB.Location = new Point(0x73, 12);
            this.userName_TB.MaxLength = 0x7fffffff;
            this.userName_TB.Name = "userName_TB";
            this.userName_TB.Padding = new Padding(4);
            this.userName_TB.Size = new Size(0xda, 0x15);
            this.userName_TB.TabIndex = 0;
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 0x10);
            this.label1.Name = "label1";
            this.label1.Size = new Size(60, 13);
            this.label1.TabIndex = 0x7d1;
            this.label1.Text = "Username";
            this.pass_TB.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            this.pass_TB.CaretColor = Color.FromArgb(0x99, 0x99, 0x99);
            this.pass_TB.CaretWidth = 2;
            this.pass_TB.Cursor = Cursors.IBeam;
            this.pass_TB.Image = null;
            this.pass_TB.ImageMargin = new Padding(3);
            this.pass_TB.Location = new Point(0x73, 0x27);
            this.pass_TB.MaxLength = 0x7fffffff;
            this.pass_TB.Name = "pass_TB";
            this.pass_TB.Padding = new Padding(4);
            this.pass_TB.PasswordChar = '●';
            this.pass_TB.Size = new Size(0xda, 0x15);
            this.pass_TB.TabIndex = 1;
            this.pass_TB.UseSystemPasswordChar = true;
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
            this.directoriesPref_BTN.AutoSize = true;
            this.directoriesPref_BTN.BorderColor = Color.FromArgb(0x1a, 0x1a, 0x1a);
            this.directoriesPref_BTN.CornersInfo = new XSystem.Drawing.CornersInfo(5f);
            this.directoriesPref_BTN.FlatAppearance.BorderSize = 0;
            this.directoriesPref_BTN.FlatAppearance.MouseDownBackColor = Color.Transparent;
            this.directoriesPref_BTN.FlatAppearance.MouseOverBackColor = Color.Transparent;
            this.directoriesPref_BTN.FlatStyle = FlatStyle.Flat;
            this.directoriesPref_BTN.ForeColor = Color.FromArgb(0x1a, 0x1a, 0x1a);
            this.directoriesPref_BTN.Image = null;
            this.directoriesPref_BTN.ImageHover = (Image) manager.GetObject("directoriesPref_BTN.ImageHover");
            this.directoriesPref_BTN.ImageNormal = (Image) manager.GetObject("directoriesPref_BTN.ImageNormal");
            this.directoriesPref_BTN.ImagePressed = (Image) manager.GetObject("directoriesPref_BTN.ImagePressed");
            this.directoriesPref_BTN.Location = new Point(0x73, 0xdb);
            this.directoriesPref_BTN.Name = "directoriesPref_BTN";
            this.directoriesPref_BTN.ShowBorder = true;
            this.directoriesPref_BTN.Size = new Size(0xce, 0x17);
            this.directoriesPref_BTN.TabIndex = 0x7da;
            this.directoriesPref_BTN.Text = "Advanced Permissions";
            this.directoriesPref_BTN.TImage = (Image) manager.GetObject("directoriesPref_BTN.TImage");
            this.directoriesPref_BTN.UseVisualStyleBackColor = true;
            this.directoriesPref_BTN.Click += new EventHandler(this.directoriesPref_BTN_Click);
            base.ClientSize = new Size(0x159, 0x13a);
            base.Controls.Add(this.directoriesPref_BTN);
            base.Controls.Add(this.htmlLabel1);
            base.Controls.Add(this.label3);
            base.Controls.Add(this.enumEditor1);
            base.Controls.Add(this.pass_TB);
            base.Controls.Add(this.label2);
            base.Controls.Add(this.userName_TB);
            base.Controls.Add(this.label1);
            base.Name = "UserAccountEditor";
            base.Controls.SetChildIndex(this.label1, 0);
            base.Controls.SetChildIndex(this.userName_TB, 0);
            base.Controls.SetChildIndex(this.label2, 0);
            base.Controls.SetChildIndex(this.pass_TB, 0);
            base.Controls.SetChildIndex(this.enumEditor1, 0);
            base.Controls.SetChildIndex(this.label3, 0);
            base.Controls.SetChildIndex(this.htmlLabel1, 0);
            base.Controls.SetChildIndex(this.directoriesPref_BTN, 0);
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        private void okay_BTN_Click(object sender, EventArgs e)
        {
            // Trimming makes a whitespace-only name count as empty and keeps surrounding spaces
            // out of stored names.
            string userName = this.userName_TB.Text.Trim();
            if (string.IsNullOrEmpty(userName) || (userName.Length == 0))
            {
                CoreTools.ShowInfo("A username is required.");
            }
            else
            {
                if (this.Info != null)
                {
                    string key = this.Info.UserName;
                    // The case-insensitive comparison lets an account change only the case of its
                    // own name, so renaming "bob" to "Bob" skips the taken check.
                    if (!userName.Equals(key, StringComparison.OrdinalIgnoreCase) && this.UserInfos.ContainsKey(userName))
                    {
                        CoreTools.ShowInfo(string.Format("The username \"{0}\" is already taken.", userName));
                        return;
                    }
                    // The old entry is removed before the updated object is added again, so a
                    // renamed account does not stay under its previous name.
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
                this.Info.Password = this.pass_TB.Text;
                this.Info.Permissions = (int) this.enumEditor1.EnumValue;
                this.UserInfos.AddUserInfo(this.Info);
                if (this.directoriesPermEditor != null)
                {
                    // The editor may have been built with a null Info for a new account, so it
                    // gets the final account object here.
                    this.directoriesPermEditor.Update(this.Info);
                }
                // Setting DialogResult closes the modal dialog; after a validation message the
                // dialog stays open.
                base.DialogResult = DialogResult.OK;
            }
        }

        private void OnEnumValueChanged()
        {
            // Shows the button only when the CanGetDirectoryContent bit is set in the current flag
            // value.
            this.directoriesPref_BTN.Visible = IOUserInfo.GetPermission((int) this.enumEditor1.EnumValue, PermissionTypes.CanGetDirectoryContent);
        }

        private void directoriesPref_BTN_Click(object sender, EventArgs e)
        {
            if (this.directoriesPermEditor == null)
            {
                // Built from Info as it stands at first click, which is still null for a new
                // account.
                this.directoriesPermEditor = new DirectoriesPermissionsEditor(this.Info);
            }
            this.directoriesPermEditor.ShowDialog();
        }
    }
}
