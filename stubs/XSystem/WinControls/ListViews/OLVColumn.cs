// Stand-in for the XSystem.WinControls.ListViews library's OLVColumn: a list column that reads
// its cell value from the row's model object, and can take the list's remaining width.
using System.Windows.Forms;

namespace XSystem.WinControls.ListViews
{
    public delegate object AspectGetterDelegate(object rowObject);

    public class OLVColumn : ColumnHeader
    {
        public AspectGetterDelegate AspectGetter { get; set; }

        public bool FillsFreeSpace { get; set; }

        internal string GetText(object rowObject)
        {
            return this.AspectGetter == null ? "" : System.Convert.ToString(this.AspectGetter(rowObject));
        }
    }
}
