// Stand-in for the XSystem.WinControls.ListViews library's HighlightTextRenderer: draws an
// owner-drawn cell with the parts that its TextMatchFilter matched highlighted.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace XSystem.WinControls.ListViews
{
    public class HighlightTextRenderer
    {
        // GDI+ measures at most this many character ranges in one call.
        private const int MaxRanges = 32;

        private readonly TextMatchFilter filter;

        private readonly Brush fillBrush = new SolidBrush(Color.FromArgb(128, Color.Yellow));

        public HighlightTextRenderer(TextMatchFilter filter)
        {
            this.filter = filter;
            this.FramePen = Pens.DarkGoldenrod;
        }

        public Pen FramePen { get; set; }

        internal void DrawSubItem(DrawListViewSubItemEventArgs e, bool selected, Font font, Color foreColor, Color backColor)
        {
            Graphics g = e.Graphics;
            using (Brush back = new SolidBrush(selected ? SystemColors.Highlight : backColor))
            {
                g.FillRectangle(back, e.Bounds);
            }
            string text = e.SubItem.Text ?? "";
            Rectangle textBounds = new Rectangle(e.Bounds.X + 3, e.Bounds.Y, Math.Max(0, e.Bounds.Width - 6), e.Bounds.Height);
            using (StringFormat format = new StringFormat(StringFormatFlags.NoWrap))
            {
                format.LineAlignment = StringAlignment.Center;
                format.Trimming = StringTrimming.EllipsisCharacter;
                List<CharacterRange> ranges = this.filter.FindMatches(text);
                if (ranges.Count > MaxRanges)
                {
                    ranges.RemoveRange(MaxRanges, ranges.Count - MaxRanges);
                }
                if (ranges.Count > 0)
                {
                    format.SetMeasurableCharacterRanges(ranges.ToArray());
                    foreach (Region region in g.MeasureCharacterRanges(text, font, textBounds, format))
                    {
                        RectangleF r = region.GetBounds(g);
                        region.Dispose();
                        g.FillRectangle(this.fillBrush, r);
                        g.DrawRectangle(this.FramePen, r.X, r.Y, r.Width - 1, r.Height - 1);
                    }
                }
                using (Brush fore = new SolidBrush(selected ? SystemColors.HighlightText : foreColor))
                {
                    g.DrawString(text, font, fore, textBounds, format);
                }
            }
        }
    }
}
