// Admin lobby (jobs 24-33): the admin is the game's own client in AdminLobbyRemake; players post to the server as their clients would.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AdminLobbyTests
{
    /// <summary>
    /// Every room made here gets this password, and Join sends it, so rooms from CreateRoom accept
    /// the players from Join.
    /// </summary>
    const string Password = "pw";
    /// <summary>
    /// Read on each use, so it follows whichever manager the last Harness.Load created.
    /// </summary>
    static AdminLobbyManager Admin => AdminLobbyManager.current;

    /// <summary>
    /// The harness returns members as text, so flags compare against "True" and "False".
    /// </summary>
    static string Show(string path) => Harness.Run("show AdminLobbyManager." + path);

    /// <summary>
    /// The admin name is always "boss"; a successful login turns it into "[Admin]boss".
    /// </summary>
    static void Login(string password)
    {
        Harness.Run("set AdminLobbyManager.adminNameInput.text boss");
        Harness.Run("set AdminLobbyManager.adminPasswordInput.text " + password);
        Harness.Run("call AdminLobbyManager.ValidateAdmin");
    }

    // The admin lobby pointed at the server and logged in.
    static void Start()
    {
        Harness.Load("AdminLobbyRemake");
        Harness.SetIp();
        // The scene and the server address come first, because ValidateAdmin talks to the server.
        Login(Harness.AdminPassword);
        Assert.True(Harness.Until(() => SocketManager.current.m_socketConnected), "admin login failed");
    }

    // A new room made from the create panel; saved = its settings saved once, which shows the room view and its player grid.
    static string CreateRoom(bool saved = true)
    {
        // Unique names keep rooms left on the server by earlier runs from matching.
        string name = Harness.Unique("room");
        Harness.Run("set AdminLobbyManager.gamenameInput.text " + name);
        Harness.Run("set AdminLobbyManager.passwordInput.text " + Password);
        Harness.Run("call AdminLobbyManager.CreateNewRoom");
        // Creation finishes asynchronously, so the test polls m_isInRoom instead of checking it
        // once.
        Assert.True(Harness.Until(() => Show("m_isInRoom") == "True"), "room not created");
        if (saved) Save();
        // Returns the manager's name, not the typed one: it is the typed name behind a 12-digit
        // prefix and an underscore, as the server keys it.
        return Admin.m_gameName;
    }

    // The settings editor's Save, until the server holds what was sent.
    static void Save()
    {
        Harness.Run("call RoomDisplayUI.SaveGameSettings");
        // Waits for the server's gamesettings string to equal exactly what the manager sent.
        Assert.True(Harness.Until(() => (string)Room(Admin.m_gameName)["gamesettings"] == Admin.m_gameSettingsToBeSend), "settings not stored");
    }

    // A player's client: register (action 4), then join with the password (action 6).
    static string Join(string room)
    {
        string player = Harness.Unique("p");
        // The register reply is not checked; only the join must answer "Success".
        Harness.Post("LobbyForm.php", "action", "4", "username", player);
        Assert.Contains("Success", Harness.Post("LobbyForm.php", "action", "6", "username", player, "gamename", room, "password", Password));
        return player;
    }

    static Dictionary<string, object> Room(string room)
    {
        // Values come back untyped: integers as long (see 8L below) and playerlist as a JSON
        // string that needs a second parse.
        return JsonConvert.DeserializeObject<Dictionary<string, object>>(Harness.Post("AdminForm.php", "action", "3", "gamename", room));
    }

    static List<string> ServerPlayers(string room) => JsonConvert.DeserializeObject<List<string>>((string)Room(room)["playerlist"]);

    /// <summary>
    /// Entries with no name are empty seats, since the grid holds one entry per seat of the room
    /// size, so only named ones count.
    /// </summary>
    static List<string> Grid() => Admin.playerEntryContainer.Cast<Transform>().Select(t => t.GetComponent<PlayerEntry>().PlayerName).Where(n => !string.IsNullOrEmpty(n)).ToList();

    /// <summary>
    /// The chat target list always starts with "All", ahead of the players.
    /// </summary>
    static List<string> ChatList() => LobbyChatScript.current.m_toDropdown.options.Select(o => o.text).ToList();

    /// <summary>
    /// Null until the room list has been drawn, so callers wait on it with Harness.Until.
    /// </summary>
    static RoomButton Button(string room) => Admin.roomButtonContainer.Cast<Transform>().Select(t => t.GetComponent<RoomButton>()).FirstOrDefault(b => b != null && b.RoomName == room);

    [Fact]
    public void AdminLoginRefusesWrongPasswordThenEnablesAdminButtons()
    {
        Harness.Load("AdminLobbyRemake");
        Harness.SetIp();
        // Before any login, every admin control stays disabled.
        Assert.All(Admin.AdminControlButton, b => Assert.False(b.interactable));
        Login("wrong");
        Assert.True(Harness.Until(() => Admin.FailedLogin.activeSelf), "no FailedLogin");
        // A refused login leaves IsAdmin at 0 and the login panel open.
        Assert.Equal(0, PlayerPrefs.GetInt("IsAdmin"));
        Assert.True(Admin.m_adminLoginPanel.activeSelf);

        Login(Harness.AdminPassword);
        Assert.True(Harness.Until(() => SocketManager.current.m_socketConnected));
        Assert.Equal("[Admin]boss", Admin.m_username);
        Assert.Equal(1, PlayerPrefs.GetInt("IsAdmin"));
        Assert.False(Admin.m_adminLoginPanel.activeSelf);
        Assert.True(Admin.m_mainUIPanelObj.activeSelf);
        Assert.All(Admin.AdminControlButton, b => Assert.True(b.interactable));
    }

    [Fact]
    public void CreateRoomNeedsNameAndPasswordThenOpensItsSettings()
    {
        Start();
        Harness.Run("click CreateRoomButton");
        Assert.True(Admin.CreateGamePanel.activeSelf);
        string name = Harness.Unique("room");
        Harness.Run("set AdminLobbyManager.gamenameInput.text " + name);
        // A valid name with an empty password is refused; the refusal is checked by its log text
        // and by m_gameName staying empty.
        Harness.Run("set AdminLobbyManager.passwordInput.text  ");
        Harness.Run("call AdminLobbyManager.CreateNewRoom");
        Assert.True(Harness.Logged("cannot have empty game name"));
        Assert.Equal("", Admin.m_gameName);

        Harness.Run("set AdminLobbyManager.passwordInput.text " + Password);
        Harness.Run("call AdminLobbyManager.CreateNewRoom");
        Assert.True(Harness.Until(() => Show("m_isInRoom") == "True"), string.Join("\n", Harness.Logs));
        Assert.Matches("^[0-9]{12}_" + name + "$", Admin.m_gameName);
        Assert.Equal(Password, Room(Admin.m_gameName)["password"]);
        // A new room stores these defaults; roomsize inside gamesettings is 0 while the editor
        // below shows 6.
        Assert.Equal("{\"roomsize\":0,\"StartingGold\":5,\"StartingIncome\":3,\"RandomEvents\":0,\"RandomIsland\":null,\"TurnTimerDuration\":90,\"IslandToggles\":[true,true,false],"
            + "\"FactionPowers\":[false,false,false,false,false,false,false],\"BuildingPowers\":[false,false,false,false,false,false]}", Room(Admin.m_gameName)["gamesettings"]);
        Assert.True(Admin.GameSettings.activeSelf);
        Assert.False(Admin.CreateGamePanel.activeSelf);
        Assert.Equal("6", Admin.roomDisplayUI.roomSizeInput.text);
        Assert.Equal(name, Admin.roomDisplayUI.roomNameText.text);
    }

    [Fact]
    public void RoomListShowsOpenAndStartedRooms()
    {
        Start();
        // Each name starts with 12 digits and an underscore, the shape CreateNewRoom gives names,
        // so the list can strip the first 13 characters.
        string open = Harness.Unique("202401010000_open"), started = Harness.Unique("202401010000_started");
        foreach (string room in new[] { open, started })
        {
            // Action 1 creates the room directly on the server without going through the admin
            // screens.
            Harness.Post("AdminForm.php", "action", "1", "gamename", room, "password", Password, "datatocreate", "{}", "gamesettings", "{}", "playerlist", "[]");
        }
        // The player joins before action 6 starts the room, so the started room lists one player.
        Join(started);
        Harness.Post("AdminForm.php", "action", "6", "gamename", started, "datatocreate", "{}");

        Harness.Run("click RoomListButton");
        Assert.True(Harness.Until(() => Button(open) != null && Button(started) != null), "rooms not listed");
        Assert.True(Button(open).JoinBtn.activeSelf);
        Assert.False(Button(open).SpectateBtn.activeSelf);
        Assert.True(Button(started).SpectateBtn.activeSelf);
        // The admin gets neither join nor rejoin on a started room, only spectate.
        Assert.False(Button(started).JoinBtn.activeSelf || Button(started).RejoinBtn.activeSelf);
        Assert.Equal("1", Harness.Run("show RoomButton[RoomName=" + started + "].playerCountText.text"));
        // 13 = 12 digits + the underscore, which the button drops from its label.
        Assert.Equal(started.Substring(13), Harness.Run("show RoomButton[RoomName=" + started + "].roomButtonText.text"));
    }

    [Fact]
    public void OpenRoomShowsItsSettingsAndStartedRoomIsSpectated()
    {
        Start();
        string room = CreateRoom();
        // Leaving the room redraws the list, so the new room's button appears.
        Harness.Run("call AdminLobbyManager.BackFromRoom");
        Assert.True(Harness.Until(() => Button(room) != null));
        Harness.Run("call RoomButton[RoomName=" + room + "].JoinRoom");
        Assert.True(Harness.Until(() => Show("m_isInRoom") == "True"));
        Assert.True(Admin.m_roomsPanel.activeSelf);
        Assert.False(Admin.m_roomListPanel.activeSelf);
        Assert.Equal(Password, Admin.roomDisplayUI.passwordText.text);
        Assert.Equal("6 Players", Admin.roomDisplayUI.roomSizeView.text);

        // The room is started from the server side; once the list is redrawn, JoinRoom spectates
        // it instead of opening its settings.
        Harness.Post("AdminForm.php", "action", "6", "gamename", room, "datatocreate", "{}");
        Harness.Run("call AdminLobbyManager.BackFromRoom");
        Assert.True(Harness.Until(() => Button(room) != null && Button(room).SpectateBtn.activeSelf));
        Harness.Run("call RoomButton[RoomName=" + room + "].JoinRoom");
        Assert.True(Harness.Until(() => EngineHost.ActiveSceneName == "Prod_GameScene"), "no spectating");
        Assert.Equal(room, PlayerPrefs.GetString("gamename"));
    }

    [Fact]
    public void SavedSettingsAreClampedStoredAndShownOnReopening()
    {
        Start();
        string room = CreateRoom(false);
        RoomDisplayUI ui = Admin.roomDisplayUI;
        // An empty starting gold makes the save fail and show GameSettingSaveFailed.
        ui.startingGoldInput.text = "";
        Harness.Run("call RoomDisplayUI.SaveGameSettings");
        Assert.True(Admin.GameSettingSaveFailed.activeSelf);
        ui.startingGoldInput.text = "5";
        ui.roomSizeInput.text = "12";
        // CheckRoomSizeInput lowers 12 to 8, which is stored and then drawn as 8 player entries.
        ui.CheckRoomSizeInput();
        // Toggle 1 takes its days from EventsInput; CheckEventsInput raises 0 to 1, so
        // RandomEvents is stored as 1.
        ui.randomEventsSelfInput.transform.GetChild(1).GetComponent<Toggle>().isOn = true;
        ui.EventsInput.text = "0";
        ui.CheckEventsInput();
        ui.islandToggleArr[1].isOn = false;
        ui.islandToggleArr[2].isOn = true;
        ui.factionPowers[3].transform.GetChild(0).GetComponent<Toggle>().isOn = true;
        ui.buildingPowers[5].transform.GetChild(0).GetComponent<Toggle>().isOn = true;
        Save();

        Dictionary<string, object> stored = Room(room);
        // Json.NET reads integers into an object dictionary as long, hence 8L.
        Assert.Equal(8L, stored["roomsize"]);
        GameSettings settings = JsonConvert.DeserializeObject<GameSettings>((string)stored["gamesettings"]);
        Assert.Equal(1, settings.RandomEvents);
        Assert.Equal(new[] { true, false, true }, settings.IslandToggles);
        Assert.Equal(new[] { 3 }, Enumerable.Range(0, 7).Where(i => settings.FactionPowers[i]));
        Assert.Equal(new[] { 5 }, Enumerable.Range(0, 6).Where(i => settings.BuildingPowers[i]));

        Harness.Run("call AdminLobbyManager.BackFromRoom");
        Assert.True(Harness.Until(() => Button(room) != null));
        Harness.Run("call AdminLobbyManager.JoinExistingGame " + room);
        Assert.True(Harness.Until(() => Show("m_isInRoom") == "True"));
        Assert.Equal("8 Players", ui.roomSizeView.text);
        Assert.Equal("1 Days before trigger", ui.randomEventsView.text);
        Assert.True(ui.randomEventsSelfView.transform.GetChild(1).GetComponent<Toggle>().isOn);
        Assert.Equal(new[] { true, false, true }, ui.islandToggleView.Select(t => t.isOn));
        Assert.True(ui.factionPowersView[3].transform.GetChild(0).GetComponent<Toggle>().isOn);
        // A power left off shows its second toggle on.
        Assert.True(ui.factionPowersView[2].transform.GetChild(1).GetComponent<Toggle>().isOn);
        Assert.True(ui.buildingPowersView[5].transform.GetChild(0).GetComponent<Toggle>().isOn);
        Assert.Equal(8, Admin.playerEntryContainer.childCount);
    }

    // Random events: "Random" saves 999 + 1..8 days with an island, "Off" saves 0; the room view shows the days and the choice.
    [Fact]
    public void RandomEventsAreEncodedAndShown()
    {
        Start();
        string room = CreateRoom(false);
        RoomDisplayUI ui = Admin.roomDisplayUI;
        foreach (int choice in new[] { 0, 2 })
        {
            // The first Save closes the editor, so the second choice needs it reopened.
            if (choice == 2) Harness.Run("click EditSettingsButton");
            ui.randomEventsSelfInput.transform.GetChild(choice).GetComponent<Toggle>().isOn = true;
            Save();
            GameSettings stored = JsonConvert.DeserializeObject<GameSettings>(Admin.m_gameSettingsToBeSend);
            // "Random" stores 999 plus the days, so 1003 means 4 days; "Off" stores 0.
            int days = choice == 0 ? stored.RandomEvents - 999 : stored.RandomEvents;
            Assert.InRange(days, choice == 0 ? 1 : 0, choice == 0 ? 8 : 0);
            if (choice == 0) Assert.Contains(stored.RandomIsland, new[] { "Social", "Startup", "Popularity" });
            Assert.Equal(days + " Days before trigger", ui.randomEventsView.text);
            Assert.True(ui.randomEventsSelfView.transform.GetChild(choice).GetComponent<Toggle>().isOn);
        }
    }

    [Fact]
    public void KickedPlayerLeavesTheRoom()
    {
        Start();
        string room = CreateRoom();
        string alice = Join(room), bob = Join(room);
        Assert.True(Harness.Until(() => Grid().Count == 2), "players not shown");
        Harness.Run("call PlayerEntry[PlayerName=" + alice + "].KickPlayer");
        // Kicking is asynchronous on the server; the grid follows only on the next room poll.
        Assert.True(Harness.Until(() => !ServerPlayers(room).Contains(alice)), "not kicked");
        Assert.Equal(new[] { bob }, ServerPlayers(room));
        Assert.True(Harness.Until(() => Grid().SequenceEqual(new[] { bob })));
    }

    [Fact]
    public void StartGameStoresCompiledGameAndLoadsGameScene()
    {
        Start();
        string room = CreateRoom(false);
        Admin.roomDisplayUI.startingGoldInput.text = "9";
        Save();
        string alice = Join(room), bob = Join(room);
        Assert.True(Harness.Until(() => Grid().Count == 2), "players not shown");

        Harness.Run("call AdminLobbyManager.StartGame");
        Assert.True(Harness.Until(() => EngineHost.ActiveSceneName == "Prod_GameScene"), "game scene not loaded");
        // ToString makes the check hold whether gamestart comes back as a number or a string.
        Assert.Equal("1", Room(room)["gamestart"].ToString());
        DataJson game = JsonConvert.DeserializeObject<DataJson>(Harness.Post("GetData.php", "gamename", room, "room", ""));
        Assert.Equal(room, game.GameName);
        Assert.Equal(new[] { alice, bob }, game.Players.Select(p => p.PlayerName));
        Assert.Equal(9, game.gameSettings.StartingGold);
        // Each player starts with the saved starting gold, so 9 here and not the default 5.
        Assert.All(game.Players, p => Assert.Equal(9f, p.GoldCount));
        Assert.Equal(45, game.Decks.Count);
    }

    [Fact]
    public void CompiledGameFollowsTheSetupRules()
    {
        // No login is needed: CompileNewGameData works only from currPlayerList and
        // gameSettingsData.
        Harness.Load("AdminLobbyRemake");
        var players = Enumerable.Range(0, 7).Select(i => "p" + i).ToList();
        Harness.Run("set AdminLobbyManager.currPlayerList " + JsonConvert.SerializeObject(players));
        // Enchanted blueprints are drawn only from these ids.
        var candidates = new[] { 1, 5, 10, 17, 19, 20, 23, 25, 31, 33, 37, 43 };
        // Each island-toggle list maps to the diIslandState it must produce; 1 adds DI_Popularity
        // buildings, 2 adds DI_Social, and 0 gives 20 buildings instead of 18.
        var islands = new Dictionary<string, int> { ["[true,true,false]"] = 0, ["[true,false,true]"] = 2, ["[false,true,true]"] = 1, ["[false,false,true]"] = 2 };
        foreach (var island in islands)
        {
            Admin.gameSettingsData.IslandToggles = JsonConvert.DeserializeObject<List<bool>>(island.Key);
            Harness.Run("call AdminLobbyManager.CompileNewGameData");
            DataJson data = JsonConvert.DeserializeObject<DataJson>(Admin.m_jsonDataToBeSend);

            Assert.Equal(island.Value, data.diIslandState);
            Assert.Equal(island.Value == 0 ? 20 : 18, data.Buildings.Count);
            Assert.Equal(island.Value == 1, data.Buildings.Any(b => b.SlotDistrict == "DI_Popularity"));
            Assert.Equal(island.Value == 2, data.Buildings.Any(b => b.SlotDistrict == "DI_Social"));
            Assert.Equal(Enumerable.Range(0, 45), data.Decks.OrderBy(i => i));
            Assert.InRange(data.enchantedBlueprints.Count, 2, 4);
            Assert.Equal(data.enchantedBlueprints.Count, data.enchantedBlueprints.Distinct().Count());
            Assert.Subset(new HashSet<int>(candidates), new HashSet<int>(data.enchantedBlueprints));
            Assert.Equal(players, data.Players.Select(p => p.PlayerName));
            Assert.All(data.Players, p => Assert.NotEqual(p.MainAllegiance, p.SecondaryAllegiance));
            Assert.All(data.Players, p => Assert.InRange(p.MainAllegiance, 0, 6));
            // With 7 players, every unordered pair of main and secondary faction must differ.
            Assert.Equal(7, data.Players.Select(p => (System.Math.Min(p.MainAllegiance, p.SecondaryAllegiance), System.Math.Max(p.MainAllegiance, p.SecondaryAllegiance))).Distinct().Count());
            Assert.All(data.Players, p => Assert.Equal(3, p.ActionsCount));
            // Only the first player in the list starts with the turn.
            Assert.Equal(new[] { 1, 0, 0, 0, 0, 0, 0 }, data.Players.Select(p => p.Turn));
            Assert.Equal(Enumerable.Range(0, 7), data.Players.Select(p => p.PlayerAvatar));
            Assert.Equal(1, data.Round);
            Assert.InRange(data.WheelFortune, 0, 7);
        }
    }

    [Fact]
    public void CloseRoomKicksPlayersAndRemovesTheRoom()
    {
        Start();
        string room = CreateRoom();
        string alice = Join(room);
        Assert.True(Harness.Until(() => Grid().Count == 1), "player not shown");
        // The entry is captured before the close so its isActive can still be watched afterwards.
        PlayerEntry entry = Admin.playerEntryContainer.Cast<Transform>().Select(t => t.GetComponent<PlayerEntry>()).First(p => p.PlayerName == alice);
        Harness.Run("call AdminLobbyManager.CloseRoom");
        Assert.True(Harness.Until(() => !entry.isActive), "player not kicked");
        entry.SetPlayerEntryText(alice); // the room poll still lists her before the kick lands: one more pass
        Assert.True(Harness.Until(() => Harness.Post("GetRoomData.php", "gamename", room, "isadmin", "0") == "Room not found"), "room not closed");
        // Runs half a second longer so a second close attempt would have time to log its error.
        EngineHost.RunFor(0.5f);
        Assert.False(Harness.Logged("Error: Room not found"), "the room closed more than once");
        // The kick must have been logged, so players are removed before the room.
        Assert.True(Harness.Logged("Success: removed " + alice), "player not kicked first");
        Assert.True(Harness.Until(() => Admin.m_roomListPanel.activeSelf && Show("m_isInRoom") == "False"));
        Assert.False(Admin.m_roomsPanel.activeSelf);
    }

    [Fact]
    public void RoomPollKeepsPlayerGridAndChatListCurrent()
    {
        Start();
        string room = CreateRoom();
        string alice = Join(room), bob = Join(room);
        Assert.True(Harness.Until(() => Grid().Count == 2 && ChatList().Count == 3), "players not shown");
        Assert.Equal(new[] { alice, bob }, Grid());
        Assert.Equal(new[] { "All", alice, bob }, ChatList());

        // Action 7 is the player's own leave request; the grid and chat list follow on the next
        // poll.
        Harness.Post("LobbyForm.php", "action", "7", "username", alice, "gamename", room);
        Assert.True(Harness.Until(() => Grid().SequenceEqual(new[] { bob }) && ChatList().SequenceEqual(new[] { "All", bob })), string.Join(",", Grid()));
    }

    [Fact]
    public void BackFromRoomAndFromRoomList()
    {
        Start();
        string room = CreateRoom();
        Harness.Run("call AdminLobbyManager.BackFromRoom");
        // Leaving clears the room state at once, while the room list fills asynchronously.
        Assert.Equal("False", Show("m_isInRoom"));
        Assert.Equal("", Admin.m_gameName);
        Assert.False(Admin.m_roomsPanel.activeSelf);
        Assert.True(Harness.Until(() => Button(room) != null), "room list not shown");
        Assert.True(Admin.m_roomListPanel.activeSelf);

        Harness.Run("call AdminLobbyManager.BackFromRoomList");
        Assert.False(Admin.m_roomListPanel.activeSelf);
        Assert.True(Admin.m_mainUIPanelObj.activeSelf);
    }
}
