// Stand-in for the XSystem.WinControls.ListViews library's OLVListItem: a list row that knows
// the model object it shows.
using System.Windows.Forms;

namespace XSystem.WinControls.ListViews
{
    public class OLVListItem : ListViewItem
    {
        internal OLVListItem(object rowObject)
        {
            this.RowObject = rowObject;
        }

        public object RowObject { get; private set; }
    }
}
