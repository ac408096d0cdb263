/*
 * An HTML display panel that swallows the Ctrl+C and Ctrl+V keystrokes before normal key handling
 * takes place.
 */
using TheArtOfDev.HtmlRenderer.WinForms;


namespace Privodex.Controls
{
    public class RichTextBoxNoCopy
    : HtmlPanel
    {
        // Block the copy and paste shortcuts
        protected override bool ProcessCmdKey(ref System.Windows.Forms.Message msg, System.Windows.Forms.Keys keyData)
        {
            // Only an exact match counts, so Ctrl+Shift+C falls through. Returning true marks the
            // key as handled, so the base class never sees it.
            if (keyData == (System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C))
                return true;

            if (keyData == (System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.V))
                return true;

            return base.ProcessCmdKey(ref msg, keyData);
        }
    }
}
