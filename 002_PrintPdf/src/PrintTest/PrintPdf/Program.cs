/*
 * Sends a PDF file to a named printer from the command line, optionally asking for vertical
 * duplex. Main checks the arguments and calls the three-argument Printing, which hands the file to
 * RawPrint's printer with duplex settings or null.
 */
using RawPrint;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Drawing.Printing;

namespace PrintPdf {
    static class Program {
        static void Main(string[] args) {
            // A third argument turns duplex on only if it is exactly "duplex", case-sensitive.
            if (args.Length >= 2) {
                bool duplex = false;
                if (args.Length > 2) {
                    duplex = args[2] == "duplex";
                }

                Printing(args[0], args[1], duplex);
            } else {
                Console.WriteLine("usage: printpdf printer_name pdf_file_path [duplex]");
            }
        }

        static void Printing(string printerName, string fileLoc, bool printDuplex) {
            // Stays null unless duplex is requested; the prior duplex value is saved to restore
            // after printing.
            PrinterSettings Prs = null;
            Duplex kpDuplex = Duplex.Default;
            if (printDuplex) {
                Prs = new PrinterSettings();
                kpDuplex = Prs.Duplex;
                Prs.PrinterName = printerName;
                Prs.Duplex = Duplex.Vertical;
            }

            // For example, "C:\docs\a.pdf" yields "a.pdf", which is passed as the document name.
            string DocName = Path.GetFileName(fileLoc);

            IPrinter Printer = new Printer();

            Printer.PrintRawFile(printerName, fileLoc, DocName, false, Prs);

            if (printDuplex && Prs != null) {
                Prs.Duplex = kpDuplex;
            }
        }

        /// <summary>
        /// Prints through the shell "print" verb of the file's associated application, waits until
        /// it idles plus three seconds, then closes its window or kills it.
        /// </summary>
        static void Printing(string printer, string fileLoc) {
            PrinterSettings PrtSt = new PrinterSettings();
            Duplex kpDuplex = PrtSt.Duplex;
            PrtSt.PrinterName = printer;
            PrtSt.Duplex = Duplex.Default;

            ProcessStartInfo info = new ProcessStartInfo();
            info.Verb = "print";
            info.FileName = fileLoc;
            info.CreateNoWindow = true;
            info.WindowStyle = ProcessWindowStyle.Hidden;

            Process p = new Process();
            p.StartInfo = info;
            p.Start();

            p.WaitForInputIdle();
            Thread.Sleep(3000);
            PrtSt.Duplex = kpDuplex;
            if (false == p.CloseMainWindow()) {
                p.Kill();
            }
        }
    }
}
