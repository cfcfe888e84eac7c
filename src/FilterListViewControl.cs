/*
 * Drives filtering of an attached FastObjectListView from a text box and two check boxes. Any edit
 * to the text or a toggle of either box reruns one routine that rebuilds the filter from the
 * current state. Non-empty text installs a contains or regex match filter, with an optional
 * highlighting renderer. Empty text turns filtering off and clears the renderer. The host must
 * assign ListView, and changes made before that are ignored.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using XSystem.WinControls.ListViews;
using System.Drawing;

namespace RenroVik
{
    public class FilterListViewControl : UserControl
    {
        private IContainer components;
        private TextBox textBox1;
        private CheckBox useRegex_cb;
        private CheckBox highlightFilter_cb;
        private Label label6;

        public FilterListViewControl()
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
            textBox1 = new TextBox();
            useRegex_cb = new CheckBox();
            highlightFilter_cb = new CheckBox();
            label6 = new Label();
            this.SuspendLayout();
            // 
            // textBox1
            // 
            textBox1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            textBox1.BackColor = Color.White;
            textBox1.BorderStyle = BorderStyle.FixedSingle;
            textBox1.ForeColor = Color.Black;
            textBox1.Location = new Point(43, 10);
            textBox1.Name = "textBox1";
            textBox1.Size = new Size(273, 20);
            textBox1.TabIndex = 1;
            textBox1.TextChanged += new EventHandler(textBox1_TextChanged);
            // 
            // useRegex_cb
            // 
            useRegex_cb.AutoSize = true;
            useRegex_cb.ForeColor = Color.Black;
            useRegex_cb.Location = new Point(142, 36);
            useRegex_cb.Name = "useRegex_cb";
            useRegex_cb.Size = new Size(79, 17);
            useRegex_cb.TabIndex = 3;
            useRegex_cb.Text = "";
            useRegex_cb.UseVisualStyleBackColor = true;
            useRegex_cb.CheckedChanged += new EventHandler(useRegex_cb_CheckedChanged);
            // 
            // highlightFilter_cb
            // 
            highlightFilter_cb.AutoSize = true;
            highlightFilter_cb.ForeColor = Color.Black;
            highlightFilter_cb.Location = new Point(43, 36);
            highlightFilter_cb.Name = "highlightFilter_cb";
            highlightFilter_cb.Size = new Size(67, 17);
            highlightFilter_cb.TabIndex = 2;
            highlightFilter_cb.Text = "";
            highlightFilter_cb.UseVisualStyleBackColor = true;
            highlightFilter_cb.CheckedChanged += new EventHandler(highlightFilter_cb_CheckedChanged);
            // 
            // label6
            // 
            label6.AutoSize = true;
            label6.Location = new Point(-2, 14);
            label6.Name = "label6";
            label6.Size = new Size(29, 13);
            label6.TabIndex = 0;
            label6.Text = "";
            // 
            // FilterListViewControl
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.Controls.Add(textBox1);
            this.Controls.Add(useRegex_cb);
            this.Controls.Add(highlightFilter_cb);
            this.Controls.Add(label6);
            this.Name = "FilterListViewControl";
            this.Padding = new Padding(0, 10, 0, 0);
            this.Size = new Size(316, 58);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private void textBox1_TextChanged(object sender, EventArgs e)
        {
            OnFilterChanges(); 
        }

        private void OnFilterChanges()
        {
            // Changes made before ListView is assigned are not replayed later, so the filter only
            // takes effect on the next edit or toggle after assignment.
            if (ListView == null)
                return;

            if (textBox1.Text.Length > 0)
            {
                ListView.UseFiltering = true;

                TextMatchFilter match;
                if (useRegex_cb.Checked)
                    match = TextMatchFilter.Regex(ListView, textBox1.Text);
                else
                    match = TextMatchFilter.Contains(ListView, textBox1.Text);

                ListView.ModelFilter = match;

                if (highlightFilter_cb.Checked)
                {
                    // The renderer is built from the same match object as the filter, so the
                    // highlighted text agrees with the rows that are kept.
                    var rend = new HighlightTextRenderer(match);
                    rend.FramePen = Pens.Transparent;
                    ListView.DefaultRenderer = rend;
                }
                else
                    ListView.DefaultRenderer = null; 
            }
            else
            {
                ListView.DefaultRenderer = null; 
                ListView.UseFiltering = false;
            }
        }

        public string FilterText
        {
            get
            {
                return textBox1.Text;
            }
            set
            {
                // Assigning here raises TextChanged, so the filter is rebuilt at once when
                // ListView is set.
                textBox1.Text = value;
            }
        }

        public XSystem.WinControls.ListViews.FastObjectListView ListView { get; set; }

        private void highlightFilter_cb_CheckedChanged(object sender, EventArgs e)
        {
            OnFilterChanges(); 
        }


        private void useRegex_cb_CheckedChanged(object sender, EventArgs e)
        {
            OnFilterChanges(); 
        }
    }
}
