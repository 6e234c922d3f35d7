/*
 * Describes and applies the powers attached to a building card. The numeric PowerType selects,
 * through switch statements, a per-rank use table, a title, a description, a tooltip and an
 * effect. Title and Description pass the linked BuildingJson's card id into the static text
 * builders, which use it only to pick among the CATSDOGS variants. UsePower applies the effect:
 * adding a Status, changing gold, costs or income, or switching ModeController into a targeting
 * mode. It records DEMOKRATIA and ENCHANTED random outcomes in powerVariables, which
 * GetBPDescription reads back once the building is completed. Type values above ENCHANTED get
 * placeholder text and an empty MaxUses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Runtime.Serialization;

public class BuildingPower : Power
{
	/// <summary>
	/// Building this power belongs to, set by the constructor. Title, Description, and the ALCHEMY
	/// and INVESTMENT statuses read its card details, so it must be non-null before those are used.
	/// </summary>
	public BuildingJson buildingjson;
	/// <summary>
	/// Outcomes of random rolls made in UsePower, keyed "FactionType", "ModifyValue", "EffectType"
	/// and "Faction". They are written with Dictionary.Add, which throws if a key is already
	/// present, and GetBPDescription reads them back through the BuildingJson's buildingPower.
	/// </summary>
	public Dictionary<string, int> powerVariables = new Dictionary<string, int>();

	public BuildingPower(BuildingPowerType bpt, BuildingJson buildingjson)
    {
		// The enum goes through Convert.ToUInt16 before being stored as an int, so an enum value
		// outside 0..65535 raises OverflowException here.
		PowerType = Convert.ToUInt16(bpt);
		this.buildingjson = buildingjson;
    }

	/// <summary>
	/// Per-rank remaining uses. When nothing has been stored yet, the getter falls back to the base
	/// field m_maxUses and caches that same array reference. ModeController refunds a use by
	/// incrementing an element of the returned array in place.
	/// </summary>
	public override int[] UsesLeft
	{
		get
		{
			if(m_usesLeft == null)
			{
				m_usesLeft = m_maxUses;
			}
			return m_usesLeft;
		}
		// Replaces the whole array, for example when a saved state is restored.
		set
		{
			m_usesLeft = value;
		}
	}

	/// <summary>
	/// Derived from PowerType on every read, so it is marked to be skipped by serializers that
	/// honour IgnoreDataMember.
	/// </summary>
	[IgnoreDataMember]
	public override int[] MaxUses
	{
		get
		{
			// Values beyond ENCHANTED get an empty array, which makes isPassive true for them.
			// Every other value gets a freshly built array from the table, so changing the
			// returned array does not affect later reads.
			if (PowerType > (int)BuildingPowerType.ENCHANTED) return new int[0];
			else return GetMaxUseBasedOnType((BuildingPowerType)PowerType);
		}
	}

	/// <summary>
	/// Use table indexed by the player's building rank, which ModeController uses as the UsesLeft
	/// index. For example, ALCHEMY {3, 2, 1} gives rank 0 three uses and rank 2 one use. An empty
	/// array marks a passive power, and a type with no case throws.
	/// </summary>
	public static int[] GetMaxUseBasedOnType(BuildingPowerType PowerType)
    {
		int[] uses;
		switch (PowerType)
		{
			case BuildingPowerType.ALCHEMY:
				uses = new int[] {3, 2, 1};
				break;
			case BuildingPowerType.INVESTMENT:
				uses = new int[] { 1, 1, 0 };
				break;
			case BuildingPowerType.TOPDOG:
				uses = new int[] {};
				break;
			case BuildingPowerType.COUPS:
				uses = new int[] { };
				break;
			case BuildingPowerType.CATSDOGS:
				uses = new int[] { };
				break;
			case BuildingPowerType.FUTURE:
				uses = new int[] { 1, 1, 0 };
				break;
			case BuildingPowerType.INFORMANTS:
				uses = new int[] { 2, 2, 1 };
				break;
			case BuildingPowerType.TRANSPORTATION:
				uses = new int[] { };
				break;
			case BuildingPowerType.DEMOKRATIA:
				uses = new int[] { };
				break;
			case BuildingPowerType.BARRIERS:
				uses = new int[] { 2, 1, 0 };
				break;
			case BuildingPowerType.ENCHANTED:
				uses = new int[] { };
				break;
			default:
				throw new Exception(string.Format("Encountered unknown Power Type {0}", PowerType));
		}

		return uses;
	}

	[IgnoreDataMember]
	public override string Title
	{
		get
		{
			// Values past ENCHANTED get fixed placeholder text and skip the enum switch.
			if (PowerType > (int)BuildingPowerType.ENCHANTED) return "Some Faction Power Title";
			Debug.Log(String.Format("Title getter. poPowerTypewerType = {0}", PowerType));
			int powertype = PowerType;
			Debug.Log(buildingjson);
			// The card id only changes the result for CATSDOGS, but buildingjson is dereferenced
			// for every type.
			return GetBPTitle((BuildingPowerType) powertype, this.buildingjson.CardDetails.Id);
        }
	}

	/// <summary>
	/// Returns Unity rich-text titles wrapped in bold tags. CATSDOGS picks its label by building
	/// id, and an id with no case yields "ERROR" rather than throwing; an unknown power type
	/// throws.
	/// </summary>
	public static string GetBPTitle(BuildingPowerType bpt, int buildingId)
    {
		string title;
		switch (bpt)
		{
			case BuildingPowerType.ALCHEMY:
				title = "<b>ALCHEMY</b>";
				break;
			case BuildingPowerType.INVESTMENT:
				title = "<b>INVESTMENT</b>";
				break;
			case BuildingPowerType.TOPDOG:
				title = "<b>TOPDOG</b>";
				break;
			case BuildingPowerType.COUPS:
				title = "<b>COUPS</b>";
				break;
			case BuildingPowerType.CATSDOGS:
				// Six building ids each select one label; for example, id 39 gives the CIVIL
				// variant. The same ids are used in GetBPDescription and GetBPTooltip.
				switch (buildingId)
				{
					case 22:
						title = "<b>CATS AND DOGS <MILITARY></b>";
						break;
					case 39:
						title = "<b>CATS AND DOGS <CIVIL></b>";
						break;
					case 24:
						title = "<b>CATS AND DOGS <MYSTIC></b>";
						break;
					case 11:
						title = "<b>CATS AND DOGS <RELIGION></b>";
						break;
					case 2:
						title = "<b>CATS AND DOGS <COMMERCE></b>";
						break;
					case 14:
						title = "<b>CATS AND DOGS <GUILE></b>";
						break;
					default:
						title = "ERROR";
						break;
				}
				break;
			case BuildingPowerType.FUTURE:
				title = "<b>FUTURE PREDICTION</b>";
				break;
			case BuildingPowerType.INFORMANTS:
				title = "<b>INFORMANTS</b>";
				break;
			case BuildingPowerType.TRANSPORTATION:
				title = "<b>TRANSPORTATION INFRASTRUCTURE</b>";
				break;
			case BuildingPowerType.DEMOKRATIA:
				title = "<b>DEMOKRATIA</b>";
				break;
			case BuildingPowerType.BARRIERS:
				title = "<b>BARRIERS</b>";
				break;
			case BuildingPowerType.ENCHANTED:
				title = "<b>ENCHANTED BLUEPRINTS</b>";
				break;
			default:
				throw new Exception(string.Format("Encountered unknown Power Type {0}", bpt));
		}
		return title;
	}

	[IgnoreDataMember]
	public override string Description
	{
		get
		{
			if (PowerType > (int)BuildingPowerType.ENCHANTED) return "Some Faction Power Description";
			// The id passed separately is read from the same buildingjson.
			return GetBPDescription((BuildingPowerType) PowerType, this.buildingjson, this.buildingjson.CardDetails.Id);
		}
	}

	/// <summary>
	/// Most cases return fixed rich text. DEMOKRATIA and ENCHANTED depend on whether the building
	/// is completed and on the values UsePower stored in
	/// _buildingjson.buildingPower.powerVariables. CATSDOGS uses buildingId, and an unknown power
	/// type throws.
	/// </summary>
	public static string GetBPDescription(BuildingPowerType PowerType, BuildingJson _buildingjson, int buildingId)
    {
		string description;
		switch (PowerType)
		{
			case BuildingPowerType.ALCHEMY:
				description = 
					"(upon use)\r\n" +
					"- <i> You will miss all turns until the next morning.</i>\r\n" +
					"- <i> You gain 5 gold in exchange.</i>";
				break;
			case BuildingPowerType.INVESTMENT:
				description = 
					"(upon use)\r\n" +
					"- <i>You will miss the next morning's income.</i>\r\n" +
					"- <i>After some time, you gain a random amount of gold in exchange, up to 25 gold.</i>";
				break;
			case BuildingPowerType.TOPDOG:
				description = 
					"(upon completion)\r\n" +
					"- <i>Any player can add additional gold to this completed building to take contribution shares away from its original founders.</i>\r\n";
				break;
			case BuildingPowerType.COUPS:
				description =
					"(upon completion)\r\n" +
					"- <i>The contribution shares of this building will rotate amongst the founders of this building at the start of each day.</i>\r\n";
				break;
			case BuildingPowerType.CATSDOGS:
				// Same id-to-variant mapping as GetBPTitle, with each line coloured through a
				// color tag; an unlisted id yields "ERROR".
				switch (buildingId)
				{
					case 22:
						description =
							"(upon completion)\r\n" +
							"- <i>This building will continue to lose AP when  <color=#000000>BLACK buildings</color>  are completed.</i>\r\n" +
							"- <i>This building will continue to gain AP when  <color=#000000>BLACK buildings</color>  are removed.</i>\r\n";
						break;
					case 39:
						description =
							"(upon completion)\r\n" +
							"- <i>This building will continue to lose AP when  <color=#1e36ef>BLUE buildings</color> are completed.</i>\r\n" +
							"- <i>This building will continue to gain AP when  <color=#1e36ef>BLUE buildings</color> are removed.</i>\r\n";
						break;
					case 24:
						description =
							"(upon completion)\r\n" +
							"- <i>This building will continue to lose AP when  <color=#fbf0a9>WHITE buildings</color> are completed.</i>\r\n" +
							"- <i>This building will continue to gain AP when  <color=#fbf0a9>WHITE buildings</color> are removed.</i>\r\n";
						break;
					case 11:
						description =
							"(upon completion)\r\n" +
							"- <i>This building will continue to lose AP when  <color=#7e0cbf>PURPLE buildings</color> are completed.</i>\r\n" +
							"- <i>This building will continue to gain AP when  <color=#7e0cbf>PURPLE buildings</color> are removed.</i>\r\n";
						break;
					case 2:
						description =
							"(upon completion)\r\n" +
							"- <i>This building will continue to lose AP when  <color=#338705>GREEN buildings</color> are completed.</i>\r\n" +
							"- <i>This building will continue to gain AP when  <color=#338705>GREEN buildings</color> are removed.</i>\r\n";
						break;
					case 14:
						description =
							"(upon completion)\r\n" +
							"- <i>This building will continue to lose AP when  <color=#cd0606>RED buildings</color> are completed.</i>\r\n" +
							"- <i>This building will continue to gain AP when  <color=#cd0606>RED buildings</color> are removed.</i>\r\n";
						break;
					default:
						description = "ERROR";
						break;
				}
				break;
			case BuildingPowerType.FUTURE:
				description =
					"(upon use)\r\n" +
					"- <i>You can view the next 5 upcoming building blueprints.</i>";
				break;
			case BuildingPowerType.INFORMANTS:
				description =
					"(upon use)\r\n" +
					"- <i>You can view one of another player's hidden factions.</i>";
				break;
			case BuildingPowerType.TRANSPORTATION:
				description =
					"(upon completion)\r\n" +
					"- <i>Lower the cost of the next 5 upcoming building blueprints by 5 gold.</i>\r\n" +
					"- <i>This effect is shared amongst all players.</i>";
				break;
			case BuildingPowerType.DEMOKRATIA:
				// Completed != 1 means the building is not finished, so the random faction and
				// direction have not been rolled yet and generic text is shown.
				if (_buildingjson.Completed != 1)
                {
					description =
						"(upon completion)\r\n" +
						"- <i>Randomly increases or decreases the cost of all blueprints of a random color by 1.</i>\r\n" +
						"- <i>You will only know which faction is affected upon this building's completion.</i>\r\n";
                }
                else
                {
					// After completion, both rolled values and the power itself must be present;
					// otherwise the text is "ERROR".
					if (
						_buildingjson.buildingPower != null && 
						_buildingjson.buildingPower.powerVariables.ContainsKey("FactionType") &&
						_buildingjson.buildingPower.powerVariables.ContainsKey("ModifyValue"))
					{
						// For example, ModifyValue -1 gives "Decrease". Any value other than 1
						// reads as a decrease, and the faction name is coloured by
						// GameUtils.FactionColorText.
						description =
							"(upon completion)\r\n" +
							string.Format(
							"- <i>{0} the cost of all {1} blueprints by 1 cost.</i>",
							_buildingjson.buildingPower.powerVariables["ModifyValue"] == 1 ? "Increase" : "Decrease",
							GameUtils.FactionColorText((FactionType) _buildingjson.buildingPower.powerVariables["FactionType"], "", " buildings"));
					}
					else
                    {
						description = "ERROR";
                    }
				}
				break;
			case BuildingPowerType.BARRIERS:
				description =
					"(upon use)\r\n" +
					"- <i>Select a building or location. It now ignores all Powers.</i>\r\n" +
					"- <i>Any Powers previously affecting that will be removed.</i>\r\n" +
					"- <i>Buildings affected cannot be demolished or replaced.</i>";
				break;
			case BuildingPowerType.ENCHANTED:
				// EffectType is stored only when UsePower's 30% investment check passed. Before
				// completion, or when the check failed, the generic income and AP text is shown.
				if (_buildingjson.Completed != 1 || !_buildingjson.buildingPower.powerVariables.ContainsKey("EffectType"))
				{
					description = "Buildings provide income to players based on how much gold they have invested into it.\r\nBuildings give the same AP regardless of who invests into it.\r\n";
				}
				else
                {
					// Chained conditionals map EffectType 0 to gold, 1 to income and 2 to AP, and
					// any other value to an error string. Case 2 also reads the "Faction" key,
					// which UsePower writes only together with effect 2.
					description = _buildingjson.buildingPower.powerVariables["EffectType"] == 0 ? 
						"(upon completion)\r\n" +
						"- <i>If the first contributor has put in 30% of the gold cost for their first investment: Gain 8 gold.</i>\r\n    " :

					_buildingjson.buildingPower.powerVariables["EffectType"] == 1 ?
						"(upon completion)\r\n" +
						"- <i>If the first contributor has put in 30% of the gold cost for their first investment: This building gains 2 income.</i>\r\n        " :

					_buildingjson.buildingPower.powerVariables["EffectType"] == 2 ?
						"(upon completion)\r\n" +
						"- <i>If the first contributor has put in 30% of the gold cost for their first investment: This building gains " + GameUtils.FactionColorText((FactionType) _buildingjson.buildingPower.powerVariables["Faction"], "1 ") + " AP.</i>" :
					"Error: No such effect type exists"
					;
				}
				break;
			default:
				throw new Exception(string.Format("Encountered unknown Power Type {0}", PowerType));
		}
		return description;
    }

	/// <summary>
	/// Short hover text. CATSDOGS again switches on the building id; types without a case,
	/// ENCHANTED among them, return an empty string instead of throwing.
	/// </summary>
	public static string GetBPTooltip(BuildingPowerType PowerType, int buildingId)
    {
		string tooltip;
		switch (PowerType)
		{
			case BuildingPowerType.ALCHEMY:
				tooltip = 
					"<b>ALCHEMY</b>\r\n" +
					"- Miss turns.\r\n" +
					"- Gain 5 gold.";
				break;
			case BuildingPowerType.INVESTMENT:
				tooltip =
					"<b>INVESTMENT</b>\r\n" +
					"- Miss income.\r\n" +
					"- Gain random gold.";
				break;
			case BuildingPowerType.TOPDOG:
				tooltip =
					"<b>TOPDOG</b>\r\n" +
					"- Can be stolen by receiving more contributions after completion.";
				break;
			case BuildingPowerType.COUPS:
				tooltip =
					"<b>COUPS</b>\r\n" +
					"- Income rotates amongst contributors after completion.";
				break;
			case BuildingPowerType.CATSDOGS:
				switch (buildingId)
				{
					case 22:
						tooltip =
							"<b>CATS AND DOGS<MILITARY></b>\r\n" +
							"- Gains or loses AP in reaction to opposing BLACK faction's buildings.\r\n";
						break;
					case 39:
						tooltip =
							"<b>CATS AND DOGS<CIVIL></b>\r\n" +
							"-Gains or loses AP in reaction to opposing BLUE faction's buildings.\r\n";
						break;
					case 24:
						tooltip =
							"<b>CATS AND DOGS<MYSTIC></b>\r\n" +
							"-Gains or loses AP in reaction to opposing WHITE faction's buildings.\r\n";
						break;
					case 11:
						tooltip =
							"<b>CATS AND DOGS<RELIGION></b>\r\n" +
							"- Gains or loses AP in reaction to opposing PURPLE faction's buildings.\r\n";
						break;
					case 2:
						tooltip =
							"<b>CATS AND DOGS<COMMERCE></b>\r\n" +
							"- Gains or loses AP in reaction to opposing GREEN faction's buildings.\r\n";
						break;
					case 14:
						tooltip =
							"<b>CATS AND DOGS<GUILE></b>\r\n" +
							"-Gains or loses AP in reaction to opposing RED faction's buildings.\r\n";
						break;
					default:
						tooltip = "ERROR";
						break;
				}
				break;
			case BuildingPowerType.FUTURE:
				tooltip =
					"<b>FUTURE PREDICTION</b>\r\n" +
					"- See the next 5 upcoming building blueprints.";
				break;
			case BuildingPowerType.INFORMANTS:
				tooltip =
					"<b>INFORMANTS</b>\r\n" +
					"- Spy on another player's hidden faction!";
				break;
			case BuildingPowerType.TRANSPORTATION:
				tooltip =
					"<b>INFRASTRUCTURE</b>\r\n" +
					"- Lowered costs for the next 5 unrevealed building blueprints.";
				break;
			case BuildingPowerType.DEMOKRATIA:
				tooltip =
					"<b>DEMOKRATIA</b>\r\n" +
					"- Increases / Decreases a random faction's building blueprint costs.";
				break;
			case BuildingPowerType.BARRIERS:
				tooltip =
					"<b>BARRIERS</b>\r\n" +
					"- Protects another building or location from all interference.";
				break;
			default:
				tooltip = "";
				break;
		}
		return tooltip;
	}

	[IgnoreDataMember]
	public bool isPassive
	{
		get
		{
			// Recomputed on each read: true for every type whose use table is empty and for all
			// values above ENCHANTED.
			return MaxUses.Length == 0;
		}
	}

	/// <summary>
	/// Holds the enum value as an int; the members above cast it back to BuildingPowerType.
	/// </summary>
	public override int PowerType { get; set; }

    /// <summary>
    /// Branches that complete immediately end the turn through EndTurnActionButtonClicked.
    /// INFORMANTS and BARRIERS only switch ModeController into a targeting mode; SetNormalMode
    /// later either ends the turn or refunds the use. TOPDOG, COUPS, CATSDOGS, TRANSPORTATION,
    /// DEMOKRATIA and ENCHANTED throw before changing anything unless target is a BuildingJson. A
    /// type with no case does nothing.
    /// </summary>
    public override void UsePower(IStatusTarget target = null)
    {
		Debug.Log(string.Format("Use power {0}", PowerType));
        switch ((BuildingPowerType)PowerType)
        {
			case BuildingPowerType.ALCHEMY:
				// This status targets the local player by name and this power's own building by
				// card name, not the target argument.
				Status alchemyStatus = new Status(
					StatusType.ALCHEMY,
					new StatusTarget(StatusTargetType.PLAYER, GameManager.current.selfPlayer.PlayerName),
					new StatusTarget(StatusTargetType.BUILDING, buildingjson.CardDetails.Name));
				alchemyStatus.Initialize();

				this.buildingjson.AddStatus(alchemyStatus);
                // The chat names the card held by m_historyForUndo's CardScript, the card the
                // current action is on.
                ChatScript.current.SendSystemMessage($"Player {Player.current.m_playerName} used Alchemy Power from {GameManager.current.m_historyForUndo.GetComponent<CardScript>().m_cardInfo.Name}.");
                GameManager.current.EndTurnActionButtonClicked();
                break;
			case BuildingPowerType.INVESTMENT:
				Status investmentStatus = new Status(
					StatusType.INVESTMENT,
					new StatusTarget(StatusTargetType.PLAYER, GameManager.current.selfPlayer.PlayerName),
					new StatusTarget(StatusTargetType.BUILDING, buildingjson.CardDetails.Name));
				investmentStatus.Initialize();

				this.buildingjson.AddStatus(investmentStatus);
                ChatScript.current.SendSystemMessage($"Player {Player.current.m_playerName} used Investment Power from {GameManager.current.m_historyForUndo.GetComponent<CardScript>().m_cardInfo.Name}.");
                GameManager.current.EndTurnActionButtonClicked();
                break;
			case BuildingPowerType.TOPDOG:
				if (!(target is BuildingJson)) throw new Exception("Topdog target must be of type BuildingJson");
				// Here the status is attached to the target building and identifies it by card id
				// string rather than by name.
				Status topdogStatus = new Status(
					StatusType.TOPDOG,
					new StatusTarget(StatusTargetType.BUILDING, ((BuildingJson)target).CardDetails.Id.ToString()),
					null);
				topdogStatus.Initialize();

				((BuildingJson)target).AddStatus(topdogStatus);
				GameManager.current.EndTurnActionButtonClicked();
				break;
			case BuildingPowerType.COUPS:
				if (!(target is BuildingJson)) throw new Exception("Coups target must be of type BuildingJson");
				Status coupsStatus = new Status(
					StatusType.COUPS,
					new StatusTarget(StatusTargetType.BUILDING, ((BuildingJson)target).CardDetails.Id.ToString()),
					null);
				coupsStatus.Initialize();

				((BuildingJson)target).AddStatus(coupsStatus);
				GameManager.current.EndTurnActionButtonClicked();
				break;
			case BuildingPowerType.CATSDOGS:
				if (!(target is BuildingJson)) throw new Exception("Coups target must be of type BuildingJson");
				Status catsdogsStatus = new Status(
					StatusType.CATSDOGS,
					new StatusTarget(StatusTargetType.BUILDING, ((BuildingJson)target).CardDetails.Id.ToString()),
					null);
				catsdogsStatus.Initialize();

				((BuildingJson)target).AddStatus(catsdogsStatus);
				GameManager.current.EndTurnActionButtonClicked();
				break;
			case BuildingPowerType.FUTURE:
				// Reveals upcoming cards to the local player and then ends the turn.
				GameManager.current.SetNextCardsVisible(Player.current.m_playerName);
				Debug.Log(GameManager.current.m_historyForUndo.GetComponent<CardScript>().m_cardInfo.Name);
                ChatScript.current.SendSystemMessage($"Player {Player.current.m_playerName} used Future Prediction Power from {GameManager.current.m_historyForUndo.GetComponent<CardScript>().m_cardInfo.Name}.");
                GameManager.current.EndTurnActionButtonClicked();
				break;
			case BuildingPowerType.INFORMANTS:
				// No turn end here. The informants UI finishes the action through SetNormalMode.
				ModeController.current.SetInformantsMode();
				break;
			case BuildingPowerType.TRANSPORTATION:
				if (!(target is BuildingJson)) throw new Exception("Transportation target must be of type BuildingJson");
				// The 5 and -5 match the described reduction of the next 5 blueprints by 5 gold.
				// The status type and the source building id are passed along with them.
				GameManager.current.ModifyUpcomingCardCosts(5, -5, (int)StatusType.TRANSPORTATION, ((BuildingJson)target).CardDetails.Id);
				ChatScript.current.SendSystemMessage($"Transportation passive effect activated in {((BuildingJson)target).CardDetails.Name}.");
				GameManager.current.EndTurnActionButtonClicked();
				break;
			case BuildingPowerType.DEMOKRATIA:
				if (!(target is BuildingJson)) throw new Exception("Demokratia target must be of type BuildingJson");
				// The integer Random.Range excludes its maximum, so factions 0 to 5 can be drawn.
				FactionType faction = (FactionType)UnityEngine.Random.Range(0, 6);
				Debug.Log(faction.ToString());
				// The float range includes both ends. A value of 0.5 or more gives +1 (an
				// increase); anything lower gives -1.
				int modifyValue = UnityEngine.Random.Range(0f, 1f) >= 0.5f ? 1 : -1;
				string modifyText = modifyValue == 1 ? "increased" : "decreased";
				GameManager.current.ModifyFactionCardCosts(faction, modifyValue, (int)StatusType.DEMOKRATIA, ((BuildingJson)target).CardDetails.Id);
				ChatScript.current.SendSystemMessage($"Demokratia passive effect activated in {((BuildingJson)target).CardDetails.Name}. All cards of {faction.ToString()} faction have their cost {modifyText} by 1.");
				// Saved so GetBPDescription can show the rolled faction and direction once the
				// building is completed. Add throws if either key is already present in this
				// instance.
				this.powerVariables.Add("FactionType", (int) faction);
				this.powerVariables.Add("ModifyValue", modifyValue);
				GameManager.current.EndTurnActionButtonClicked();
				break;
			case BuildingPowerType.BARRIERS:
				ModeController.current.SetBarriersMode();
				break;
			case BuildingPowerType.ENCHANTED:
				if (!(target is BuildingJson)) throw new Exception("Enchanted target must be of type BuildingJson");

				BuildingJson buildingJson = (BuildingJson)target;
				// First entry of the investor list. An empty list makes this index throw.
				string firstMoverName = buildingJson.BuildingInvestors[0];
				// Counts the entries naming the first investor and divides by the build price. For
				// example, 6 entries on a price of 20 gives 0.3, which passes, while 5 gives 0.25,
				// which fails and applies no effect.
				if (((float) buildingJson.BuildingInvestors.FindAll(x => x == firstMoverName).Count / GameManager.current.GetPriceToBuild(buildingJson.CardDetails.Id)) >= 0.3f)
                {

					// Integer range 0 to 2, one value per effect below.
					int effectType = UnityEngine.Random.Range(0, 3);
					Status enchantStatus = new Status(
						StatusType.ENCHANTED,
						new StatusTarget(StatusTargetType.BUILDING, ((BuildingJson)target).CardDetails.Id.ToString()),
						null);
					// Stored before branching so the description can name the effect even for
					// effect 0, which adds no status.
					this.powerVariables.Add("EffectType", effectType);

					if (effectType == 0) 
					{ 
						// Effect 0 pays the first investor 8 gold directly and attaches no status
						// to the building.
						GameManager.current.AddGold(firstMoverName, 8); 
						ChatScript.current.SendSystemMessage($"Enchanted Blueprints passive effect activated in {buildingJson.CardDetails.Name}. Player {firstMoverName} gained 8 gold.");
					}
					else if (effectType == 1) 
					{ 
						GameManager.current.UpdateCardIncomeValue(buildingJson.CardDetails.Id, buildingJson.CardDetails.Income + 2); 
						ChatScript.current.SendSystemMessage($"Enchanted Blueprints passive effect activated in {buildingJson.CardDetails.Name}. {buildingJson.CardDetails.Name} has its income increased by 2.");
						((BuildingJson)target).AddStatus(enchantStatus);
					}
					else if (effectType == 2) 
					{
						// Draws factions 0 to 6 and uses the result to index
						// AllegiancesVictoryPoint, adding 1 to that faction's current value.
						int randomFaction = UnityEngine.Random.Range(0, 7);
						GameManager.current.UpdateCardAllegianceValue(buildingJson.CardDetails.Id, randomFaction, buildingJson.CardDetails.AllegiancesVictoryPoint[randomFaction] + 1);
						ChatScript.current.SendSystemMessage($"Enchanted Blueprints passive effect activated in {buildingJson.CardDetails.Name}. {buildingJson.CardDetails.Name} gained 1 Allegiance Point for faction {(FactionType) randomFaction}.");
						this.powerVariables.Add("Faction", randomFaction);
						((BuildingJson)target).AddStatus(enchantStatus);
					}
				}

				// Runs whether or not the 30% check passed, so a failed check still ends the turn.
				GameManager.current.EndTurnActionButtonClicked();
				break;
        }
    }
}
