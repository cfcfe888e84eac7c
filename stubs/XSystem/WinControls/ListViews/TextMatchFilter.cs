// Stand-in for the XSystem.WinControls.ListViews library's TextMatchFilter: keeps the models
// whose column text contains a text or matches a pattern (ignoring case), and finds those
// matches in a cell's text for highlighting.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using RegexType = System.Text.RegularExpressions.Regex;
using RegexOptions = System.Text.RegularExpressions.RegexOptions;

namespace XSystem.WinControls.ListViews
{
    public class TextMatchFilter
    {
        private readonly ObjectListView list;

        // Null when the pattern was invalid: then nothing matches.
        private readonly RegexType regex;

        private TextMatchFilter(ObjectListView list, string pattern)
        {
            this.list = list;
            try
            {
                this.regex = new RegexType(pattern, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
            }
            catch (ArgumentException)
            {
                this.regex = null;
            }
        }

        public static TextMatchFilter Contains(ObjectListView list, string text)
        {
            return new TextMatchFilter(list, RegexType.Escape(text));
        }

        public static TextMatchFilter Regex(ObjectListView list, string pattern)
        {
            return new TextMatchFilter(list, pattern);
        }

        internal bool Matches(object model)
        {
            if (this.regex == null)
            {
                return false;
            }
            foreach (ColumnHeader column in this.list.Columns)
            {
                OLVColumn olvColumn = column as OLVColumn;
                if (olvColumn != null && this.regex.IsMatch(olvColumn.GetText(model)))
                {
                    return true;
                }
            }
            return false;
        }

        // The non-empty matched ranges of a cell's text.
        internal List<CharacterRange> FindMatches(string text)
        {
            List<CharacterRange> ranges = new List<CharacterRange>();
            if (this.regex != null)
            {
                foreach (System.Text.RegularExpressions.Match match in this.regex.Matches(text))
                {
                    if (match.Length > 0)
                    {
                        ranges.Add(new CharacterRange(match.Index, match.Length));
                    }
                }
            }
            return ranges;
        }
    }
}
