namespace RenroVik
{
    partial class FirstTimeMessage
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private XSystem.Drawing.BorderManager borderManager1;
        private System.Windows.Forms.Button button1;
        private XSystem.WinControls.XRichTextBox xRichTextBox1;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.borderManager1 = new XSystem.Drawing.BorderManager();
            this.xRichTextBox1 = new XSystem.WinControls.XRichTextBox();
            this.button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // borderManager1
            // 
            this.borderManager1.BorderColor1 = System.Drawing.Color.Black;
            this.borderManager1.BorderStyle = XSystem.Drawing.BorderStyle.Solid;
            this.borderManager1.BorderThickness = ((byte)(1));
            this.borderManager1.Control = this.xRichTextBox1;
            this.borderManager1.ControlPadding = new System.Windows.Forms.Padding(0);
            this.borderManager1.InnerBorderThickness = ((byte)(0));
            this.borderManager1.SetBackground = false;
            // 
            // xRichTextBox1
            // 
            this.xRichTextBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.xRichTextBox1.Location = new System.Drawing.Point(20, 20);
            this.xRichTextBox1.Name = "xRichTextBox1";
            this.xRichTextBox1.Padding = new System.Windows.Forms.Padding(2);
            this.xRichTextBox1.Size = new System.Drawing.Size(728, 249);
            this.xRichTextBox1.TabIndex = 0;
            // 
            // button1
            // 
            this.button1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.button1.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.button1.Location = new System.Drawing.Point(20, 269);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(728, 44);
            this.button1.TabIndex = 1;
            this.button1.Text = "OK";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // FirstTimeMessage
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.button1;
            this.ClientSize = new System.Drawing.Size(768, 333);
            this.Controls.Add(this.xRichTextBox1);
            this.Controls.Add(this.button1);
            this.ForeColor = System.Drawing.Color.Black;
            this.Name = "FirstTimeMessage";
            this.Padding = new System.Windows.Forms.Padding(20);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "FirstTimeMessage";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
