using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

// The dialogs share client.xml and the jobs share the data folder, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Dalritro.Tests
{
    /// <summary>A stand-in server under stubs/, started under Mono on a free port of 127.0.0.1.</summary>
    sealed class StandIn : IDisposable
    {
        public static readonly string DataFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Dalritro", "GALDEVEL");

        readonly Process process;
        public readonly int Port;

        public StandIn(string program, string arguments = "")
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, program + ".exe");
            process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" " + Port + " " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            ReadLine();
        }

        /// <summary>The next line the stand-in prints, or null when none comes within five seconds.</summary>
        public string ReadLine()
        {
            var line = process.StandardOutput.ReadLineAsync();
            return line.Wait(5000) ? line.Result : null;
        }

        public void Dispose()
        {
            process.Kill();
            process.Dispose();
        }
    }
}
