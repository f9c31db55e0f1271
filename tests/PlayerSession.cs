// Test harness: runs Player.exe under mono in its own temporary data folder and talks to it line by line.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace Tests
{
    /// <summary>
    /// One player process (the game's scripts keep static state, so each scenario gets its own).
    /// Send writes one command and returns the lines printed since the previous command ended, up to
    /// and including its "ok" or "error: …" line (the first reply also holds the start-up log).
    /// </summary>
    public sealed class PlayerSession : IDisposable
    {
        public static readonly TimeSpan Timeout = TimeSpan.FromSeconds(120);

        public string DataPath { get; }
        public List<string> Output { get; } = new List<string>();
        public int? ExitCode { get; private set; }

        readonly Process process;
        readonly StreamWriter input;
        readonly BlockingCollection<string> lines = new BlockingCollection<string>();
        readonly StringBuilder errors = new StringBuilder();

        /// <summary>Options as on the command line, e.g. "--variant", "research"; --data is a new temporary folder unless given.</summary>
        public PlayerSession(params string[] options) : this(false, options) { }

        /// <summary>The player under xvfb-run, for the save dialog; Display and XAuthority reach that display (xdotool).</summary>
        public static PlayerSession UnderXvfb(params string[] options) => new PlayerSession(true, options);

        public string Display { get; }
        public string XAuthority { get; }
        readonly int playerUnderXvfb;    // the player's process id (the shell's, which exec keeps)

        PlayerSession(bool xvfb, string[] options)
        {
            DataPath = Path.Combine(Path.GetTempPath(), "player-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataPath);

            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Player.exe");
            if (!File.Exists(exe))
                exe = Path.Combine(Path.GetDirectoryName(typeof(PlayerSession).Assembly.Location), "Player.exe");

            var args = new StringBuilder(Quote(exe));
            if (Array.IndexOf(options, "--data") < 0)
                args.Append(" --data ").Append(Quote(DataPath));
            foreach (string option in options)
                args.Append(' ').Append(Quote(option));

            // -noreset: the display stays up between X clients, as xdotool's come and go while the
            // player opens its own.
            var start = new ProcessStartInfo(xvfb ? "xvfb-run" : "mono", (xvfb ? "-a -s \"-screen 0 1280x1024x24 -noreset\" sh -c \"echo $DISPLAY $XAUTHORITY $$; exec mono \\\"$@\\\"\" sh " : "") + args)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = new UTF8Encoding(false),
                StandardErrorEncoding = new UTF8Encoding(false),
                WorkingDirectory = Path.GetDirectoryName(exe),
            };
            // The save dialog keeps its settings and recent files in HOME: each player has its own.
            if (xvfb)
                start.EnvironmentVariables["HOME"] = DataPath;
            process = new Process { StartInfo = start };
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lines.Add(e.Data); else lines.CompleteAdding(); };
            process.ErrorDataReceived += (s, e) => { if (e.Data != null) lock (errors) errors.AppendLine(e.Data); };
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            input = new StreamWriter(process.StandardInput.BaseStream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
            if (xvfb)
            {
                string line;
                if (!lines.TryTake(out line, Timeout))
                    throw new Exception("xvfb-run did not start" + Errors());
                string[] display = line.Split(' ');
                Display = display[0];
                XAuthority = display[1];
                playerUnderXvfb = int.Parse(display[2]);
            }
        }

        /// <summary>Sends one command and returns its reply, ending with "ok" or "error: …".</summary>
        public List<string> Send(string command)
        {
            input.WriteLine(command);
            var reply = new List<string>();
            while (true)
            {
                string line;
                if (!lines.TryTake(out line, Timeout))
                {
                    string what = lines.IsCompleted ? "the player ended during '" : "no reply to '";
                    throw new Exception(what + command + "'; so far:\n" + string.Join("\n", reply) + Errors());
                }
                reply.Add(line);
                Output.Add(line);
                if (line == "ok" || line.StartsWith("error: "))
                    return reply;
            }
        }

        /// <summary>Sends a command that must succeed.</summary>
        public List<string> Ok(string command)
        {
            List<string> reply = Send(command);
            if (reply[reply.Count - 1] != "ok")
                throw new Exception("'" + command + "' failed:\n" + string.Join("\n", reply) + Errors());
            return reply;
        }

        /// <summary>Sends quit, waits for the exit and returns the exit code.</summary>
        public int Quit()
        {
            if (!process.HasExited)
            {
                try { input.WriteLine("quit"); input.Close(); } catch (IOException) { }
                if (!process.WaitForExit((int)Timeout.TotalMilliseconds))
                {
                    // Under xvfb-run, ending the player lets xvfb-run end its display and itself.
                    if (playerUnderXvfb != 0)
                        Process.GetProcessById(playerUnderXvfb).Kill();
                    else
                        process.Kill();
                }
            }
            process.WaitForExit();
            ExitCode = process.ExitCode;
            return process.ExitCode;
        }

        /// <summary>What the player wrote to standard error.</summary>
        public string Errors()
        {
            lock (errors)
                return errors.Length == 0 ? "" : "\nstderr:\n" + errors;
        }

        public void Dispose()
        {
            try { Quit(); } catch (Exception) { }
            process.Dispose();
            try { Directory.Delete(DataPath, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }

        static string Quote(string s) => "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";

        /// <summary>MainMenuController takes input 0.25 s (wall clock) after the menu shows; a frame then enables it.</summary>
        public static void MenuReady(PlayerSession player)
        {
            System.Threading.Thread.Sleep(300);
            player.Ok("wait 0.05");
        }

        /// <summary>A new user (user 1) on the main menu: the language, the terms accepted, a profile with an age saved.</summary>
        public static void NewUserOnMainMenu(PlayerSession player, string language = "English")
        {
            foreach (string command in new[] { "click " + language, "click AcceptBtn", "click AddUserBtn", "type Age 42", "click SaveBtn" })
                player.Ok(command);
            MenuReady(player);
        }

        /// <summary>The screen's first line: "scene " and the active scene's name.</summary>
        public static string Scene(PlayerSession player) => player.Ok("screen")[0];

        /// <summary>Waits (in game seconds, up to 300) until that scene is active.</summary>
        public static void WaitFor(PlayerSession player, string scene)
        {
            for (int i = 0; i < 300 && Scene(player) != "scene " + scene; i++)
                player.Ok("wait 1");
            Xunit.Assert.Equal("scene " + scene, Scene(player));
        }

        /// <summary>
        /// Polls the screen, a frame apart, until one of its lines starts with that text, and returns
        /// the screen. A server's answer takes real time, not game time: the limit is Timeout of real time.
        /// </summary>
        public static List<string> WaitForLine(PlayerSession player, string start)
        {
            var clock = Stopwatch.StartNew();
            List<string> screen;
            while (!(screen = player.Ok("screen")).Any(l => l.StartsWith(start)) && clock.Elapsed < Timeout)
            {
                System.Threading.Thread.Sleep(10);
                player.Ok("wait 0.0166");
            }
            if (!screen.Any(l => l.StartsWith(start)))
                throw new Exception("no line '" + start + "' in " + Timeout + "; the screen:\n" + string.Join("\n", screen) + player.Errors());
            return screen;
        }
    }
}
