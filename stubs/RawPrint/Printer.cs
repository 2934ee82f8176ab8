// Stand-in for the RawPrint package, which the package registry does not serve: only what PrintPdf calls.
// It hands the file unchanged to the print system here, CUPS, as a raw job (lp -o raw).
using System;
using System.Diagnostics;

namespace RawPrint
{
    public interface IPrinter
    {
        void PrintRawFile(string printer, string path, string documentName, bool paused);
    }

    public class Printer : IPrinter
    {
        public void PrintRawFile(string printer, string path, string documentName, bool paused)
        {
            var info = new ProcessStartInfo("lp", $"-d \"{printer}\" -t \"{documentName}\" -o raw \"{path}\"")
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
