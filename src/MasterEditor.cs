/*
 * A borderless dialog with OK and Cancel buttons in a bottom strip and a drag handle for moving
 * it; AcceptButton and CancelButton map Enter and Escape to them. SetLocation places the form at a
 * given rectangle and flips it left or up when it would overflow the primary screen's working
 * area. OnPaint draws a one-pixel dark border because the form has no frame.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using XSystem.Drawing;
using XSystem.Skin;
using XSystem.WinControls;

namespace RenroVik
{
    public class MasterEditor : Form
    {
        private IContainer components;
        private Panel panel1;
        private Panel panel2;
        public XButton okay_BTN;
        public XButton cancel_BTN;
        private DragPanel dragPanel1;

        public MasterEditor()
        {
            InitializeComponent();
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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MasterEditor));
            panel1 = new Panel();
            dragPanel1 = new DragPanel();
            okay_BTN = new XButton();
            panel2 = new Panel();
            cancel_BTN = new XButton();
            panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            panel1.BackColor = Color.Transparent;
            panel1.Controls.Add(dragPanel1);
            panel1.Controls.Add(okay_BTN);
            panel1.Controls.Add(panel2);
            panel1.Controls.Add(cancel_BTN);
            panel1.Dock = DockStyle.Bottom;
            panel1.Location = new Point(0, 135);
            panel1.Name = "panel1";
            panel1.Padding = new Padding(0, 0, 5, 5);
            panel1.Size = new Size(218, 28);
            panel1.TabIndex = 2000;
            // 
            // dragPanel1
            // 
            dragPanel1.BackgroundImage = RenroVik.Properties.Resources.handle_16_16;
            dragPanel1.BackgroundImageLayout = ImageLayout.None;
            dragPanel1.Dock = DockStyle.Bottom;
            dragPanel1.Location = new Point(0, 7);
            dragPanel1.MaximumSize = new Size(16, 16);
            dragPanel1.Name = "dragPanel1";
            dragPanel1.Size = new Size(16, 16);
            dragPanel1.TabIndex = 51;
            dragPanel1.TargetControl = this;
            // 
            // okay_BTN
            // 
            okay_BTN.AutoSize = true;
            okay_BTN.BorderColor = Color.FromArgb(26, 26, 26);
            okay_BTN.CornersInfo = new CornersInfo(5f, 0f, 0f, 5f);
            okay_BTN.Dock = DockStyle.Right;
            okay_BTN.FlatAppearance.BorderSize = 0;
            okay_BTN.FlatAppearance.MouseDownBackColor = Color.Transparent;
            okay_BTN.FlatAppearance.MouseOverBackColor = Color.Transparent;
            okay_BTN.FlatStyle = FlatStyle.Flat;
            okay_BTN.ForeColor = Color.FromArgb(26, 26, 26);
            okay_BTN.Image = null;
            okay_BTN.ImageHover = (Image)resources.GetObject("okay_BTN.ImageHover");
            okay_BTN.ImageNormal = (Image)resources.GetObject("okay_BTN.ImageNormal");
            okay_BTN.ImagePressed = (Image)resources.GetObject("okay_BTN.ImagePressed");
            okay_BTN.Location = new Point(101, 0);
            okay_BTN.Name = "okay_BTN";
            okay_BTN.ShowBorder = true;
            okay_BTN.Size = new Size(55, 23);
            okay_BTN.TabIndex = 0;
            okay_BTN.Text = "";
            okay_BTN.TImage = (Image)resources.GetObject("okay_BTN.TImage");
            okay_BTN.UseVisualStyleBackColor = true;
            // 
            // panel2
            // 
            panel2.Dock = DockStyle.Right;
            panel2.Location = new Point(156, 0);
            panel2.Name = "panel2";
            panel2.Size = new Size(2, 23);
            panel2.TabIndex = 3;
            // 
            // cancel_BTN
            // 
            cancel_BTN.AutoSize = true;
            cancel_BTN.BorderColor = Color.FromArgb(26, 26, 26);
            cancel_BTN.CornersInfo = new CornersInfo(0f, 5f, 5f, 0f);
            cancel_BTN.DialogResult = DialogResult.Cancel;
            cancel_BTN.Dock = DockStyle.Right;
            cancel_BTN.FlatAppearance.BorderSize = 0;
            cancel_BTN.FlatAppearance.MouseDownBackColor = Color.Transparent;
            cancel_BTN.FlatAppearance.MouseOverBackColor = Color.Transparent;
            cancel_BTN.FlatStyle = FlatStyle.Flat;
            cancel_BTN.ForeColor = Color.FromArgb(26, 26, 26);
            cancel_BTN.Image = null;
            cancel_BTN.ImageHover = (Image)resources.GetObject("cancel_BTN.ImageHover");
            cancel_BTN.ImageNormal = (Image)resources.GetObject("cancel_BTN.ImageNormal");
            cancel_BTN.ImagePressed = (Image)resources.GetObject("cancel_BTN.ImagePressed");
            cancel_BTN.Location = new Point(158, 0);
            cancel_BTN.Name = "cancel_BTN";
            cancel_BTN.ShowBorder = true;
            cancel_BTN.Size = new Size(55, 23);
            cancel_BTN.TabIndex = 49;
            cancel_BTN.Text = "";
            cancel_BTN.TImage = (Image)resources.GetObject("cancel_BTN.TImage");
            cancel_BTN.UseVisualStyleBackColor = true;
            // 
            // MasterEditor
            // 
            AcceptButton = okay_BTN;
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.FromArgb(89, 89, 89);
            CancelButton = cancel_BTN;
            ClientSize = new Size(218, 163);
            this.Controls.Add(panel1);
            this.ForeColor = Color.FromArgb(224, 224, 224);
            FormBorderStyle = FormBorderStyle.None;
            MaximizeBox = false;
            MinimizeBox = false;
            this.Name = "MasterEditor";
            StartPosition = FormStartPosition.Manual;
            this.Text = "";
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            this.ResumeLayout(false);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
        }

        public void SetLocation(Rectangle rect)
        {
            Location = GetLocation(rect, Size); 
        }

        public static Point GetLocation(Rectangle control, Size formSize)
        {
            Point p = control.Location;
            Rectangle screenBounds = Screen.PrimaryScreen.WorkingArea;

            Point xy = new Point();
            // For example, with a working-area width of 1920, p.X of 1800, a form width of 218 and
            // a control width of 100, 2018 exceeds 1920, so X becomes 1800-218+100=1682 and the
            // right edges line up.
            if (p.X + formSize.Width > screenBounds.Width)
            {
                xy.X = p.X - formSize.Width + control.Width;
            }
            else
            {
                xy.X = p.X;
            }
            if (p.Y + formSize.Height > screenBounds.Height)
            {
                xy.Y = p.Y - formSize.Height + control.Height;
            }
            else
            {
                xy.Y = p.Y;
            }
            // Only the top is clamped to zero; X is not clamped.
            if (xy.Y < 0)
                xy.Y = 0;
            return xy;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            var border = this.ClientRectangle;
            // DrawRectangle covers width+1 by height+1 pixels, so shrinking by one keeps the right
            // and bottom edges inside the client area.
            border.Width--;
            border.Height--;
            var pen = new Pen(Color.FromArgb(26, 26, 26)); 
            e.Graphics.DrawRectangle(pen, border);
            pen.Dispose(); 
            base.OnPaint(e);
        }
    }
}
