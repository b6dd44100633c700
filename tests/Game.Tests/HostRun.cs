using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

// Plays the game as a player does: the host as a process with its own data folder, typed commands, what it prints.
public sealed class HostRun : IDisposable
{
    public readonly string DataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    // More environment for the host process. The time request goes to a closed local port, never out, unless a test
    // points http_proxy at a local time server.
    public readonly Dictionary<string, string> Env = new Dictionary<string, string> { { "http_proxy", "http://127.0.0.1:9" } };

    public HostRun() { Directory.CreateDirectory(DataDir); }

    public string Play(params string[] commands)
    {
        var info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            WorkingDirectory = AppContext.BaseDirectory,
        };
        info.Environment["GAME_DATA_DIR"] = DataDir;
        foreach (var kv in Env) info.Environment[kv.Key] = kv.Value;
        using (var p = Process.Start(info))
        {
            var err = p.StandardError.ReadToEndAsync();
            var output = p.StandardOutput.ReadToEndAsync();
            foreach (var c in commands) p.StandardInput.WriteLine(c);
            p.StandardInput.WriteLine("quit");
            p.StandardInput.Close();
            if (!p.WaitForExit(300000)) { p.Kill(); throw new TimeoutException("host did not finish"); }
            return output.Result + err.Result;
        }
    }

    public string Save(string file) { return File.ReadAllText(Path.Combine(DataDir, file)); }

    // What each `look` of a played run printed, up to the next command.
    public static string[] Looks(string output)
    {
        return output.Split("> look").Skip(1).Select(s => s.Split("\n> ")[0]).ToArray();
    }

    public void Dispose() { try { Directory.Delete(DataDir, true); } catch (IOException) { } }
}
