using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

// The tests share one CUPS server and one window system, so they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace BackgroundStatusIntervalSettingProgram.Tests
{
    /// <summary>
    /// A CUPS queue that a test makes with lpadmin and removes again, with its printer data
    /// (lpoptions) read and written outside the program.
    /// </summary>
    public sealed class TestPrinter : IDisposable
    {
        // The PPD that makes a queue's driver name start with "J2-"
        private static readonly string Ppd = Path.GetFullPath(Path.Combine(
            AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "stubs", "J2-Printer.ppd"));

        public string Name { get; }

        // What Dispose takes away: the values set here and the one that the form writes
        private readonly string removals = " -r BackgroundStatusInterval";

        /// <param name="supported">true : a "J2-" printer, false : a raw queue</param>
        /// <param name="options">printer data as NAME=VALUE</param>
        public TestPrinter(string name, bool supported, params string[] options)
        {
            Name = name;
            // No job is ever printed, so the device is never reached.
            Run("lpadmin", "-p " + name + " -E -v socket://127.0.0.1:9100" + (supported ? " -P " + Ppd : ""));
            if (options.Length > 0)
            {
                Run("lpoptions", "-p " + name + " -o " + string.Join(" -o ", options));
                removals += " -r " + string.Join(" -r ", options.Select(o => o.Split('=')[0]));
            }
        }

        /// <summary>The printer data value as CUPS keeps it, or null</summary>
        public string Option(string valueName)
        {
            Match m = Regex.Match(Run("lpoptions", "-p " + Name), @"(?:^|\s)" + valueName + @"=(\S+)");
            return m.Success ? m.Groups[1].Value : null;
        }

        public void Dispose()
        {
            // lpoptions -x leaves the values in place, so each is removed by name.
            Run("lpoptions", "-p " + Name + removals);
            Run("lpadmin", "-x " + Name);
        }

        private static string Run(string command, string arguments)
        {
            var start = new ProcessStartInfo(command, arguments) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            using (Process p = Process.Start(start))
            {
                string output = p.StandardOutput.ReadToEnd();
                string error = p.StandardError.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0)
                {
                    throw new InvalidOperationException(command + " " + arguments + " failed: " + error);
                }
                return output;
            }
        }
    }
}
