/*
 * Checks the copy-blocking text box, the RTF builder's plain and HTML output, and the RC4 class's
 * encryption.
 */
using System;
using System.Windows.Forms;
using Privodex;
using Privodex.Controls;
using Xunit;

namespace Privodex.Tests
{
    public class PageTests
    {
        class Panel : RichTextBoxNoCopy {
            public bool press(Keys keys){
                Message msg = new Message();
                // ProcessCmdKey is protected, so this subclass exposes it; true means the key was
                // handled and goes no further.
                return ProcessCmdKey(ref msg, keys);
            }
        }

        [Fact]
        public void thePanelSwallowsCopyAndPasteOnly(){
            Panel panel = new Panel();
            Assert.True(panel.press(Keys.Control | Keys.C));
            Assert.True(panel.press(Keys.Control | Keys.V));
            Assert.False(panel.press(Keys.Control | Keys.A));
        }

        [Fact]
        public void anRtfDocumentLoadsIntoARichTextBox(){
            RTF rtf = new RTF();
            rtf.Begin();
            rtf.Flag(RTF.FormatFlags.H2);
            rtf.Write("Warfarina");
            rtf.NewLine();
            rtf.Flag(RTF.FormatFlags.NORMAL_BLACK_FONT);
            rtf.Write("Riesgo de hemorragia");
            rtf.End();

            RichTextBox box = new RichTextBox();
            box.Rtf = rtf.rtf;
            // RichTextBox reports paragraph breaks as "\n", and TrimEnd drops any trailing line
            // break.
            Assert.Equal("Warfarina\nRiesgo de hemorragia", box.Text.TrimEnd());
        }

        [Fact]
        public void htmlEscapesALessThanBeforeADigitAndRewritesHeaderCells(){
            RTF rtf = new RTF();
            rtf.HTML_WriteP("INR < 5, <b>2</b>");
            rtf.HTML_Itemize("<th>Dosis</th>");
            // "< 5" becomes "&lt;5" with its space dropped, while "<b>" stays a tag; only the
            // opening th is rewritten, and the list item wraps it.
            Assert.Equal("<p>INR &lt;5, <b>2</b></p><li><td class='th'>Dosis</th></li>", rtf.rtf);
        }

        [Fact]
        public void rc4MatchesAPublishedTestVector(){
            // BitConverter joins bytes as dash-separated hex pairs; the dashes are removed before
            // comparing with the fixed expected string.
            Assert.Equal("BBF316E8D940AF0AD3", BitConverter.ToString(new RC4("Key", 0).Encrypt("Plaintext")).Replace("-", ""));
        }

        [Fact]
        public void rc4EncryptedTextDecryptsBack(){
            string encrypted = RC4.RC4Encrypt("Interacción < 5");
            Assert.NotEqual("Interacción < 5", encrypted);
            Assert.Equal("Interacción < 5", RC4.RC4Decrypt(encrypted));
        }
    }
}
