/*
 * Runs the Python bus script as a child process for as long as one object lives. The constructor
 * starts the script on a fresh port path and waits for the port to appear. Key and Line send
 * commands to its standard input, Printed searches what it wrote to standard output, and Dispose
 * ends it. Wait is a polling helper for values that event handlers set.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Starts stubs/busstandin.py on a new port for one test (the test process runs with stubs/libbusshim.so preloaded).</summary>
    public sealed class BusStandIn : IDisposable
    {
        /// <summary>
        /// A random suffix gives each instance its own port path.
        /// </summary>
        public readonly string Port = Path.Combine(Path.GetTempPath(), "ttyBUS-test-" + Guid.NewGuid().ToString("N").Substring(0, 8));
        readonly Process process;
        /// <summary>
        /// Output lines arrive on a background thread while tests read them, which is why the queue
        /// is concurrent.
        /// </summary>
        readonly System.Collections.Concurrent.ConcurrentQueue<string> printed = new System.Collections.Concurrent.ConcurrentQueue<string>();

        /// <summary>The repository's top folder.</summary>
        public static string Root
        {
            get
            {
                string dir = AppDomain.CurrentDomain.BaseDirectory;
                // Walks up from the output folder. If no ancestor holds the script, dir becomes
                // null and Path.Combine throws.
                while (!File.Exists(Path.Combine(dir, "stubs", "busstandin.py")))
                    dir = Path.GetDirectoryName(dir);
                return dir;
            }
        }

        public BusStandIn()
        {
            process = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(Root, "stubs", "busstandin.py") + "\" " + Port)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            });
            process.OutputDataReceived += (s, e) => { if (e.Data != null) printed.Enqueue(e.Data); };
            process.BeginOutputReadLine();
            // Polls up to 100 times at 50 ms, five seconds in all, and carries on even if the port
            // never appears.
            for (int i = 0; i < 100 && !File.Exists(Port); i++)
                Thread.Sleep(50);
        }

        /// <summary>
        /// Each byte is sent as two hex digits, so Key(0x21, 0x1C, 0x0D, 1) writes "key 21 1C 0D
        /// 01".
        /// </summary>
        public void Key(byte address, byte remote, byte key, byte toggle = 0) =>
            Line(string.Format("key {0:X2} {1:X2} {2:X2} {3:X2}", address, remote, key, toggle));

        /// <summary>A line on the stand-in's standard input ("key ...", "raw ...").</summary>
        public void Line(string line)
        {
            process.StandardInput.WriteLine(line);
            process.StandardInput.Flush();
        }

        /// <summary>Whether the stand-in printed a line holding the text (a frame it got or sent).</summary>
        public bool Printed(string text)
        {
            foreach (string line in printed)
                if (line.Contains(text))
                    return true;
            return false;
        }

        public void Dispose()
        {
            // Calling Dispose again after the process has exited does nothing, which matters for
            // tests that kill the bus before their own Dispose runs.
            if (!process.HasExited)
            {
                Process.Start("kill", "-TERM " + process.Id).WaitForExit();
                process.WaitForExit(5000);
            }
        }

        public static T Wait<T>(Func<T> value, int seconds = 10) where T : class
        {
            // Polls every 50 ms, so the default of 10 seconds gives 200 tries. A null result means
            // the value never appeared in time.
            for (int i = 0; i < seconds * 20; i++)
            {
                T v = value();
                if (v != null)
                    return v;
                Thread.Sleep(50);
            }
            return null;
        }
    }
}
