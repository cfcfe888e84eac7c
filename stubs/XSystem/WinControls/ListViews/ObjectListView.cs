// Stand-in for the XSystem.WinControls.ListViews library's ObjectListView: a details list that
// shows model objects (one row each, cells from the columns' AspectGetter), can filter them with
// a TextMatchFilter, and draws owner-drawn cells by default or through a HighlightTextRenderer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace XSystem.WinControls.ListViews
{
    public abstract class ObjectListView : ListView, ISupportInitialize
    {
        public enum CellEditActivateMode
        {
            None,
            SingleClick,
            DoubleClick,
            F2Only
        }

        private List<object> objects = new List<object>();

        private bool useFiltering;

        private TextMatchFilter modelFilter;

        private HighlightTextRenderer defaultRenderer;

        // A selection asked for before the control had a handle; applied once it has one.
        private int pendingSelectedIndex = -1;

        protected ObjectListView()
        {
            this.AllColumns = new List<OLVColumn>();
            this.ShownObjects = new List<object>();
        }

        public CellEditActivateMode CellEditActivation { get; set; }

        public List<OLVColumn> AllColumns { get; private set; }

        public string EmptyListMsg { get; set; }

        public Font EmptyListMsgFont { get; set; }

        public bool UseTranslucentSelection { get; set; }

        public bool UseFiltering
        {
            get
            {
                return this.useFiltering;
            }
            set
            {
                this.useFiltering = value;
                this.UpdateShownObjects();
            }
        }

        public TextMatchFilter ModelFilter
        {
            get
            {
                return this.modelFilter;
            }
            set
            {
                this.modelFilter = value;
                this.UpdateShownObjects();
            }
        }

        public HighlightTextRenderer DefaultRenderer
        {
            get
            {
                return this.defaultRenderer;
            }
            set
            {
                this.defaultRenderer = value;
                this.Invalidate(true);
            }
        }

        public int SelectedIndex
        {
            get
            {
                if (!this.IsHandleCreated)
                {
                    return this.pendingSelectedIndex;
                }
                return this.SelectedIndices.Count > 0 ? this.SelectedIndices[0] : -1;
            }
            set
            {
                if (!this.IsHandleCreated)
                {
                    this.pendingSelectedIndex = value;
                    return;
                }
                this.SelectedIndices.Clear();
                if (value >= 0)
                {
                    this.SelectedIndices.Add(value);
                    this.FocusedItem = this.Items[value];
                    this.EnsureVisible(value);
                }
            }
        }

        public OLVListItem SelectedItem
        {
            get
            {
                int index = this.SelectedIndex;
                return index >= 0 ? (OLVListItem)this.Items[index] : null;
            }
        }

        public IList SelectedObjects
        {
            get
            {
                ArrayList selected = new ArrayList();
                foreach (int index in this.SelectedIndices)
                {
                    selected.Add(this.ShownObjects[index]);
                }
                return selected;
            }
        }

        // The models that pass the filter, in row order.
        internal List<object> ShownObjects { get; private set; }

        public void SetObjects(IEnumerable objects)
        {
            this.objects = objects == null ? new List<object>() : objects.Cast<object>().ToList();
            this.UpdateShownObjects();
        }

        public void BeginInit()
        {
            this.SuspendLayout();
        }

        public void EndInit()
        {
            this.ResumeLayout();
        }

        // Makes the rows match ShownObjects.
        internal abstract void ShowRows();

        internal OLVListItem MakeItem(object model)
        {
            OLVListItem item = new OLVListItem(model);
            for (int i = 0; i < this.Columns.Count; i++)
            {
                OLVColumn column = this.Columns[i] as OLVColumn;
                string text = column == null ? "" : column.GetText(model);
                if (i == 0)
                {
                    item.Text = text;
                }
                else
                {
                    item.SubItems.Add(text);
                }
            }
            return item;
        }

        // Refilters the models and rebuilds the rows, keeping the selected models selected.
        private void UpdateShownObjects()
        {
            HashSet<object> selected = new HashSet<object>(this.SelectedObjects.Cast<object>());
            this.SelectedIndices.Clear();
            bool filtering = this.useFiltering && this.modelFilter != null;
            this.ShownObjects = filtering ? this.objects.Where(this.modelFilter.Matches).ToList() : this.objects;
            this.ShowRows();
            this.FitFreeSpaceColumns();
            for (int i = 0; i < this.ShownObjects.Count; i++)
            {
                if (selected.Contains(this.ShownObjects[i]))
                {
                    this.SelectedIndices.Add(i);
                }
            }
            this.Invalidate(true);
        }

        protected override void CreateHandle()
        {
            base.CreateHandle();
            this.FitFreeSpaceColumns();
            int pending = this.pendingSelectedIndex;
            this.pendingSelectedIndex = -1;
            if (pending >= 0 && pending < this.ShownObjects.Count)
            {
                this.SelectedIndex = pending;
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            this.FitFreeSpaceColumns();
        }

        // Gives the columns that fill free space the width the other columns leave.
        private void FitFreeSpaceColumns()
        {
            List<OLVColumn> fillers = new List<OLVColumn>();
            int free = this.ClientSize.Width;
            foreach (ColumnHeader column in this.Columns)
            {
                OLVColumn olvColumn = column as OLVColumn;
                if (olvColumn != null && olvColumn.FillsFreeSpace)
                {
                    fillers.Add(olvColumn);
                }
                else
                {
                    free -= column.Width;
                }
            }
            // Windows leaves a shown vertical scroll bar out of the client area; Mono does not.
            int scrollBarWidth = SystemInformation.VerticalScrollBarWidth;
            int rowHeight = this.IsHandleCreated && this.Items.Count > 0 ? this.Items[0].Bounds.Height : 0;
            if (this.Width - this.ClientSize.Width < scrollBarWidth && (this.Items.Count + 1) * rowHeight > this.ClientSize.Height)
            {
                free -= scrollBarWidth;
            }
            for (int i = 0; i < fillers.Count; i++)
            {
                int width = Math.Max(20, free / (fillers.Count - i));
                if (fillers[i].Width != width)
                {
                    fillers[i].Width = width;
                }
                free -= width;
            }
        }

        protected override void OnDrawColumnHeader(DrawListViewColumnHeaderEventArgs e)
        {
            e.DrawDefault = true;
            base.OnDrawColumnHeader(e);
        }

        protected override void OnDrawItem(DrawListViewItemEventArgs e)
        {
            // In details view a renderer draws the whole row through the sub-items.
            e.DrawDefault = this.defaultRenderer == null || this.View != View.Details;
            base.OnDrawItem(e);
        }

        protected override void OnDrawSubItem(DrawListViewSubItemEventArgs e)
        {
            if (this.defaultRenderer == null)
            {
                e.DrawDefault = true;
            }
            else
            {
                bool selected = this.SelectedIndices.Contains(e.ItemIndex);
                this.defaultRenderer.DrawSubItem(e, selected, this.Font, this.ForeColor, this.BackColor);
            }
            base.OnDrawSubItem(e);
        }
    }
}
