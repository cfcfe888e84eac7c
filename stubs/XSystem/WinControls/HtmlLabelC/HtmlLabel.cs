// Stand-in for the XSystem.WinControls library's HtmlLabel: shows its HTML Text as plain text, each
// <a href> part as a link; clicking a link raises AnchorClicked with the href.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using XSystem.WinControls.HtmlLabelC.View.Text;

namespace XSystem.WinControls.HtmlLabelC
{
    public delegate void GEventHandler(GEventArgs args);

    public class GEventArgs : EventArgs
    {
        public GEventArgs(object data)
        {
            this.Data = data;
        }

        public object Data { get; }
    }

    public class HtmlLabel : Control
    {
        private static readonly Regex TagPattern = new Regex("<[^>]*>");
        private static readonly Regex AnchorStart = new Regex("^<a\\s[^>]*href\\s*=\\s*[\"']?([^\"'\\s>]*)", RegexOptions.IgnoreCase);
        private static readonly Regex AnchorEnd = new Regex("^</a\\s*>$", RegexOptions.IgnoreCase);
        private readonly LinkLabel label = new LinkLabel { Dock = DockStyle.Fill, UseMnemonic = false };

        public HtmlLabel()
        {
            this.label.LinkClicked += (sender, e) => this.AnchorClicked?.Invoke(new GEventArgs(new GAnchorClickEventData((string)e.Link.LinkData)));
            this.Controls.Add(this.label);
        }

        public event GEventHandler AnchorClicked;

        // Shown by the real control when its HTML cannot be rendered; this parser renders any text.
        public string CustomErrorMessage { get; set; }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            string html = this.Text;
            var text = new StringBuilder();
            var links = new List<LinkLabel.Link>();
            int position = 0, linkStart = -1;
            string href = null;
            foreach (Match tag in TagPattern.Matches(html))
            {
                text.Append(WebUtility.HtmlDecode(html.Substring(position, tag.Index - position)));
                position = tag.Index + tag.Length;
                Match anchor = AnchorStart.Match(tag.Value);
                if (anchor.Success)
                {
                    linkStart = text.Length;
                    href = WebUtility.HtmlDecode(anchor.Groups[1].Value);
                }
                else if (linkStart >= 0 && AnchorEnd.IsMatch(tag.Value))
                {
                    links.Add(new LinkLabel.Link(linkStart, text.Length - linkStart, href));
                    linkStart = -1;
                }
            }
            text.Append(WebUtility.HtmlDecode(html.Substring(position)));
            this.label.Text = text.ToString();
            this.label.Links.Clear();
            foreach (LinkLabel.Link link in links)
            {
                this.label.Links.Add(link);
            }
        }
    }
}
