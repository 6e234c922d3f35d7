// The player lobby (LobbyRemake) against the stand-in server: login, room list, rooms, chat and presence (jobs 1-23).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SocketIO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test drives one scene of a fresh engine through Harness against the one shared server
/// process. Tests run one at a time because the assembly turns off parallel runs, and they all
/// share the engine, the server and the Logs list.
/// </summary>
public class LobbyTests
{
    /// <summary>
    /// Settings JSON posted when rooms are made here and with AdminForm action 5. Its lists hold
    /// seven and six flags, the same counts Games.Settings builds.
    /// </summary>
    const string Settings = "{\"roomsize\":0,\"StartingGold\":5,\"StartingIncome\":3,\"RandomEvents\":0,\"RandomIsland\":null,\"TurnTimerDuration\":90,\"IslandToggles\":[true,true,false],\"FactionPowers\":[false,false,false,false,false,false,false],\"BuildingPowers\":[false,false,false,false,false,false]}";

    /// <summary>
    /// Each of these reads the lobby through the typed "show" command, so results are text: "True"
    /// for a set flag, and the roster's names joined by newlines, as the "bob\n" + name checks
    /// expect.
    /// </summary>
    static LobbyManager Lobby => LobbyManager.current;
    static bool InRoom() => Harness.Run("show LobbyManager.m_isInRoom") == "True";
    static string Roster() => Harness.Run("show LobbyManager.currPlayerList");

    // A room as the admin's client creates it (AdminForm 1), with players joined as their clients join (LobbyForm 6).
    static string Room(params string[] players)
    {
        // Unique adds six hex characters so rooms made by different tests on the one server never
        // clash. The room list shows the name from character 13 on, which drops this 13-character
        // prefix, as the Substring(13) checks show.
        string room = "202401011200_" + Harness.Unique("room");
        // The room starts with empty data and an empty player list, so Players(room) stays empty
        // until Join or the lobby adds someone.
        Assert.Contains("Success", Harness.Post("AdminForm.php", "action", "1", "gamename", room, "password", "pw", "datatocreate", "{}", "gamesettings", Settings, "playerlist", "[]"));
        foreach (string p in players) Join(room, p);
        return room;
    }

    static void Join(string room, string player)
    {
        // Asserting on "Success" makes a refused join fail at once rather than later as a missing
        // roster entry.
        Assert.Contains("Success", Harness.Post("LobbyForm.php", "action", "6", "username", player, "gamename", room, "password", "pw"));
    }

    static RoomButton Button(string room)
    {
        // Returns null when no button matches, and the waits in Login and the tests rely on that.
        // Taking the last match in hierarchy order means a rebuilt list yields a different object
        // than the one held before.
        return Lobby.roomButtonContainer.GetComponentsInChildren<RoomButton>().LastOrDefault(b => b.RoomName == room);
    }

    // The lobby loaded, pointed at the server, the player logged in with the Join button until the room is listed.
    static string Login(string room = null, string name = null)
    {
        // Load gives a fresh engine, so SetIp has to follow it; the server address set before the
        // load would be gone.
        Harness.Load("LobbyRemake");
        Harness.SetIp();
        name = name ?? Harness.Unique("p");
        Harness.Run("set MainUIPanel.m_usernameText.text " + name);
        Harness.Run("call MainUIPanel.JoinExistingGameButtonClicked");
        // With no room to wait for, login counts as done once a log line containing "CASE 5"
        // appears. If the wait fails, every log line becomes the failure message.
        Assert.True(Harness.Until(() => SocketManager.current.m_socketConnected && (room == null ? Harness.Logged("CASE 5") : Button(room) != null)), string.Join("\n", Harness.Logs));
        return name;
    }

    // Picks the room in the list and types its password (job 12).
    static void EnterRoom(string room, string password = "pw")
    {
        // JoinRoom only opens the password panel and sets m_gameName. Nothing here waits, so
        // callers wait for the outcome themselves.
        Button(room).JoinRoom();
        Harness.Run("set LobbyManager.enterRoomPassword_Input.text " + password);
        Harness.Run("call LobbyManager.onClickEnterPassword");
    }

    static List<string> Players(string room)
    {
        // The player list arrives as a JSON string inside the JSON reply, so it is deserialized
        // twice.
        var data = Newtonsoft.Json.JsonConvert.DeserializeObject<PlayerRoomData>(Harness.Post("GetRoomData.php", "gamename", room, "isadmin", "0"));
        return Newtonsoft.Json.JsonConvert.DeserializeObject<List<string>>(data.playerlist);
    }

    [Fact]
    public void SplashFadesIntoTheLobby()
    {
        // The splash gets 20 seconds rather than the default 15 to reach the lobby.
        Harness.Load(Scenes.Splash);
        Assert.True(Harness.Until(() => EngineHost.ActiveSceneName == "LobbyRemake", 20));
        Assert.NotNull(Lobby);
        Assert.True(Lobby.m_mainUIPanel.gameObject.activeSelf);
    }

    [Fact]
    public void LoginListsRoomsAlsoForAnAlreadyRegisteredName()
    {
        string room = Room(), name = Harness.Unique("p");
        // The name is registered beforehand with LobbyForm action 4, as Games.Room does for its
        // players, so login meets a name that already exists.
        Assert.Contains("Success", Harness.Post("LobbyForm.php", "action", "4", "username", name));
        Assert.Equal(name, Login(room, name));
        Assert.True(Lobby.m_roomListPanel.activeSelf);
        Assert.Equal(name, PlayerPrefs.GetString("username"));
    }

    [Fact]
    public void UsernameMustBeFilledShortAndPlain()
    {
        Harness.Load("LobbyRemake");
        Harness.SetIp();
        var panel = Lobby.m_mainUIPanel;
        // Each pair is an input and the exact error text it must produce: an empty name, a
        // 35-character name, and a name with "!".
        foreach (var (name, error) in new[] { ("", "Error: Please fill-in the username"), (new string('a', 35), "Error: Please keep your username less than 35 characters"), ("bob!", "Error: Username contains special characters that not allowed") })
        {
            panel.m_usernameText.text = name;
            Harness.Run("call MainUIPanel.JoinExistingGameButtonClicked");
            Assert.Equal(error, panel.m_userNameError_Text.text);
            Assert.True(panel.m_userNameError.activeSelf);
        }
        // A second of engine time gives any connection attempt a chance to start, yet the socket
        // must stay closed.
        Harness.Run("wait 1");
        Assert.False(SocketManager.current.m_socketConnected);
        Assert.False(Lobby.m_roomListPanel.activeSelf);
        // Spaces, an underscore and digits all pass validation, and validating clears the earlier
        // error.
        panel.m_usernameText.text = "Bob_ 7";
        Assert.True(panel.UsernameFieldSet_isValid());
        Assert.False(panel.m_userNameError.activeSelf);
    }

    [Fact]
    public void RoomListShowsNameCountSizeAndJoinOrRejoin()
    {
        string open = Room("x"), started = Room("x", "y");
        Harness.Post("AdminForm.php", "action", "5", "gamename", started, "gamesettings", Settings, "roomsize", "4");
        Harness.Post("AdminForm.php", "action", "6", "gamename", started, "datatocreate", "{}");
        Login(started);
        // Login waits only for the started room's button, so the open room's button is awaited on
        // its own.
        Assert.True(Harness.Until(() => Button(open) != null));
        string Show(string room, string path) => Harness.Run("show RoomButton[RoomName=" + room + "]." + path);
        Assert.Equal(open.Substring(13), Show(open, "roomButtonText.text"));
        Assert.Equal("1", Show(open, "playerCountText.text"));
        Assert.Equal("/6", Show(open, "RoomSizeText.text"));
        Assert.True(Button(open).JoinBtn.activeSelf);
        Assert.False(Button(open).RejoinBtn.activeSelf);
        Assert.Equal("2", Show(started, "playerCountText.text"));
        Assert.Equal("/4", Show(started, "RoomSizeText.text"));
        Assert.False(Button(started).JoinBtn.activeSelf);
        Assert.True(Button(started).RejoinBtn.activeSelf);
        // A started room offers Rejoin to its player, but not Spectate.
        Assert.False(Button(started).SpectateBtn.activeSelf);
    }

    [Fact]
    public void BackFromRoomListClosesTheSocket()
    {
        Login(Room());
        Harness.Run("call LobbyManager.BackFromRoomList");
        // Closing happens asynchronously, so the test waits for the socket to drop before checking
        // the panels.
        Assert.True(Harness.Until(() => !SocketManager.current.m_socketConnected));
        Assert.False(Lobby.m_roomListPanel.activeSelf);
        Assert.True(Lobby.m_mainUIPanel.gameObject.activeSelf);
    }

    [Fact]
    public void StartNewGameCreatesTheGameAndLoadsIt()
    {
        // Login() is called without a room because this room does not exist yet. StartNewGame
        // creates it under m_gameName, and the server then reports gamestart 1 and stores data
        // whose GameName is this room.
        string room = "202401011200_" + Harness.Unique("new");
        Login();
        Harness.Run("set LobbyManager.m_gameName " + room);
        Harness.Run("call MainUIPanel.StartNewGame");
        Assert.True(Harness.Until(() => EngineHost.ActiveSceneName == "Prod_GameScene"));
        Assert.Contains("\"gamestart\":1", Harness.Post("GetRoomData.php", "gamename", room, "isadmin", "0"));
        Assert.Contains("\"GameName\":\"" + room + "\"", Harness.Post("GetData.php", "gamename", room, "room", ""));
    }

    [Fact]
    public void JoinExistingGameJoinsAKnownGameOnly()
    {
        string room = Room();
        string name = Login(room);
        // The "-missing" suffix names no room, so the server logs "Room not found" and the lobby
        // scene stays loaded.
        Harness.Run("call LobbyManager.JoinExistingGame " + room + "-missing");
        Assert.True(Harness.Until(() => Harness.Logged("Room not found")));
        Assert.Equal("LobbyRemake", EngineHost.ActiveSceneName);
        Harness.Run("call LobbyManager.JoinExistingGame " + room);
        Assert.True(Harness.Until(() => EngineHost.ActiveSceneName == "Prod_GameScene"));
        // Joining by name puts this player, and only them, on the room's server list.
        Assert.Equal(new[] { name }, Players(room));
    }

    [Fact]
    public void TutorialButtonOpensTheTutorial()
    {
        Harness.Load("LobbyRemake");
        Harness.Run("call MainUIPanel.Tutorial");
        Assert.True(Harness.Until(() => EngineHost.ActiveSceneName == "TutorialScene"));
    }

    [Fact]
    public void CreditsOpenAndScrollDown()
    {
        Harness.Load("LobbyRemake");
        Harness.Run("call MainUIPanel.Credits CreditsPanel");
        Assert.True(Lobby.m_creditScroll.gameObject.activeInHierarchy);
        Harness.Run("call LobbyManager.CreditScrolling");
        Harness.Run("wait 1");
        // One second of scrolling brings the value to between 0.98 and 0.995. A second call then
        // leaves it unchanged half a second later.
        float value = Lobby.m_creditScroll.value;
        Assert.InRange(value, 0.98f, 0.995f);
        Harness.Run("call LobbyManager.CreditScrolling");
        Harness.Run("wait 0.5");
        Assert.Equal(value, Lobby.m_creditScroll.value);
        Harness.Run("call MainUIPanel.Credits CreditsPanel");
        Assert.False(Lobby.m_creditScroll.gameObject.activeInHierarchy);
    }

    [Fact]
    public void QuitButtonQuitsTheApp()
    {
        Harness.Load("LobbyRemake");
        Harness.Run("call LobbyManager.QuitGame");
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void ConsoleSetIpPointsTheGameAtAServer()
    {
        Harness.Load("LobbyRemake");
        // Before SetIp the pref holds the game's default address.
        Assert.Equal("https://apps.example", PlayerPrefs.GetString("ipadd"));
        Harness.SetIp();
        Assert.Equal(Harness.Url, PlayerPrefs.GetString("ipadd"));
        ConsoleManager console = EngineHost.Objects.Select(g => g.GetComponent<ConsoleManager>()).First(c => c != null);
        List<string> Messages() => console.m_consoleMessagePool.GetComponentsInChildren<Text>().Select(t => t.text).ToList();
        Assert.Contains("WebSocket: ws://" + Harness.Url.Substring(7) + "/socket.io/;", Messages());
        Harness.Run("set ConsoleManager.m_commandText.text set_ip ftp://x");
        Harness.Run("call ConsoleManager.InputCommand");
        // A scheme other than http or https is refused, and the stored address is kept.
        Assert.Equal("IP Address must start with https or http", Messages().Last());
        Assert.Equal(Harness.Url, PlayerPrefs.GetString("ipadd"));
        Harness.Run("set ConsoleManager.m_commandText.text set_ip default");
        Harness.Run("call ConsoleManager.InputCommand");
        // "default" removes the key rather than writing a value.
        Assert.False(PlayerPrefs.HasKey("ipadd"));
    }

    [Fact]
    public void GameNameIsRememberedForTheGame()
    {
        Harness.Load("LobbyRemake");
        Harness.Run("set LobbyManager.m_gameName island");
        Harness.Run("call MainUIPanel.ExistingGameNameFieldSet");
        Assert.Equal("island", PlayerPrefs.GetString("gamename"));
        Harness.Run("call MainUIPanel.BackButtonClicked");
        Assert.False(Lobby.m_mainUIPanel.m_joinGamePanel.activeSelf);
    }

    [Fact]
    public void RoomPasswordMustMatch()
    {
        string room = Room();
        string name = Login(room);
        // A wrong password shows the error and leaves the player out of the room, both in the
        // client and on the server.
        EnterRoom(room, "wrong");
        Assert.True(Harness.Until(() => Lobby.ErrorEnterPassword.activeSelf));
        Assert.False(InRoom());
        Assert.Empty(Players(room));
        EnterRoom(room);
        Assert.True(Harness.Until(() => InRoom()));
        Assert.True(Lobby.m_roomsPanel.activeSelf);
        // The room panel, like the list, shows the name without its 13-character prefix.
        Assert.Equal(room.Substring(13), Lobby.m_roomsPanel.GetComponent<RoomDisplayUI>().roomNameText.text);
        Assert.Equal(new[] { name }, Players(room));
    }

    [Fact]
    public void RejoinGoesBackIntoAStartedGame()
    {
        string room = Room();
        string name = Harness.Unique("p");
        // The player joins before the start, so after the start request their button shows Rejoin
        // and RejoinRoom goes straight into the game.
        Join(room, name);
        Harness.Post("AdminForm.php", "action", "6", "gamename", room, "datatocreate", "{}");
        Login(room, name);
        Button(room).RejoinRoom();
        Assert.True(Harness.Until(() => EngineHost.ActiveSceneName == "Prod_GameScene"));
        Assert.Equal(room, PlayerPrefs.GetString("gamename"));
        Assert.Equal(name, PlayerPrefs.GetString("username"));
    }

    [Fact]
    public void WaitingRoomListsPlayersAndStartsWithTheAdmin()
    {
        // The admin's client made the room and compiles the game as its StartGame does; its start request is sent below.
        string name = Harness.Unique("p");
        // Games.Room leaves the admin lobby loaded. The compiled game JSON is copied out before
        // Login, whose Load replaces that engine.
        string room = Games.Room(Games.Settings(), name, "bob");
        Harness.Run("call AdminLobbyManager.CompileNewGameData");
        string game = AdminLobbyManager.current.m_jsonDataToBeSend;
        Login(room, name);
        EnterRoom(room);
        List<string> Entries() => Lobby.playerEntryContainer.GetComponentsInChildren<PlayerEntry>().Select(e => e.PlayerName).ToList();
        // Entries follow join order: the logged-in player was joined first by Games.Room, then
        // bob.
        Assert.True(Harness.Until(() => Entries().SequenceEqual(new[] { name, "bob" })), string.Join(",", Entries()));
        // Posting the admin's compiled data moves the waiting player's client into the game, and
        // the settings reach the "gameSettingStr" pref.
        Harness.Post("AdminForm.php", "action", "6", "gamename", room, "datatocreate", game);
        Assert.True(Harness.Until(() => EngineHost.ActiveSceneName == "Prod_GameScene"));
        Assert.Equal(room, PlayerPrefs.GetString("gamename"));
        Assert.Contains("FactionPowers", PlayerPrefs.GetString("gameSettingStr"));
    }

    [Fact]
    public void KickedOrClosedRoomSendsThePlayerBackToTheList()
    {
        string room = Room();
        string name = Login(room);
        // The player re-enters the same room before each of the two admin actions, and each action
        // must throw them back to the list with m_gameName cleared.
        foreach (string leave in new[] { "4", "8" })
        {
            // The button is kept from before entering, so a rebuilt list can be told apart from
            // the old one.
            RoomButton listed = Button(room);
            EnterRoom(room);
            Assert.True(Harness.Until(() => Roster() == name));
            Harness.Post("AdminForm.php", "action", leave, "gamename", room, "playertokick", name);
            Assert.True(Harness.Until(() => !InRoom()));
            Assert.True(Lobby.m_roomListPanel.activeSelf);
            Assert.False(Lobby.m_roomsPanel.activeSelf);
            Assert.Equal("", Lobby.m_gameName);
            if (leave == "4") Assert.True(Harness.Until(() => Button(room) != null && Button(room) != listed));
        }
        Assert.True(Harness.Until(() => Button(room) == null));
    }

    [Fact]
    public void LeaveRoomTakesThePlayerOutOfIt()
    {
        string room = Room("bob");
        string name = Login(room);
        EnterRoom(room);
        // The roster lists the earlier member first, then the player who entered.
        Assert.True(Harness.Until(() => Roster() == "bob\n" + name));
        Harness.Run("call LobbyManager.LeaveRoom");
        Assert.True(Harness.Until(() => !InRoom()));
        Assert.True(Lobby.m_roomListPanel.activeSelf);
        // Leaving removes only this player on the server; bob stays.
        Assert.Equal(new[] { "bob" }, Players(room));
    }

    [Fact]
    public void CancelPasswordEntryForgetsTheRoom()
    {
        string room = Room();
        Login(room);
        Button(room).JoinRoom();
        Assert.True(Lobby.enterRoomPassword_Panel.activeSelf);
        Assert.Equal(room, Lobby.m_gameName);
        // The cancel button is clicked by its object name, as a player would click it.
        Harness.Run("click CancelPasswordButton");
        Assert.Equal("", Lobby.m_gameName);
        Assert.False(Lobby.enterRoomPassword_Panel.activeSelf);
        Assert.True(Lobby.m_roomListPanel.activeSelf);
    }

    static JSONObject Fields(params string[] kv)
    {
        // Keys and values alternate. An odd trailing key is dropped by the halving, and a repeated
        // key makes ToDictionary throw.
        return new JSONObject(Enumerable.Range(0, kv.Length / 2).ToDictionary(i => kv[2 * i], i => kv[2 * i + 1]));
    }

    // Bob's chat client: a socket of its own (SocketIOComponent, as the game's SocketManager uses it) in the chat of `game`.
    static SocketIOComponent Bob(string game, List<Dictionary<string, string>> got, string username = "bob")
    {
        // The client lives on its own object that survives scene loads, apart from the game's
        // SocketManager.
        var socket = new GameObject("BobClient").AddComponent<SocketIOComponent>();
        UnityEngine.Object.DontDestroyOnLoad(socket.gameObject);
        // On connect it joins the chat of `game` ("" for the lobby) and says "ready". Say always
        // sends as bob, so even carol's client posts "bob: ready".
        socket.On("connect", e =>
        {
            socket.Emit("SetupChat", Fields("gameName", game, "username", username));
            Say(socket, game, "ready");
        });
        socket.On("UpdateChat", e => got.Add(e.data.ToDictionary()));
        // The websocket address is derived from the http Url, with the query selecting Engine.IO
        // version 4 over websocket.
        socket.ChangeUrl(Constants.InferWebsocketAdd(Harness.Url) + "?EIO=4&transport=websocket");
        socket.Connect();
        // Waiting for its own echo proves the socket is in the chat. Clearing the list afterwards
        // leaves only later lines for the test to check.
        Assert.True(Harness.Until(() => got.Any(d => d["chat"] == "bob: ready")));
        got.Clear();
        return socket;
    }

    static void Say(SocketIOComponent bob, string game, string text, string to = "All")
    {
        // The text carries the "bob: " prefix the game's lines use, and "All" addresses everyone
        // in that chat.
        bob.Emit("SendChat", Fields("gameName", game, "username", "bob", "chat", "bob: " + text, "to", to));
    }

    static List<string> Lines(GameObject history)
    {
        return history.GetComponentsInChildren<Text>().Select(t => t.text).ToList();
    }

    // Where the server has the player (their socket's last setLocation), asked through the game's SocketManager.GetLocation.
    static void At(string name, string where)
    {
        // Each poll starts a GetLocation coroutine, runs the engine up to 2 seconds for its
        // callback, and compares. The outer Until keeps polling until the server's answer matches
        // or 15 seconds pass.
        Assert.True(Harness.Until(() =>
        {
            string found = null;
            SocketManager.current.StartCoroutine(SocketManager.current.GetLocation(name, s => found = s));
            Harness.Until(() => found != null, 2);
            return found == where;
        }), name + " is not at " + where);
    }

    [Fact]
    public void LobbyChatReachesTheOtherClientsOfTheLobbyOnly()
    {
        string room = Room();
        string name = Login(room);
        var got = new List<Dictionary<string, string>>();
        SocketIOComponent bob = Bob("", got);
        At(name, "lobby");
        // Bob's room line goes to a room the player is not in, so it must never reach the lobby
        // history.
        Say(bob, room, "room only");
        Say(bob, "", "hello lobby");
        var history = LobbyChatScript.current.m_LobbyChatHistoryPanel;
        Assert.True(Harness.Until(() => Lines(history).Contains("bob: hello lobby")));
        Assert.DoesNotContain("bob: room only", Lines(history));
        Harness.Run("set LobbyChatScript.m_LobbyInputField.text hi <b>bob</b>!?");
        // The input field strips characters as they are set: "<", ">", "/", "!" and "?" go, so "hi
        // <b>bob</b>!?" becomes "hi bbobb".
        Assert.Equal("hi bbobb", LobbyChatScript.current.m_LobbyInputField.text);
        Harness.Run("key Return");
        // Return sends the cleaned text with an empty gameName, meaning the lobby chat.
        Assert.True(Harness.Until(() => got.Any(d => d["chat"] == name + ": hi bbobb" && d["gameName"] == "")));
        Assert.Equal("", LobbyChatScript.current.m_LobbyInputField.text);
    }

    [Fact]
    public void ChatSwitchesFromLobbyToRoomAndBack()
    {
        string room = Room();
        string name = Login(room, Harness.Unique("Pat"));
        var chat = LobbyChatScript.current;
        var got = new List<Dictionary<string, string>>();
        SocketIOComponent bob = Bob("", got);
        Say(bob, "", "in lobby");
        Assert.True(Harness.Until(() => Lines(chat.m_LobbyChatHistoryPanel).Contains("bob: in lobby")));
        EnterRoom(room);
        // Waiting until the server places the player in the room keeps bob's next lines from
        // racing the switch.
        At(name, room);
        Assert.Same(chat.m_RoomInputField, chat.m_inputField);
        // Entering the room empties the lobby history and moves input to the room field.
        Assert.Empty(Lines(chat.m_LobbyChatHistoryPanel));
        Say(bob, "", "lobby only");
        Say(bob, room, "room line");
        Assert.True(Harness.Until(() => Lines(chat.m_RoomChatHistoryPanel).Contains("bob: room line")));
        Assert.DoesNotContain("bob: lobby only", Lines(chat.m_LobbyChatHistoryPanel).Concat(Lines(chat.m_RoomChatHistoryPanel)));
        Harness.Run("call LobbyManager.LeaveRoom");
        At(name, "lobby");
        Assert.Same(chat.m_LobbyInputField, chat.m_inputField);
        Say(bob, "", "welcome back");
        Assert.True(Harness.Until(() => Lines(chat.m_LobbyChatHistoryPanel).Contains("bob: welcome back")));
        Harness.Run("call LobbyManager.BackFromRoomList");
        // Going back from the room list closes the socket, so the server then reports the player
        // as offline.
        At(name, "offline");
    }

    [Fact]
    public void RoomChatCanBeSentToOnePlayer()
    {
        string room = Room("bob");
        string name = Login(room);
        var chat = LobbyChatScript.current;
        var got = new List<Dictionary<string, string>>();
        SocketIOComponent bob = Bob(room, got);
        var carolGot = new List<Dictionary<string, string>>();
        // The same helper serves carol; its ready line still reads "bob: ready", which is what the
        // helper waits for.
        Bob(room, carolGot, "carol"); // carol's client, in the room's chat too
        EnterRoom(room);
        Assert.True(Harness.Until(() => Roster() == "bob\n" + name));
        // The dropdown lists "All" and the room's other players, leaving out the player
        // themselves.
        Assert.Equal(new[] { "All", "bob" }, chat.m_RoomToDropdown.options.Select(o => o.text));
        At(name, room);
        // Option 1 is bob, so the next line goes to him alone.
        chat.m_RoomToDropdown.value = 1;
        Harness.Run("set LobbyChatScript.m_RoomInputField.text psst");
        Harness.Run("key Return");
        Assert.True(Harness.Until(() => got.Any(d => d["chat"] == name + ": psst" && d["to"] == "bob")));
        Say(bob, room, "for carol", "carol");
        Say(bob, room, "for you", name);
        // Lines addressed to one player carry an italic "(to name)" prefix in the room history,
        // both received and sent.
        Assert.True(Harness.Until(() => Lines(chat.m_RoomChatHistoryPanel).Contains("<i>(to " + name + ")</i> bob: for you")));
        Assert.DoesNotContain(Lines(chat.m_RoomChatHistoryPanel), l => l.Contains("for carol"));
        Assert.Contains("<i>(to bob)</i> " + name + ": psst", Lines(chat.m_RoomChatHistoryPanel));
        Say(bob, room, "done");
        Assert.True(Harness.Until(() => carolGot.Any(d => d["chat"] == "bob: done")));
        // Carol receives the line addressed to her and the one to All, but not the one sent to the
        // player.
        Assert.Equal(new[] { "bob: for carol", "bob: done" }, carolGot.Select(d => d["chat"])); // no line for another
    }

    // In the game: a room line from another client, the undo in the action log on the server, and the system line of
    // alice's faction skill reaching bob's client and her own chat once.
    [Fact]
    public void InTheGameChatSystemLinesAndActionLogWork()
    {
        FactionPowerTests.Play(FactionType.BROWN);
        // The running game's name is also its chat room and its log file name.
        string room = GameManager.current.m_gameName;
        var got = new List<Dictionary<string, string>>();
        SocketIOComponent bob = Bob(room, got);
        Say(bob, room, "good luck");
        GameObject history = ChatScript.current.m_chatHistoryPanel;
        Assert.True(Harness.Until(() => Lines(history).Contains("bob: good luck")));
        Harness.Run("call GameManager.UndoActionButtonClicked");
        // Harness starts the server with LOG_DIR pointing here, so the game's action log is read
        // straight from that folder.
        string log = Path.Combine(Harness.LogDir, room + ".log");
        Assert.True(Harness.Until(() => File.Exists(log) && File.ReadAllText(log).Contains("=========  UNDO  =========")));
        FactionPowerTests.Use(FactionType.BROWN);
        // Confirms the skill with "social" as its argument.
        Harness.Run("call FactionManager.btn_confirmIslandHandler social");
        string line = "<color=#ffbf3d>[System]</color> <b>alice</b> <i>has used the brown faction skill, <b>Stampede!</b></i>";
        Assert.True(Harness.Until(() => got.Any(d => d["chat"] == line && d["to"] == "All")));
        Assert.True(Harness.Until(() => Lines(history).Contains(line)));
        // After another second the history must still hold the system line just once, even though
        // it reaches the client as a chat line too.
        Harness.Run("wait 1");
        Assert.Single(Lines(history), line);
    }
}
