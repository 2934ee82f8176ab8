using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace PrintPdf.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void SendsPdfUnchangedToPrinter()
        {
            var pdf = Path.GetTempFileName();
            var bytes = new byte[20000];
            new Random(3).NextBytes(bytes);
            File.WriteAllBytes(pdf, bytes);

            var printer = new TcpListener(IPAddress.Loopback, 9100);
            printer.Start();
            try
            {
                Assert.Equal(0, Mono.Run("PrintPdf.exe", $"Office \"{pdf}\" duplex", out var output));
                var accept = printer.AcceptTcpClientAsync();
                Assert.True(accept.Wait(TimeSpan.FromSeconds(60)), "no print job arrived: " + output);
                using (var client = accept.Result)
                using (var received = new MemoryStream())
                {
                    client.GetStream().CopyTo(received);
                    Assert.Equal(bytes, received.ToArray());
                }
            }
            finally
            {
                printer.Stop();
            }
        }

        [Fact]
        public void PrintsUsageWithoutFile()
        {
            Mono.Run("PrintPdf.exe", "Office", out var output);
            Assert.Contains("usage: printpdf printer_name pdf_file_path [duplex]", output);
        }
    }
}
