// Stands in for Unity's Prod_GameScene file and its prefabs: board slots, islands, panels and the prefabs the game instantiates.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using static Scenes;

/// <summary>
/// Builds the game scene in code: creates the objects and components the game's scripts expect,
/// links them through their fields, and prepares the prefabs the game instantiates later. Build is
/// the only public entry; after the managers and the canvas it calls helpers for the slots,
/// islands, tear-down panels, card pool, faction-power panel and score board, and stores what they
/// return on GameManager and other managers. Creation and member writes go through the statically
/// imported Scenes helpers (Add, Go, Set, Null, Blanks, Prefab). Order matters wherever code reads
/// a child by index or a member written earlier, and several objects are shared: the building
/// panels by GameManager and ModeController, the status list by two info panels.
/// </summary>
public static class GameScene
{
    // The slots of every island, named and ordered as the new-game templates' Buildings lists.
    static readonly (string district, int count)[] s_districts =
    {
        ("Social", 5), ("StartUp", 6), ("Popularity", 5), ("Ultimate", 4), ("DI_Social", 3), ("DI_Popularity", 3)
    };

    public static void Build()
    {
        AddSocketManager();
        // Each sound name is both the child object's name and the SFX manager member its
        // AudioSource is stored in.
        var sfx = Add<SFXManagerGamePlay>("SFXManager");
        foreach (string sound in new[] { "m_invalidAction", "m_invest", "m_teardownInvest", "m_completeBuilding", "m_teardownBuilding", "m_buttonClick", "m_roosterSFX", "m_owlSFX" })
        {
            Set(sfx, sound, Add<AudioSource>(sound, sfx.transform));
        }
        // The canvas transform is the parent for most of the interface built below.
        var canvas = Add<Canvas>("ResizeableCanvas").transform;
        canvas.gameObject.AddComponent<TextChanger>();
        Add<Text>("Text", Go("TextPanel", canvas).transform);
        Add<Image>("EndActionGlow", canvas);
        // The blueprint database gets its JSON from Res before any game code runs.
        Add<BlueprintDatabase>("BlueprintDatabase").m_cardBluePrintJson = Res("Data/Blueprints.json");

        var gm = Add<GameManager>("GameManager");
        gm.m_playerPrefab = Prefab("Player", typeof(Player));
        // Builds the card pool prefab together with the card prefab it pools (see CardPoolPrefab).
        gm.m_cardPoolPrefab = CardPoolPrefab();
        gm.m_cardPoolCollector = Go("CardPoolCollector", canvas);
        gm.m_slots = new SlotScript[0];
        // Slots and islands are built by their helpers and kept by the returned managers.
        gm.m_slotsManager = BuildSlots(canvas);
        gm.m_islandsManager = BuildIslands(canvas);
        // Twenty-two panels named TearDownPanel00 to TearDownPanel21.
        gm.m_tearDownPanels = Enumerable.Range(0, 22).Select(i => TearDownPanel(i, canvas)).ToArray();
        gm.cardAllegianceColor = Enumerable.Repeat(Color.white, 7).ToArray();
        gm.m_Timer = Add<UI_Timer>("Timer", canvas);
        gm.m_Timer.gameObject.AddComponent<Image>();
        gm.m_sky = Add<Sky>("Sky", canvas);
        gm.plyStatusMng = Add<PlayerStatusManager>("PlayerStatusManager");
        gm.m_playerVictoryStatsPrefab = Prefab("PlayerVictoryStats", typeof(PlayerVictoryStats));
        gm.UIPanel_BuildingInfo = Go("UIPanel_BuildingInfo", canvas, false);
        // Each info component sits under its own panel object, which GameManager keeps as well, so
        // panel and component are reached separately.
        gm.BuildingInfo = Add<UI_BuildingInfo>("UI_BuildingInfo", gm.UIPanel_BuildingInfo.transform);
        gm.UIPanel_BuildingCom = Go("UIPanel_BuildingCom", canvas, false);
        gm.BuildingCom = Add<UI_BuildingDeReInfo>("UI_BuildingDeReInfo", gm.UIPanel_BuildingCom.transform);
        gm.UIPanel_BuildingInfo_DI = Go("UIPanel_BuildingInfo_DI", canvas, false);
        gm.BuildingInfo_DI = Add<UI_BuildingDI>("UI_BuildingDI", gm.UIPanel_BuildingInfo_DI.transform);
        Null(gm.BuildingInfo, "mCard");
        Null(gm.BuildingCom, "mCard");
        Null(gm.BuildingInfo_DI, "mCard");
        Blanks(gm.BuildingInfo, 8);
        Blanks(gm.BuildingCom, 8);
        Blanks(gm.BuildingInfo_DI, 8);
        foreach (string panel in new[] { "TurnBlock", "LostConnection", "DataInvalidPanel", "NotEnoughGoldEndGame", "ConfirmEndGamePanel", "ComfirmFPBox", "ConfirmCardFPBox", "defaultPopup" })
        {
            // Each panel is stored in the GameManager member of the same name; defaultPopup must
            // be set here before its text and OK button are added below.
            Set(gm, panel, Go(panel, canvas, false));
        }
        Add<Text>("PopupText", gm.defaultPopup.transform);
        Add<Button>("PopupOK", gm.defaultPopup.transform);
        Null(gm, "m_historyForUndo", "m_historyBlueprintPanel", "m_teardownHistoryForUndo", "m_lockedCard");
        Blanks(gm, 45, "m_slots");
        Blanks(gm.m_sky, 3);
        Blanks(gm.m_Timer, 3);

        var stats = Add<PlayerStatsUIPanel>("PlayerStatsUIPanel", canvas);
        gm.playerStatsPanel = stats.gameObject;
        Blanks(stats, 8);
        var others = Add<OtherPlayerStatsUIPanel>("OtherPlayerStatsUIPanel", canvas);
        Go("Header", others.transform);
        // The row from NewPrefab gets its components in PlayerInfo and is stored as the template
        // row.
        others.OtherPlayerStatsInfo = PlayerInfo(EngineHost.NewPrefab("OtherPlayerInfo"));
        var admin = Add<AdminStatsPanel>("AdminStatsPanel", canvas);
        // Seven icons Allegiance0 to Allegiance6 with tooltips Tooltip0 to Tooltip6 under the
        // admin panel; the count array is sized to match.
        admin.AllengiancePower = Enumerable.Range(0, 7).Select(i => AdminFaction(i, admin.transform)).ToArray();
        admin.m_allegiancesCount = new int[7];
        gm.adminStatsPanel = admin.gameObject;
        var wheel = Add<SocialWheelUIPanel>("SocialWheel", canvas);
        Blanks(wheel, 8);
        gm.futureBlueprintsButton = Add<Button>("FutureBlueprintsButton", canvas, false).gameObject;
        gm.futureBlueprintsButton.AddComponent<Image>();
        // The button's click calls gm.ShowUpcomingBlueprints.
        gm.futureBlueprintsButton.GetComponent<Button>().onClick.AddListener(gm.ShowUpcomingBlueprints);
        var modes = Add<ModeController>("ModeController");
        // ModeController gets the same objects GameManager holds, so both act on one instance of
        // each panel, timer and button.
        Set(modes, "playerStatsUIPanel", stats);
        Set(modes, "otherPlayerStatsPanel", others);
        Set(modes, "timer", gm.m_Timer);
        // The Image added to the wheel is what the controller keeps, not the wheel component
        // itself.
        Set(modes, "socialWheelPanel", wheel.gameObject.AddComponent<Image>());
        Set(modes, "futureBlueprintsButton", gm.futureBlueprintsButton.GetComponent<Button>());
        Set(modes, "buildingInfoPanel", gm.UIPanel_BuildingInfo);
        Set(modes, "buildingReplacePanel", gm.UIPanel_BuildingCom);
        Set(modes, "informantsPanel", Go("InformantsPanel", canvas, false));
        Set(modes, "barriersPanel", Go("BarriersPanel", canvas, false));
        Add<FactionManager>("FactionManager");
        FactionPowerPanel(canvas);
        var disruptive = Add<DisruptiveManager>("DisruptiveManager");
        Null(disruptive, "topCard");
        Blanks(disruptive, 6);
        Add<UI_RandomEvent>("UI_RandomEvent", canvas);
        Add<ChatScript>("Chat", canvas);
        Add<PoolManager>("PoolManager").m_coinPrefab = Prefab("Coin", typeof(JumpingCoinScript));
        Add<WriteFile>("WriteFile");
        // CameraDrag sits on the Main Camera; its settings menu below is a child of the canvas.
        var cameraDrag = Add<Camera>("Main Camera").gameObject.AddComponent<CameraDrag>();
        cameraDrag.GameSetting = Go("GameSettingMenu", canvas, false);
        (cameraDrag.orthographicSizeMin, cameraDrag.orthographicSizeMax, cameraDrag.mouseScrollSpeed) = (270, 540, 30);
        // The SFX slider lives inside the settings menu and starts at 1.
        gm.SFXSlider = Add<Slider>("SFXSlider", cameraDrag.GameSetting.transform);
        gm.SFXSlider.value = 1f;
        Add<UI_IslandArrowManager>("UI_IslandArrowManager", canvas, false);
        Add<UI_UltimateEndGamwe>("UI_UltimateEndGame", canvas, false);
        Add<UI_UltimateEndGameHover>("UI_UltimateEndGameHover", canvas, false);
        Add<UI_Glow>("UI_Glow", canvas);
        Add<UI_FactionPowerHover>("UI_FactionPowerHover", canvas);
        Add<UI_PlayerList>("UI_PlayerList", canvas);
        Add<Chat_InputField>("Chat_InputField", canvas);
        Add<roundIndicator>("RoundIndicator", canvas);
        var status = Add<UI_StatusList>("UI_StatusList", canvas);
        // The prefab's StatusDetail component, not its GameObject, is what the status list holds.
        status.statusDetailPrefab = Prefab("StatusDetail", typeof(StatusDetail)).GetComponent<StatusDetail>();
        Blanks(status.statusDetailPrefab, 30);
        // One status list serves both building panels through a chained assignment.
        gm.BuildingInfo.uiStatusInfo = gm.BuildingCom.uiStatusInfo = status;

        var score = Add<UI_ScoreScreen>("UI_ScoreScreen", canvas);
        // The same ScoreBoard object, a child of the score screen, is held by the score screen and
        // by CameraDrag.
        score.scoreBoard = cameraDrag.ScoreScreen = Go("ScoreBoard", score.transform);
        gm.scoreBoard = score.gameObject;
        // Eight avatar entries, each with its own pair of new sprites.
        score.playerAvatar = Enumerable.Range(0, 8).Select(i => new PlayerAvatarScore { Active = new Sprite(), InActive = new Sprite() }).ToList();
        // Runs after scoreBoard is set because ScoreBoard reads its transform and that transform's
        // grandparent.
        ScoreBoard(score, gm);
        // Reuses the prefab made for GameManager earlier, so both hold the same prefab.
        Set(score, "m_playerVictoryStatsPrefab", gm.m_playerVictoryStatsPrefab);
        Blanks(score, 8);
    }

    // The faction-power panel: one page per faction (index = faction, beside Content: they stay up while Content closes) with its
    // use button, Martial Law's three tabs, the confirmation box.
    static void FactionPowerPanel(Transform canvas)
    {
        // Content goes under the panel; the faction pages are its siblings, not its children.
        var panel = Add<UI_FactionPower>("UI_FactionPower", canvas);
        panel.Content = Go("Content", panel.transform, false);
        panel.FactionPower = Enumerable.Range(0, 7).Select(i =>
        {
            // Page i is named after (FactionType)i, so FactionPower[i] belongs to faction i.
            var info = Add<UI_FactionInfo>(((FactionType)i).ToString(), panel.transform);
            info.Usebtn = Add<Button>("Use" + (FactionType)i, info.transform);
            // Pressing Use calls that page's own Btn_Use.
            info.Usebtn.onClick.AddListener(info.Btn_Use);
            info.PayBtn = Add<Button>("Pay" + (FactionType)i, info.transform).gameObject;
            // Three descriptions, Description1 to Description3, on every page.
            info.SkillDescription = Enumerable.Range(1, 3).Select(n => Go("Description" + n, info.transform, false)).ToList();
            // Only faction index 0 gets tabs; every other page gets an empty list.
            info.SkillButton = Enumerable.Range(0, i == 0 ? 3 : 0).Select(n =>
            {
                var tab = Add<Button>("MartialLaw" + (n + 1), info.transform);
                tab.gameObject.AddComponent<Image>();
                Add<Text>("Label", tab.transform);
                // n is the lambda's own parameter, so each tab passes its zero-based index:
                // MartialLaw1 passes 0.
                tab.onClick.AddListener(() => info.GetMartialUseLeft(n));
                return tab;
            }).ToList();
            return info;
        }).ToList();
        panel.ConfirmationBox = Go("ConfirmationBox", panel.transform, false);
        // The confirm button is a child of the confirmation box.
        panel.ConfirmUsePowerBtn = Add<Button>("ConfirmUsePowerBtn", panel.ConfirmationBox.transform);
        panel.HoverPanel = Go("HoverPanel", panel.transform).transform;
        // Nine hover entries, HoverInfo0 to HoverInfo8, under the hover panel.
        panel.HoverInfo = Enumerable.Range(0, 9).Select(i => Go("HoverInfo" + i, panel.HoverPanel, false)).ToList();
        Blanks(panel, 9);
    }

    // The score board over the game board: ranking rows, eight graphs, the tabs' "All" buttons (by the name the code tests;
    // the faction icons follow "All" in graph order, the castle's last; island icons), the AP labels whose last child is the castle's.
    static void ScoreBoard(UI_ScoreScreen score, GameManager gm)
    {
        Transform board = score.scoreBoard.transform;
        // board sits under the score screen, which sits under the canvas, so GameBoard becomes a
        // child of the canvas; GameManager and the score screen hold the same object.
        Set(score, "gameBoardCanvas", gm.gameBoard = Go("GameBoard", board.parent.parent));
        Set(score, "m_victoryStatsPanel", Go("VictoryStats", board).transform);
        // Eight graphs, LineGraph0 to LineGraph7, under the board.
        Set(score, "m_LineGraph", Enumerable.Range(0, 8).Select(i => Add<LineGraph>("LineGraph" + i, board)).ToArray());
        GameObject[] tabs = new[] { "factionTab", "PlayerTab", "islandTab" }.Select(t => Go(t, board)).ToArray();
        // Each tab is stored in the score member named after it, so tab names must match member
        // names exactly.
        for (int i = 0; i < 3; i++) Set(score, tabs[i].name, tabs[i]);
        score.APLabel = Go("APLabel", board);
        Go("CastleLabel", score.APLabel.transform);
        // The faction tab's "All" button is stored here and reused as APBtn[0] below, so that tab
        // has only one "All".
        score.ShowAllAP = Labelled("All", tabs[0].transform).GetComponent<Button>();
        // Nine entries: "All", then the seven AP icons, the castle's last; all but the first are
        // icon buttons.
        score.APBtn = new[] { "All", "AP_WHITE", "AP_BROWN", "AP_GREEN", "AP_BLUE", "AP_BLACK", "AP_PURPLE", "AP_RED", "AP_Castle" }
            .Select(f => f == "All" ? score.ShowAllAP.gameObject : Labelled(f, tabs[0].transform, false)).ToList();
        score.ShowAllPlayerBtn = Labelled("All", tabs[1].transform);
        score.ShowAllIslandButtons = Labelled("All", tabs[2].transform);
        // Island icon buttons in the order StartUp, Social, Popularity, DI, stored as transforms.
        score.IslandButtons = new[] { "StartUp", "Social", "Popularity", "DI" }.Select(d => Labelled(d, tabs[2].transform, false).transform).ToList();
    }

    // A button with a text label, or with an icon and (child 1) its selection mark.
    static GameObject Labelled(string name, Transform parent, bool text = true)
    {
        var button = Add<Button>(name, parent);
        // Every button gets its own Image whether it shows text or an icon.
        button.gameObject.AddComponent<Image>();
        // The label shows the button's own name, e.g. "All".
        if (text) Add<Text>("Label", button.transform).text = name;
        else
        {
            Add<Image>("Icon", button.transform);
            Go("Selected", button.transform, false);
        }
        return button.gameObject;
    }

    // A faction icon of the admin's panel: its AP count and the tooltip shown while hovered.
    static AllengianceManager AdminFaction(int faction, Transform panel)
    {
        var icon = Add<AllengianceManager>("Allegiance" + faction, panel);
        // isMain is set on every admin icon.
        icon.isMain = true;
        icon.Count = Add<Text>("Count", icon.transform);
        // The tooltip is a sibling under the panel, not a child of the icon.
        icon.MainAllengiance = Go("Tooltip" + faction, panel, false);
        return icon;
    }

    // A row of the other players' panel (the gold text sits two levels down: its grandparent is hidden for the own row).
    static GameObject PlayerInfo(GameObject row)
    {
        // The row gets its info component and an Image before its stats children are built.
        var info = row.AddComponent<OtherPlayerInfo>();
        row.AddComponent<Image>();
        info.m_goldCountText = Add<Text>("GoldCount", Go("Gold", Go("Stats", row.transform).transform).transform);
        Blanks(info, 8);
        return row;
    }

    static SlotsManager BuildSlots(Transform canvas)
    {
        var manager = Add<SlotsManager>("Slots", canvas);
        manager.fullList = new List<SlotScript>();
        // Districts go in s_districts order, so fullList holds all 26 slots in that order.
        foreach (var (district, count) in s_districts)
        {
            var list = new List<SlotScript>();
            for (int i = 1; i <= count; i++)
            {
                // Two-digit numbering from 1: Social01 to Social05, StartUp01 to StartUp06 and so
                // on.
                var slot = Add<SlotScript>(district + i.ToString("00"), manager.transform);
                slot.gameObject.AddComponent<Image>();
                slot.m_district = district;
                // Only the DI_Social and DI_Popularity slots get isDI.
                slot.isDI = district.StartsWith("DI_");
                slot.barrierObject = Go("Barrier", slot.transform, false);
                slot.arrowObject = Add<Image>("Arrow", slot.transform, false).gameObject;
                slot.ArrowF = Add<Image>("ArrowF", slot.transform, false).gameObject;
                slot.selectedlocation = Add<Button>("SelectedLocation", slot.transform, false).gameObject;
                slot.selectLoactionBtn = Add<Button>("SelectLocationBtn", slot.transform, false).gameObject;
                Null(slot, "m_cardRef");
                list.Add(slot);
            }
            manager.fullList.AddRange(list);
            // Each district's list is stored in its own Slots member, e.g. DI_SocialSlots.
            Set(manager, district == "Ultimate" ? "UltimateSlots" : district + "Slots", list);
        }
        return manager;
    }

    static IslandsManager BuildIslands(Transform canvas)
    {
        var manager = Add<IslandsManager>("Islands", canvas);
        manager.allIslands = new List<IslandViewManager>();
        foreach (string island in new[] { "CenterIsland", "PopularityIsland", "SocialIsland", "DI_PopularityIsland", "DI_SocialIsland" })
        {
            var view = Add<IslandViewManager>(island, manager.transform);
            view.islandName = island;
            Blanks(view, 3);
            manager.allIslands.Add(view);
            Set(manager, island, view);
            // Every island except CenterIsland also gets a board under the canvas, stored by name,
            // e.g. PopularityIsland_board.
            if (island != "CenterIsland") Set(manager, island + "_board", Go(island + "_board", canvas));
        }
        return manager;
    }

    // Child 0 holds the demolition investors (empty = panel hides itself), child 2 the replacement card.
    static TearDownPanelScript TearDownPanel(int index, Transform canvas)
    {
        var panel = Add<TearDownPanelScript>("TearDownPanel" + index.ToString("00"), canvas, false);
        // The three Go calls run in the order that fixes the child indices: Distribution,
        // ReplacementDistribution, ReplacementCard.
        panel.m_teardownDistributionPanel = Go("Distribution", panel.transform).transform;
        panel.m_teardownReplacementDistributionPanel = Go("ReplacementDistribution", panel.transform).transform;
        Go("ReplacementCard", panel.transform);
        return panel;
    }

    // The card pool prefab with its card, blueprint-slot and future-blueprint-slot prefabs.
    static GameObject CardPoolPrefab()
    {
        GameObject poolPrefab = Prefab("CardPool", typeof(CardPool));
        var pool = poolPrefab.GetComponent<CardPool>();
        // The pool is sized at 45 copies of the card prefab.
        pool.m_amountOfPooledObject = 45;
        pool.m_pooledObject = CardPrefab();

        pool.m_blueprintSlotPrefab = Prefab("BlueprintsPanel");
        var toggles = new List<Toggle>();
        for (int i = 1; i <= 5; i++)
        {
            // Five slots, BlueprintSlot01 to BlueprintSlot05, each with its own Toggle.
            var slot = Add<BlueprintScript>("BlueprintSlot0" + i, pool.m_blueprintSlotPrefab.transform);
            slot.m_thisToggle = slot.gameObject.AddComponent<Toggle>();
            slot.BlackenImg = Go("BlackenImg", slot.transform, false);
            toggles.Add(slot.m_thisToggle);
        }
        // Runs after all five exist, so every slot gets the same array of all five toggles.
        foreach (BlueprintScript slot in pool.m_blueprintSlotPrefab.GetComponentsInChildren<BlueprintScript>()) slot.m_blueprintToggle = toggles.ToArray();
        Go("SelectBlueprintSFX", pool.m_blueprintSlotPrefab.transform).AddComponent<AudioSource>();

        pool.m_futureBlueprintSlotPrefab = Prefab("FutureBlueprintsPanel", typeof(FutureBlueprintsPanel));
        // Five future slots, FutureSlot01 to FutureSlot05, each given a Frame child and stored
        // together as blueprintSlots.
        Transform[] futureSlots = Enumerable.Range(1, 5).Select(i => Go("FutureSlot0" + i, pool.m_futureBlueprintSlotPrefab.transform).transform).ToArray();
        foreach (Transform slot in futureSlots) Go("Frame", slot);
        Set(pool.m_futureBlueprintSlotPrefab.GetComponent<FutureBlueprintsPanel>(), "blueprintSlots", futureSlots);
        return poolPrefab;
    }

    // A card: blueprint side (Info) and building side (Building, with TeardownIcon and the faction AP texts).
    static GameObject CardPrefab()
    {
        // The card prefab carries its script, its investor manager and an Image on one object.
        GameObject card = Prefab("Card", typeof(CardScript), typeof(InvestorDistributionManager), typeof(Image));
        var script = card.GetComponent<CardScript>();
        var investors = card.GetComponent<InvestorDistributionManager>();
        script.investorPanel = investors;
        // The card and its investor manager point at each other.
        investors.mCard = script;
        investors.investorRowPrefab = Prefab("InvestorRow");
        investors.investorPrefab = Prefab("Investor", typeof(UI_ActiveInactive));
        investors.investorPrefab.GetComponent<UI_ActiveInactive>().card = script; // any card: CheckInvestor resets it before use
        script.m_buildingUI = Go("Building", card.transform, false);
        script.m_teardownIcon = Go("TeardownIcon", script.m_buildingUI.transform, false);
        // Seven holders, Faction0 to Faction6, under Building; each is linked to the card, and
        // their AP texts form the array in faction order.
        script.m_buildingAllegiancesText = Enumerable.Range(0, 7)
            .Select(i => Add<UI_ActiveInactive>("Faction" + i, script.m_buildingUI.transform)).Select(holder =>
            {
                holder.card = script;
                return Add<Text>("AP", holder.transform);
            }).ToArray();
        script.m_infoUI = Go("Info", card.transform);
        // Both confirm buttons sit inside the building side; the card barrier sits on the info
        // side.
        script.btn_BuildingConfirm = Add<Button>("BuildingConfirm", script.m_buildingUI.transform, false).gameObject;
        script.btn_SlotConfirm = Add<Button>("SlotConfirm", script.m_buildingUI.transform, false).gameObject;
        script.buildingBarrier = Go("BuildingBarrier", script.m_buildingUI.transform, false);
        script.cardBarrier = Go("CardBarrier", script.m_infoUI.transform, false);
        Blanks(script, 7);
        Null(script, "m_replacementBuilding");
        return card;
    }
}
