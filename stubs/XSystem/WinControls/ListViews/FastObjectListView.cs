// Stand-in for the XSystem.WinControls.ListViews library's FastObjectListView: an ObjectListView
// in virtual mode, whose rows are made on demand from the shown model objects.
using System.Windows.Forms;

namespace XSystem.WinControls.ListViews
{
    public class FastObjectListView : ObjectListView
    {
        public FastObjectListView()
        {
            this.VirtualMode = true;
        }

        internal override void ShowRows()
        {
            this.VirtualListSize = this.ShownObjects.Count;
        }

        protected override void OnRetrieveVirtualItem(RetrieveVirtualItemEventArgs e)
        {
            e.Item = this.MakeItem(this.ShownObjects[e.ItemIndex]);
            base.OnRetrieveVirtualItem(e);
        }
    }
}
