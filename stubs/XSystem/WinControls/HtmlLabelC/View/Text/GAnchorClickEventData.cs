// Stand-in for the XSystem.WinControls library's HtmlLabel anchor data: the href of the clicked link.
namespace XSystem.WinControls.HtmlLabelC.View.Text
{
    public class GAnchorClickEventData
    {
        public GAnchorClickEventData(string href)
        {
            this.Href = href;
        }

        public string Href { get; }
    }
}
