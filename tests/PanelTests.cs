// Score screen and the other panels of Prod_GameScene (jobs 89–103), read as a player reads them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PanelTests
{
    // A started game (alice, bob unless named), changed and stored as another client posts it; alice's client enters it.
    static GameManager Play(Action<DataJson> change, GameSettings settings = null, params string[] players)
    {
        // With no players named the game starts with alice and bob, and a null settings argument
        // falls back to Games.Settings(); the change is stored before alice's client enters, so
        // her client loads the changed state on entry rather than receiving it as an update.
        string game = Games.Start(settings ?? Games.Settings(), players.Length > 0 ? players : new[] { "alice", "bob" });
        Change(change, game);
        return Games.Enter(game, "alice");
    }

    static DataJson Stored(string game = null)
    {
        // Without a name this reads the game of GameManager.current, so it only works after Play
        // or Games.Enter has set a current manager.
        return Games.Stored(game ?? GameManager.current.m_gameName);
    }

    static void Change(Action<DataJson> change, string game = null)
    {
        // Read, change, store: the callback edits a fetched copy, and nothing reaches the stored
        // game until the Store call below writes it back under the same name.
        DataJson data = Stored(game);
        change(data);
        Games.Store(game ?? GameManager.current.m_gameName, data);
    }

    // Bob's turn: alice's client polls the stored game.
    static void BobsTurn(DataJson data)
    {
        (data.Players[0].Turn, data.Players[1].Turn) = (0, 1);
    }

    static BuildingJson Build(DataJson data, int slot, int card, int completed, params string[] investors)
    {
        BuildingJson building = data.Buildings[slot];
        // The round trip through JsonUtility gives the building its own CardJson instance, so
        // edits to the building's card leave the deck entry in BlueprintDatabase untouched.
        building.CardDetails = JsonUtility.FromJson<CardJson>(JsonUtility.ToJson(BlueprintDatabase.instance.m_deckJson.Card[card]));
        building.Completed = completed;
        // Each listed name is one contribution, so a name may repeat: in
        // BuildingPanelsShowContributorsCostAndPower, "alice", "bob", "alice" shows coin counts 2
        // and 1.
        building.BuildingInvestors.AddRange(investors);
        return building;
    }

    static PlayerJson Factions(DataJson data, int index, int main, int second, int castle = 0, int bonus = 0)
    {
        // main and second are faction indices into the allegiance arrays; castle and bonus default
        // to 0, so callers that only set factions leave those counts unchanged.
        PlayerJson p = data.Players[index];
        (p.MainAllegiance, p.SecondaryAllegiance, p.CastlePoint, p.BonusAPCount) = (main, second, castle, bonus);
        return p;
    }

    // The end of a game: on day 1 alice's client places a blueprint on StartUp01 (1 gold) and ends her turn; then
    // Gladiator Arena (AP red 2, black 1) and Abbey Council (white 2, green 1) completed;
    // alice red/green 2+1, castle 1, bonus 3 = 7; bob white/black 2+1, castle 3, bonus 2 = 8.
    static GameManager Finished()
    {
        // No change is made up front: the end of the game is layered on after alice's real turn
        // has been posted.
        GameManager game = Play(data => { });
        Harness.Run("set BlueprintSlot01/Toggle.isOn true");
        Harness.Run("call BlueprintSlot01/BlueprintScript.SelectCard");
        Harness.Run("call StartUp01/SlotScript.PlaceCard");
        Harness.Run("call GameManager.EndTurnActionButtonClicked");
        // Waiting for bob's turn in the stored game makes alice's end-turn post land before the
        // Change below reads the stored data, so that change builds on her posted state.
        Assert.True(Harness.Until(() => Stored().Players[1].Turn == 1), Log());
        Change(data =>
        {
            data.GameEnd = 1;
            // Slot 0 gets card 4 and slot 11 gets card 8, both completed; their AP is what the
            // ranking counts.
            Build(data, 0, 4, 1, "alice");
            Build(data, 11, 8, 1, "bob");
            // Indices 0 and 4 are alice's red main and green secondary from the comment above: red
            // 2 from the arena plus green 1 from the council, plus castle 1 and bonus 3, totals 7.
            Factions(data, 0, 0, 4, 1, 3).ScoreLog.Add(new ScoreJson { Income = 4.5f, GoldSpent = -1, BonusAP = 3 });
            data.Players[0].MainAllegianceCount = 9; // stale: the ranking counts the board's AP
            // Bob's indices 2 and 6 are white and black: white 2 plus black 1, plus castle 3 and
            // bonus 2, gives 8; his log is replaced by two entries (income 3 then 7) that feed the
            // income graph.
            Factions(data, 1, 2, 6, 3, 2).ScoreLog = new List<ScoreJson> { new ScoreJson { Income = 3, GoldSpent = 4 }, new ScoreJson { Income = 7, GoldSpent = 1, BonusAP = 2 } };
            // Two stat entries of seven values each; the all-AP graph draws one point per entry,
            // so each line gets two points.
            data.Stats = new List<StatsJson> { new StatsJson { AllAP = new List<int> { 2, 0, 0, 0, 0, 0, 1 } }, new StatsJson { AllAP = new List<int> { 2, 0, 2, 0, 1, 0, 1 } } };
            // Two Social entries and one StartUp entry; the leeched-AP graph keeps them as
            // separate points per district, not as sums.
            data.leechedData = new List<LeechedDataJson> { new LeechedDataJson { targetDistict = "Social", leechedAp = 2 }, new LeechedDataJson { targetDistict = "Social", leechedAp = 4 }, new LeechedDataJson { targetDistict = "StartUp", leechedAp = 1 } };
        });
        return game;
    }

    /// <summary>
    /// Used as the failure message of the waits: the last 60 harness log lines followed by at most
    /// three engine exceptions.
    /// </summary>
    static string Log() => string.Join("\n", Harness.Logs.TakeLast(60)) + "\n" + string.Join("\n", EngineHost.Exceptions.Take(3));

    [Fact]
    public void ScoreScreenRanksByFactionCastleAndBonusAP()
    {
        Finished();
        // The score board appears some time after the stored game is marked ended, so this polls
        // instead of checking once.
        Assert.True(Harness.Until(() => UI_ScoreScreen.instance.scoreBoard.activeSelf), Log());
        PlayerVictoryStats[] rows = UI_ScoreScreen.instance.scoreBoard.GetComponentsInChildren<PlayerVictoryStats>();
        // Rows are ordered by total, so bob's 8 comes before alice's 7 even though alice is the
        // entering client.
        Assert.Equal(new[] { "bob", "alice" }, rows.Select(r => r.m_nameText.text));
        Assert.Equal(new[] { "1", "2" }, rows.Select(r => r.m_rankText.text));
        Assert.Equal(new[] { "8", "7" }, rows.Select(r => r.m_totalAPText.text));
        Assert.Equal(new[] { true, false }, rows.Select(r => r.m_winnerCrown.activeSelf));
        // Only the viewing player's row is highlighted, and here that is alice's second row.
        Assert.Equal(new[] { false, true }, rows.Select(r => r.m_selfHighlight.activeSelf));
        // Once the score screen is up, the board's turn block stays active.
        Assert.True(GameManager.current.TurnBlock.activeSelf);
    }

    static LineGraph Graph(int index)
    {
        // Lines are found by object name, "LineGraph" plus the index; First throws if no such line
        // exists.
        return EngineHost.Objects.First(g => g.name == "LineGraph" + index).GetComponent<LineGraph>();
    }

    [Fact]
    public void GraphsDrawScoreLogsFactionStatsAndLeechedAP()
    {
        Finished();
        UI_ScoreScreen score = UI_ScoreScreen.instance;
        // Income is the graph shown first, and the board is hidden while the score screen is open.
        Assert.True(Harness.Until(() => score.currentGraph == "income"), Log());
        Assert.False(GameManager.current.gameBoard.activeSelf);
        // Bob's income log of 3 and 7 is padded to five points by repeating the last value.
        Assert.Equal(new[] { 3f, 7, 7, 7, 7 }, Graph(0).m_data);
        // Alice's line starts at 3, which the expectation takes from her log before the added 4.5
        // entry, then holds 4.5; the income lines' largest value of 7 goes with a maxY of 10.
        Assert.Equal(new[] { 3f, 4.5f, 4.5f, 4.5f, 4.5f }, Graph(1).m_data);
        Assert.Equal(10f, Graph(1).m_maxY);

        Harness.Run("call UI_ScoreScreen.updateGoldSpent");
        // Alice's gold-spent line reads 1 then 0, so the appended entry's -1 shows as 0; with
        // bob's largest value at 4, maxY becomes 5.
        Assert.Equal(new[] { 1f, 0, 0, 0, 0 }, Graph(1).m_data);
        Assert.Equal(5f, Graph(1).m_maxY);
        Harness.Run("call UI_ScoreScreen.PressPlayerBtn PlayerButtons1");
        Assert.True(Graph(1).m_highlighted);
        Assert.False(Graph(0).m_highlighted);

        Harness.Run("call UI_ScoreScreen.updateAllAPGraph");
        Assert.True(Harness.Until(() => Graph(4).m_data.Count == 2), Log());
        Assert.Equal(new[] { 2f, 2 }, Graph(6).m_data);
        Assert.Equal(new[] { 0f, 2 }, Graph(0).m_data);
        Assert.Equal(new[] { 0f, 1 }, Graph(2).m_data);
        // The all-AP graph swaps the player tab for the faction tab.
        Assert.True(Harness.Run("show factionTab/GameObject.activeSelf") == "True" && Harness.Run("show PlayerTab/GameObject.activeSelf") == "False");
        Harness.Run("call UI_ScoreScreen.PressAPBtn AP_WHITE");
        Assert.True(Graph(0).m_highlighted);
        Assert.False(Graph(6).m_highlighted);

        Harness.Run("call UI_ScoreScreen.updateLeechedApGraph");
        Assert.True(Harness.Until(() => Graph(0).m_data.Count == 1), Log());
        Assert.Equal(new[] { 2f, 4 }, Graph(1).m_data);
        Assert.Equal(1f, Graph(0).m_data[0]);
        Assert.True(Harness.Run("show AP_Castle/GameObject.activeSelf") == "True");

        Harness.Run("call UI_ScoreScreen.updateLeechedGoldGraph");
        Assert.Equal("AllLeechedGold", score.currentGraph);
        Assert.True(Harness.Run("show islandTab/GameObject.activeSelf") == "True" && !Graph(1).gameObject.activeSelf);
    }

    [Fact]
    public void ScoreScreenGoesBackToTheBoardThenToTheLobby()
    {
        Finished();
        Assert.True(Harness.Until(() => UI_ScoreScreen.instance.currentGraph == "income"), Log());
        // The board only comes back after the transition; the three-second wait lets it finish
        // before the board and score board are checked.
        Harness.Run("call UI_ScoreScreen.btn_viewGameBoard");
        Harness.Run("wait 3");
        Assert.True(GameManager.current.gameBoard.activeSelf);
        Assert.False(UI_ScoreScreen.instance.scoreBoard.activeSelf);
        Harness.Run("call UI_ScoreScreen.btn_returnMenu");
        // The menu button goes through the splash scene before reaching the lobby, and each step
        // is waited for in turn.
        Assert.True(Harness.Until(() => EngineHost.ActiveSceneName == Scenes.Splash));
        Assert.True(Harness.Until(() => EngineHost.ActiveSceneName == "LobbyRemake"));
    }

    static void Open(GameManager game, int slot)
    {
        // The object name is quoted so the harness reads a name that contains spaces as one
        // argument.
        Harness.Run("click \"" + game.m_slots[slot].m_cardRef.name + "\"");
    }

    static string[] Coins(GameObject[] contributors)
    {
        // Only coins whose object is active are kept, so a contributor with no coin to show adds
        // nothing to the result.
        return contributors.Select(c => c.transform.Find("Coin")).Where(c => c.gameObject.activeSelf).Select(c => c.GetComponentInChildren<Text>().text).ToArray();
    }

    [Fact]
    public void BuildingPanelsShowContributorsCostAndPower()
    {
        // Building powers are on, and only the third island toggle is set.
        GameSettings settings = Games.Settings(buildingPowers: true);
        settings.IslandToggles = new List<bool> { false, false, true };
        GameManager game = Play(data =>
        {
            // The whole setup is on bob's turn, so alice's client shows the panels without her
            // action buttons.
            BobsTurn(data);
            BuildingJson di = Build(data, 0, 9, 1, "bob");
            (di.DI_lvl, di.DI_upgradingInvestor) = (1, new List<string> { "alice", "bob" });
            // Slot 3 is left incomplete (completed 0), which routes its click to the info panel
            // rather than the completed panel.
            Build(data, 3, 5, 0, "alice", "bob", "alice");
            // Bob is listed before alice, yet the coins read "2" then "1", so contributors are
            // listed by how much they gave, not by list order.
            Build(data, 9, 0, 1, "bob", "alice", "alice").GeneratePower(0);
        }, settings);

        Open(game, 3);
        Assert.True(game.UIPanel_BuildingInfo.activeSelf && !game.UIPanel_BuildingCom.activeSelf, Log());
        Assert.Equal("Merchant Guild Hall", game.BuildingInfo.BuildingTitle.text);
        // Three contributions against a cost of 4: only the current gold is wrapped in the colour
        // tag.
        Assert.Equal("<color=#ffbf3d>3</color>/4", game.BuildingInfo.CurrentGold.text);
        Assert.Equal(new[] { "2", "1" }, Coins(game.BuildingInfo.Contributor));

        Open(game, 9);
        UI_BuildingDeReInfo done = game.BuildingCom;
        Assert.True(game.UIPanel_BuildingCom.activeSelf && !game.UIPanel_BuildingInfo.activeSelf, Log());
        Assert.Equal("Alchemist's Laboratory", done.BuildingTitle.text);
        // GeneratePower(0) gives the building a power, and the panel shows that same power's
        // title.
        Assert.Equal(game.m_dataJson.Buildings[9].buildingPower.Title, done.BPTitle.text);
        Assert.Equal("3 Uses Left", done.BPOwnUseLeft.text);
        Assert.Equal(new[] { "2", "1" }, Coins(done.Contributor));
        Assert.False(done.Btn_Demolish.activeSelf);

        Open(game, 0);
        UI_BuildingDI di = game.BuildingInfo_DI;
        Assert.True(game.UIPanel_BuildingInfo_DI.activeSelf && !game.UIPanel_BuildingCom.activeSelf, Log());
        Assert.Equal("Farmstead", di.BuildingTitle.text);
        Assert.Equal("Lv. 1", di.BuildingLevel.text);
        Assert.Equal("<color=#ffbf3d>2</color>/12", di.CurrentGold.text);
        Assert.False(di.Btn_Contribute.activeSelf);
    }

    [Fact]
    public void OtherPlayersShowTheirStatsAndOnlyKnownOrHintedFactions()
    {
        Play(data =>
        {
            BobsTurn(data);
            // Alice knows only faction 1 of bob, which is his main, so his secondary icon starts
            // hidden.
            Factions(data, 0, 0, 2).KnownFactions = new Dictionary<string, List<int>> { ["bob"] = new List<int> { 1 } };
            Factions(data, 1, 1, 3, bonus: 4);
            // Carol's main 5 stays hidden while her secondary 6 is shown, the expectation tied to
            // choosenFP being 2.
            Factions(data, 2, 5, 6).choosenFP = 2;
        }, null, "alice", "bob", "carol");
        Sprite[] icons = PlayerStatsUIPanel.current.m_allegiancesSprite;
        OtherPlayerInfo[] rows = OtherPlayerStatsUIPanel.current.GetComponentsInChildren<OtherPlayerInfo>();
        Assert.Equal(new[] { "alice", "bob", "carol" }, rows.Select(r => r.m_nameText.text));
        var (alice, bob, carol) = (rows[0], rows[1], rows[2]);
        Assert.Equal(new[] { icons[0], icons[2] }, new[] { alice.m_mainAllyIcon.sprite, alice.m_secAllyIcon.sprite });
        // A hidden faction shows the row's null sprite rather than an entry of icons.
        Assert.Equal(new[] { icons[1], bob.null_allegiancesSprie }, new[] { bob.m_mainAllyIcon.sprite, bob.m_secAllyIcon.sprite });
        Assert.Equal(new[] { carol.null_allegiancesSprie, icons[6] }, new[] { carol.m_mainAllyIcon.sprite, carol.m_secAllyIcon.sprite });
        Assert.Equal(new[] { false, true, false }, rows.Select(r => r.m_turnArrow.activeSelf));
        Assert.Equal("4", bob.m_BonusCountText.text);
        // Other players' gold count is hidden at the grandparent of the text.
        Assert.False(bob.m_goldCountText.transform.parent.parent.gameObject.activeSelf);

        Change(data =>
        {
            // Learning bob's secondary faction, 3, and his new bonus count both arrive only
            // through the poll of the stored game.
            data.Players[0].KnownFactions["bob"].Add(3);
            data.Players[1].BonusAPCount = 6;
        });
        // The wait ends when the bonus text changes; the icon is expected to have changed in the
        // same refresh.
        Assert.True(Harness.Until(() => bob.m_BonusCountText.text == "6"), Log());
        Assert.Same(icons[3], bob.m_secAllyIcon.sprite);
    }

    [Fact]
    public void OwnStatsPanelShowsGoldIncomeFactionAndBonusAP()
    {
        Play(data =>
        {
            // The wheel-of-fortune flag is on for the income shown below.
            data.WheelFortune = 1;
            Factions(data, 0, 0, 2, bonus: 5).GoldCount = 12.5f;
            // Six contributions from alice to the completed arena.
            Build(data, 0, 4, 1, "alice", "alice", "alice", "alice", "alice", "alice");
            Build(data, 11, 8, 1, "bob");
        });
        PlayerStatsUIPanel panel = PlayerStatsUIPanel.current;
        // Gold is shown as stored and income with one decimal. The faction counts come from the
        // board: main 0 gets red 2 from the arena and secondary 2 gets white 2 from the council
        // bob funded, so buildings count whoever invested.
        Assert.Equal(new[] { "12.5", "6.0", "2", "2", "5" }, new[] { panel.m_goldCountText, panel.m_incomeCountText,
            panel.m_mainAllegianceCountText, panel.m_secondaryAllegianceCountText, panel.m_bonusAPText }.Select(t => t.text));
    }

    [Fact]
    public void AdminFactionIconsShowTheirTooltipWhileHovered()
    {
        Games.Start(Games.Settings(), "alice", "bob");
        GameObject red = AdminStatsPanel.current.AllengiancePower[0].MainAllengiance;
        // The pointer is set before the hover so the tooltip can be placed relative to it.
        Harness.Run("mouse 800 400");
        Harness.Run("call Allegiance0/AllengianceManager.Hover");
        Assert.True(red.activeSelf);
        // With the pointer at (800, 400) the tooltip sits at (600, 415), an offset of -200 in x
        // and +15 in y.
        Assert.Equal(new Vector3(600, 415), red.transform.position);
        // Only the hovered allegiance's tooltip shows; the second one stays hidden.
        Assert.False(AdminStatsPanel.current.AllengiancePower[1].MainAllengiance.activeSelf);
        Harness.Run("call Allegiance0/AllengianceManager.MoveAway");
        Assert.False(red.activeSelf);
    }

    [Fact]
    public void IslandsFollowTheDisruptiveSideAndTheTimeOfDay()
    {
        GameSettings settings = Games.Settings();
        settings.IslandToggles = new List<bool> { false, true, true };
        // Bob's two actions left set the time-of-day sprites that the islands check below.
        GameManager game = Play(data => data.Players[1].ActionsCount = 2, settings);
        IslandViewManager[] shown = game.m_islandsManager.allIslands.Where(i => i.gameObject.activeSelf).ToArray();
        // The center island is always shown; the second and third toggles add the Social island
        // and the disruptive Popularity island.
        Assert.Equal(new[] { "CenterIsland", "SocialIsland", "DI_PopularityIsland" }, shown.Select(i => i.islandName));
        Assert.Equal(new[] { "True", "True", "False", "False" }, new[] { "SocialIsland_board", "DI_PopularityIsland_board", "PopularityIsland_board", "DI_SocialIsland_board" }
            .Select(b => Harness.Run("show " + b + "/GameObject.activeSelf")));
        Assert.Equal(new[] { 11, 12, 13 }, DisruptiveManager.instance.DI_slotID);
        // With two actions left each shown island uses sprite index 1; the sky test pairs one
        // action left with index 0.
        Assert.All(shown, i => Assert.Same(i.spriteSqc[1], i.mImage.sprite));
        Harness.Run("call UI_IslandArrowManager.gameObject.SetActive true");
        // Of the two arrows, only the one for the Social island is shown.
        Assert.Equal("True False", Harness.Run("show UI_IslandArrowManager.socialArrow.activeSelf") + " " + Harness.Run("show UI_IslandArrowManager.popularArrow.activeSelf"));
    }

    [Fact]
    public void CameraDragsAndZoomsUnlessAPanelIsOpen()
    {
        GameManager game = Play(data => Build(data, 5, 5, 0, "bob"));
        Camera camera = Camera.main;
        Harness.Run("scroll 1");
        Harness.Run("wait 0.04");
        // One step in takes the orthographic size to 510.
        Assert.Equal(510f, camera.orthographicSize);
        Harness.Run("scroll -1");
        Harness.Run("wait 0.04");
        Harness.Run("scroll -1");
        Harness.Run("wait 0.04");
        // After two steps out the size ends at 540.
        Assert.Equal(540f, camera.orthographicSize);
        Drag();
        // Dragging 192 px to the right moves the camera 15 units left, checked to three decimals.
        Assert.Equal(-15f, camera.transform.position.x, 3);

        Open(game, 5);
        Assert.True(game.UIPanel_BuildingInfo.activeSelf);
        // While a building panel is open, both zoom and drag are ignored.
        Harness.Run("scroll 1");
        Drag();
        Assert.Equal(540f, camera.orthographicSize);
        Assert.Equal(-15f, camera.transform.position.x, 3);
        game.UIPanel_BuildingInfo.SetActive(false);
        // BlockUI also stops dragging even with no panel open; setting the position directly still
        // works.
        Harness.Run("call CameraDrag.BlockUI true");
        Drag();
        Assert.Equal(-15f, camera.transform.position.x, 3);
        Harness.Run("set \"Main Camera/Transform.position.x\" 0");
        Assert.Equal(0f, camera.transform.position.x);
    }

    // Press at the centre (one frame), hold 192 px to the right for five frames, release.
    static void Drag()
    {
        Harness.Run("mouse 960 540");
        Harness.Run("hold 0");
        Harness.Run("wait 0.04");
        Harness.Run("mouse 1152 540");
        Harness.Run("wait 0.17");
        Harness.Run("release 0");
        Harness.Run("wait 0.04");
    }

    [Fact]
    public void DaysAndSkyFollowTheActionsLeftAndCloudsDrift()
    {
        GameManager game = Play(data =>
        {
            BobsTurn(data);
            data.Players[1].ActionsCount = 2;
        });
        Sky sky = game.m_sky;
        // Round 1 is shown as Day 1, and two actions left selects sprite index 1 for sky, clouds
        // and islands.
        Assert.Equal("Day 1", game.m_Timer.Day.text);
        Assert.Equal(new[] { game.m_skyBackgrounds[1], game.m_clouds[1], game.m_islands[1] }, new[] { sky.m_skyBackground.sprite, sky.m_clouds.sprite, sky.m_islands.sprite });
        float x = sky.m_movingClouds.transform.position.x;
        // Dropping to one action left moves every sprite to index 0, and round 2 is shown as Day
        // 2.
        Change(data => (data.Players[1].ActionsCount, data.Round) = (1, 2));
        Assert.True(Harness.Until(() => sky.m_skyBackground.sprite == game.m_skyBackgrounds[0]), Log());
        Assert.Equal("Day 2", game.m_Timer.Day.text);
        Assert.Same(game.m_roundIndicators[0], game.m_roundIndicator.GetComponent<Animator>().runtimeAnimatorController);
        Assert.Same(game.m_clouds[0], sky.m_movingClouds2.GetComponent<Image>().sprite);
        // The clouds drift left over time, so their x has decreased since the first reading.
        Assert.True(sky.m_movingClouds.transform.position.x < x);

        Harness.Load("LobbyRemake");
        RectTransform cloud = EngineHost.Objects.Single(g => g.name == "Cloud").GetComponent<RectTransform>();
        // Placing the lobby cloud just inside the left edge and waiting 0.2 s puts it back near
        // the right edge, between 1780 and 1800.
        cloud.anchoredPosition = new Vector2(-1799, 0);
        Harness.Run("wait 0.2");
        Assert.InRange(cloud.anchoredPosition.x, 1780f, 1800f);
    }

    [Fact]
    public void FutureBlueprintsButtonShowsOnlyWhenAVisibleCardIsNext()
    {
        int later = 0;
        GameManager game = Play(data =>
        {
            BobsTurn(data);
            // Read inside the change so the same deck entry can be reused in the later change.
            later = data.Decks[30];
            // One visible card is far down the deck and the other near its top; the expectation is
            // that only the near one keeps the button shown.
            data.Players[0].VisibleCards = new List<int> { later, data.Decks[7] };
        });
        Assert.True(game.futureBlueprintsButton.activeSelf);
        Harness.Run("click FutureBlueprintsButton");
        GameObject future = EngineHost.Objects.Single(g => g.name == "FutureBlueprintsPanel(Clone)");
        Assert.True(future.activeSelf);

        // Without the near card the button hides and the open panel closes with it.
        Change(data => data.Players[0].VisibleCards = new List<int> { later });
        Assert.True(Harness.Until(() => !game.futureBlueprintsButton.activeSelf), Log());
        Assert.False(future.activeSelf);
    }

    [Fact]
    public void InvestorIconsRankContributorsAndBlackenThoseCutOffByMartialLaw()
    {
        GameManager game = Play(data =>
        {
            // Alice gives 3, bob 2 and carol 1, so the icons rank alice, bob, carol; the last two
            // of the five players have empty slots.
            BuildingJson arena = Build(data, 0, 4, 1, "bob", "alice", "alice", "carol", "alice", "bob");
            // Martial law on this building targets bob, and his is the only icon left unblackened.
            arena.statuses.Add(new Status(StatusType.MARTIALI, new StatusTarget(StatusTargetType.BUILDING, arena.CardDetails.Name), new StatusTarget(StatusTargetType.PLAYER, "bob")));
        }, null, "alice", "bob", "carol", "dave", "erin");
        CardScript card = game.m_slots[0].m_cardRef;
        InvestorDistributionManager panel = card.investorPanel;
        // Five icons take up two rows.
        Assert.Equal(2, panel.rowObj.Count);
        Assert.Equal(new[] { "alice", "bob", "carol", "", "" }, panel.iconList.Select(i => i.Holder));
        Assert.Equal(new[] { true, false, true, false, false }, panel.iconList.Select(i => i.Blacken.activeSelf));
        int carol = game.m_dataJson.Players.Single(p => p.PlayerName == "carol").PlayerAvatar;
        Assert.Same(PlayerStatsUIPanel.current.m_playerAvatarSprite[carol], panel.iconList[2].m_portrait.sprite);
        UI_ActiveInactive[] factions = card.m_buildingAllegiancesText.Select(t => t.transform.parent.GetComponent<UI_ActiveInactive>()).ToArray();
        // Only the first and last faction fields are active, matching the arena's red and black
        // AP.
        Assert.Equal(new[] { true, false, false, false, false, false, true }, factions.Select(f => f.m_background.sprite == f.m_activeSprite));
    }

    [Fact]
    public void PopupGlowAndDataInvalidPrompt()
    {
        GameManager game = Play(data =>
        {
            BuildingJson harbour = Build(data, 0, 7, 1, "bob");
            BuildingJson arena = Build(data, 1, 4, 1, "bob");
            (arena.TearDownInProgress, arena.TeardownInvestorsPlacement, arena.TearDownReplacementCard) = (1, 1, harbour.CardDetails);
            Build(data, 5, 5, 0, "bob");
        });
        // The popup shows the text passed to ShowPopup, and PopupOK closes it.
        Harness.Run("call GameManager.ShowPopup \"Target slot is protected\"");
        Assert.True(game.defaultPopup.activeSelf);
        Assert.Equal("Target slot is protected", Harness.Run("show PopupText/Text.text"));
        Harness.Run("click PopupOK");
        Assert.False(game.defaultPopup.activeSelf);

        Open(game, 5);
        // A contribution lights the end-turn glow, which fades in over up to two seconds.
        Harness.Run("call UI_BuildingInfo.Action_Contribute");
        Image glow = EngineHost.Objects.Single(g => g.name == "EndActionGlow").GetComponent<Image>();
        Assert.True(Harness.Until(() => glow.color.a > 0.5f, 2), Log());

        Harness.Run("call GameManager.EndTurnActionButtonClicked");
        // With this setup, ending the turn raises DataInvalidPanel, stops time, and leaves the
        // turn with alice in the stored game.
        Assert.True(Harness.Until(() => game.DataInvalidPanel.activeSelf, 5), Log());
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(1, Stored().Players[0].Turn);
    }

    [Fact]
    public void SoundVolumesFollowTheSFXSlider()
    {
        GameManager game = Play(data => { });
        Harness.Run("set SFXSlider/Slider.value 0.25");
        Harness.Run("wait 0.1");
        // Eight sound sources sit under the gameplay SFX manager, and the blueprint select sound
        // is checked with them.
        AudioSource[] sounds = SFXManagerGamePlay.current.GetComponentsInChildren<AudioSource>();
        Assert.Equal(8, sounds.Length);
        Assert.All(sounds.Append(game.SelectBluePrint), s => Assert.Equal(0.25f, s.volume));
    }

    // alice's turn: a used-up main faction power, a status, a Social building being replaced by a card still in the deck.
    [Fact]
    public void DebugKeysWorkOnlyWhenNotProd()
    {
        GameManager game = Play(data =>
        {
            Factions(data, 0, 1, 5).mainFaction_useLeft = new List<int> { 0 };
            data.otherStatus.Add(new Status(StatusType.INFORMANTS, new StatusTarget(StatusTargetType.PLAYER, "bob"), new StatusTarget(StatusTargetType.PLAYER, "alice")));
            BuildingJson arena = Build(data, 0, 4, 1, "bob");
            (arena.TearDownInProgress, arena.TeardownInvestorsPlacement) = (1, 1);
            arena.TearDownReplacementCard = JsonUtility.FromJson<CardJson>(JsonUtility.ToJson(BlueprintDatabase.instance.m_deckJson.Card[7]));
        });
        CardScript arena = game.m_slots[0].m_cardRef;
        Assert.True(game.isProd);
        Assert.NotNull(arena.m_replacementBuilding);
        // X is held only while O is sent and released after the sequence, so O is always tested as
        // the X+O combination.
        void Keys(params string[] keys)
        {
            foreach (string key in keys)
            {
                EngineHost.HoldKey(KeyCode.X, key == "O");
                Harness.Run("key " + key);
                Harness.Run("wait 0.1");
            }
            EngineHost.HoldKey(KeyCode.X, false);
        }
        Keys("Z", "P", "M", "N", "O", "R", "S");
        // In production none of the keys has any effect, even after two more seconds.
        Harness.Run("wait 2");
        Assert.Equal(new[] { 0 }, Player.current.m_veryOwnPlayer.mainFaction_useLeft);
        Assert.Single(game.m_dataJson.otherStatus);
        Assert.False(PlayerPrefs.HasKey("gameData"));
        Assert.NotNull(arena.m_replacementBuilding);
        Assert.False(game.DataInvalidPanel.activeSelf);
        Assert.Equal(1, Stored().Players[0].Turn);

        // Outside production the same keys change state: the used-up main power reads 1 again, the
        // status list empties, and the game is saved to PlayerPrefs as its serialized form.
        Harness.Run("set GameManager.isProd false");
        Keys("Z", "P", "M");
        Assert.Equal(new[] { 1 }, Player.current.m_veryOwnPlayer.mainFaction_useLeft);
        Assert.Empty(game.m_dataJson.otherStatus);
        Assert.Equal(GameUtils.SerializeInterface(game.m_dataJson), PlayerPrefs.GetString("gameData"));
        Keys("N");
        // N posts the cleared status list, so the stored game loses it too.
        Assert.True(Harness.Until(() => Stored().otherStatus.Count == 0), Log());
        Keys("S");
        // S passes the turn to bob in the stored game.
        Assert.True(Harness.Until(() => Stored().Players[1].Turn == 1), Log());
        Keys("O");
        // X+O drops the pending replacement building, and R raises the data-invalid panel.
        Assert.Null(arena.m_replacementBuilding);
        Keys("R");
        Assert.True(game.DataInvalidPanel.activeSelf);
    }
}
