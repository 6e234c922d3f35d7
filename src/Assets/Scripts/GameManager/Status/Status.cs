/*
 * Models a timed or passive game effect attached to a player, a building, a board slot or a
 * district, and carries out its consequences. A Status is built from a type, a target and an
 * optional source. Initialize then subscribes whichever GameManager.current delegates that type
 * needs: day start, player turn start, building completed or building demolished. Disable removes
 * those same subscriptions. InvokeEffect counts down m_remainingDays or m_remainingTurns and, when
 * the count runs out, pays gold, transfers ownership or creates follow-up statuses, and usually
 * removes itself. The building and power handlers react to board events, while m_title,
 * GetTimeLeft and GetDescription supply UI text. Equals matches instances by type, source and
 * target so that copies held in building status lists can be found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json; 

[Serializable]
public class Status {
    /// <summary>
    /// Turn countdown used only by DEAL_SLOT and DEAL_BUILDING. InvokeEffect decrements it at most
    /// once per round and, for DEAL_SLOT, pins it to -1 once it reaches zero or below. GetTimeLeft
    /// shows it only when m_remainingDays is zero.
    /// </summary>
    public int m_remainingTurns;
    /// <summary>
    /// Day countdown for ALCHEMY, INVESTMENT, MARTIALI and MARTIALII. Initialize assigns a default
    /// only while it is still 0, and the expiry and Disable paths set it to -1 as the finished
    /// marker.
    /// </summary>
    public int m_remainingDays;
    /// <summary>
    /// Read only by SNEAKY_UNDERCOVER. The value 1 makes the takeover happen; any other value just
    /// removes the status when it is invoked.
    /// </summary>
    public int m_success;

    public string m_id;
    /// <summary>
    /// Selects the behaviour of every switch in this class, including which delegates Initialize
    /// subscribes.
    /// </summary>
    public StatusType m_statusType;
    /// <summary>
    /// The identifier means different things per type. It is a player name for ALCHEMY and
    /// INVESTMENT, a card Id string for CATSDOGS, a card Name for MARTIAL and SNEAKY_UNDERCOVER, a
    /// slot index for DEAL_SLOT and OPPORTUNITY_SLOT, and a lower-case district name for ECO.
    /// </summary>
    public StatusTarget m_target;
    public List<string> m_viewablePlayers = new List<string>();
    /// <summary>
    /// May be null from the constructor. INVESTMENT and ALCHEMY look up their building by a card
    /// Name equal to this identifier. The DEAL, OPPORTUNITY and ECO types treat it as the player
    /// who receives gold or follow-up statuses. Equals calls Equals on it, so compared statuses
    /// need a source.
    /// </summary>
    public StatusTarget m_source;
    /// <summary>
    /// Parameters used only by DEAL_SLOT. Entries [0] and [1] are compared to tell whether the deal
    /// is settled. Entry [2] is the project kind ("NEW", "REPLACE" or "TEAR"), and entry [3] holds
    /// a marker such as "FRESH" or "OVERRIDDEN" that InvokeEffect reads and writes.
    /// </summary>
    public List<string> m_variable;
    public bool isActive = true;
    /// <summary>
    /// Snapshot handed to ReplaceBuilding when an unsettled DEAL_SLOT expires while m_variable[3]
    /// is "FRESH".
    /// </summary>
    public BuildingJson m_buildingBefore;
    /// <summary>
    /// Building produced by the deal. Its card Id is compared with the card now in the deal slot to
    /// tell whether the slot still holds that building.
    /// </summary>
    public BuildingJson m_buildingAfter;
    /// <summary>
    /// Round in which a DEAL countdown was last decremented; -1 means never. The turn-start
    /// delegate fires for every player, so this keeps the count from dropping more than once per
    /// round.
    /// </summary>
    private int invokedRound = -1;

    /// <summary>
    /// UI heading per type. Some types share a heading: both cost variants read "MARTIAL III" and
    /// the three DEAL types share one. Any unlisted value throws.
    /// </summary>
    public string m_title {
        get {
            switch (this.m_statusType)
            {
                case StatusType.ALCHEMY:
                    return "ALCHEMY";
                case StatusType.INVESTMENT:
                    return "INVESTMENT";
                case StatusType.TOPDOG:
                    return "TOPDOG";
                case StatusType.COUPS:
                    return "COUPS";
                case StatusType.CATSDOGS:
                    return "CATS AND DOGS";
                case StatusType.FUTURE:
                    return "FUTURE PREDICTION";
                case StatusType.INFORMANTS:
                    return "INFORMANTS";
                case StatusType.TRANSPORTATION:
                    return "TRANSPORTATION INFRASTRUCTURE";
                case StatusType.DEMOKRATIA:
                    return "DEMOKRATIA";
                case StatusType.BARRIERS:
                    return "BARRIERS";
                case StatusType.ENCHANTED:
                    return "ENCHANTED BLUEPRINTS";
                case StatusType.MARTIALI:
                    return "MARTIAL I";
                case StatusType.MARTIALII:
                    return "MARTIAL II";
                case StatusType.MARTIALCOST_UP:
                    return "MARTIAL III";
                case StatusType.MARTIALCOST_DOWN:
                    return "MARTIAL III";
                case StatusType.SANCTIFIED:
                    return "SANCTIFIED";
                case StatusType.STARPARTNER:
                    return "STARPARTNER"; 
                case StatusType.SNEAKY_UNDERCOVER:
                    return "SNEAKY TAKEOVER";
                case StatusType.SNEAKY_DONE:
                    return "SNEAKY TAKEOVER";
                case StatusType.DEAL_SLOT:
                    return "OTHERWORLDLY DEAL";
                case StatusType.DEAL_FAILED:
                    return "OTHERWORLDLY DEAL";
                case StatusType.DEAL_BUILDING:
                    return "OTHERWORLDLY DEAL";            
                case StatusType.ECO:
                    return "ECO-FRIENDLY";            
                case StatusType.ECO_BUILDING:
                    return "ECO-FRIENDLY BUILDING";
                case StatusType.OPPORTUNITY_SLOT:
                    return "OPPORTUNITY";
                case StatusType.OPPORTUNITY_BUILDING:
                    return "OPPORTUNITY";
                default:
                    throw new Exception(string.Format("Encountered unknown Status Type {0}", this.m_statusType));
            }
        }
    }

    /// <summary>
    /// Stores only the three fields. No handler is attached until Initialize runs, and both
    /// counters start at 0, which Initialize treats as "not set yet".
    /// </summary>
    public Status(StatusType statusType, StatusTarget target, StatusTarget source=null) {
        this.m_statusType = statusType;
        this.m_target = target;
        this.m_source = source;
    }

    /// <summary>
    /// Checks the target kind for some types and subscribes the handlers each type needs. Call it
    /// once per instance, after any saved counters are assigned. Adding the same method to a
    /// multicast delegate twice makes it fire twice per event, and Disable removes only one copy.
    /// </summary>
    public void Initialize() {
        switch (this.m_statusType)
        {
            case StatusType.ALCHEMY:
                UnityEngine.Debug.Log("Add alchemy status");
                if (this.m_target.targetType != StatusTargetType.PLAYER) {
                    throw new Exception("Alchemy target must be of type PlayerJson");
                }
                // Defaults only when no count was supplied, so a restored status keeps its
                // remaining days. A new alchemy therefore ends at the first day start.
                if (this.m_remainingDays == 0) {
                    this.m_remainingDays = 1; 
                }

                // Only the client whose local player is the target sets lostTurn; other clients
                // just track the countdown.
                if (Player.current.m_playerName == this.m_target.identifier) {
                    Player.current.lostTurn = 3;
                }
                // The day-start delegate drives the countdown and the final gold payout in
                // InvokeEffect.
                GameManager.current.OnDayStartDelegate += this.InvokeEffect;
                break;
            case StatusType.INVESTMENT:
                UnityEngine.Debug.Log("Add investment status");
                if (this.m_target.targetType != StatusTargetType.PLAYER) { 
                    throw new Exception("Investment target must be of type Player");
                }
                if (this.m_remainingDays == 0) {
                    // Unity's integer Random.Range excludes its upper bound, so the duration is 2
                    // to 5 days, rolled separately on each client that runs this.
                    this.m_remainingDays = UnityEngine.Random.Range(2, 6);
                    // Nested inside the zero check, so lostMoneyTurn is written only for a fresh
                    // status and not for one restored with days left. The flag is set on the
                    // shared PlayerJson entry for the target player.
                    if (Player.current.m_playerName == this.m_target.identifier) {
                        PlayerJson playerToRemove = GameManager.current.m_dataJson.Players.Find(x => x.PlayerName == this.m_target.identifier);
                        playerToRemove.lostMoneyTurn = 1;
                    }
                }
                GameManager.current.OnDayStartDelegate += this.InvokeEffect; 
                break;
            case StatusType.CATSDOGS:
                if (this.m_target.targetType != StatusTargetType.BUILDING) {
                    throw new Exception("Cats and dogs target must be of type Building");
                }
                // Watches every building completion and demolition so the target's main AP can
                // move down or up when an opposing faction's building changes.
                GameManager.current.OnBuildingCompletedDelegate += this.OnBuildingCompleted;
                GameManager.current.OnBuildingDemolishedDelegate += this.OnBuildingDemolished;
                break;
            case StatusType.MARTIALI:
                // MARTIALI and MARTIALII only count down on day start; nothing else in this class
                // applies their effect.
                GameManager.current.OnDayStartDelegate += this.InvokeEffect; 
                break;
            case StatusType.MARTIALII:
                GameManager.current.OnDayStartDelegate += this.InvokeEffect; 
                break;
            // Only the target kind is checked and no delegate is subscribed, so its one-time
            // resolution runs only when InvokeEffect is called directly.
            case StatusType.SNEAKY_UNDERCOVER:
                if (this.m_target.targetType != StatusTargetType.BUILDING) {
                    throw new Exception("Sneaky Takeover target must be of type Building");
                }
                break;
            // Passive types need no subscription; they are listed so they do not reach the default
            // throw.
            case StatusType.TOPDOG:
                break;
            case StatusType.COUPS:
                break;
            case StatusType.FUTURE:
                break;
            case StatusType.INFORMANTS:
                break;
            case StatusType.TRANSPORTATION:
                break;
            case StatusType.DEMOKRATIA:
                break;
            case StatusType.BARRIERS:
                break;
            case StatusType.ENCHANTED:
                break;
            case StatusType.MARTIALCOST_UP:
                break;
            case StatusType.MARTIALCOST_DOWN:
                break;
            case StatusType.OPPORTUNITY_SLOT:
                // Rewards for completing or demolishing the building in the watched slot come
                // through these two handlers.
                GameManager.current.OnBuildingCompletedDelegate += this.OnBuildingCompleted;
                GameManager.current.OnBuildingDemolishedDelegate += this.OnBuildingDemolished;
                break;
            case StatusType.OPPORTUNITY_BUILDING:
                break;
            case StatusType.SANCTIFIED:
                break;
            case StatusType.STARPARTNER:
                break;
            case StatusType.ECO:
                // ECO subscribes only to completion, so newly finished buildings in the district
                // get tagged. Disable removes exactly this one handler.
                GameManager.current.OnBuildingCompletedDelegate += this.OnBuildingCompleted;
                break;
            case StatusType.ECO_BUILDING:
                break;
            case StatusType.SNEAKY_DONE:
                break;
            case StatusType.DEAL_SLOT:
                // Both DEAL types run on every player's turn start. InvokeEffect filters these
                // calls by source player and by round.
                GameManager.current.OnPlayerTurnStartDelegate += this.InvokeEffect;
                break;
            case StatusType.DEAL_BUILDING:
                GameManager.current.OnPlayerTurnStartDelegate += this.InvokeEffect;
                break;
            case StatusType.DEAL_FAILED:
                break;
            default:
                throw new Exception(string.Format("Encountered unknown Status Type {0}", this.m_statusType));
        }        
    }

    /// <summary>
    /// Mirrors Initialize by removing the same subscriptions. Removing a handler that is not
    /// attached leaves a C# delegate unchanged, so this does not throw for statuses that never
    /// subscribed. The day-based types are also marked finished with -1.
    /// </summary>
    public void Disable() {   
        switch (this.m_statusType)
        {
            case StatusType.ALCHEMY:
                UnityEngine.Debug.Log("Remove alchemy status");
                if (this.m_target.targetType != StatusTargetType.PLAYER) {
                    throw new Exception("Investment target must be of type Player");
                }
                // Restores the local player's turn only on the client that set lostTurn in
                // Initialize.
                if (Player.current.m_playerName == this.m_target.identifier) {
                    Player.current.lostTurn = 0;
                }               
                this.m_remainingDays = -1;            
                // Unsubscribing stops further countdowns, so no gold is paid after Disable.
                GameManager.current.OnDayStartDelegate -= this.InvokeEffect;
                break;
            case StatusType.INVESTMENT:
                UnityEngine.Debug.Log("Remove investment status");
                if (this.m_target.targetType != StatusTargetType.PLAYER) { 
                    throw new Exception("Investment target must be of type Player");
                }
                PlayerJson player = GameManager.current.m_dataJson.Players.Find(x => x.PlayerName == this.m_target.identifier);
                this.m_remainingDays = -1;
                GameManager.current.OnDayStartDelegate -= this.InvokeEffect; 
                break;
            case StatusType.CATSDOGS:
                if (this.m_target.targetType != StatusTargetType.BUILDING) {
                    throw new Exception("Cats and dogs target must be of type Building");
                }
                // Both CATSDOGS handlers are removed, so AP stops reacting to later building
                // changes.
                GameManager.current.OnBuildingCompletedDelegate -= this.OnBuildingCompleted;
                GameManager.current.OnBuildingDemolishedDelegate -= this.OnBuildingDemolished;
                break;
            case StatusType.MARTIALI:
                this.m_remainingDays = -1;    
                GameManager.current.OnDayStartDelegate -= this.InvokeEffect;     
                break;
            case StatusType.MARTIALII:
                this.m_remainingDays = -1;              
                GameManager.current.OnDayStartDelegate -= this.InvokeEffect; 
                break;
            case StatusType.OPPORTUNITY_SLOT:
                GameManager.current.OnBuildingCompletedDelegate -= this.OnBuildingCompleted;
                GameManager.current.OnBuildingDemolishedDelegate -= this.OnBuildingDemolished;
                break;
            // Matches Initialize, which subscribed ECO only to completion.
            case StatusType.ECO:
                GameManager.current.OnBuildingCompletedDelegate -= this.OnBuildingCompleted;
                break;
            case StatusType.DEAL_SLOT:
                GameManager.current.OnPlayerTurnStartDelegate -= this.InvokeEffect;
                break; 
            case StatusType.TOPDOG:
                break;
            case StatusType.COUPS:
                break;
            case StatusType.FUTURE:
                break;
            case StatusType.INFORMANTS:
                break;
            case StatusType.TRANSPORTATION:
                break;
            case StatusType.DEMOKRATIA:
                break;
            case StatusType.BARRIERS:
                break;
            case StatusType.ENCHANTED:
                break;
            case StatusType.MARTIALCOST_UP:
                break;
            case StatusType.MARTIALCOST_DOWN:
                break;
            case StatusType.OPPORTUNITY_BUILDING:
                break;
            case StatusType.SANCTIFIED:
                break;
            case StatusType.DEAL_BUILDING:
                GameManager.current.OnPlayerTurnStartDelegate -= this.InvokeEffect;
                break; 
            case StatusType.STARPARTNER:
                break;
            case StatusType.ECO_BUILDING:
                break;
            case StatusType.SNEAKY_UNDERCOVER:
                break;
            case StatusType.SNEAKY_DONE:
                break;
            case StatusType.DEAL_FAILED:
                break;
            default:
                throw new Exception(string.Format("Encountered unknown Status Type {0}", this.m_statusType));
        }        
    }

    /// <summary>
    /// Applies one tick or one resolution of the effect. Only DEAL_SLOT reads source, which is the
    /// player whose turn is starting, and compares it with m_source. Day-based types decrement on
    /// each call and act when their count hits zero. Types with no timed behaviour fall through to
    /// an empty case.
    /// </summary>
    public void InvokeEffect(IStatusTarget source = null) {
        UnityEngine.Debug.Log("XXX STATUS Invoke : " + this.m_statusType.ToString()); 
        PlayerJson targetedPlayer; 
        switch (this.m_statusType)
        {
            // INVESTMENT runs once per day start and pays out when its countdown reaches zero.
            case StatusType.INVESTMENT: 
                targetedPlayer = GameManager.current.m_dataJson.Players.Find(x => x.PlayerName == this.m_target.identifier);
                BuildingJson investmentBuilding = GameManager.current.m_dataJson.Buildings.Find(x => x.CardDetails.Name == this.m_source.identifier);
                // If the source building no longer exists, the investment ends quietly with no
                // gold and unsubscribes itself.
                if (investmentBuilding == null) {
                    m_remainingDays = -1;
                    GameManager.current.OnDayStartDelegate -= this.InvokeEffect;
                    return;
                }
                // Example: a 3-day investment leaves 2, 1 and then 0 on successive day starts, and
                // only the third call pays.
                this.m_remainingDays--; 
                UnityEngine.Debug.Log(string.Format("Remaining Days: {0}", this.m_remainingDays));
                if (this.m_remainingDays == 0 ) {  
                    // Upper bound excluded, so the payout is 12 to 25 gold.
                    int giveGold = UnityEngine.Random.Range(12,26);              
                    GameManager.current.AddGold(targetedPlayer.PlayerName, giveGold);
                    PlayerStatsUIPanel.current.UpdateDisplay();
                    UnityEngine.Debug.Log(string.Format("Invoke Effect: Investment add {0} gold to {1}", giveGold, targetedPlayer.PlayerName));  
                    ChatScript.current.SendSystemMessage(string.Format("Player {0} gained {1} gold from Investment.", targetedPlayer.PlayerName, giveGold));
                    GameManager.current.OnDayStartDelegate -= this.InvokeEffect;
                    // Unsubscribing before removal ensures the expired status cannot tick again.
                    investmentBuilding.RemoveStatus(this);
                }
                // Looks the building up again and copies the new count into the entry in its
                // status list that Equals matches. The list then shows the same days left as this
                // instance even when it holds a separate copy.
                BuildingJson investmentBuildingSync = GameManager.current.m_dataJson.Buildings.Find(x => x.CardDetails.Name == this.m_source.identifier);
                Status thisStatus; 
                foreach (Status status in investmentBuildingSync.statuses)
                {                
                    if (status.Equals(this)) {                        
                        thisStatus = status;
                        thisStatus.m_remainingDays = this.m_remainingDays;
                        break;
                    }
                }               
                break;            
            // ALCHEMY: with the default of 1 day, the first day start brings the count to 0. That
            // call restores the local player's turn and pays a fixed 5 gold.
            case StatusType.ALCHEMY:
                targetedPlayer = GameManager.current.m_dataJson.Players.Find(x => x.PlayerName == this.m_target.identifier);
                BuildingJson alchemyBuilding = GameManager.current.m_dataJson.Buildings.Find(x => x.CardDetails.Name== this.m_source.identifier);
                if (alchemyBuilding == null) {
                    m_remainingDays = -1;
                    GameManager.current.OnDayStartDelegate -= this.InvokeEffect;
                    return;
                }
                this.m_remainingDays--; 
                if (this.m_remainingDays == 0) {
                    if (Player.current.m_playerName == this.m_target.identifier) {
                        Player.current.lostTurn = 0;
                    }
                    GameManager.current.AddGold(targetedPlayer.PlayerName, 5);
                    PlayerStatsUIPanel.current.UpdateDisplay();
                    UnityEngine.Debug.Log(string.Format("Invoke Effect: Alchemy add 5 gold to {0}", targetedPlayer.PlayerName));  
                    ChatScript.current.SendSystemMessage(string.Format("Player {0} gained 5 gold from Alchemy.", targetedPlayer.PlayerName));
                    GameManager.current.OnDayStartDelegate -= this.InvokeEffect;
                    alchemyBuilding.RemoveStatus(this);
                }                        
                break;
            // Here the target identifier is a building Name. The <= 0 test also ends a status that
            // started at 0, since that first call takes it to -1.
            case StatusType.MARTIALI:
                UnityEngine.Debug.Log("XXX Status Invoke MARTIALI: " + this.m_remainingDays.ToString()); 
                m_remainingDays--;                
                if (this.m_remainingDays <= 0) {
                    // Setting -1 before removal marks it finished for any copy that still
                    // references this instance.
                    m_remainingDays = -1;                    
                    BuildingJson targetBuilding = GameManager.current.m_dataJson.Buildings.Find(x => x.CardDetails.Name == this.m_target.identifier);
                    targetBuilding.RemoveStatus(this);
                    GameManager.current.OnDayStartDelegate -= this.InvokeEffect;
                }
                break;
            case StatusType.MARTIALII:                
                UnityEngine.Debug.Log("XXX Status Invoke MARTIALII: " + this.m_remainingDays.ToString()); 
                m_remainingDays--;                
                if (this.m_remainingDays <= 0) {
                    m_remainingDays = -1;
                    BuildingJson targetBuilding = GameManager.current.m_dataJson.Buildings.Find(x => x.CardDetails.Name == this.m_target.identifier);
                    targetBuilding.RemoveStatus(this);
                    GameManager.current.OnDayStartDelegate -= this.InvokeEffect;
                }
                break;
            // Resolves once when invoked. On success it moves the investor to the source player,
            // raises BLACK AP and adds SNEAKY_DONE. In every case it then removes itself from the
            // building.
            case StatusType.SNEAKY_UNDERCOVER:
                UnityEngine.Debug.Log("Sneaky Undercover Invoke: " + this.m_success.ToString()); 
                BuildingJson undercoverBuilding = GameManager.current.m_dataJson.Buildings.Find(x => x.CardDetails.Name == this.m_target.identifier);                
                if (m_success == 1) {
                    GameManager.current.TransferInvestor(undercoverBuilding.CardDetails.Id, this.m_source.identifier);
                    // Adds one to the building's current BLACK value; for example, 3 becomes 4.
                    GameManager.current.UpdateCardAllegianceValue(undercoverBuilding.CardDetails.Id, (int)FactionType.BLACK, undercoverBuilding.CardDetails.AllegiancesVictoryPoint[(int)FactionType.BLACK] + 1);

                    // The follow-up status targets the card Id as a string, while the undercover
                    // status found the building by its Name.
                    Status status = new Status(StatusType.SNEAKY_DONE, new StatusTarget(StatusTargetType.BUILDING, undercoverBuilding.CardDetails.Id.ToString()), new StatusTarget(StatusTargetType.PLAYER, this.m_source.identifier));
                    status.Initialize();
                    GameManager.current.AddBuildingStatus(undercoverBuilding.CardDetails.Id, status);
                    // The chat line names the local player, so it assumes this client belongs to
                    // the source player.
                    ChatScript.current.SendSystemMessage("<b>" + Player.current.m_playerName + "</b> <i>has used the black faction skill, <b>Sneaky Takeover!</b></i>");
                }                
                undercoverBuilding.RemoveStatus(this);
                break;            
            // Drives a temporary building granted by a deal. It counts down once per round on the
            // source player's turns, keeps a DEAL_BUILDING marker on whatever building occupies
            // the deal slot, and at the end either rolls back or clears up.
            case StatusType.DEAL_SLOT:
                // Ignores turn starts for anyone other than the player in m_source. The match uses
                // source.DebugString() against the identifier.
                if (source.DebugString() != this.m_source.identifier) {
                    return;
                }
                // Example: with 3 turns left and the source's turns falling in rounds 5, 6 and 7,
                // the count goes 2, 1, 0. A second call within the same round leaves it unchanged.
                if (invokedRound != GameManager.current.m_dataJson.Round) {
                    this.m_remainingTurns--;
                    invokedRound = GameManager.current.m_dataJson.Round; 
                }
                // Pinned to -1 as the finished marker; the expiry branch below tests <= 0.
                if (this.m_remainingTurns <= 0) {
                    this.m_remainingTurns = -1;
                }
                // Without parameters the countdown still advances, but no refresh or cleanup
                // happens.
                if (m_variable == null) {
                    return;
                }
                if (m_variable.Count < 2){
                    return;
                }    
                // For this type the target identifier is a slot index into
                // GameManager.current.m_slots.
                int slotId = int.Parse(this.m_target.identifier);

                // First sweep: removes this source's DEAL_BUILDING marker from every slot except
                // the deal slot, so the marker can remain only where the deal is.
                for (int i = 0; i < GameManager.current.m_slots.Length; i++) {
                    if (i == slotId) {
                        continue;
                    }
                    if (GameManager.current.m_slots[i].m_cardRef != null) {
                        if (GameManager.current.m_slots[i].m_cardRef.m_cardInfo != null){
                            if (GameManager.current.m_slots[i].m_cardRef.m_cardInfo.Id > -1) {
                                for (int j = 0; j < GameManager.current.m_slots[i].m_cardRef.m_buildingInfo.statuses.Count; j++) {
                                    Status status = GameManager.current.m_slots[i].m_cardRef.m_buildingInfo.statuses[j];
                                    if (status.m_statusType == StatusType.DEAL_BUILDING && status.m_source.identifier == m_source.identifier) {
                                        GameManager.current.RemoveBuildingStatus(GameManager.current.m_slots[i].m_cardRef.m_cardInfo.Id, StatusType.DEAL_BUILDING, m_source.identifier);
                                    }
                                }
                            }
                        }
                    }
                }
                UnityEngine.Debug.Log("xxx DEAL " + m_variable[2]);
                // An empty project kind skips the marker refresh and goes straight to the expiry
                // checks.
                if (!string.IsNullOrEmpty(m_variable[2])) {
                    bool statusFound = false;
                    bool foundSuitableCard = false;
                    int foundID = -1;
                    // A slot counts as holding a card only when the card reference and card info
                    // exist and the Id is above -1.
                    if (GameManager.current.m_slots[slotId].m_cardRef != null) {
                        if (GameManager.current.m_slots[slotId].m_cardRef.m_cardInfo != null) {
                            if (GameManager.current.m_slots[slotId].m_cardRef.m_cardInfo.Id > -1) {
                                foundSuitableCard = true;
                            }
                        }
                    }
                    
                    // Decides whether the deal slot's contents have moved away from the deal. For
                    // NEW and REPLACE this means a card other than m_buildingAfter; for TEAR it
                    // means any card once fewer than 2 turns remain. The "OVERRIDDEN" marker stays
                    // in m_variable[3] for later calls.
                    switch (m_variable[2])
                    {
                        case "NEW":
                            if (foundSuitableCard && m_buildingAfter.CardDetails.Id != GameManager.current.m_slots[slotId].m_cardRef.m_cardInfo.Id) {
                                m_variable[3] = "OVERRIDDEN";  
                            }                         
                            break;
                        case "REPLACE":
                            if (foundSuitableCard && m_buildingAfter.CardDetails.Id != GameManager.current.m_slots[slotId].m_cardRef.m_cardInfo.Id) {
                                m_variable[3] = "OVERRIDDEN"; 
                            }                            
                            break;                       
                        case "TEAR":
                            if (foundSuitableCard && m_remainingTurns < 2) {
                                m_variable[3] = "OVERRIDDEN"; 
                            }                            
                            break;                               
                        default:
                            // Any other project kind throws.
                            throw new Exception(string.Format("Encountered unknown Project Type {0}", m_variable));
                    }

                    // Scans the slot's statuses for this source's DEAL_BUILDING, counting it only
                    // while the slot holds m_buildingAfter.
                    if (foundSuitableCard) {
                        foundID = GameManager.current.m_slots[slotId].m_cardRef.m_cardInfo.Id;                        
                        for (int i = 0; i < GameManager.current.m_slots[slotId].m_cardRef.m_buildingInfo.statuses.Count; i++) {
                            Status status = GameManager.current.m_slots[slotId].m_cardRef.m_buildingInfo.statuses[i];
                            if (status.m_statusType == StatusType.DEAL_BUILDING && status.m_source.identifier == m_source.identifier && m_buildingAfter.CardDetails.Id == foundID) { 
                                statusFound = true; 
                                // An overridden deal drops its marker. Otherwise the loop ends
                                // early by pushing i to the list count.
                                if (m_variable[3] == "OVERRIDDEN") {
                                    GameManager.current.RemoveBuildingStatus(foundID, StatusType.DEAL_BUILDING, m_source.identifier);                                    
                                } else {
                                    i = GameManager.current.m_slots[slotId].m_cardRef.m_buildingInfo.statuses.Count;
                                }
                            }
                        }
                        // When no marker exists yet and the deal is not overridden, a fresh
                        // DEAL_BUILDING is added with the same remaining turns. The card then
                        // re-checks its construction state.
                        if (!statusFound && m_variable[3] != "OVERRIDDEN"){
                            Status otherStatus = new Status(StatusType.DEAL_BUILDING, new StatusTarget(StatusTargetType.BUILDING, foundID.ToString()), new StatusTarget(StatusTargetType.PLAYER, m_source.identifier));
                            otherStatus.Initialize();
                            otherStatus.m_remainingTurns = m_remainingTurns;
                            GameManager.current.AddBuildingStatus(foundID, otherStatus);
                            GameManager.current.m_slots[slotId].m_cardRef.CheckConstruction();
                        }                        
                    }
                }
                // On expiry, unequal m_variable[0] and m_variable[1] mean the deal was not
                // settled. If the building is still "FRESH", the earlier building is put back, and
                // a DEAL_FAILED status is recorded for the local player.
                if (this.m_remainingTurns <= 0) { // if completed                    
                    if (m_variable[0] != m_variable[1]) {
                        if (m_variable[3] == "FRESH") { 
                            BuildingJson beforeDeal = this.m_buildingBefore;
                            GameManager.current.ReplaceBuilding(beforeDeal);
                        }
                        Status dealFailStatus = new Status(StatusType.DEAL_FAILED, new StatusTarget(StatusTargetType.PLAYER, GameManager.current.selfPlayer.PlayerName), new StatusTarget(StatusTargetType.PLAYER, GameManager.current.selfPlayer.PlayerName));
                        dealFailStatus.Initialize();
                        GameManager.current.AddOtherStatus(dealFailStatus);            
                    }  
                    // Whether settled or not, every DEAL_BUILDING marker from this source is
                    // removed before the status drops itself, unsubscribes and ends the turn.
                    for (int i = 0; i < GameManager.current.m_slots.Length; i++) {                    
                        if (GameManager.current.m_slots[i].m_cardRef != null) {
                            if (GameManager.current.m_slots[i].m_cardRef.m_cardInfo != null){
                                if (GameManager.current.m_slots[i].m_cardRef.m_cardInfo.Id > -1) {
                                    for (int j = 0; j < GameManager.current.m_slots[i].m_cardRef.m_buildingInfo.statuses.Count; j++) {
                                        Status status = GameManager.current.m_slots[i].m_cardRef.m_buildingInfo.statuses[j];
                                        if (status.m_statusType == StatusType.DEAL_BUILDING && status.m_source.identifier == m_source.identifier) {
                                            GameManager.current.RemoveBuildingStatus(GameManager.current.m_slots[i].m_cardRef.m_cardInfo.Id, StatusType.DEAL_BUILDING, m_source.identifier);
                                        }                                    
                                    }
                                }
                            }
                        }
                    }
                    GameManager.current.RemoveOtherStatus(this);
                    GameManager.current.OnPlayerTurnStartDelegate -= this.InvokeEffect;
                    GameManager.current.EndTurnActionButtonClicked();
                } else {
                    // Equal m_variable[0] and m_variable[1] before expiry mean the deal is already
                    // settled. The same cleanup then runs without any rollback or failure status.
                    if (m_variable[0] == m_variable[1]) {
                        for (int i = 0; i < GameManager.current.m_slots.Length; i++) {                    
                            if (GameManager.current.m_slots[i].m_cardRef != null) {
                                if (GameManager.current.m_slots[i].m_cardRef.m_cardInfo != null){
                                    if (GameManager.current.m_slots[i].m_cardRef.m_cardInfo.Id > -1) {
                                        for (int j = 0; j < GameManager.current.m_slots[i].m_cardRef.m_buildingInfo.statuses.Count; j++) {
                                            Status status = GameManager.current.m_slots[i].m_cardRef.m_buildingInfo.statuses[j];
                                            if (status.m_statusType == StatusType.DEAL_BUILDING && status.m_source.identifier == m_source.identifier) {
                                                GameManager.current.RemoveBuildingStatus(GameManager.current.m_slots[i].m_cardRef.m_cardInfo.Id, StatusType.DEAL_BUILDING, m_source.identifier);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        GameManager.current.RemoveOtherStatus(this);
                        GameManager.current.OnPlayerTurnStartDelegate -= this.InvokeEffect;
                        GameManager.current.EndTurnActionButtonClicked();
                    }                    
                }
                break;
            // DEAL_BUILDING only keeps its own count. It drops by at most one per round, stops at
            // 0 and never removes itself; DEAL_SLOT handles removal.
            case StatusType.DEAL_BUILDING:
                if (invokedRound == GameManager.current.m_dataJson.Round) {
                    return;
                }
                if (m_remainingTurns > 0) {
                    this.m_remainingTurns--;
                    invokedRound = GameManager.current.m_dataJson.Round; 
                }
                break;
            // Ensures the building in the watched slot carries an OPPORTUNITY_BUILDING status from
            // the same source, adding one if missing.
            case StatusType.OPPORTUNITY_SLOT:
                int opportunitySlotId = int.Parse(this.m_target.identifier);
                
                // Does nothing when the slot holds no card reference at all.
                if (GameManager.current.m_slots[opportunitySlotId].m_cardRef != null) //if there is a building there
                {
                    bool isOccupied = false;
                    bool builtSame = false;
                    int opportunityID = -1;
                
                    if (GameManager.current.m_slots[opportunitySlotId].m_cardRef != null) {
                        if (GameManager.current.m_slots[opportunitySlotId].m_cardRef.m_cardInfo != null) {
                            if (GameManager.current.m_slots[opportunitySlotId].m_cardRef.m_cardInfo.Id > -1) {
                                isOccupied = true;
                            }
                        }
                    }
                
                    if (isOccupied)
                    {
                        opportunityID = GameManager.current.m_slots[opportunitySlotId].m_cardRef.m_cardInfo.Id;
                        for (int i = 0; i < GameManager.current.m_slots[opportunitySlotId].m_cardRef.m_buildingInfo.statuses.Count; i++) {
                            Status status = GameManager.current.m_slots[opportunitySlotId].m_cardRef.m_buildingInfo.statuses[i];
                            if (status.m_statusType == StatusType.OPPORTUNITY_BUILDING && status.m_source.identifier == m_source.identifier) {
                                builtSame = true; 
                                opportunityID = GameManager.current.m_slots[opportunitySlotId].m_cardRef.m_cardInfo.Id;
                                // A match ends the scan by pushing i to the list count.
                                i = GameManager.current.m_slots[opportunitySlotId].m_cardRef.m_buildingInfo.statuses.Count;
                            }
                        }
                    }
                    else
                    {
                        // An empty slot leaves this case without adding anything.
                        break;
                    }
                    
                    if (!builtSame)
                    {
                        Status opportunityStatus =
                            new Status(
                                StatusType.OPPORTUNITY_BUILDING, 
                                new StatusTarget(StatusTargetType.BUILDING, opportunityID.ToString()),
                                new StatusTarget(StatusTargetType.PLAYER, m_source.identifier)
                                );
                        opportunityStatus.Initialize();
                        GameManager.current.AddBuildingStatus(opportunityID, opportunityStatus);
                    }
                
                }
                break;
            // Sweeps every slot for a building in the target district that has no ECO_BUILDING
            // status and tags it. Completed buildings also register the source player as an eco
            // investor.
            case StatusType.ECO:
                for (int i = 0; i < GameManager.current.m_slots.Length; i++) {   
                    bool hasBuilding = false;  
                    bool alreadyBuilt = false;
                    int ecoBuildingID = -1;
                    
                    if (GameManager.current.m_slots[i].m_cardRef != null) {
                        if (GameManager.current.m_slots[i].m_cardRef.m_cardInfo != null){
                            // Only card Ids above 0 count here, and the district comparison
                            // lower-cases SlotDistrict but not the identifier, so the identifier
                            // must already be lower case.
                            if (GameManager.current.m_slots[i].m_cardRef.m_cardInfo.Id > 0) {
                                if (GameManager.current.m_slots[i].m_cardRef.m_buildingInfo.SlotDistrict.ToLower() == this.m_target.identifier) {
                                    hasBuilding = true;
                                }
                            }
                        }
                    }
                    if (hasBuilding) {
                        for (int j = 0; j < GameManager.current.m_slots[i].m_cardRef.m_buildingInfo.statuses.Count; j++) {
                            Status builtStatus = GameManager.current.m_slots[i].m_cardRef.m_buildingInfo.statuses[j];
                            // Any ECO_BUILDING status counts as already tagged, whatever its
                            // source.
                            if (builtStatus.m_statusType == StatusType.ECO_BUILDING) {
                                alreadyBuilt = true; 
                                j = GameManager.current.m_slots[i].m_cardRef.m_buildingInfo.statuses.Count;
                            }
                        }
                        if (!alreadyBuilt) {
                            ecoBuildingID = GameManager.current.m_slots[i].m_cardRef.m_cardInfo.Id; 
                        }  
                    }
                    if (hasBuilding && !alreadyBuilt && ecoBuildingID > -1) {
                        Status ecoStatus =
                            new Status(
                                StatusType.ECO_BUILDING, 
                                new StatusTarget(StatusTargetType.BUILDING, ecoBuildingID.ToString()),
                                new StatusTarget(StatusTargetType.PLAYER, m_source.identifier)
                                );
                        ecoStatus.Initialize();
                        GameManager.current.AddBuildingStatus(ecoBuildingID, ecoStatus);
                        // Only buildings with Completed equal to 1 get the eco investor;
                        // unfinished ones are only tagged.
                        if (GameManager.current.m_slots[i].m_cardRef.m_buildingInfo.Completed == 1) {                            
                            GameManager.current.AddEcoInvestor(ecoBuildingID.ToString(), m_source.identifier);
                        }
                    }
                }
                break;         
            // The remaining listed types have no timed effect and fall through without throwing.
            case StatusType.TOPDOG:
                break;
            case StatusType.COUPS:
                break;
            case StatusType.CATSDOGS:
                break;
            case StatusType.FUTURE:
                break;
            case StatusType.INFORMANTS:
                break;
            case StatusType.TRANSPORTATION:
                break;
            case StatusType.DEMOKRATIA:
                break;
            case StatusType.BARRIERS:
                break;
            case StatusType.ENCHANTED:
                break;
            case StatusType.OPPORTUNITY_BUILDING:
                break;
            case StatusType.SANCTIFIED:
                break;
            case StatusType.STARPARTNER:
                break;
            case StatusType.SNEAKY_DONE:
                break;
            default:
                throw new Exception(string.Format("Encountered unknown Status Type {0}", this.m_statusType));
        }        
    }

    /// <summary>
    /// Called with the building that has just finished. Only CATSDOGS, OPPORTUNITY_SLOT, ECO and
    /// ECO_BUILDING are accepted; any other subscribed type throws.
    /// </summary>
    public void OnBuildingCompleted(BuildingJson otherBuilding) {
        switch (this.m_statusType)
        {
            case StatusType.CATSDOGS:
                // The target identifier is compared with the card Id as a string. If that building
                // is gone, the event is ignored.
                CardJson catijosCard = GameManager.current.m_dataJson.Buildings.Find(x => x.CardDetails.Id.ToString() == this.m_target.identifier)?.CardDetails;
                if (catijosCard == null) {
                    return;
                }
                CardJson otherCard =  otherBuilding.CardDetails;
                // Completion of an opposing faction's building lowers the target's main AP by 1,
                // floored at 0; for example, 3 becomes 2 and 0 stays 0. Both the local card data
                // and GameManager are updated.
                if (this.CheckOpposingFaction((FactionType) otherCard.MainAllegiance)) {
                    int newAP = UnityEngine.Mathf.Max(catijosCard.AllegiancesVictoryPoint[catijosCard.MainAllegiance] - 1, 0);
                    catijosCard.AllegiancesVictoryPoint[catijosCard.MainAllegiance] = newAP;
                    GameManager.current.UpdateCardAllegianceValue(catijosCard.Id, catijosCard.MainAllegiance, newAP);
                    UnityEngine. Debug.Log(string.Format("Subtract AP of {0} to {1}", catijosCard.Name, catijosCard.AllegiancesVictoryPoint[catijosCard.MainAllegiance]));
                    GameManager.current.powerUsed_now();
                } 
                break; 
            // The target identifier is the watched slot's index.
            case StatusType.OPPORTUNITY_SLOT:            
                int slotIndex = int.Parse(this.m_target.identifier);
                
                bool isOccupied = false;
                
                if (GameManager.current.m_slots[slotIndex].m_cardRef != null) {
                    if (GameManager.current.m_slots[slotIndex].m_cardRef.m_cardInfo != null){
                        // The slot is treated as occupied only when its card Id is above 0.
                        if (GameManager.current.m_slots[slotIndex].m_cardRef.m_cardInfo.Id > 0) {
                            isOccupied = true;
                        }
                    }
                }

                if (!isOccupied)
                    break;
                
                // Only when the completed building is the one in the watched slot: the source
                // player gets 2 gold and that building's BLUE AP is doubled, so 3 becomes 6 and 0
                // stays 0.
                if (GameManager.current.m_slots[slotIndex].m_cardRef.m_cardInfo.Id == otherBuilding.CardDetails.Id) // if same id
                {
                    GameManager.current.AddPlayerGold(m_source.identifier, 2);
                    GameManager.current.UpdateCardAllegianceValue(otherBuilding.CardDetails.Id, (int)FactionType.BLUE,
                        otherBuilding.CardDetails.AllegiancesVictoryPoint[(int)FactionType.BLUE]*2);
                    GameManager.current.powerUsed_now();                                
                }
                
                break;

            case StatusType.ECO:
                // A building completed in the target district is tagged and gains the eco investor
                // straight away. The district comparison follows the same lower-case rule as the
                // sweep in InvokeEffect.
                if (otherBuilding.SlotDistrict.ToLower() == this.m_target.identifier) {
                    Status ecoStatus =
                        new Status(
                            StatusType.ECO_BUILDING, 
                            new StatusTarget(StatusTargetType.BUILDING, otherBuilding.CardDetails.Id.ToString()),
                            new StatusTarget(StatusTargetType.PLAYER, m_source.identifier)
                            );
                    ecoStatus.Initialize();
                    GameManager.current.AddBuildingStatus(otherBuilding.CardDetails.Id, ecoStatus);
                    GameManager.current.AddEcoInvestor(otherBuilding.CardDetails.Id.ToString(), m_source.identifier);
                }
                break;

            // Listed so that an ECO_BUILDING subscription does not reach the throw.
            case StatusType.ECO_BUILDING:
                break;
           
            default: 
                throw new Exception(string.Format("Status Type {0} is not supposed to be subscribed to OnBuildingCompleted", m_statusType));
        }
    }

    /// <summary>
    /// Called with the building being demolished. Only CATSDOGS, OPPORTUNITY_SLOT and ECO are
    /// accepted; ECO ignores the event.
    /// </summary>
    public void OnBuildingDemolished(BuildingJson otherBuilding) {
        switch (this.m_statusType)
        {
            case StatusType.CATSDOGS:
                CardJson catijosCard = GameManager.current.m_dataJson.Buildings.Find(x => x.CardDetails.Id.ToString() == this.m_target.identifier)?.CardDetails;
                if (catijosCard == null) {
                    return;
                }
                CardJson otherCard =  otherBuilding.CardDetails;
                // Add 1AP to catijos
                if (this.CheckOpposingFaction((FactionType) otherCard.MainAllegiance)) {
                    // Demolition of an opposing faction's building raises the target's main AP by
                    // 1, capped at 20; for example, 19 becomes 20 and 20 stays 20.
                    int newAP = UnityEngine.Mathf.Min(catijosCard.AllegiancesVictoryPoint[catijosCard.MainAllegiance] + 1, 20);
                    catijosCard.AllegiancesVictoryPoint[catijosCard.MainAllegiance] = newAP;
                    GameManager.current.UpdateCardAllegianceValue(catijosCard.Id, catijosCard.MainAllegiance, newAP);
                    UnityEngine. Debug.Log(string.Format("Add AP of {0} to {1}", catijosCard.Name, catijosCard.AllegiancesVictoryPoint[catijosCard.MainAllegiance]));
                    GameManager.current.powerUsed_now();
                } 
                break; 
            // The slot index again comes from the target identifier, and the occupancy check
            // matches the completion handler.
            case StatusType.OPPORTUNITY_SLOT:
                int slotIndex =int.Parse(this.m_target.identifier);
                
                UnityEngine.Debug.Log("The Slot ID " + slotIndex.ToString());
                
                bool isOccupied = false;
                
                if (GameManager.current.m_slots[slotIndex].m_cardRef != null) {
                    if (GameManager.current.m_slots[slotIndex].m_cardRef.m_cardInfo != null){
                        if (GameManager.current.m_slots[slotIndex].m_cardRef.m_cardInfo.Id > 0) {
                            isOccupied = true;
                        }
                    }
                }

                if (!isOccupied)
                    break;
                
                if (GameManager.current.m_slots[slotIndex].m_cardRef.m_cardInfo.Id == otherBuilding.CardDetails.Id) // if same id
                {
                    // Pays 2 gold to the source only while the demolished building is still in the
                    // game's building list; unlike completion, AP is left unchanged.
                    CardJson checkBuilding = GameManager.current.m_dataJson.Buildings.Find(x => x.CardDetails.Id == otherBuilding.CardDetails.Id)?.CardDetails; 
                    if (checkBuilding == null) {
                        break;
                    }
                    GameManager.current.AddPlayerGold(m_source.identifier, 2);

                    GameManager.current.powerUsed_now();

                }
                
                break;
            case StatusType.ECO:
                break;
           default: 
                throw new Exception(string.Format("Status Type {0} is not supposed to be subscribed to OnBuildingDemolished", m_statusType));
        }
    }

    /// <summary>
    /// Only OPPORTUNITY_SLOT reacts. The source gets 2 gold when the building in the watched slot
    /// uses its power and still appears in the building list.
    /// </summary>
    public void OnBuildingPowerUsed(BuildingJson otherBuilding) {
        if (this.m_statusType == StatusType.OPPORTUNITY_SLOT) {
            int slotIndex = int.Parse(this.m_target.identifier);
            
            if (GameManager.current.m_slots[slotIndex].m_cardRef == null)
                return;

            if(GameManager.current.m_slots[slotIndex].m_cardRef.m_cardInfo.Id == otherBuilding.CardDetails.Id)
            {
                CardJson checkBuilding = GameManager.current.m_dataJson.Buildings.Find(x => x.CardDetails.Id == otherBuilding.CardDetails.Id)?.CardDetails; 

                if (checkBuilding == null) {
                    return;
                }

                GameManager.current.AddPlayerGold(m_source.identifier, 2);

                GameManager.current.powerUsed_now();
            }

        }
    }

    /// <summary>
    /// Pays 2 gold to the source when a power targets the watched slot index itself. Slot indexes
    /// are compared directly, with no building lookup.
    /// </summary>
    public void OnSlotPowerUsed(int selectedSlotId) {
        if (this.m_statusType == StatusType.OPPORTUNITY_SLOT && int.Parse(this.m_target.identifier) == selectedSlotId)
        {
            GameManager.current.AddPlayerGold(m_source.identifier, 2);

            GameManager.current.powerUsed_now();
        }
    }

    /// <summary>
    /// Pairs factions symmetrically: RED with BLACK, BLUE with GREEN and WHITE with PURPLE. BROWN
    /// never opposes, and an undefined value throws. The target building must exist; both callers
    /// check this first.
    /// </summary>
    private bool CheckOpposingFaction(FactionType otherBuildingFaction) {
        CardJson catijosCard = GameManager.current.m_dataJson.Buildings.Find(x => x.CardDetails.Id.ToString() == this.m_target.identifier).CardDetails;
        switch ((FactionType) catijosCard.MainAllegiance)
        {
            case FactionType.RED:
                return otherBuildingFaction == FactionType.BLACK;
            case FactionType.BLUE:
                return otherBuildingFaction == FactionType.GREEN;
            case FactionType.WHITE:
                return otherBuildingFaction == FactionType.PURPLE;
            case FactionType.PURPLE:
                return otherBuildingFaction == FactionType.WHITE;                
            case FactionType.GREEN:
                return otherBuildingFaction == FactionType.BLUE;
            case FactionType.BROWN:
                return false;
            case FactionType.BLACK:
                return otherBuildingFaction == FactionType.RED;
            default:
                throw new Exception(string.Format("Faction type {0} does not exist", catijosCard.MainAllegiance));
        }
    }

    /// <summary>
    /// Days take precedence over turns. For example, 0 days and 2 turns gives "2 TURNS LEFT", and
    /// any nonzero day count hides the turn count. Both at zero reads as passive.
    /// </summary>
    public string GetTimeLeft() {
        if (this.m_remainingDays != 0) {
            return this.m_remainingDays.ToString() + " DAYS LEFT";
        }
        if (this.m_remainingTurns != 0) {
            return this.m_remainingTurns.ToString() + " TURNS LEFT";
        }
        return "PASSIVE"; 
    }

    /// <summary>
    /// Returns Unity rich-text lines for the status tooltip, each beginning with a line break.
    /// Several types return an empty string, and an unlisted type throws.
    /// </summary>
    public string GetDescription() {        
        switch (this.m_statusType)
        {
            case StatusType.ALCHEMY:
                return "\r\n- <b>" + this.m_target.identifier + "</b><i> cannot take actions on their turn.</i>\r\n- <b>" + this.m_target.identifier + "</b><i> will gain 5 gold when this effect ends.</i>";
            case StatusType.INVESTMENT:  
                return "\r\n- <b>" + this.m_target.identifier + "</b><i> cannot gain income for 1 day.</i>\r\n- <b>" + this.m_target.identifier + "</b><i> will gain much gold when this effect ends.</i>";       
            case StatusType.TOPDOG:             
                return "\r\n- <i>Contested! Can receive more contributions.</i>";
            case StatusType.COUPS:
                return "\r\n- <i>The contribution shares of this building rotates amongst the founders at the start of each day.</i>";
            case StatusType.CATSDOGS:

                // Looks up the target building by card Id string and names the opposing faction,
                // using the same pairing as CheckOpposingFaction.
                CardJson catijosCard = GameManager.current.m_dataJson.Buildings.Find(x => x.CardDetails.Id.ToString() == this.m_target.identifier).CardDetails;
                switch ((FactionType) catijosCard.MainAllegiance)
                {
                    case FactionType.RED:
                        return "\r\n- <i>AP changed by the presence of <color=#000000>BLACK buildings</color>.</i>";
                    case FactionType.BLUE:
                        return "\r\n- <i>AP changed by the presence of <color=#338705>GREEN buildings</color>.</i>";
                    case FactionType.WHITE:
                        return "\r\n- <i>AP changed by the presence of <color=#7e0cbf>PURPLE buildings</color>.</i>";
                    case FactionType.PURPLE:
                        return "\r\n- <i>AP changed by the presence of <color=#fbf0a9>WHITE buildings</color>.</i>";
                    case FactionType.GREEN:
                        return "\r\n- <i>AP changed by the presence of <color=#1e36ef>BLUE buildings</color>.</i>";
                    case FactionType.BLACK:
                        return "\r\n- <i>AP changed by the presence of <color=#cd0606>RED buildings</color>.</i>";
                    case FactionType.BROWN:
                        return "";
                    default:
                        throw new Exception(string.Format("Faction type {0} does not exist", catijosCard.MainAllegiance));
                }
            case StatusType.FUTURE:
                return "";
            case StatusType.INFORMANTS:
                return "";
            case StatusType.TRANSPORTATION:
                return "";
            case StatusType.DEMOKRATIA:
                return "";
            case StatusType.BARRIERS:
                return "\r\n- <i>Immunity to all Powers.</i>\r\n- <i>Cannot be demolished or replaced.</i>";
            case StatusType.ENCHANTED:
                // Reads the target building's "EffectType" power variable. Value 1 describes an
                // income bonus, and value 2 describes 1 AP in the faction read from "Faction". Any
                // other value gives no text.
                BuildingJson enchantedBuilding = GameManager.current.m_dataJson.Buildings.Find(x => x.CardDetails.Id.ToString() == this.m_target.identifier);
                int enchantedEffectType = enchantedBuilding.buildingPower.powerVariables["EffectType"];
                switch (enchantedEffectType)
                {
                    case 0:                       
                        return "";
                    case 1:
                        return "\r\n- <i>From the opening investment, gained +2 income.</i>"; 
                    case 2:
                        FactionType enchantedFaction = (FactionType) enchantedBuilding.buildingPower.powerVariables["Faction"]; 
                        return "\r\n- <i>From the opening investment, gained " + GameUtils.FactionColorText(enchantedFaction, "1 ") + " AP.</i>"; 
                    default:
                        return "";
                }
            case StatusType.MARTIALI:
                return "\r\n- <i>Divert building income to</i><b> " + this.m_source.identifier + "</b>";
            case StatusType.MARTIALII:
                return "\r\n- <i>Power cannot be used.</i>";
            case StatusType.MARTIALCOST_UP:
                return "\r\n- <i>Cost affected</i>";
            case StatusType.MARTIALCOST_DOWN:
                return "\r\n- <i>Cost affected</i>";
            case StatusType.SANCTIFIED:
                return "\r\n- <i> Income increase by 2</i>\r\n- <i> Building's Main AP +1</i>";
            case StatusType.STARPARTNER:
                return "\r\n- <i> Income increase by 2</i>\r\n- <i> AP x1.5</i>";
            case StatusType.SNEAKY_DONE:
                return "\r\n- <b>" + this.m_source.identifier + "</b><i> has takeover this building</i>";
            case StatusType.SNEAKY_UNDERCOVER:
                return "\r\n- <b>" + this.m_source.identifier + "</b><i> are spying</i>";
            case StatusType.OPPORTUNITY_SLOT:
                return "\r\n- <i>Increased blue AP, and doing anything to this building will give 2 gold to the user!</i>";
            case StatusType.OPPORTUNITY_BUILDING:
                return "\r\n- <i>Increased blue AP, and doing anything to this building will give 2 gold to the user!</i>";
            case StatusType.ECO:
                return "\r\n- <i>ECO-FRIENDLY</i>";
            case StatusType.ECO_BUILDING:
                return "\r\n- <i>Partially returned to nature. Demolish or Replacement hasbeen made easier by <color=#a26201>beastial powers</color>!</i>";
            case StatusType.DEAL_SLOT:
                return "\r\n- <i>Temporarily completed by Otherworldly entities! If <color=#7e0cbf>the Mystic</color> does not pay their dues in time, this building will be undone! </i>";
            case StatusType.DEAL_BUILDING:
                return "\r\n- <i>Temporarily completed by Otherworldly entities! If <color=#7e0cbf>the Mystic</color> does not pay their dues in time, this building will be undone! </i>";
            case StatusType.DEAL_FAILED:
                return "";
            default:
                throw new Exception(string.Format("Encountered unknown Status Type {0}", this.m_statusType));
        }        
    }

    /// <summary>
    /// Two statuses are equal when type, source and target all match through their own Equals. The
    /// INVESTMENT branch of InvokeEffect relies on this to find its copy in a building's status
    /// list. A non-Status argument gives false.
    /// </summary>
    public override bool Equals(object obj) {
        Status other = obj as Status;
        if (other == null) {
            return false;
        }
        return this.m_statusType == other.m_statusType && this.m_source.Equals(other.m_source) && this.m_target.Equals(other.m_target);
    }




}
