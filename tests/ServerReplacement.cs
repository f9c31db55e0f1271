// Tests: the server replacement (stubs/Server) on a free port of 127.0.0.1, for the tests that submit to it.
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    /// <summary>The server replacement on a free port, keeping its state in a temporary folder.</summary>
    internal sealed class ServerReplacement : IDisposable
    {
        /// <summary>
        /// Dir is made unique per instance by a fresh GUID, and Dispose deletes it recursively; Url
        /// is set only in the constructor, once the port is known.
        /// </summary>
        public readonly string Url, Dir = Path.Combine(Path.GetTempPath(), "server-" + Guid.NewGuid().ToString("N"));
        readonly int port;
        Process process;

        public ServerReplacement()
        {
            // Binding port 0 lets the OS pick a free loopback port; the listener is stopped at
            // once so the server process can bind that same port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            Start();
        }

        public void Start()
        {
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Server.exe");
            // Start always reuses the same port and data folder, so a Start after Stop brings the
            // server back with the state it stored.
            process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" --port " + port + " --data \"" + Dir + "\"")
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true,
            });
            // The error stream is read and thrown away so that the child cannot block on a full
            // error pipe.
            process.ErrorDataReceived += (s, e) => { };
            process.BeginErrorReadLine();
            // Start returns only after the server's first output line, which must announce exactly
            // this Url.
            Assert.Equal("listening " + Url, process.StandardOutput.ReadLine());
        }

        public void Stop()
        {
            // Setting process to null after exit keeps Dispose from sending quit a second time.
            process.StandardInput.WriteLine("quit");
            process.WaitForExit();
            process.Dispose();
            process = null;
        }

        /// <summary>A new subject of project P: its id and meta-token.</summary>
        public string[] Subject()
        {
            process.StandardInput.WriteLine("subject P");
            // The second word of the first reply line is the id. Further lines are skipped up to
            // one starting with "login ", and the fifth word of that line is the meta-token.
            string id = process.StandardOutput.ReadLine().Split(' ')[1];
            string line;
            while (!(line = process.StandardOutput.ReadLine()).StartsWith("login "))
                ;
            return new[] { id, line.Split(' ')[4] };
        }

        public string MetaTokenUrl(string token) => Url + "managementportal/api/meta-token/" + token;

        public JArray Records() => JArray.Parse(new WebClient().DownloadString(Url + "records"));

        public void Dispose()
        {
            if (process != null)
                Stop();
            Directory.Delete(Dir, true);
        }
    }
}
