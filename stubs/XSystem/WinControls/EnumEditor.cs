// Stand-in for the XSystem.WinControls library's EnumEditor: edits an enum value with one radio
// button a value, or with one check box a value for a [Flags] enum.
using System;
using System.Windows.Forms;

namespace XSystem.WinControls
{
    public class EnumEditor : FlowLayoutPanel
    {
        private Type enumType;
        private Array enums;
        private object excludeEnum;
        private string lableFormat = "{0}";
        private long enumValue;
        private bool updating;

        public event EventHandler Change;

        public Type EnumType
        {
            get { return this.enumType; }
            set { this.enumType = value; this.Rebuild(); }
        }

        // The values listed; null lists every value of EnumType.
        public Array Enums
        {
            get { return this.enums; }
            set { this.enums = value; this.Rebuild(); }
        }

        public object ExcludeEnum
        {
            get { return this.excludeEnum; }
            set { this.excludeEnum = value; this.Rebuild(); }
        }

        public string LableFormat
        {
            get { return this.lableFormat; }
            set { this.lableFormat = value ?? ""; this.Rebuild(); }
        }

        public long EnumValue
        {
            get { return this.enumValue; }
            set { this.SetValue(value); this.ShowValue(); }
        }

        private void Rebuild()
        {
            while (this.Controls.Count > 0)
            {
                this.Controls[0].Dispose();
            }
            if (this.enumType != null)
            {
                bool flags = this.enumType.IsDefined(typeof(FlagsAttribute), false);
                foreach (object item in this.enums ?? Enum.GetValues(this.enumType))
                {
                    long value = Convert.ToInt64(item);
                    if (this.excludeEnum != null && value == Convert.ToInt64(this.excludeEnum))
                    {
                        continue;
                    }
                    string name = Enum.ToObject(this.enumType, item).ToString();
                    ButtonBase box = flags ? new CheckBox() : (ButtonBase)new RadioButton();
                    box.AutoSize = true;
                    box.Tag = value;
                    box.Text = this.lableFormat.Contains("{0}") ? string.Format(this.lableFormat, name) : this.lableFormat + name;
                    if (box is CheckBox check)
                    {
                        check.CheckedChanged += this.OnBoxChanged;
                    }
                    else
                    {
                        ((RadioButton)box).CheckedChanged += this.OnBoxChanged;
                    }
                    this.Controls.Add(box);
                }
            }
            this.ShowValue();
        }

        private void ShowValue()
        {
            this.updating = true;
            foreach (Control box in this.Controls)
            {
                long value = (long)box.Tag;
                if (box is CheckBox check)
                {
                    check.Checked = (this.enumValue & value) == value;
                }
                else
                {
                    ((RadioButton)box).Checked = this.enumValue == value;
                }
            }
            this.updating = false;
        }

        private void OnBoxChanged(object sender, EventArgs e)
        {
            // A radio button being unchecked is half of a change: its newly checked sibling tells.
            if (this.updating || (sender is RadioButton radio && !radio.Checked))
            {
                return;
            }
            long value = 0;
            foreach (Control box in this.Controls)
            {
                if (box is CheckBox check ? check.Checked : ((RadioButton)box).Checked)
                {
                    value |= (long)box.Tag;
                }
            }
            this.SetValue(value);
        }

        private void SetValue(long value)
        {
            if (value != this.enumValue)
            {
                this.enumValue = value;
                this.Change?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
