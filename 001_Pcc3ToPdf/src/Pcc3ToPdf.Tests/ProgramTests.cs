/*
 * Builds a small fillable PDF with iTextSharp and an XML data file in a temporary folder, runs the
 * built Pcc3ToPdf.exe under mono, and reads the saved PDF back to check its fields. One test
 * passes an explicit output path. The other relies on the default output name and expects exit
 * code 1 when the form argument is left out.
 */
using System;
using System.IO;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Xunit;

namespace Pcc3ToPdf.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own folder and the fixed
        /// file names never collide.
        /// </summary>
        private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName;

        private string MakeForm()
        {
            var path = Path.Combine(dir, "form.pdf");
            using (var stream = new FileStream(path, FileMode.Create))
            {
                var document = new Document();
                var writer = PdfWriter.GetInstance(document, stream);
                document.Open();
                document.Add(new Paragraph("PCC-3"));
                // Fields are stacked 40 points apart, at y = 700, 660 and 620, each 20 high, so
                // they do not overlap.
                var y = 700;
                foreach (var name in new[] { "1", "9", "10" })
                {
                    // Field names match the data ids; the data holds nothing for "10", which
                    // exercises an unfilled field.
                    writer.AddAnnotation(new TextField(writer, new Rectangle(50, y, 300, y + 20), name).GetTextField());
                    y -= 40;
                }
                document.Close();
            }
            return path;
        }

        private string MakeData()
        {
            var path = Path.Combine(dir, "data.xml");
            File.WriteAllText(path, "<declaration><form><value id=\"1\">1234567890</value><value id=\"9\">Jan Kowalski</value></form></declaration>");
            return path;
        }

        [Fact]
        public void FillsTemplateFieldsFromDataXml()
        {
            var output = Path.Combine(dir, "out.pdf");
            // Arguments are passed in the order data, form, output.
            Assert.Equal(0, Mono.Run("Pcc3ToPdf.exe", $"\"{MakeData()}\" \"{MakeForm()}\" \"{output}\"", out var log));
            // The program logs field 10 even though the data has no value for it.
            Assert.Contains("10 = iTextSharp.text.pdf.AcroFields+Item", log);
            var fields = new PdfReader(output).AcroFields;
            Assert.Equal("1234567890", fields.GetField("1"));
            Assert.Equal("Jan Kowalski", fields.GetField("9"));
            // A field with no data value reads back as an empty string.
            Assert.Equal("", fields.GetField("10"));
        }

        [Fact]
        public void OutputDefaultsToDataNameAndMissingArgumentsFail()
        {
            var data = MakeData();
            Assert.Equal(0, Mono.Run("Pcc3ToPdf.exe", $"\"{data}\" \"{MakeForm()}\"", out var log));
            // With no third argument, the output takes the data file's path with a .pdf extension:
            // dir/data.xml becomes dir/data.pdf.
            Assert.Contains("Save to " + Path.Combine(dir, "data.pdf"), log);
            Assert.Equal("Jan Kowalski", new PdfReader(Path.Combine(dir, "data.pdf")).AcroFields.GetField("9"));
            // Passing only the data file is an error and gives exit code 1.
            Assert.Equal(1, Mono.Run("Pcc3ToPdf.exe", $"\"{data}\"", out log));
        }
    }
}
