/*
 * Runs PrintPdf.exe under mono against the CUPS queue "Office". A loopback listener on port 9100
 * receives the job as the printer, and the test checks that the bytes arrive unchanged. It then
 * asks CUPS, through ipptool, whether "duplex" produced a two-sided job. A second test checks the
 * usage message when the file argument is missing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Xunit;

namespace PrintPdf.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void SendsPdfUnchangedToPrinter()
        {
            var pdf = Path.GetTempFileName();
            // 20000 seeded random bytes: not a real PDF, so any conversion would change them, and
            // the seed keeps the run repeatable.
            var bytes = new byte[20000];
            new Random(3).NextBytes(bytes);
            File.WriteAllBytes(pdf, bytes);

            var printer = new TcpListener(IPAddress.Loopback, 9100);
            // Started before the program runs, so the queued job's connection can wait in the
            // listener's backlog.
            printer.Start();
            try
            {
                Assert.Equal(0, Mono.Run("PrintPdf.exe", $"Office \"{pdf}\" duplex", out var output));
                // Accepting after the program exits works because the job is delivered to the
                // listener later.
                var accept = printer.AcceptTcpClientAsync();
                Assert.True(accept.Wait(TimeSpan.FromSeconds(60)), "no print job arrived: " + output);
                using (var client = accept.Result)
                using (var received = new MemoryStream())
                {
                    // Reads until the sender closes the connection, which marks the end of the
                    // job.
                    client.GetStream().CopyTo(received);
                    Assert.Equal(bytes, received.ToArray());
                }
                // duplex asks CUPS for a two-sided job
                var job = Regex.Match(output, @"request id is Office-(\d+)").Groups[1].Value;
                // The job number comes from the "request id is Office-N" line that lp prints.
                var info = new ProcessStartInfo("ipptool", $"-tv ipp://localhost/jobs/{job} get-job-attributes.test") { UseShellExecute = false, RedirectStandardOutput = true };
                using (var ipptool = Process.Start(info))
                {
                    Assert.Contains("sides (keyword) = two-sided-long-edge", ipptool.StandardOutput.ReadToEnd());
                }
            }
            finally
            {
                // Stopping in finally frees port 9100 even when an assertion fails.
                printer.Stop();
            }
        }

        [Fact]
        public void PrintsUsageWithoutFile()
        {
            // Only the message is checked; the exit code is ignored.
            Mono.Run("PrintPdf.exe", "Office", out var output);
            Assert.Contains("usage: printpdf printer_name pdf_file_path [duplex]", output);
        }
    }
}
