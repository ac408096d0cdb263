// Stand-in for TheArtOfDev.HtmlRenderer.WinForms.HtmlPanel (package HtmlRenderer.WinForms, not served here):
// no renderer, it paints the page's text with the style sheet dropped and each tag made a line break.
using System.Drawing;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace TheArtOfDev.HtmlRenderer.WinForms
{
    public class HtmlPanel : Panel
    {
        public override string Text {
            get { return base.Text; }
            set { base.Text = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            string text = Regex.Replace(Text ?? "", @"<style>.*?</style>", "", RegexOptions.Singleline);
            text = Regex.Replace(text, @"<[^>]*>", "\n");
            text = Regex.Replace(text, @"\n\s*(\n\s*)+", "\n\n").Trim();
            TextRenderer.DrawText(e.Graphics, WebUtility.HtmlDecode(text), Font, ClientRectangle, ForeColor, TextFormatFlags.WordBreak);
        }
    }
}
