using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Singleton that runs the faction-power flow. Init_* opens a chooser and subscribes one confirm
/// handler, the confirm methods route the player's pick to it, and the handler applies the power
/// and ends the turn.
/// </summary>
public class FactionManager : MonoBehaviour
{

    //**Start of Confirm Handling

    /// <summary>
    /// Delegate for card clicked
    /// </summary>
    public delegate void BuildingConfirmDelegate(CardScript theCard);
    public event BuildingConfirmDelegate OnBuildingSelected;

    /// <summary>
    /// Delegate for Slot clicked
    /// </summary>
    public delegate void SlotConfirmDelegate(SlotScript thSlot);
    public event SlotConfirmDelegate OnSlotSelected;

    /// <summary>
    /// Delegate for Island clicked
    /// </summary>
    public delegate void IslandConfirmDelegate(string slotDistrict);
    public event IslandConfirmDelegate OnIslandSelected;

    public delegate void CardConfirmDelegate(CardScript theCard);
    public event CardConfirmDelegate OnCardSelected;

    public static FactionManager instance;

    private bool isCleaningUp = false;
    /// <summary>
    /// The first instance becomes the shared instance. Any later copy destroys its whole
    /// GameObject, so nothing else should live on that object.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// beginning of all faction skill
    /// </summary>
    public void Btn_FactionSkill()
    {
        // The skill is refused with an error sound on turn 0 or while actions are locked.
        if ((Player.current.m_veryOwnPlayer.Turn == 0) || GameManager.current.m_actionLocked)
        {
            SFXManagerGamePlay.current.InvalidActionSFX();
        }
        else
        {
            UI_FactionPower.instance.Init(Player.current.m_veryOwnPlayer);
            UI_FactionPower.instance.OpenContent(true);
        }
    }

    /// <summary>
    /// Alg is compared with the FactionType values as ints. Sub is only read for RED. The panel is
    /// closed and old handlers are cleared before any branch, so an unknown Alg leaves the player
    /// with no power pending.
    /// </summary>
    public void FactionPowerActivation(int Alg, int Sub = 0)
    {
        Debug.Log("Faction Power Activate : "+Alg+" Sub: "+Sub);
        UI_FactionPower.instance.OpenContent(false);
        // Clear handlers left by an earlier, unfinished power first. Otherwise that handler would
        // also run on the next pick.
        cleanUpConfirmCardHandler();
        switch (Alg)
        {
            case (int)FactionType.RED:
                Init_RedAction(Sub);
                break;

            case (int)FactionType.BLUE:
                Init_BlueAction();
                break;

            case (int)FactionType.WHITE:
                Init_WhiteAction();
                break;

            case (int)FactionType.PURPLE:
                Init_PurpleAction();
                break;

            case (int)FactionType.GREEN:
                Init_GreenAction();
                break;

            case (int)FactionType.BROWN:
                Init_BrownAction();
                break;

            case (int)FactionType.BLACK:
                Init_BlackAction();
                break;

            default:

                break;
        }
    }

    /// <summary>
    /// Fires every selection event with null while isCleaningUp is true. Each confirm handler sees
    /// the flag, unsubscribes itself and returns. The flag must be set before the invokes, or the
    /// handlers would read fields of the null card.
    /// </summary>
    public void cleanUpConfirmCardHandler()
    {
        isCleaningUp = true;

        //** stop all listenner in principal
        OnBuildingSelected?.Invoke(null);
        OnSlotSelected?.Invoke(null);
        OnIslandSelected?.Invoke(null);
        isCleaningUp = false;
    }

    /// <summary>
    /// ** Confirm Handling **
    /// Passes the selected card to the listeners, which apply the active faction power.
    /// </summary>
    public void confirmCardHandler(CardScript inputCard)
    {
        // The chooser UI is reset before the listeners run, because they may reopen it, as Red III
        // does between picks.
        UI_FactionPower.instance.Reset();
        OnBuildingSelected?.Invoke(inputCard);
    }

    /// <summary>
    /// ** Confirm Handling **
    /// Passes the selected slot to the listeners, which apply the active faction power.
    /// </summary>
    public void confirmCardHandler(SlotScript inputSlot)
    {
        UI_FactionPower.instance.Reset();
        OnSlotSelected?.Invoke(inputSlot);
    }

    public void btn_confirmIslandHandler(string district)
    {
        UI_FactionPower.instance.Reset();
        OnIslandSelected?.Invoke(district);
    }

    /// <summary>
    /// Card ids picked for Red III, in pick order. Index 0-1 get the cost increase and index 2-3
    /// get the reduction.
    /// </summary>
    private List<int> selectedCardList = new List<int>();

    /// <summary>
    /// subPower 0 is Martial Law I, 1 is Martial Law II, and 2 is the four-pick Red III. Any other
    /// value subscribes no handler.
    /// </summary>
    private void Init_RedAction(int subPower)
    {
        if (subPower == 2)
        {
            UI_FactionPower.instance.ChooseCard();
            UI_FactionPower.instance.OpenHint("Please select a blueprint for <color=#ffbf3d>+2 cost increase</color>", true);
            // Picks from an earlier, abandoned Red III must not count toward this one.
            selectedCardList.Clear();
            OnBuildingSelected += confirmCardRedIII;
        }
        else if (subPower == 0)
        {
            UI_FactionPower.instance.ChooseBuilding();
            UI_FactionPower.instance.OpenHintBottom("Please select a building", true);
            OnBuildingSelected += confirmBuildingRedI;
        }
        else if (subPower == 1)
        {
            UI_FactionPower.instance.ChooseBuilding();
            UI_FactionPower.instance.OpenHintBottom("Please select a building", true);
            OnBuildingSelected += confirmBuildingRedII;
        }
    }

    private void Init_GreenAction()
    {
        UI_FactionPower.instance.ChooseBuildingRules();
        UI_FactionPower.instance.OpenHintBottom("Please select a building", true);
        OnBuildingSelected += confirmBuildingGreen;
    }

    private void Init_WhiteAction()
    {
        UI_FactionPower.instance.ChooseBuildingWhithoutWhite();
        UI_FactionPower.instance.OpenHintBottom("Please select a building", true);
        OnBuildingSelected += confirmBuildingWhite;
    }

    private void Init_BlackAction()
    {
        UI_FactionPower.instance.ChooseProject();
        UI_FactionPower.instance.OpenHintBottom("Please select a project", true);
        OnBuildingSelected += confirmBuildingBlack;
    }

    private void Init_BlueAction()
    {
        UI_FactionPower.instance.ChooseLocation(StatusType.OPPORTUNITY_SLOT);
        UI_FactionPower.instance.OpenHintBottom("Please select a Slot", true);
        OnSlotSelected += confirmBuildingBlue;
    }

    private void Init_PurpleAction()
    {
        UI_FactionPower.instance.ChooseProject();
        UI_FactionPower.instance.OpenHintBottom("Please select a project", true);
        OnBuildingSelected += confirmBuildingPurple;

    }

    private void Init_BrownAction()
    {
        UI_FactionPower.instance.ChooseIsland();
        UI_FactionPower.instance.OpenHintBottom("Please select an island", true);
        OnIslandSelected += confirmIslandBrown;
    }

    //**end of confirm Handling
    public void confirmBuildingRedI(CardScript selectedCard)
    {
        if (isCleaningUp)
        {
            Debug.Log("Clean Up Handler");
            OnBuildingSelected -= confirmBuildingRedI;
            return;
        }
        else
        {
            Status refStatus = new Status(StatusType.MARTIALI
            , new StatusTarget(StatusTargetType.BUILDING, selectedCard.m_cardInfo.Name)
            , new StatusTarget(StatusTargetType.PLAYER, GameManager.current.selfPlayer.PlayerName));
            // The status lasts 2 days.
            refStatus.m_remainingDays = 2;
            refStatus.Initialize();
            selectedCard.m_buildingInfo.AddStatus(refStatus);
            ChatScript.current.SendSystemMessage("<b>" + Player.current.m_playerName + "</b> <i>has used the red faction skill, <b>Martial Law I!</b></i>");
            Player.current.m_veryOwnPlayer.fpUsageUpdate(FactionPowerTypes.REDI);
            Player.current.m_veryOwnPlayer.fpChoosenUpdate((int)FactionType.RED);
            OnBuildingSelected -= confirmBuildingRedI;
            GameManager.current.EndTurnActionButtonClicked();
        }
    }

    public void confirmBuildingRedII(CardScript selectedCard)
    {
        Debug.Log("Confirm RED II");
        if (isCleaningUp)
        {
            Debug.Log("Clean Up Handler");
            OnBuildingSelected -= confirmBuildingRedII;
            return;
        }
        else
        {
            Debug.Log("Confirm RED II");
            Status refStatus = new Status(StatusType.MARTIALII
            , new StatusTarget(StatusTargetType.BUILDING, selectedCard.m_cardInfo.Name)
            , new StatusTarget(StatusTargetType.PLAYER, GameManager.current.selfPlayer.PlayerName));
            refStatus.m_remainingDays = 2;
            refStatus.Initialize();
            Debug.Log("Remove Status");
            // The check runs while the building still holds its old statuses. The new status is
            // added only after the purge, so it is not removed with them.
            GameManager.current.PurgeStatus_Check(selectedCard.m_buildingInfo);
            selectedCard.m_buildingInfo.PurgeStatuses();
            selectedCard.m_buildingInfo.AddStatus(refStatus);
            ChatScript.current.SendSystemMessage("<b>" + Player.current.m_playerName + "</b> <i>has used the red faction skill, <b>Martial Law II!</b></i>");
            Player.current.m_veryOwnPlayer.fpUsageUpdate(FactionPowerTypes.REDII);
            Player.current.m_veryOwnPlayer.fpChoosenUpdate((int)FactionType.RED);
            OnBuildingSelected -= confirmBuildingRedII;
            GameManager.current.ResetAll();
            GameManager.current.EndTurnActionButtonClicked();
            Debug.Log("Confirm RED II");
        }
    }

    public void confirmCardRedIII(CardScript selectedCard)
    {
        if (isCleaningUp)
        {
            Debug.Log("Clean Up Handler");
            OnBuildingSelected -= confirmCardRedIII;
            return;
        }
        else
        {
            // The handler stays subscribed until four ids are collected, and the chooser is
            // reopened after each pick. The same card picked twice is stored twice and modified
            // once per entry.
            int localId = selectedCard.m_cardInfo.Id;
            selectedCardList.Add(localId);
            if (selectedCardList.Count >= 4)
            {
                GameManager.current.ModifyCardCost(selectedCardList[0], 2, (int)CardBuildingEffects.COST_INCREASE, -1);
                GameManager.current.ModifyCardCost(selectedCardList[1], 2, (int)CardBuildingEffects.COST_INCREASE, -1);
                GameManager.current.ModifyCardCost(selectedCardList[2], -2, (int)CardBuildingEffects.COST_REDUCTION, -1);
                GameManager.current.ModifyCardCost(selectedCardList[3], -2, (int)CardBuildingEffects.COST_REDUCTION, -1);

                ChatScript.current.SendSystemMessage("<b>" + Player.current.m_playerName + "</b> <i>has used the red faction skill, <b>Martial Law III!</b></i>");
                Player.current.m_veryOwnPlayer.fpUsageUpdate(FactionPowerTypes.REDIII);
                Player.current.m_veryOwnPlayer.fpChoosenUpdate((int)FactionType.RED);
                OnBuildingSelected -= confirmCardRedIII;
                GameManager.current.ResetAll();
                GameManager.current.ResetCard();
                GameManager.current.EndTurnActionButtonClicked();
            }
            else
            {
                UI_FactionPower.instance.ChooseCard();
                GameManager.current.RechooseCardReset();
                // Counts 0-1 still need an increase pick; counts 2-3 need a decrease pick.
                if (selectedCardList.Count < 2)
                {
                    UI_FactionPower.instance.OpenHint("Please select a blueprint for <color=#ffbf3d>+2 cost increase</color>", true);
                }
                else
                {
                    UI_FactionPower.instance.OpenHint("Please select a blueprint for <color=#ffbf3d>-2 cost decrease</color>", true);
                }
            }
            Debug.Log("Red Colour : "+selectedCardList.Count);
        }
    }

    public void confirmBuildingGreen(CardScript selectedCard)
    {
        if (isCleaningUp)
        {
            Debug.Log("Clean Up Handler");
            OnBuildingSelected -= confirmBuildingGreen;
            return;
        }
        else
        {
            BuildingJson localBuilding = selectedCard.m_buildingInfo;
            Status refStatus = new Status(StatusType.STARPARTNER, new StatusTarget(StatusTargetType.BUILDING, selectedCard.m_cardInfo.Name)
            , new StatusTarget(StatusTargetType.PLAYER, GameManager.current.selfPlayer.PlayerName));
            refStatus.Initialize();
            // Income gets +2, and every one of the seven allegiance values is scaled by 1.5. For
            // example, an allegiance value of 4 becomes 6.
            GameManager.current.UpdateCardIncomeValue(selectedCard.m_cardInfo.Id, (selectedCard.m_cardInfo.Income + 2));
            GameManager.current.MultiplyCardAllegianceValue(selectedCard.m_cardInfo.Id, (int)AllegianceType.WHITE, 1.5f);
            GameManager.current.MultiplyCardAllegianceValue(selectedCard.m_cardInfo.Id, (int)AllegianceType.RED, 1.5f);
            GameManager.current.MultiplyCardAllegianceValue(selectedCard.m_cardInfo.Id, (int)AllegianceType.BLUE, 1.5f);
            GameManager.current.MultiplyCardAllegianceValue(selectedCard.m_cardInfo.Id, (int)AllegianceType.PURPLE, 1.5f);
            GameManager.current.MultiplyCardAllegianceValue(selectedCard.m_cardInfo.Id, (int)AllegianceType.GREEN, 1.5f);
            GameManager.current.MultiplyCardAllegianceValue(selectedCard.m_cardInfo.Id, (int)AllegianceType.BROWN, 1.5f);
            GameManager.current.MultiplyCardAllegianceValue(selectedCard.m_cardInfo.Id, (int)AllegianceType.BLACK, 1.5f);
            selectedCard.m_buildingInfo.AddStatus(refStatus);
            ChatScript.current.SendSystemMessage("<b>" + Player.current.m_playerName + "</b> <i>has used the green faction skill, <b>Star Partners!</b></i>");
            Player.current.m_veryOwnPlayer.fpUsageUpdate(FactionPowerTypes.GREEN);
            Player.current.m_veryOwnPlayer.fpChoosenUpdate((int)FactionType.GREEN);
            OnBuildingSelected -= confirmBuildingGreen;
            GameManager.current.ResetAll();
            GameManager.current.EndTurnActionButtonClicked();
        }
    }

    public void confirmBuildingWhite(CardScript selectedCard)
    {
        if (isCleaningUp)
        {
            Debug.Log("Clean Up Handler");
            OnBuildingSelected -= confirmBuildingWhite;
            return;
        }
        else
        {
            BuildingJson localBuilding = selectedCard.m_buildingInfo;
            Status refStatus = new Status(StatusType.SANCTIFIED, new StatusTarget(StatusTargetType.BUILDING, selectedCard.m_cardInfo.Name)
            , new StatusTarget(StatusTargetType.PLAYER, GameManager.current.selfPlayer.PlayerName));
            refStatus.Initialize();
            // Income gets +2, but only the card's main allegiance changes, by +1. For example, 3
            // becomes 4. The main allegiance value is also the index into AllegiancesVictoryPoint.
            GameManager.current.UpdateCardIncomeValue(selectedCard.m_cardInfo.Id, (selectedCard.m_cardInfo.Income + 2));
            GameManager.current.UpdateCardAllegianceValue(
                selectedCard.m_cardInfo.Id, 
                localBuilding.CardDetails.MainAllegiance, 
                (selectedCard.m_cardInfo.AllegiancesVictoryPoint[localBuilding.CardDetails.MainAllegiance] + 1));
            ChatScript.current.SendSystemMessage("<b>" + Player.current.m_playerName + "</b> <i>has used the white faction skill, <b>Sanctified!</b></i>");
            selectedCard.m_buildingInfo.AddStatus(refStatus);
            Player.current.m_veryOwnPlayer.fpUsageUpdate(FactionPowerTypes.WHITE);
            Player.current.m_veryOwnPlayer.fpChoosenUpdate((int)FactionType.WHITE);
            OnBuildingSelected -= confirmBuildingWhite;
            GameManager.current.ResetAll();
            GameManager.current.EndTurnActionButtonClicked();
        }
    }

    public void confirmBuildingBlack(CardScript selectedCard)
    {
        if (isCleaningUp)
        {
            Debug.Log("Clean Up Handler");
            OnBuildingSelected -= confirmBuildingBlack;
            return;
        }
        else
        {
            BuildingJson localBuilding = selectedCard.m_buildingInfo;
            Status refStatus = new Status(StatusType.SNEAKY_UNDERCOVER, new StatusTarget(StatusTargetType.BUILDING, selectedCard.m_cardInfo.Name)
            , new StatusTarget(StatusTargetType.PLAYER, GameManager.current.selfPlayer.PlayerName));
            refStatus.Initialize();
            // The viewer list is reduced to the acting player alone. Unlike the other powers, no
            // chat announcement is sent.
            refStatus.m_viewablePlayers.Clear();
            refStatus.m_viewablePlayers.Add(GameManager.current.selfPlayer.PlayerName);
            selectedCard.m_buildingInfo.AddStatus(refStatus);
            Player.current.m_veryOwnPlayer.fpUsageUpdate(FactionPowerTypes.BLACK);
            Player.current.m_veryOwnPlayer.fpChoosenUpdate((int)FactionType.BLACK);
            OnBuildingSelected -= confirmBuildingBlack;
            GameManager.current.ResetAll();
            GameManager.current.EndTurnActionButtonClicked();
        }
    }

    public void confirmBuildingPurple(CardScript selectedCard)
    {
        if (isCleaningUp)
        {
            Debug.Log("Clean Up Handler");
            OnBuildingSelected -= confirmBuildingPurple;
            return;
        }
        else
        {
            // Find the first occupied slot whose building has the same SlotName as the chosen
            // project. A slot counts as occupied only when its card and card info exist and the Id
            // is above -1.
            string district = selectedCard.m_buildingInfo.SlotName;
            int localIndex = -1;
            for (int i = 0; i < GameManager.current.m_slots.Length; i++)
            {
                bool isOccupied = false;
                if (GameManager.current.m_slots[i].m_cardRef != null && GameManager.current.m_slots[i].m_cardRef.m_cardInfo != null 
                    && GameManager.current.m_slots[i].m_cardRef.m_cardInfo.Id > -1)
                {
                    isOccupied = true;
                }

                if (isOccupied && GameManager.current.m_slots[i].m_cardRef.m_buildingInfo.SlotName == district)
                {
                    localIndex = i;
                    // Setting i past the end stops the loop at the first match.
                    i = GameManager.current.m_slots.Length;
                }
            }
            
            // With no match, the selection is reset and the method returns. The handler stays
            // subscribed and no power is spent.
            if(localIndex < 0)
            {
                GameManager.current.ResetAll();
                return;
            }

            // End of turn stays blocked until UnBlockEndTurn, just before the turn is ended below.
            GameManager.current.BlockEndTurn();

            Status refStatus = new Status(StatusType.DEAL_SLOT, new StatusTarget(StatusTargetType.SLOT, localIndex.ToString())
            , new StatusTarget(StatusTargetType.PLAYER, GameManager.current.selfPlayer.PlayerName));
            // The deal runs for 7 turns. m_variable layout: [0] cost still owed, [1] amount paid
            // (starts at "0" and is set by purpleFaction_PayLoan), [2] mode REPLACE/TEAR/NEW, [3]
            // "FRESH".
            refStatus.m_remainingTurns = 7;
            refStatus.m_variable = new List<string>();

            // A teardown in progress is checked before Completed, so a completed building being
            // torn down or replaced takes the teardown costs.
            if (GameManager.current.m_slots[localIndex].m_cardRef.m_buildingInfo.TearDownInProgress == 1)
            {
                // In Case: Swapping
                if (GameManager.current.m_slots[localIndex].m_cardRef.m_buildingInfo.TeardownInvestorsPlacement == 1)
                {
                    // In Case: Swapping During Investor Placement Phase
                    refStatus.m_variable.Add((GameManager.current.m_slots[localIndex].m_cardRef.getCostLeft_Replacement()).ToString());
                    refStatus.m_variable.Add("0");
                    refStatus.m_variable.Add("REPLACE");
                    refStatus.m_variable.Add("FRESH");
                }
                else
                {
                    // In Case: Tearing Down During Investor Placement Phase
                    refStatus.m_variable.Add((GameManager.current.m_slots[localIndex].m_cardRef.getCostLeft_Demolished()).ToString());
                    refStatus.m_variable.Add("0");
                    refStatus.m_variable.Add("TEAR");
                    refStatus.m_variable.Add("FRESH");
                }
            }
            else if (GameManager.current.m_slots[localIndex].m_cardRef.m_buildingInfo.Completed == 1)
            {
                refStatus.m_variable.Add((GameManager.current.m_slots[localIndex].m_cardRef.getCostLeft_Demolished()).ToString());
                refStatus.m_variable.Add("0");
                refStatus.m_variable.Add("TEAR");
                refStatus.m_variable.Add("FRESH");
            }
            else
            {
                refStatus.m_variable.Add((GameManager.current.m_slots[localIndex].m_cardRef.getCostLeft_Construction()).ToString());
                refStatus.m_variable.Add("0");
                refStatus.m_variable.Add("NEW");
                refStatus.m_variable.Add("FRESH");
            }
            
            // The serialize/deserialize round trip gives a separate "before" copy. It must be
            // taken before BuildingClicked changes the building, and the "after" copy only once
            // that call has run.
            string beforeJSON = GameUtils.SerializeInterface(GameManager.current.m_slots[localIndex].m_cardRef.m_buildingInfo);
            refStatus.m_buildingBefore = GameUtils.DeserializeInterface<BuildingJson>(beforeJSON);
            GameManager.current.m_slots[localIndex].m_cardRef.BuildingClicked(true, false);
            refStatus.m_buildingAfter = GameManager.current.m_slots[localIndex].m_cardRef.m_buildingInfo.DeepCopy();
            // Initialize runs after both snapshots are set. The status is registered before its
            // effect is invoked.
            refStatus.Initialize();
            GameManager.current.AddOtherStatus(refStatus);

            refStatus.InvokeEffect(Player.current.m_veryOwnPlayer);
            Player.current.m_veryOwnPlayer.fpUsageUpdate(FactionPowerTypes.PURPLE);
            Player.current.m_veryOwnPlayer.fpChoosenUpdate((int)FactionType.PURPLE);
            OnBuildingSelected -= confirmBuildingPurple;
            ChatScript.current.SendSystemMessage("<b>" + Player.current.m_playerName + "</b> <i>has used the purple faction skill, <b>Otherworldly Deal!</b></i>");
            GameManager.current.ResetAll();
            GameManager.current.savePlayerPrefs_Purple();
            GameManager.current.UnBlockEndTurn();
            GameManager.current.EndTurnActionButtonClicked();
        }
    }

    /// <summary>
    /// Pays off this player's first DEAL_SLOT status. It does nothing when the data, the status
    /// list or the list is missing or empty.
    /// </summary>
    public void purpleFaction_PayLoan()
    {

        if (GameManager.current.m_dataJson == null)
        {
            return;
        }

        if (GameManager.current.m_dataJson.otherStatus == null)
        {
            return;
        }

        if (GameManager.current.m_dataJson.otherStatus.Count == 0)
        {
            return;
        }

        bool searching = true;
        for (int i = 0; i < GameManager.current.m_dataJson.otherStatus.Count && searching; i++)
        {
            Status localStatus = GameManager.current.m_dataJson.otherStatus[i];
            if (localStatus.m_statusType == StatusType.DEAL_SLOT && localStatus.m_source.identifier == Player.current.m_playerName)
            {
                searching = false;
                // int.Parse throws if m_variable[0] is not an integer.
                int localAmount = int.Parse(localStatus.m_variable[0]);

                // If the payment does not go through, the status is left exactly as it was.
                if (!GameManager.current.PaidPlayerGold(Player.current.m_playerName, localAmount))
                {
                    return;
                }

                Debug.Log("xxx Clear Loan");
                // Setting 0 remaining turns ends the deal, and [1] records the amount that was
                // paid.
                GameManager.current.m_dataJson.otherStatus[i].m_remainingTurns = 0;
                GameManager.current.m_dataJson.otherStatus[i].m_variable[1] = localAmount.ToString();

                localStatus.InvokeEffect(Player.current.m_veryOwnPlayer);

            }
        }
    }

    public void confirmBuildingBlue(SlotScript selectedSlot)
    {
        if (isCleaningUp)
        {
            Debug.Log("Clean Up Handler");
            OnSlotSelected -= confirmBuildingBlue;
            return;
        }

        Status refStatus = new Status(StatusType.OPPORTUNITY_SLOT, new StatusTarget(StatusTargetType.SLOT, selectedSlot.SlotId.ToString())
        , new StatusTarget(StatusTargetType.PLAYER, GameManager.current.selfPlayer.PlayerName));
        refStatus.Initialize();
        GameManager.current.AddOtherStatus(refStatus);
        // The status is registered before its effect is invoked. On an empty slot only the status
        // applies. On an occupied slot the BLUE allegiance value is also doubled, for example 3
        // becomes 6.
        refStatus.InvokeEffect(null);
        if (selectedSlot.m_cardRef != null)
        {
            GameManager.current.UpdateCardAllegianceValue(
                selectedSlot.m_cardRef.m_cardInfo.Id, (int)AllegianceType.BLUE,
                selectedSlot.m_cardRef.m_cardInfo.AllegiancesVictoryPoint[(int)AllegianceType.BLUE]*2);
        }
        ChatScript.current.SendSystemMessage("<b>" + Player.current.m_playerName + "</b> <i>has used the blue faction skill, <b>Eye for Opportunity!</b></i>");
        Player.current.m_veryOwnPlayer.fpUsageUpdate(FactionPowerTypes.BLUE);
        Player.current.m_veryOwnPlayer.fpChoosenUpdate((int)FactionType.BLUE);
        OnSlotSelected -= confirmBuildingBlue;
        GameManager.current.ResetAll();
        GameManager.current.EndTurnActionButtonClicked();
    }

    public void confirmIslandBrown(string slotDistrict)
    {
        if (isCleaningUp)
        {
            Debug.Log("Clean Up Handler");
            OnIslandSelected -= confirmIslandBrown;
            return;
        }
        // slotDistrict names the island that receives the ECO status.
        Status refStatus = new Status(StatusType.ECO, new StatusTarget(StatusTargetType.ISLAND, slotDistrict)
        , new StatusTarget(StatusTargetType.PLAYER, GameManager.current.selfPlayer.PlayerName));
        refStatus.Initialize();
        GameManager.current.AddOtherStatus(refStatus);
        refStatus.InvokeEffect(null);
        ChatScript.current.SendSystemMessage("<b>" + Player.current.m_playerName + "</b> <i>has used the brown faction skill, <b>Stampede!</b></i>");
        Player.current.m_veryOwnPlayer.fpUsageUpdate(FactionPowerTypes.BROWN);
        Player.current.m_veryOwnPlayer.fpChoosenUpdate((int)FactionType.BROWN);
        OnIslandSelected -= confirmIslandBrown;
        GameManager.current.ResetAll();
        GameManager.current.EndTurnActionButtonClicked();
    }
}
