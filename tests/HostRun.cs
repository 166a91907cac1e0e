using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Tests
{
    /// <summary>
    /// Starts the game as the README does (the host program) in its own process, types the commands, and returns
    /// what it printed. Each run has its own working folder, so its PlayerPrefs file lives on between runs of one test.
    /// </summary>
    public sealed class HostRun
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "hostrun-" + Guid.NewGuid().ToString("N"));
        public readonly Dictionary<string, string> Environment = new Dictionary<string, string>();

        public HostRun()
        {
            Directory.CreateDirectory(Folder);
        }

        public string PrefsFile { get { return Path.Combine(Folder, "playerprefs.json"); } }

        /// <summary>One start of the game with these typed commands (a line each); its standard output.</summary>
        public string Start(params string[] commands)
        {
            ProcessStartInfo info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Host.dll") + "\"")
            {
                WorkingDirectory = Folder,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
            };
            info.Environment["UNITY_PLAYERPREFS"] = PrefsFile;
            foreach (KeyValuePair<string, string> pair in Environment)
                info.Environment[pair.Key] = pair.Value;
            using (Process process = Process.Start(info))
            {
                process.StandardInput.Write(string.Join("\n", commands) + "\n");
                process.StandardInput.Close();
                string errors = null;
                process.ErrorDataReceived += (sender, e) => { if (e.Data != null) errors += e.Data + "\n"; };
                process.BeginErrorReadLine();
                string output = process.StandardOutput.ReadToEnd();
                if (!process.WaitForExit(120000))
                    process.Kill();
                return errors == null ? output : output + "[stderr]\n" + errors;
            }
        }
    }
}
