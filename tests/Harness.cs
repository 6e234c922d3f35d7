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
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Harness
{
    public const string AdminPassword = "test-admin";
    public static string Url { get; private set; }
    public static readonly List<string> Logs = new List<string>();
    public static readonly string LogDir = Directory.CreateTempSubdirectory("game-logs").FullName;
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

    public static void EnsureServer()
    {
        // One server process serves every test in the run. Tests are not parallelized, so this
        // check needs no lock.
        if (s_server != null) return;
        var info = new ProcessStartInfo("node", "server.js")
        {
            WorkingDirectory = Path.Combine(Root, "stubs", "server"),
            RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false
        };
        // Port 0 lets the OS choose a free port. The real port is read back from the server's
        // "listening on" line below.
        info.Environment["PORT"] = "0";
        info.Environment["ADMIN_PASSWORD"] = AdminPassword;
        info.Environment["LOG_DIR"] = LogDir;
        var ready = new TaskCompletionSource<string>();
        s_server = Process.Start(info);
        s_server.OutputDataReceived += (s, e) =>
        {
            // Data is null when the stream closes, so it is matched as an empty string.
            Match m = Regex.Match(e.Data ?? "", @"listening on 127\.0\.0\.1:(\d+)");
            if (m.Success) ready.TrySetResult(m.Groups[1].Value);
        };
        s_server.BeginOutputReadLine();
        // Stderr is redirected, so it is drained too. A full, unread pipe can stall the child.
        s_server.BeginErrorReadLine();
        AppDomain.CurrentDomain.ProcessExit += (s, e) => s_server.Kill();
        // The test fails if no listening line arrives within 20 seconds.
        Assert.True(ready.Task.Wait(20000), "the stand-in server did not start");
        Url = "http://127.0.0.1:" + ready.Task.Result;
    }

    // A fresh engine with the scene loaded and its first frame run.
    public static void Load(string scene, Action before = null)
    {
        EnsureServer();
        // Scenes are registered once per process. The engine itself is reset on every load.
        if (!s_registered)
        {
            Scenes.RegisterAll();
            s_registered = true;
        }
        EngineHost.Reset();
        // The sink is replaced before the list is cleared, so the new engine's lines start the
        // list. Lines are added through the sink and read in Logged, always under a lock on Logs.
        EngineHost.LogSink = line => { lock (Logs) Logs.Add(line); };
        Logs.Clear();
        Commands.Quit = false;
        before?.Invoke();
        EngineHost.LoadScene(scene);
        EngineHost.Step();
    }

    // One typed command of the example's; a refused command fails the test.
    public static string Run(string command)
    {
        string result = Commands.Run(command);
        // Any reply starting with "error" fails the test, with the command and reply in the
        // message.
        Assert.False(result.StartsWith("error"), command + " -> " + result);
        return result;
    }

    // The game's console pointed at the stand-in server, as a player types it after the lobby starts.
    public static void SetIp()
    {
        Run("key BackQuote");
        // The console opens over later frames, so this waits up to 2 seconds for it.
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
        EnsureServer();
        // Fields are name/value pairs. An odd last field is dropped, so ("a","1","b") posts only
        // a=1.
        var form = new FormUrlEncodedContent(Enumerable.Range(0, fields.Length / 2)
            .Select(i => new KeyValuePair<string, string>(fields[2 * i], fields[2 * i + 1])));
        // This blocks until the body is read. The body is returned whatever the HTTP status.
        return s_http.PostAsync(Url + "/cofn/" + script, form).Result.Content.ReadAsStringAsync().Result;
    }

    public static string Unique(string name)
    {
        // Adds six hex characters of a new GUID, giving names like "room3f9a1c".
        return name + Guid.NewGuid().ToString("N").Substring(0, 6);
    }
}

// A game as the admin lobby starts it, and a player's client entering it.
public static class Games
{
    public static GameSettings Settings(bool factionPowers = false, bool buildingPowers = false, int timer = 90)
    {
        // Every faction power (7) and building power (6) gets the same flag.
        return new GameSettings
        {
            roomsize = 6, StartingGold = 5, StartingIncome = 3, TurnTimerDuration = timer, RandomEvents = 0,
            IslandToggles = new List<bool> { true, true, false },
            FactionPowers = Enumerable.Repeat(factionPowers, 7).ToList(),
            BuildingPowers = Enumerable.Repeat(buildingPowers, 6).ToList()
        };
    }

    // The stored game as another client reads it, and a changed one as it sends it.
    public static DataJson Stored(string game)
    {
        return GameUtils.DeserializeInterface<DataJson>(Harness.Post("GetData.php", "gamename", game, "room", ""));
    }

    public static void Store(string game, DataJson data)
    {
        Assert.Contains("Success", Harness.Post("SendData.php", "gamename", game, "gameplaydata", GameUtils.SerializeInterface(data), "room", ""));
    }

    // The admin logs in, creates a room, the players register and join it as their clients do, the admin
    // saves the settings and starts the game; the admin's client is left spectating. Returns the game's name.
    public static string Start(GameSettings settings, params string[] players)
    {
        string game = Room(settings, players);
        Harness.Run("call AdminLobbyManager.StartGame");
        Assert.True(Harness.Until(() => GameManager.current != null && CardPool.current != null && CardPool.current.isReady), "admin in game");
        return game;
    }

    // The same up to the start: the admin's client is left in the room with the players listed.
    public static string Room(GameSettings settings, params string[] players)
    {
        Harness.Load("AdminLobbyRemake");
        Harness.SetIp();
        Harness.Run("set AdminLobbyManager.adminNameInput.text boss");
        Harness.Run("set AdminLobbyManager.adminPasswordInput.text " + Harness.AdminPassword);
        Harness.Run("call AdminLobbyManager.ValidateAdmin");
        Assert.True(Harness.Until(() => SocketManager.current.m_socketConnected), "admin login");
        Harness.Run("set AdminLobbyManager.gamenameInput.text " + Harness.Unique("room"));
        Harness.Run("set AdminLobbyManager.passwordInput.text pw");
        Harness.Run("call AdminLobbyManager.CreateNewRoom");
        Assert.True(Harness.Until(() => Harness.Run("show AdminLobbyManager.m_isInRoom") == "True"), "room created");
        string game = AdminLobbyManager.current.m_gameName;
        foreach (string player in players)
        {
            // The reply to this post is not checked. The join below must report Success and use
            // the "pw" password the room was created with.
            Harness.Post("LobbyForm.php", "action", "4", "username", player);
            Assert.Contains("Success", Harness.Post("LobbyForm.php", "action", "6", "username", player, "gamename", game, "password", "pw"));
        }
        AdminLobbyManager.current.SaveGameSettings(settings, players.Length);
        // Waits until the admin's player list has one line per player.
        Assert.True(Harness.Until(() => Harness.Run("show AdminLobbyManager.currPlayerList").Split('\n').Length == players.Length), "players seen");
        return game;
    }

    // The player's client logs in at the lobby and rejoins the started game from its room button; its blueprint row is dealt.
    public static GameManager Enter(string game, string player)
    {
        Harness.Load("LobbyRemake");
        Harness.SetIp();
        Harness.Run("set MainUIPanel.m_usernameText.text " + player);
        Harness.Run("call MainUIPanel.JoinExistingGameButtonClicked");
        Assert.True(Harness.Until(() => Harness.Run("show LobbyManager.roomButtonContainer").Contains("RoomButton")), "room list");
        Harness.Run("call RoomButton[RoomName=" + game + "].RejoinRoom");
        Assert.True(Harness.Until(() => CardPool.current != null && CardPool.current.isReady && Player.current.m_veryOwnPlayer.PlayerName == player), "player in game");
        // Waits until this slot holds a card.
        Assert.True(Harness.Until(() => Harness.Run("show BlueprintSlot05/BlueprintScript.m_card") != "null"), "blueprints dealt");
        return GameManager.current;
    }
}
