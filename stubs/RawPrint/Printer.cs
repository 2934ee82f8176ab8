// Stand-in for the RawPrint package, which the package registry does not serve: only what PrintPdf calls.
// It hands the file unchanged to the print system here, CUPS, as a raw job (lp -o raw),
// sided as the printer settings' Duplex asks (CUPS's sides option); without settings, or Default, the printer decides.
using System;
using System.Diagnostics;
using System.Drawing.Printing;

namespace RawPrint
{
    public interface IPrinter
    {
        void PrintRawFile(string printer, string path, string documentName, bool paused, PrinterSettings settings);
    }

    public class Printer : IPrinter
    {
        /// <summary>
        /// Paused is ignored here, whereas RawPrint holds the job paused when it is true.
        /// </summary>
        public void PrintRawFile(string printer, string path, string documentName, bool paused, PrinterSettings settings)
        {
            var sides = "";
            if (settings != null && settings.Duplex != Duplex.Default)
            {
                sides = " -o sides=" + (settings.Duplex == Duplex.Simplex ? "one-sided"
                    : settings.Duplex == Duplex.Vertical ? "two-sided-long-edge" : "two-sided-short-edge");
            }
            var info = new ProcessStartInfo("lp", $"-d \"{printer}\" -t \"{documentName}\" -o raw{sides} \"{path}\"")
            {
                UseShellExecute = false,
                RedirectStandardError = true
            };
            using (var lp = Process.Start(info))
            {
                var error = lp.StandardError.ReadToEnd();
                lp.WaitForExit();
                if (lp.ExitCode != 0)
                {
                    throw new InvalidOperationException($"lp failed for printer {printer}: {error.Trim()}");
                }
            }
        }
    }
}
