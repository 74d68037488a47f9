using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.IO;

using MimeKit;
using HtmlAgilityPack;
using System.Runtime.InteropServices;

namespace OkoMailTools
{
    [ComVisible(true)]
    public partial class Mail : ImyEmail
    {

        /// <summary>
        /// Reads the file at EmlPath and returns the HTML body if any part supplied one, otherwise
        /// the plain-text body. All static state is reset first, so results from an earlier call
        /// never leak into this one.
        /// </summary>
        public string GetBody(string EmlPath)
        {
            string sMailBody = "";

            PlainTextBody = "";
            IsBodyHTML = false;
            HtmlBody = "";
            // These three lists grow in step, one entry per element visited, so index i refers to
            // the same element in each.
            ElementTextIndex = new List<int>();
            ElementTagName = new List<string>();
            ElementHref = new List<string>();
            try
            {
                var message = MimeMessage.Load(EmlPath);


                foreach (MimeEntity entity in message.BodyParts)
                {
                    HandleMimeEntity(entity);
                }

            }
            catch (Exception)
            {
                // the file is not a complete MIME message, so read it as a single entity
                var entity = MimeEntity.Load(EmlPath);
                HandleMimeEntity(entity);
            }

            // HTML takes precedence: a message with both an HTML and a plain-text part always
            // returns the HTML.
            if (HtmlBody.Length > 0)
            {
                sMailBody = HtmlBody;
                IsBodyHTML = true;
            }
            else
            {
                sMailBody = PlainTextBody;
            }
            return (sMailBody);
        }
        public bool IsHTML()
        {
            return (IsBodyHTML);
        }
        /// <summary>
        /// Returns the href of the first recorded element whose start offset is at or after
        /// TextPos, or an empty string if none is. Elements without an href give an empty string
        /// too, so the result may be empty even when TextPos falls inside a link.
        /// </summary>
        public string GetHrefFromPos(int TextPos)
        {
            for (int i = 0; i < ElementTextIndex.Count; i++)
            {
                if (ElementTextIndex.ElementAt(i) >= TextPos)
                {
                    return (ElementHref.ElementAt(i));
                }
            }
            return "";
        }
        /// <summary>
        /// Same search as GetHrefFromPos, returning the tag name instead; empty when TextPos is
        /// past every recorded offset.
        /// </summary>
        public string GetTypeFromPos(int TextPos)
        {
            for (int i = 0; i < ElementTextIndex.Count; i++)
            {
                if (ElementTextIndex.ElementAt(i) >= TextPos)
                {
                    return (ElementTagName.ElementAt(i));
                }
            }
            return "";
        }
        /// <summary>
        /// Static, so every Mail instance shares one set of results, and the latest GetBody call
        /// replaces them for all callers.
        /// </summary>
        public static List<int> ElementTextIndex = new List<int>();
        public static List<string> ElementTagName = new List<string>();
        public static List<string> ElementHref = new List<string>();

        #region private members

        private static string PlainTextBody = "";
        private static string HtmlBody = "";
        private static bool IsBodyHTML = false;



        /// <summary>
        /// An HTML text part becomes HtmlBody, as the text that ConvertDoc makes of it; a plain-text
        /// part becomes PlainTextBody. Other parts are passed over.
        /// </summary>
        private static void HandleMimeEntity(MimeEntity entity)
        {
            TextPart part = entity as TextPart;
            if (part == null)
                return;
            if (part.IsHtml)
            {
                HtmlDocument doc = new HtmlDocument();
                doc.LoadHtml(part.Text);
                HtmlBody = ConvertDoc(doc);
            }
            else if (part.IsPlain)
            {
                PlainTextBody = part.Text;
            }
        }

        private static string ConvertDoc(HtmlDocument doc)
        {
            using (StringWriter sw = new StringWriter())
            {
                ConvertTo(doc.DocumentNode, sw);
                sw.Flush();
                return sw.ToString();
            }
        }

        /// <summary>
        /// Whitespace state carried through one nesting level of the DOM walk. Child levels get a
        /// fresh instance but share the same IsFirstTextOfDocWritten object.
        /// </summary>
        internal class PreceedingDomTextInfo
        {
            public PreceedingDomTextInfo(BoolWrapper isFirstTextOfDocWritten)
            {
                IsFirstTextOfDocWritten = isFirstTextOfDocWritten;
            }

            public readonly BoolWrapper IsFirstTextOfDocWritten;
            public bool WritePrecedingWhiteSpace { get; set; }
            public bool LastCharWasSpace { get; set; }
            public int ListIndex { get; set; }
        }

        /// <summary>
        /// Reference wrapper around a bool, so a flag set deep in the recursion stays visible to
        /// outer levels that hold the same instance.
        /// </summary>
        internal class BoolWrapper
        {
            public bool Value { get; set; }

            public static implicit operator bool(BoolWrapper boolWrapper)
            {
                return boolWrapper.Value;
            }

            /// <summary>
            /// Creates a new wrapper on every conversion, so assigning a bool produces an unshared
            /// flag.
            /// </summary>
            public static implicit operator BoolWrapper(bool value)
            {
                return new BoolWrapper { Value = value };
            }
        }
        internal static void ConvertContentTo(HtmlNode node, TextWriter outText, PreceedingDomTextInfo textInfo)
        {
            foreach (HtmlNode subnode in node.ChildNodes)
            {
                ConvertTo(subnode, outText, textInfo);
            }
        }

        public static void ConvertTo(HtmlNode node, TextWriter outText)
        {
            ConvertTo(node, outText, new PreceedingDomTextInfo(isFirstTextOfDocWritten: false));
        }

        /// <summary>
        /// Appends eg. a newline before and after certain block elements like p, br as they would do for block level elements like p, br in html.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="outText"></param>
        /// <param name="textInfo"></param>
        internal static void ConvertTo(HtmlNode node, TextWriter outText, PreceedingDomTextInfo textInfo)
        {
            string parentname="";
            switch (node.NodeType)
            {
                case HtmlNodeType.Document:
                    {
                        ConvertContentTo(node, outText, textInfo);
                        return;
                    }
                case HtmlNodeType.Text:
                    {
                        parentname = node.ParentNode.Name;
                        if ((parentname == "script") || (parentname == "style"))
                            return;

                        //Read only the text nodes from the DOM, stripping tags       
                        string dom_text = ((HtmlTextNode)node).Text;

                        //Check if the HTML I encountered uses "overlapped elements"           
                        //...which can happen when someone sloppily tries to fix broken markup by inserting  a closing tag: <br></br>.             
                        //We ignore this text node if so, or we'll get double spaces in all the places someone tried to fix their markup.          
                        if (HtmlNode.IsOverlappedClosingElement(dom_text))
                            return;
                        //if text is empty 
                        if (dom_text.Length == 0)
                            return;

                        // Not Preserve white space
                        if (!textInfo.WritePrecedingWhiteSpace || textInfo.LastCharWasSpace)
                        {
                            //Not first time, insert space if it dosen't end in a space, otherwise close off spacing                  
                            dom_text = dom_text.TrimStart();
                            if(dom_text.Length==0)
                                return;
                            // Marks that text has been written. Block elements use this later to
                            // decide whether to emit a leading line break.
                            textInfo.IsFirstTextOfDocWritten.Value=textInfo.WritePrecedingWhiteSpace = true;
                        }

                        // Runs of two or more whitespace characters become one space. The trailing
                        // space is handled separately below, so it never doubles up with the next
                        // node's leading space.
                        outText.Write(HtmlEntity.DeEntitize(Regex.Replace(dom_text.TrimEnd(), @"\s{2,}", " ")));

                        // Records whether the raw text ended in whitespace, so the next text node
                        // trims its leading space instead of adding another.
                        if (textInfo.LastCharWasSpace = char.IsWhiteSpace(dom_text[dom_text.Length - 1]))
                            outText.Write(' ');
                        return;
                    }
                case HtmlNodeType.Element:
                    {
                        break;
                    }
                default:
                    {
                        return;
                    }
            }


            int ListIndex = 0;
            int TextIndex;
            string End = null;
            bool bNewline;
            bool bEndContent = false;
            // Start offset of this element, taken as the length of everything written so far. This
            // assumes outText.ToString() returns the accumulated text, as StringWriter does.
            TextIndex = outText.ToString().Length;

            // handle special tags
            string sHref = "";
            switch (node.Name)
            {
                case "nav":
                    // Children of nav are skipped entirely, so navigation text never reaches the
                    // output.
                    bEndContent = true;
                    bNewline = false;
                    break;
                // PARAGRAPHS
                //   Line break at start and end
                // To end the content after these tags
                //   set bEndContent = true
                case "body":
                case "section":
                case "article":
                case "aside":
                case "h1":
                case "h2":
                case "header":
                case "footer":
                case "address":
                case "main":
                case "div":
                case "p":
                    // Leading break only after some text exists, so the output never starts with a
                    // blank line.
                    if (textInfo.IsFirstTextOfDocWritten)
                    {
                        outText.Write("\r\n");
                    }
                    End = "\r\n";
                    bNewline = false;
                    break;
                // LINE BREAKS
                // To suppress extra line breaks, 
                // retro-fitted into existing line
                // set bNewline = false
                case "br":
                    outText.Write("\r\n");
                    // br never has content, and it resets the whitespace state so the next line
                    // starts without a leading space.
                    bEndContent = true;
                    textInfo.WritePrecedingWhiteSpace = false;
                    bNewline=true;
                    break;

                // hyperlink
                case "a":
                    if (node.Attributes.Contains("href"))
                    {
                        sHref = node.Attributes["href"].Value.Trim();
                    }
                    bNewline = true;
                    break;

                // LISTS - list item, ordered or unordered
                // Nested lists, dl / li combinations not tested
                case "li":
                    if (textInfo.ListIndex > 0)
                    {
                        // Numbers items in an ol and increments the counter on the shared
                        // textInfo, so the next li gets the next number. For example, three items
                        // print 1., 2., 3.
                        outText.Write("\r\n{0}.\t", textInfo.ListIndex++);
                    }
                    else
                    {
                        outText.Write("\r\n*\t");
                    }
                    bNewline = false;
                    break;
                case "ol":
                    // Seeds the counter the child level will use; the ol then shares ul's closing
                    // line break.
                    ListIndex = 1;
                    goto case "ul";
                // UL - un-ordered list
                case "ul":
                    End = "\r\n";
                    bNewline = false;
                    break;

                // Images - display ALT text
                case "img":             // inline
                    if (node.Attributes.Contains("alt"))
                    {
                        string alt_text = node.Attributes["alt"].Value;
                        alt_text = HtmlEntity.DeEntitize(alt_text);
                        if (alt_text.Length > 0)
                        {
                            // Alt text is shown in brackets; for example, alt "logo" gives
                            // "[logo]". Without alt text, nothing is written.
                            outText.Write("[" + alt_text);
                            End = "]";
                        }
                    }

                    bNewline = true;
                    break;
                default:
                    bNewline = true;
                    break;
            }  // switch

            // Recorded before the children are processed, so a parent's entry comes before its
            // descendants' entries in all three lists.
            ElementTagName.Add(node.Name);
            ElementHref.Add(sHref);
            ElementTextIndex.Add(TextIndex);

            // Do children at end of prefix because the <li>/<dt/dd> prefix belongs before any
            // styling the children might do, like make something bold or italics.
            if (!bEndContent && node.HasChildNodes)
                ConvertContentTo(node, outText, !bNewline
                            //New level, new info
                            ? new PreceedingDomTextInfo(textInfo.IsFirstTextOfDocWritten) { ListIndex = ListIndex }
                            : textInfo//maintain level
                            );
            // Suffix text
            if (End != null)
            {
                outText.Write(End);
            }
        }

        #endregion
    }
}
