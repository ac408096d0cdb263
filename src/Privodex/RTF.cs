/*
 * Builds a document as one growing string in the public field rtf, in either RTF or HTML form.
 * Callers start with Begin or HTML_Begin, append content through the writing methods, finish with
 * End or HTML_End, and then read rtf. Flag maps named styles to RTF control words, and compound
 * flags expand recursively into bold, size and color steps. The HTML paragraph, plain-write and
 * list-item writers pass text through Escape, while the heading writers insert their text
 * unchanged.
 */
using System;

namespace Privodex
{
    public class RTF
    {
        /// <summary>
        /// Compound entries (the titles, H1 to H3 and NORMAL_BLACK_FONT) expand in Flag into a
        /// bold, size and color triple. Every other entry appends a single control word.
        /// </summary>
        public enum FormatFlags
        {
            BOLD, BOLD_NORMAL, SIZE_NORMAL, SIZE_BIG, SIZE_BIGGER, COLOR_BLACK, COLOR_BLUE, COLOR_GRAY, BIGGER_BLACK_TITTLE, BIG_BLUE_TITTLE, NORMAL_BLACK_FONT, H1, H2, H3
        }
        /// <summary>
        /// Output buffer shared by the RTF and HTML writers. It starts null, which string
        /// concatenation treats as empty, so HTML_Begin works on a new instance.
        /// </summary>
        public string rtf;
        /// <summary>
        /// Matches '&lt;', any run of whitespace, then a digit, as in the comparison '&lt; 5'.
        /// </summary>
        string pattern_less_than = @"<(\s)*(\d)";

        /// <summary>
        /// Assigns rather than appends, so any prior content is discarded. The header opens the
        /// outer group that End closes, defines font 0 as Arial and font 1 as Calibri, and starts
        /// the color table with the automatic color. As a result, \cf1 is rgb 0,77,187 and \cf2 is
        /// light gray 180,180,180.
        /// </summary>
        public void Begin()
        {
            rtf = @"{\rtf1\ansi\ansicpg1252\deff0\deflang1033{\fonttbl{\f0\fnil\fcharset0 Arial;}
{\f1\fnil\fcharset0 Calibri;}}
{\colortbl ;\red0\green77\blue187;\red180\green180\blue180;}";
        }

        public void End()
        {
            // Closes the group opened in Begin; without this the RTF braces stay unbalanced.
            rtf = rtf + "}";
        }

        public void Flag(FormatFlags flag)
        {
            // All fourteen enum values have a case; an out-of-range value cast to FormatFlags
            // appends nothing.
            switch (flag)
            {
                case FormatFlags.BOLD:
                    // Each control word ends in a space, which RTF consumes as the delimiter so
                    // that following text is not merged into the word.
                    rtf = rtf + @"\b ";
                    break;
                case FormatFlags.BOLD_NORMAL:
                    rtf = rtf + @"\b0 ";
                    break;
                case FormatFlags.COLOR_BLACK:
                    rtf = rtf + @"\cf0 ";
                    break;
                case FormatFlags.COLOR_BLUE:
                    rtf = rtf + @"\cf1 ";
                    break;
                case FormatFlags.COLOR_GRAY:
                    rtf = rtf + @"\cf2 ";
                    break;
                case FormatFlags.SIZE_BIG:
                    // RTF font sizes are in half-points: fs28 is 14 pt, fs36 is 18 pt and fs22 is
                    // 11 pt.
                    rtf = rtf + @"\fs28 ";
                    break;
                case FormatFlags.SIZE_BIGGER:
                    rtf = rtf + @"\fs36 ";
                    break;
                case FormatFlags.SIZE_NORMAL:
                    rtf = rtf + @"\fs22 ";
                    break;
                case FormatFlags.BIG_BLUE_TITTLE:
                    // Recursion appends three words in order; for example, BIG_BLUE_TITTLE yields
                    // "\b \fs28 \cf1 ".
                    Flag(FormatFlags.BOLD);
                    Flag(FormatFlags.SIZE_BIG);
                    Flag(FormatFlags.COLOR_BLUE);
                    break;
                case FormatFlags.BIGGER_BLACK_TITTLE:
                    Flag(FormatFlags.BOLD);
                    Flag(FormatFlags.SIZE_BIGGER);
                    Flag(FormatFlags.COLOR_BLACK);
                    break;
                case FormatFlags.NORMAL_BLACK_FONT:
                    Flag(FormatFlags.BOLD_NORMAL);
                    Flag(FormatFlags.SIZE_NORMAL);
                    Flag(FormatFlags.COLOR_BLACK);
                    break;
                case FormatFlags.H1:
                    // Produces exactly the same output as BIGGER_BLACK_TITTLE.
                    Flag(FormatFlags.BOLD);
                    Flag(FormatFlags.SIZE_BIGGER);
                    Flag(FormatFlags.COLOR_BLACK);
                    break;
                case FormatFlags.H2:
                    Flag(FormatFlags.BOLD);
                    Flag(FormatFlags.SIZE_BIG);
                    Flag(FormatFlags.COLOR_BLACK);
                    break;
                case FormatFlags.H3:
                    Flag(FormatFlags.BOLD);
                    Flag(FormatFlags.SIZE_NORMAL);
                    Flag(FormatFlags.COLOR_BLUE);
                    break;
            }
        }

        public void BeginItemize()
        {
            // Sets a hanging indent: the first line starts 300 twips left of the 300-twip left
            // indent, so bullets sit to the left of wrapped item text.
            rtf = rtf + @"{\*\pn\pnlvlblt\pnf1\pnindent0{\pntxtb\'B7}}\nowidctlpar\fi-300\li300";
        }

        public void Itemize(string s)
        {
            // The item text is appended without escaping, so braces or backslashes in s act as RTF
            // syntax. Each item closes its own paragraph with \par.
            rtf = rtf + @"\fs20{\pntext\f1\'B7\tab}" + s + @"\fs20\par";
        }

        public void EndItemize()
        {
            // \pard resets paragraph formatting, so the indent set by BeginItemize stops applying
            // to later text.
            rtf = rtf + @"\pard\nowidctlpar";
        }

        public void Write(string s)
        {
            rtf = rtf + s;
        }

        public void NewLine()
        {
            // Resets the size to fs22 before every break, which undoes any heading size still in
            // effect.
            rtf = rtf + @"\fs22\par ";
        }

        public void HorizontalLine()
        {
            // Drawn as gray underscores on a new paragraph. The gray color stays active until a
            // later Flag call changes it.
            Write(@"\cf2\fs22\par_________________________________________________________________________");
        }

        public void NewLineAndSpace()
        {
            rtf = rtf + @"\fs22\par\par ";
        }

        private string Escape(string s)
        {
        // Turns header cells into data cells with class th, so the td.th rule from HTML_Begin
        // styles them.
        s = s.Replace("<th>", "<td class='th'>");
        // For example, "x < 5" becomes "x &lt;5": the whitespace is dropped because only group 2,
        // the digit, is kept.
        return System.Text.RegularExpressions.Regex.Replace(s, pattern_less_than, "&lt;$2");
        }

        public void HTML_WriteH1(string s)
        {
            // Unlike HTML_WriteP, the heading writers skip Escape, so any markup in s passes
            // through unchanged.
            rtf = rtf + "<h1>" + s + "</h1>";
        }

        public void HTML_NewLineAndSpace()
        {
            rtf = rtf + "<br>";
        }

        public void HTML_WriteH2(string s)
        {
            rtf = rtf + "<h2>" + s + "</h2>";
        }

        public void HTML_WriteH3(string s)
        {
            rtf = rtf + "<h3>" + s + "</h3>";
        }

        public void HTML_WriteP(string s)
        {
            rtf = rtf + "<p>" + Escape(s) + "</p>";
        }

        public void HTML_Write(string s)
        {
            rtf = rtf + Escape(s);
        }

        public void HTML_WriteHorizontalLine()
        {
            rtf = rtf + "<hr>";
        }

        public void HTML_Begin()
        {
            // Appends rather than assigns, so earlier content stays in front of this markup. The
            // style sheet sets fonts, sizes and colors for headings, tables, header cells,
            // paragraphs and list items.
            rtf = rtf + @"<html><body>
                        <head>
  	                        <style>
                                h1{    
                                    color:black;
                                    font-weight: bold;
                                    font-size: 28px;
                                    font-family: calibri;
                                }
                                h2{    
                                   color:black;
                                    font-weight: bold;
                                    font-size: 24px;
                                    font-family: calibri;
                                }
                                h3{    
                                    color: rgb(0,77,187);
                                    font-size: 20px;
                                    font-family: calibri;
                                }
  		                        table{
  			                        border: 1px solid grey!important;
    		                        border-collapse: collapse;
                                    width: 90%;
                                    margin-right: 100px;
                                    font-family: calibri;
  		                        }
  		                        td{
  			                        padding: 5px;
                                    font-family: calibri;
                                    border: 1px solid grey;
                                    font-size: 16px;
  		                        }
  		                        td.th{
  			                        padding: 6px;
                                    font-family: calibri;
                                    background-color:#4CAF50;
                                    color: white; 
                                    border: 1px solid grey;
                                    text-align: left;
                                    font-weight: bold;
                                    font-size: 16px;

  		                        }
                                p{
                                    font-family: calibri;
                                    font-size: 16px;
                                }
                                li{
                                    font-family: calibri;
                                    font-size: 16px;
                                }
  	                        </style>
                        </head>
                ";
        }

        public void HTML_End()
        {
            rtf = rtf + "</div></body></html>";
        }

        public void HTML_BeginItemize()
        {
            rtf = rtf + "<ul>";
        }

        public void HTML_Itemize(string s)
        {
            // List items are escaped the same way as paragraphs.
            rtf = rtf + "<li>" + Escape(s) + "</li>";
        }

        public void HTML_EndItemize()
        {
            rtf = rtf + "</ul>";
        }

    }
}
