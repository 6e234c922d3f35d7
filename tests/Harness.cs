// Test helpers: the stand-in server on a free port, the game's scenes as the example builds them,
// and a second client that posts to the server as the game's own client does.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Harness
{
    public const string AdminPassword = "test-admin";
    public static string Url { get; private set; }
    public static readonly List<string> Logs = new List<string>();
    static Process s_server;
    static bool s_registered;
    static readonly HttpClient s_http = new HttpClient();

    public static string Root
    {
        get
        {
            string dir = Source();
            while (!File.Exists(Path.Combine(dir, "stubs", "server", "server.js"))) dir = Path.GetDirectoryName(dir);
            return dir;
        }
    }

    // This file's folder, wherever the build output went (--artifacts-path).
    static string Source([CallerFilePath] string file = "") { return Path.GetDirectoryName(file); }

    static void EnsureServer()
    {
        if (s_server != null) return;
        var info = new ProcessStartInfo("node", "server.js")
        {
            WorkingDirectory = Path.Combine(Root, "stubs", "server"),
            RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false
        };
        info.Environment["PORT"] = "0";
        info.Environment["ADMIN_PASSWORD"] = AdminPassword;
        var ready = new TaskCompletionSource<string>();
        s_server = Process.Start(info);
        s_server.OutputDataReceived += (s, e) =>
        {
            Match m = Regex.Match(e.Data ?? "", @"listening on 127\.0\.0\.1:(\d+)");
            if (m.Success) ready.TrySetResult(m.Groups[1].Value);
        };
        s_server.BeginOutputReadLine();
        s_server.BeginErrorReadLine();
        AppDomain.CurrentDomain.ProcessExit += (s, e) => s_server.Kill();
        Assert.True(ready.Task.Wait(20000), "the stand-in server did not start");
        Url = "http://127.0.0.1:" + ready.Task.Result;
    }

    // A fresh engine with the scene loaded and its first frame run.
    public static void Load(string scene)
    {
        EnsureServer();
        if (!s_registered)
        {
            Scenes.RegisterAll();
            s_registered = true;
        }
        EngineHost.Reset();
        EngineHost.LogSink = line => { lock (Logs) Logs.Add(line); };
        Logs.Clear();
        Commands.Quit = false;
        EngineHost.LoadScene(scene);
        EngineHost.Step();
    }

    // One typed command of the example's; a refused command fails the test.
    public static string Run(string command)
    {
        string result = Commands.Run(command);
        Assert.False(result.StartsWith("error"), command + " -> " + result);
        return result;
    }

    // The game's console pointed at the stand-in server, as a player types it after the lobby starts.
    public static void SetIp()
    {
        Run("key BackQuote");
        Assert.True(Until(() => Run("show ConsoleManager.m_console.activeSelf") == "True", 2), "the console did not open");
        Run("set ConsoleManager.m_commandText.text set_ip " + Url);
        Run("call ConsoleManager.InputCommand");
    }

    public static bool Until(Func<bool> condition, float timeoutSeconds = 15)
    {
        return EngineHost.RunUntil(condition, timeoutSeconds);
    }

    public static bool Logged(string text)
    {
        lock (Logs) return Logs.Any(l => l.Contains(text));
    }

    // Another player's client: a form post to one of the server's scripts.
    public static string Post(string script, params string[] fields)
    {
        var form = new FormUrlEncodedContent(Enumerable.Range(0, fields.Length / 2)
            .Select(i => new KeyValuePair<string, string>(fields[2 * i], fields[2 * i + 1])));
        return s_http.PostAsync(Url + "/cofn/" + script, form).Result.Content.ReadAsStringAsync().Result;
    }

    public static string Unique(string name)
    {
        return name + Guid.NewGuid().ToString("N").Substring(0, 6);
    }
}
