/*
 * Tests Mail on messages written to temporary .eml files. The HTML part of a multipart message is
 * chosen, IsHTML follows the latest GetBody, and position lookups find the link. ConvertTo turns
 * an HTML tree into plain text.
 */
using System.IO;
using System.Runtime.Loader;
using HtmlAgilityPack;
using OkoMailTools;
using Xunit;

namespace Tests
{
    public class MailTests
    {
        const string Multipart = "Subject: Hi\r\nMIME-Version: 1.0\r\nContent-Type: multipart/alternative; boundary=\"b\"\r\n\r\n"
            + "--b\r\nContent-Type: text/plain\r\n\r\nHello link\r\n"
            + "--b\r\nContent-Type: text/html\r\n\r\n<p>Hello <a href=\"http://example.com/\">link</a></p>\r\n--b--\r\n";

        static string WriteEml(string text)
        {
            // A random name gives each call its own file.
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".eml");
            File.WriteAllText(path, text);
            return path;
        }

        [Fact]
        public void GetBodyGivesHtmlTextOverPlainTextAndResetsBetweenCalls()
        {
            ImyEmail mail = new Mail();
            // Both parts render to the same text, so only IsHTML shows that the HTML part was
            // taken.
            Assert.Equal("Hello link\r\n", mail.GetBody(WriteEml(Multipart)));
            Assert.True(mail.IsHTML());

            Assert.Equal("Just text", mail.GetBody(WriteEml("Subject: Hi\r\nContent-Type: text/plain\r\n\r\nJust text")));
            Assert.False(mail.IsHTML());
        }

        [Fact]
        public void PositionLookupsGiveTheFirstElementStartingAtOrAfterThePosition()
        {
            ImyEmail mail = new Mail();
            mail.GetBody(WriteEml(Multipart));
            // "Hello " is six characters, so position 6 is where the anchor's text starts.
            Assert.Equal("a", mail.GetTypeFromPos(6));
            Assert.Equal("http://example.com/", mail.GetHrefFromPos(6));
            // No element starts past the end of the text, so both lookups give empty.
            Assert.Equal("", mail.GetTypeFromPos(100));
            Assert.Equal("", mail.GetHrefFromPos(100));
        }

        [Fact]
        public void ConvertToWritesTextBeforeAnyGetBody()
        {
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml("<div>One &amp;   two</div><nav>Menu</nav><script>x()</script><style>p{}</style>"
                + "<ol><li>A</li><li>B</li></ol><ul><li>C</li></ul><p><img alt=\"logo\">Line<br>Next</p>");
            StringWriter writer = new StringWriter();
            // A fresh load of the library, so its static lists are as a new program finds them.
            var fresh = new AssemblyLoadContext("fresh", true).LoadFromAssemblyPath(typeof(Mail).Assembly.Location);
            fresh.GetType("OkoMailTools.Mail").GetMethod("ConvertTo", new[] { typeof(HtmlNode), typeof(TextWriter) })
                .Invoke(null, new object[] { doc.DocumentNode, writer });
            // Entities are decoded, runs of spaces collapse, and nav, script and style are
            // dropped. Ordered items are numbered, unordered items get an asterisk, an image shows
            // its alt text in brackets, and br breaks the line.
            Assert.Equal("One & two\r\n\r\n1.\tA\r\n2.\tB\r\n\r\n*\tC\r\n\r\n[logo]Line\r\nNext\r\n", writer.ToString());
        }
    }
}
