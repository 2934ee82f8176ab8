/*
 * Fills the AcroForm fields of a PDF template with values read from an XML file and saves the
 * result as a new PDF. Main parses the positional arguments, defaults the output path, logs the
 * template's field names, then passes a dictionary of id/value pairs from ReadValues to
 * FillTemplate. The process exit code is 1 when the arguments fail to parse; otherwise it is the
 * number of fields that could not be set, so 0 means every value was written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CommandLine;
using iTextSharp.text.pdf;
using NLog;
using Pcc3ToPdf.XmlValues;

namespace Pcc3ToPdf
{
    internal static class Program
    {
        static Logger logger = LogManager.GetCurrentClassLogger();

        [STAThread]
        private static int Main(string[] args)
        {
            // Stays 1 only if parsing fails, because the parsed branch always overwrites it with
            // the error count.
            int res = 1;
            Parser.Default.ParseArguments<CommandLineOptions>(args)
                .WithParsed(options =>
                {
                    Console.WriteLine($@"Data in {options.DataXml}");
                    Console.WriteLine($@"Template in {options.TemplatePdf}");
                    if (options.OutputPdf == null)
                    {
                        // Puts the output beside the data file with the extension swapped, e.g.
                        // "decl.xml" becomes "decl.pdf".
                        options.OutputPdf = Path.ChangeExtension(options.DataXml, "pdf");
                    }

                    Console.WriteLine($@"Save to {options.OutputPdf}");

                    // A separate reader used only to log every field name the template defines,
                    // which helps match XML ids to field keys.
                    var pdfReader = new PdfReader(options.TemplatePdf);
                    foreach (KeyValuePair<string, AcroFields.Item> de in pdfReader.AcroFields.Fields)
                    {
                        logger.Info($"{de.Key} = {de.Value.GetType()}");
                    }
                    
                    var values = new Dictionary<string, string>();
                    // The dictionary keys are XML id attributes and must equal AcroForm field
                    // names for SetField to find them.
                    ReadValues(options.DataXml, values);
                    
                    res = FillTemplate(options.TemplatePdf, options.OutputPdf, values);
                })
                .WithNotParsed(errors =>
                {
                    foreach (var err in errors)
                    {
                        Console.WriteLine(err);
                    }
                });
            return res;
        }

        /// <summary>
        /// Returns how many SetField calls threw.
        /// </summary>
        private static int FillTemplate(string templatePdf, string outputPdf, Dictionary<string, string> values)
        {
            int errors = 0;
            var reader = new PdfReader(templatePdf);
            var writer = new FileStream(outputPdf, FileMode.Create);
            var stamper = new PdfStamper(reader, writer);
            var fields = stamper.AcroFields;

            // Failures are counted per field, so one bad value does not stop the others from being
            // written.
            foreach (var entry in values)
            {
                
                try
                {
                    fields.SetField(entry.Key, entry.Value);
                }
                catch (Exception e)
                {
                    logger.Error(e);
                    errors++;
                }
            }

            // Leaves the filled fields editable instead of turning them into static page content.
            stamper.FormFlattening = false;
            // The output file is only complete after Close, which writes the stamped document to
            // the stream.
            stamper.Close();
            return errors;
        }

        private static void ReadValues(string valuesFilename, Dictionary<string, string> values)
        {
            var template = new System.Xml.XmlDocument();
            // With no resolver, external DTDs and entities referenced by the XML are not loaded.
            template.XmlResolver = null;
            template.Load(valuesFilename);
            // Any other root element yields no values, so every field keeps its template content.
            if (template.DocumentElement != null && template.DocumentElement.Name == "declaration")
            {
                foreach (System.Xml.XmlNode form in template.DocumentElement.ChildNodes)
                {
                    if (form.Name == "form")
                    {
                        // Takes every element child of a form that has an id, whatever the
                        // element's name; nodes without an id are skipped.
                        foreach (var valNode in from object vnode in form.ChildNodes
                                 let val = vnode as System.Xml.XmlElement
                                 where val != null && val.Attributes["id"] != null
                                 select val)
                        {
                            // Add throws on a repeated id, and that exception is not caught here.
                            values.Add(valNode.Attributes["id"].Value, valNode.InnerText);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Arguments are positional: data XML, template PDF, then an optional output PDF.
    /// </summary>
    public sealed class CommandLineOptions
    {
        [Value(0, Required = true)]
        public string DataXml { get; set; }

        [Value(1, Required = true)]
        public string TemplatePdf { get; set; }

        [Value(2, Required = false)]
        public string OutputPdf { get; set; }
    }
}
