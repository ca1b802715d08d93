using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The Photon server stand-in of this test run (stubs/PhotonServer on a free port of this machine),
    /// which every start of the run joins (PHOTON_SERVER); it ends with the run.</summary>
    static class TestServer
    {
        public static void Start()
        {
            var server = Process.Start(new ProcessStartInfo("dotnet")
            {
                ArgumentList = { Path.Combine(AppContext.BaseDirectory, "PhotonServer.dll"), "0", Environment.ProcessId.ToString() },
                RedirectStandardOutput = true,
                UseShellExecute = false,
            });
            string first = server.StandardOutput.ReadLine() ?? "";
            // "[photon server] listening on 127.0.0.1:PORT"; the rest of its log is read and dropped.
            Environment.SetEnvironmentVariable("PHOTON_SERVER", first.Substring(first.LastIndexOf(' ') + 1));
            new Thread(() => { while (server.StandardOutput.ReadLine() != null) { } }) { IsBackground = true }.Start();
            AppDomain.CurrentDomain.ProcessExit += (s, e) => { try { server.Kill(); } catch (InvalidOperationException) { } };
        }

        /// <summary>Runs frames here until the condition holds (the other clients' messages come in real time).</summary>
        public static void Until(Func<bool> done, string what, int seconds = 30)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.Elapsed.TotalSeconds < seconds, "timed out waiting for " + what);
                Engine.Step();
                Thread.Sleep(1);
            }
        }
    }

    /// <summary>
    /// A second start (start/Start.dll, as `dotnet run --project start` runs it) in its own process, with its own data
    /// folder and Steam user, on the run's Photon server and the Steam lobby folder of this test: driven through its
    /// standard input with the start's commands, its output read back.
    /// </summary>
    sealed class OtherStart : IDisposable
    {
        readonly Process process;
        readonly BlockingCollection<string> lines = new BlockingCollection<string>();
        public readonly List<string> Log = new List<string>();

        public OtherStart(uint steamId, string steamName, string save = null)
        {
            string dir = Path.Combine(Path.GetTempPath(), "other-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            if (save != null)   // start/Saves/SAVE in its data folder
                File.Copy(Path.Combine(AppContext.BaseDirectory, "Saves", save, "PlayerPrefs.json"), Path.Combine(dir, "PlayerPrefs.json"));
            var info = new ProcessStartInfo("dotnet")
            {
                ArgumentList = { Path.Combine(AppContext.BaseDirectory, "Start.dll") },
                WorkingDirectory = AppContext.BaseDirectory,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            info.Environment["GAME_DATA_DIR"] = dir;
            info.Environment["STEAM_USER_ID"] = steamId.ToString();
            info.Environment["STEAM_USER_NAME"] = steamName;
            process = Process.Start(info);
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lines.Add(e.Data); };
            process.ErrorDataReceived += (s, e) => { if (e.Data != null) lines.Add("[stderr] " + e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
        }

        /// <summary>Runs the commands one by one, each to its end (the start prints the scene after each); gives
        /// what they printed.</summary>
        public List<string> Run(params string[] commands)
        {
            var printed = new List<string>();
            foreach (string command in commands)
            {
                process.StandardInput.WriteLine(command);
                string line;
                do
                {
                    Assert.True(lines.TryTake(out line, TimeSpan.FromSeconds(60)), "the other start did not finish `" + command + "`:\n" + string.Join("\n", Log.TakeLast(30)));
                    Log.Add(line);
                    printed.Add(line);
                } while (!line.StartsWith("[scene] "));
            }
            return printed;
        }

        /// <summary>Runs a few frames and the command again until a line it prints holds (what another client does
        /// reaches this start in real time); gives that line.</summary>
        public string Until(string command, Func<string, bool> holds, string what, int seconds = 30)
        {
            var clock = Stopwatch.StartNew();
            while (true)
            {
                string line = Run("frames 2", command).FirstOrDefault(holds);
                if (line != null)
                    return line;
                Assert.True(clock.Elapsed.TotalSeconds < seconds, "the other start never showed " + what + ":\n" + string.Join("\n", Log.TakeLast(30)));
                Thread.Sleep(20);
            }
        }

        public string Until(string command, string text, int seconds = 30) => Until(command, line => line.Contains(text), text, seconds);

        /// <summary>Quits the start (it leaves Photon and Steam as the game does) and waits for its end.</summary>
        public void Dispose()
        {
            try { process.StandardInput.WriteLine("quit"); process.StandardInput.Close(); }
            catch (IOException) { }
            if (!process.WaitForExit(20000))
                process.Kill();
            process.Dispose();
        }
    }
}
