using System;
using System.Diagnostics;
using System.IO;

// Runs a built program of this repository under mono as a user would; shared by both test projects.
internal static class Mono
{
    public static int Run(string exe, string arguments, out string output)
    {
        var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe);
        // The exe path is quoted so spaces survive; callers quote their own arguments.
        var info = new ProcessStartInfo("mono", $"\"{path}\" {arguments}") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
        using (var process = Process.Start(info))
        {
            // Output is all of stdout followed by all of stderr, not interleaved.
            output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
            process.WaitForExit();
            return process.ExitCode;
        }
    }
}
