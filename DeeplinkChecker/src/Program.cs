/*
 * Forwards a URI from the first argument: if no process named as the launcher is running, it
 * starts the launcher beside this program with the URI quoted; otherwise it writes the URI to a
 * text file next to it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;

namespace DeeplinkChecker
{
    class Program
    {
        static void Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine("No argment set.");
                return;
            }

            var uri = args[0];
            Console.WriteLine("uri=" + uri);

            var executablePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PG Launcher.exe");
            var linkFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ShareLink.txt");
            Console.WriteLine("executablePath=" + executablePath);
            Console.WriteLine("linkFilePath=" + linkFilePath);

            // The name is matched without the .exe extension.
            var processes = Process.GetProcessesByName("PG Launcher");
            if (processes.Length == 0)
            {
                Console.WriteLine("Launch new instance");
                var p = new Process();
                p.StartInfo = new ProcessStartInfo(executablePath, QuoteArgument(uri));
                p.Start();
            }
            else
            {
                Console.WriteLine("Write data to file");
                File.WriteAllText(linkFilePath, uri);
            }
        }

        static string QuoteArgument(string argument)
        {
            // Backslashes before a quote are doubled and the quote is escaped, so a\"b becomes
            // a\\\"b.
            var escaped = Regex.Replace(argument, @"(\\*)""", @"$1$1\""");
            // Trailing backslashes are doubled so they do not escape the closing quote added
            // below.
            escaped = Regex.Replace(escaped, @"(\\+)$", @"$1$1");
            return "\"" + escaped + "\"";
        }
    }
}
