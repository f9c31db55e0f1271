// Part of the player (the engine's part of starting the game): options, start-up and the command loop.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using Player.Scenes;

namespace Player
{
    /// <summary>
    /// Main reads the options, starts the engine at the AppEntry scene, and then answers each
    /// command line with exactly one "ok" or "error:" line until quit, the end of input or a quit
    /// request.
    /// </summary>
    public static class Program
    {
        /// <summary>The build variant: clinic, research or partner.</summary>
        public static string Variant = "clinic";
        /// <summary>The scene to start in instead of the variant's menu (as the editor plays an open scene).</summary>
        public static string StartScene;

        static TextWriter output;

        public static int Main(string[] args)
        {
            // UTF-8 is written without a byte order mark, and AutoFlush sends each reply at once.
            // Console.SetOut routes Console writes to the same stream.
            output = new StreamWriter(Console.OpenStandardOutput(), new UTF8Encoding(false)) { AutoFlush = true };
            Console.SetOut(output);
            var input = new StreamReader(Console.OpenStandardInput(), new UTF8Encoding(false));

            string data = "./data";
            string platform = "Windows";
            string partnerUrl = null;
            for (int i = 0; i < args.Length; i++)
            {
                // A flag given as the last argument gets a null value, which the check below
                // rejects.
                string value = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--data": data = value; i++; break;
                    case "--variant": Variant = value; i++; break;
                    case "--platform": platform = value; i++; break;
                    case "--scene": StartScene = value; i++; break;
                    case "--partner-url": partnerUrl = value; i++; break;
                    default:
                        Console.Error.WriteLine("usage: Player.exe [--data DIR] [--variant clinic|research|partner] [--platform Windows|OSX|Linux|Android|IOS|WebGL] [--scene NAME] [--partner-url URL]");
                        return 2;
                }
            }
            // Unknown or missing values exit with 2 before the engine is touched.
            if (data == null || Variant == null || platform == null || !new[] { "clinic", "research", "partner" }.Contains(Variant))
            {
                Console.Error.WriteLine("bad option value");
                return 2;
            }
            switch (platform)
            {
                case "Windows": Engine.Platform = RuntimePlatform.WindowsPlayer; break;
                case "OSX": Engine.Platform = RuntimePlatform.OSXPlayer; break;
                case "Linux": Engine.Platform = RuntimePlatform.LinuxPlayer; break;
                case "Android": Engine.Platform = RuntimePlatform.Android; break;
                case "IOS": Engine.Platform = RuntimePlatform.IPhonePlayer; break;
                case "WebGL": Engine.Platform = RuntimePlatform.WebGLPlayer; break;
                default: Console.Error.WriteLine("unknown platform " + platform); return 2;
            }

            // Log output is passed through LogWriter so that it can be told apart from the replies
            // on the same stream.
            Engine.Log = new LogWriter(output);
            Engine.Reset(Path.GetFullPath(data));
            // An explicit --partner-url always replaces the stored server URL. Otherwise, a stored
            // value is kept and a local default is set only when none exists.
            if (partnerUrl != null || !PlayerPrefs.HasKey(THINC.WebSubmission.ServerURLKey))
                PlayerPrefs.SetString(THINC.WebSubmission.ServerURLKey, partnerUrl ?? "http://127.0.0.1:8099");
            // Scenes are registered and RuntimeInitializeOnLoad methods are run before the first
            // scene loads.
            RegisterScenes();
            RunInitializeOnLoadMethods();
            Engine.LoadScene("AppEntry");
            // Up to five start-up frames run before the first command, and they stop early if the
            // game asks to quit.
            for (int i = 0; i < 5 && !Engine.QuitRequested; i++)
                Engine.Step();

            var commands = new Commands(output);
            string line;
            while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
            {
                line = line.Trim();
                // A blank line gets no reply.
                if (line.Length == 0)
                    continue;
                if (line == "quit")
                {
                    output.WriteLine("ok");
                    break;
                }
                try
                {
                    // A command's reply is written only after Run returns, so any lines it prints
                    // come before its "ok".
                    commands.Run(line);
                    output.WriteLine("ok");
                }
                catch (CommandException e)
                {
                    output.WriteLine("error: " + e.Message);
                }
                catch (Exception e)
                {
                    // Reflection wraps an invoked method's exception in TargetInvocationException,
                    // so the inner exception is reported instead.
                    if (e is TargetInvocationException && e.InnerException != null)
                        e = e.InnerException;
                    Console.Error.WriteLine(e);
                    // The full trace goes to standard error. Standard output gets one line, with
                    // newlines replaced so the reply stays on one line.
                    output.WriteLine("error: " + e.GetType().Name + ": " + e.Message.Replace("\n", " "));
                }
            }
            output.Flush();
            return 0;
        }

        /// <summary>Every class in Player.Scenes with a static Build() builds the scene of its own name.</summary>
        static void RegisterScenes()
        {
            foreach (Type type in typeof(Program).Assembly.GetTypes())
            {
                if (type.Namespace != "Player.Scenes")
                    continue;
                // Only a public static Build with no parameters counts. For example,
                // Player.Scenes.CRT.Build builds the scene named CRT.
                MethodInfo build = type.GetMethod("Build", BindingFlags.Public | BindingFlags.Static, null, Type.EmptyTypes, null);
                if (build != null)
                    Engine.RegisterScene(type.Name, (Action)Delegate.CreateDelegate(typeof(Action), build));
            }
        }

        static void RunInitializeOnLoadMethods()
        {
            // DeclaredOnly makes each method be seen only on the type that declares it. Every
            // method found is invoked with no arguments.
            foreach (Type type in typeof(AppManager).Assembly.GetTypes())
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (method.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute), false))
                        method.Invoke(null, null);
        }
    }

    /// <summary>Debug.Log output: each line prefixed with "log: ".</summary>
    class LogWriter : TextWriter
    {
        readonly TextWriter output;
        /// <summary>
        /// Characters collect here until a newline, and a trailing partial line stays buffered.
        /// </summary>
        readonly StringBuilder line = new StringBuilder();

        public LogWriter(TextWriter output) { this.output = output; }

        public override Encoding Encoding => output.Encoding;

        public override void Write(char value)
        {
            if (value == '\n')
            {
                // TrimEnd removes the '\r' of a "\r\n" newline, so Windows line ends print
                // cleanly.
                output.WriteLine("log: " + line.ToString().TrimEnd('\r'));
                line.Clear();
            }
            else
                line.Append(value);
        }

        public override void Write(string value)
        {
            // Strings go through Write(char), so newlines inside a string split it into separate
            // log lines.
            foreach (char c in value ?? "")
                Write(c);
        }

        public override void WriteLine(string value)
        {
            Write(value);
            Write('\n');
        }
    }

    /// <summary>
    /// Its message is printed as "error: message" with no type name. Any other exception also shows
    /// its type name and goes to standard error.
    /// </summary>
    class CommandException : Exception
    {
        public CommandException(string message) : base(message) { }
    }
}
