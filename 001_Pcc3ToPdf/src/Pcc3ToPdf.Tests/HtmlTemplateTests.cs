/*
 * Writes a small XML declaration to a temporary file, loads it into HtmlTemplate, renders the
 * template and checks fragments of the generated HTML. It then shows that a file that is not XML
 * makes loading return false.
 */
using System;
using System.IO;
using Pcc3ToPdf.Templates;
using Xunit;

namespace Pcc3ToPdf.Tests
{
    public class HtmlTemplateTests
    {
        [Fact]
        public void FillsTemplateWithPageValuesAndRejectsNonXml()
        {
            // Makes the test binaries' folder the working directory, so relative paths resolve
            // there and not wherever the runner started.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            var data = Path.GetTempFileName();
            // Value 6 is 2 on page 1, value 10 is empty, and value 21 is 1 on page 2; each
            // assertion below checks one of these.
            File.WriteAllText(data, "<declaration name=\"PCC-3\"><page number=\"1\"><value id=\"6\">2</value><value id=\"9\">Jan Kowalski</value>" +
                                    "<value id=\"10\"></value></page><page number=\"2\"><value id=\"21\">1</value></page></declaration>");
            var template = new HtmlTemplate();
            Assert.True(template.LoadValues(data));

            // ProcessTemplate returns a path, and the HTML is read from that file.
            var html = File.ReadAllText(template.ProcessTemplate());
            // Value 6 = 2 checks the second of the two list items and leaves the first unchecked.
            Assert.Contains("<li class=\"unchecked\">Złożenie deklaracji</li><li class=\"checked\">Korekta deklaracji</li>", html);
            Assert.Contains("9. Jan Kowalski", html);
            // The empty value 10 still yields its numbered line, filled with a non-breaking space.
            Assert.Contains("10. &nbsp;", html);
            Assert.Contains("<li class=\"checked\">1. umowa</li><li class=\"unchecked\">2. zmiana umowy</li>", html);

            File.WriteAllText(data, "not xml");
            // A fresh instance, so the result depends only on the rewritten file.
            Assert.False(new HtmlTemplate().LoadValues(data));
        }
    }
}
