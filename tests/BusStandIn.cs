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
        public readonly string Port = Path.Combine(Path.GetTempPath(), "ttyBUS-test-" + Guid.NewGuid().ToString("N").Substring(0, 8));
        readonly Process process;

        public BusStandIn()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "stubs", "busstandin.py")))
                dir = Path.GetDirectoryName(dir);
            process = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(dir, "stubs", "busstandin.py") + "\" " + Port)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            });
            process.OutputDataReceived += (s, e) => { if (e.Data != null) Console.WriteLine(e.Data); };
            process.BeginOutputReadLine();
            for (int i = 0; i < 100 && !File.Exists(Port); i++)
                Thread.Sleep(50);
        }

        public void Key(byte address, byte remote, byte key, byte toggle = 0)
        {
            process.StandardInput.WriteLine("key {0:X2} {1:X2} {2:X2} {3:X2}", address, remote, key, toggle);
            process.StandardInput.Flush();
        }

        public void Dispose()
        {
            if (!process.HasExited)
            {
                Process.Start("kill", "-TERM " + process.Id).WaitForExit();
                process.WaitForExit(5000);
            }
        }

        public static T Wait<T>(Func<T> value, int seconds = 10) where T : class
        {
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
