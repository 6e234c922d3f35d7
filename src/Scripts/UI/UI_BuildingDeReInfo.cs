/*
 * Fills a building detail panel for a selected card: its image and title, its building power and
 * uses, its faction power icon, its status list, and either its list of investors or a demolition
 * or replacement project with its contributors and fee. GetInfo drives the whole refresh and calls
 * DisplayBPInfo and DisplayFP, which read the card stored in mCard. The panel's state comes from
 * the card and from GameManager.current's game data. Action_TearDown and the building power
 * button's listener change game state and then redraw the panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UI_BuildingDeReInfo : MonoBehaviour
{
	/// <summary>
	/// Card whose data the panel shows; GetInfo sets it, and DisplayBPInfo, DisplayFP and
	/// Action_TearDown read it.
	/// </summary>
	public CardScript mCard;

	public Image MainBuilding;

	public Text BuildingTitle;

	public Text CurrentGold;

	public Text ActivityTitle;

	public Text DemolishInstruction;

	public GameObject FactionPowerIcon;

	public GameObject BPCannotUse;

	public Text BPTitle;

	public Text BPDesc;

	public Text BPOwnUseLeft;

	public Text BPLeaderUseTotalText;

	public Text BPViceUseTotalText;

	public Text BPPartUseTotalText;

	public GameObject BPIcon;

	public GameObject BPLeaderUseTotal;

	public GameObject BPViceUseTotal;

	public GameObject BPPartUseTotal;

	public Button BPUseButton;

	public GameObject TearDownInfo;

	public GameObject ContributList;

	/// <summary>
	/// Slots for demolition or replacement contributors; each needs "Coin" and "PlayerIcon"
	/// children, and there must be at least as many slots as entries in the card's ordered teardown
	/// or replace list.
	/// </summary>
	public GameObject[] DemolishContributor;

	/// <summary>
	/// Investor slots, indexed in step with the card's orderedInvestorList, with the same child
	/// layout as DemolishContributor.
	/// </summary>
	public GameObject[] Contributor;

	public GameObject Btn_Contribute;

	public GameObject Btn_Demolish;

	public GameObject Demolishing;

	public GameObject Replacing;

	public UI_StatusList uiStatusInfo;

	public RectTransform contentRect;

	/// <summary>
	/// Avatar sprites indexed by a player's PlayerAvatar value.
	/// </summary>
	public Sprite[] PlayerIcon;

	/// <summary>
	/// Redraws the whole panel for the given card; it is called again after each teardown action so
	/// the panel shows the new state.
	/// </summary>
	public void GetInfo(CardScript card)
	{
		Debug.Log("in UI_BuildingDeReInfo.GetInfo");
		// Hides the other building info panel so only this one is on screen.
		GameManager.current.UIPanel_BuildingInfo.SetActive(false);
		mCard = card;
		// Refreshes the card's investor distribution before orderedInvestorList is read below.
		mCard.UI_UpdateInvestorDistribution();
		MainBuilding.sprite = card.m_buildingImage.sprite;
		BuildingTitle.text = card.m_cardInfo.Name;
		DisplayBPInfo();
		DisplayFP();
		uiStatusInfo.DisplayStatusInfo(mCard);
		// Resets the label, since the top dog branch below renames this button to "Contribute".
		Btn_Demolish.GetComponentInChildren<Text>().text = "Demolish";
		// Hides every slot first so slots left over from a previously shown card don't stay
		// visible.
		for (int i = 0; i < Contributor.Length; i++)
		{
			Contributor[i].transform.Find("Coin").gameObject.SetActive(false);
			Contributor[i].transform.Find("PlayerIcon").gameObject.SetActive(false);
		}
		for (int i = 0; i < DemolishContributor.Length; i++)
		{
			DemolishContributor[i].transform.Find("Coin").gameObject.SetActive(false);
			DemolishContributor[i].transform.Find("PlayerIcon").gameObject.SetActive(false);
		}
		bool isCoup = false;
		// Number of rounds since the building was completed; it rotates the investor avatars under
		// a coup.
		int roundsSinceCompleted = GameManager.current.m_dataJson.Round - mCard.m_buildingInfo.RoundCompleted;
		for (int j = 0; j < mCard.m_buildingInfo.statuses.Count; j++)
		{
			if (mCard.m_buildingInfo.statuses[j].m_statusType == StatusType.COUPS)
			{
				Debug.Log("Is Coup");
				isCoup = true;
				break;
			}
		}
		for (int k = 0; k < card.orderedInvestorList.Count; k++)
		{
			int displayIndex = k;
			if (isCoup)
			{
				// Under a coup the avatar comes from a rotated entry while the coin amount keeps
				// index k; with 3 investors and 4 rounds since completion, slot 0 shows entry 1's
				// avatar.
				displayIndex = (k + roundsSinceCompleted) % card.orderedInvestorList.Count;
				Debug.Log("Is Coup Display: " + displayIndex);
			}

			// Entries with an empty name are skipped, so their slots stay hidden from the reset
			// above.
			if (!string.IsNullOrEmpty(card.orderedInvestorList[k].Key))
			{
				Contributor[k].transform.Find("Coin").gameObject.SetActive(true);
				Contributor[k].transform.Find("PlayerIcon").gameObject.SetActive(true);
				Text coinText = Contributor[k].transform.Find("Coin").GetComponentInChildren<Text>();
				coinText.text = card.orderedInvestorList[k].Value.ToString();
				for (int l = 0; l < GameManager.current.m_dataJson.Players.Count; l++)
				{
					// Scans every player by name; when several match, the last match sets the
					// sprite.
					if (card.orderedInvestorList[displayIndex].Key == GameManager.current.m_dataJson.Players[l].PlayerName)
					{
						Contributor[k].transform.Find("PlayerIcon").GetComponentInChildren<Image>().sprite = PlayerIcon[GameManager.current.m_dataJson.Players[l].PlayerAvatar];
					}
				}
			}
		}
		if (mCard == null)
		{
			Debug.LogError("=== === === mCard NULL === === ===");
            return;
        }

		if (mCard.m_buildingInfo == null)
		{
			Debug.LogError("=== === === mCard.buildingInfo NULL === === ===");
			return;
		}

		// A teardown project is still open; the panel shows its contributors and fee in place of
		// the demolish controls.
		if (mCard.m_buildingInfo.TearDownInProgress == 1 && !mCard.m_teardownComplete)
		{
			TearDownInfo.SetActive(false);
			ContributList.SetActive(true);
			// Buildings in Social, Popularity or Ultimate slots are replaced, not demolished.
			if (mCard.m_buildingInfo.SlotName.Contains("Social") || mCard.m_buildingInfo.SlotName.Contains("Popularity") || mCard.m_buildingInfo.SlotName.Contains("Ultimate"))
			{
				// The replacement fee is the build price of the current card plus that of its
				// replacement, so prices of 5 and 7 give a fee of 12.
				int replacementFee = GameManager.current.GetPriceToBuild(card.m_buildingInfo.CardDetails.Id) + GameManager.current.GetPriceToBuild(card.m_buildingInfo.TearDownReplacementCard.Id);
				// The highlighted figure is the number of entries in ReplacementBuildingInvestor,
				// shown against the fee, for example "3/12".
				CurrentGold.text = "<color=#ffbf3d>" + card.m_buildingInfo.ReplacementBuildingInvestor.Count + "</color>/" + replacementFee;
				for (int m = 0; m < DemolishContributor.Length; m++)
				{
					DemolishContributor[m].transform.Find("Coin").gameObject.SetActive(false);
					DemolishContributor[m].transform.Find("PlayerIcon").gameObject.SetActive(false);
				}
				for (int n = 0; n < card.orderedReplaceList.Count; n++)
				{
					DemolishContributor[n].transform.Find("Coin").gameObject.SetActive(true);
					DemolishContributor[n].transform.Find("PlayerIcon").gameObject.SetActive(true);
					Text coinText = DemolishContributor[n].transform.Find("Coin").GetComponentInChildren<Text>();
					coinText.text = card.orderedReplaceList[n].Value.ToString();
					for (int p = 0; p < GameManager.current.m_dataJson.Players.Count; p++)
					{
						if (card.orderedReplaceList[n].Key == GameManager.current.m_dataJson.Players[p].PlayerName)
						{
							DemolishContributor[n].transform.Find("PlayerIcon").GetComponentInChildren<Image>().sprite = PlayerIcon[GameManager.current.m_dataJson.Players[p].PlayerAvatar];
						}
					}
				}
			}
			else
			{
				// For plain demolition the fee is only the build price of the current card.
				CurrentGold.text = "<color=#ffbf3d>" + mCard.m_buildingInfo.TeardownInvestors.Count + "</color>/" + GameManager.current.GetPriceToBuild(mCard.m_cardInfo.Id);
				for (int i = 0; i < DemolishContributor.Length; i++)
				{
					DemolishContributor[i].transform.Find("Coin").gameObject.SetActive(false);
					DemolishContributor[i].transform.Find("PlayerIcon").gameObject.SetActive(false);
				}
				for (int n = 0; n < card.orderedTearDownList.Count; n++)
				{
					DemolishContributor[n].transform.Find("Coin").gameObject.SetActive(true);
					DemolishContributor[n].transform.Find("PlayerIcon").gameObject.SetActive(true);
					Text coinText = DemolishContributor[n].transform.Find("Coin").GetComponentInChildren<Text>();
					coinText.text = card.orderedTearDownList[n].Value.ToString();
					for (int p = 0; p < GameManager.current.m_dataJson.Players.Count; p++)
					{
						if (card.orderedTearDownList[n].Key == GameManager.current.m_dataJson.Players[p].PlayerName)
						{
							DemolishContributor[n].transform.Find("PlayerIcon").GetComponentInChildren<Image>().sprite = PlayerIcon[GameManager.current.m_dataJson.Players[p].PlayerAvatar];
						}
					}
				}
			}
			if (mCard.m_buildingInfo.SlotName.Contains("Social") || mCard.m_buildingInfo.SlotName.Contains("Popularity") || mCard.m_buildingInfo.SlotName.Contains("Ultimate"))
			{
				// A replacement shows the incoming building's name and sprite in place of the
				// current one.
				BuildingTitle.text = card.m_buildingInfo.TearDownReplacementCard.Name;
				MainBuilding.sprite = GameManager.current.getBuildingSprite(card.m_buildingInfo.TearDownReplacementCard.Id);
				Replacing.SetActive(true);
				Demolishing.SetActive(false);
				ActivityTitle.text = "Replacement Fee";
			}
			else
			{
				Replacing.SetActive(false);
				Demolishing.SetActive(true);
				ActivityTitle.text = "Demolition Fee";
			}
			// A black tint draws the building as a silhouette while the project is open.
			MainBuilding.color = Color.black;
		}
		else
		{
			MainBuilding.color = Color.white;
			TearDownInfo.SetActive(true);
			ContributList.SetActive(false);
			// A TOPDOG status turns the panel into a contribution screen and returns early, which
			// skips the shared button toggling and the layout rebuild at the end.
			if (mCard.m_buildingInfo.statuses != null)
			{
				foreach (Status status in mCard.m_buildingInfo.statuses)
				{
					if (status.m_statusType == StatusType.TOPDOG)
					{
						Btn_Demolish.GetComponent<Button>().interactable = true;
						Btn_Demolish.GetComponentInChildren<Text>().text = "Contribute";
						DemolishInstruction.text = "Contribute to be the top dog!";
						ActivityTitle.text = "Top Dog";
						Replacing.SetActive(false);
						Demolishing.SetActive(false);
						// Only a player whose Turn equals 1 sees the contribute button.
						if (Player.current.m_veryOwnPlayer.Turn != 1)
						{
							Btn_Contribute.SetActive(false);
							Btn_Demolish.SetActive(false);
						}
						else
						{
							Btn_Contribute.SetActive(false);
							Btn_Demolish.SetActive(true);
						}
						return;
					}
				}
			}
			// Demolish stays visible on these slots but cannot be clicked; the instruction points
			// the player to a replacement project.
			if (mCard.m_buildingInfo.SlotName.Contains("Social") || mCard.m_buildingInfo.SlotName.Contains("Popularity") || mCard.m_buildingInfo.SlotName.Contains("Ultimate"))
			{
				Btn_Demolish.GetComponent<Button>().interactable = false;
				DemolishInstruction.text = "Demolish unavailable on this island. Please start a Replacement Project instead by clicking a blueprint and then clicking on this building.";
			}
			else
			{
				Btn_Demolish.GetComponent<Button>().interactable = true;
				DemolishInstruction.text = "Clicking 'Demolish' will convert this building into a demolition project.\n\nOnce the demolition project is fully paid for in gold, the building will be destroyed.";
			}
			ActivityTitle.text = "Demolish Building";
			Replacing.SetActive(false);
			Demolishing.SetActive(false);
		}
		// Both action buttons show only when the local player's Turn equals 1.
		if (Player.current.m_veryOwnPlayer.Turn != 1)
		{
			Debug.Log("Hide Contribute");
			Btn_Contribute.SetActive(false);
			Btn_Demolish.SetActive(false);
		}
		else
		{
			Btn_Contribute.SetActive(true);
			Btn_Demolish.SetActive(true);
		}
		// The layouts are rebuilt from the gold text outward to the scroll content, so sizes match
		// the new text in this frame.
		LayoutRebuilder.ForceRebuildLayoutImmediate(CurrentGold.transform as RectTransform);
		LayoutRebuilder.ForceRebuildLayoutImmediate(CurrentGold.transform.parent as RectTransform);
		LayoutRebuilder.ForceRebuildLayoutImmediate(contentRect);
	}

	/// <summary>
	/// Shows the building power, its use limits, the player's remaining uses, and a use button
	/// wired to spend one use.
	/// </summary>
	private void DisplayBPInfo()
	{
		if (mCard == null || mCard.m_buildingInfo == null)
		{
			return;
		}
		// The shared game data entry for this slot is preferred; if the slot now holds a different
		// card, the card's own building info is used.
		BuildingJson bjsn = GameManager.current.m_dataJson.Buildings.Find(x => x.SlotName == mCard.m_buildingInfo.SlotName);
		if (bjsn.CardDetails.Id != mCard.m_cardInfo.Id)
		{
			bjsn = mCard.m_buildingInfo;
		}
		// Every power widget is toggled on whether a power exists, and the placeholder description
		// stays when none does.
		BPTitle.gameObject.SetActive(bjsn.buildingPower != null);
		BPDesc.text = "No building power present.";
		BPIcon.gameObject.SetActive(bjsn.buildingPower != null);
		BPUseButton.gameObject.SetActive(bjsn.buildingPower != null);
		BPOwnUseLeft.gameObject.SetActive(bjsn.buildingPower != null);
		BPLeaderUseTotal.SetActive(bjsn.buildingPower != null);
		BPViceUseTotal.SetActive(bjsn.buildingPower != null);
		BPPartUseTotal.SetActive(bjsn.buildingPower != null);
		if (bjsn.buildingPower != null)
		{
			Debug.Log(GameUtils.SerializeInterface(bjsn));
			BPTitle.text = bjsn.buildingPower.Title;
			BPDesc.text = bjsn.buildingPower.Description;
			// Use counts show only when MaxUses has three entries, read in the order leader, vice,
			// participant.
			BPLeaderUseTotal.SetActive(bjsn.buildingPower.MaxUses.Length == 3);
			BPViceUseTotal.SetActive(bjsn.buildingPower.MaxUses.Length == 3);
			BPPartUseTotal.SetActive(bjsn.buildingPower.MaxUses.Length == 3);
			BPUseButton.gameObject.SetActive(bjsn.buildingPower.MaxUses.Length == 3);
			BPOwnUseLeft.gameObject.SetActive(bjsn.buildingPower.MaxUses.Length == 3);
			if (bjsn.buildingPower.MaxUses.Length == 3)
			{
				BPLeaderUseTotalText.text = $"Leader: {bjsn.buildingPower.MaxUses[0]} Uses)";
				BPViceUseTotalText.text = $"Vice: {bjsn.buildingPower.MaxUses[1]} Uses)";
				BPPartUseTotalText.text = $"Participant: {bjsn.buildingPower.MaxUses[2]} Uses)";
			}
		}
		// The button is active here only when a power exists with three MaxUses entries.
		if (BPUseButton.gameObject.activeSelf)
		{
			int usesLeft = 0;
			// The player's rank on this building indexes UsesLeft; -1 means no rank, and the
			// button then gets no listener.
			int position = GameManager.current.GetPlayerBuildingRank(mCard.m_buildingInfo.SlotName);
			if (position > -1)
			{
				usesLeft = bjsn.buildingPower.UsesLeft[position];
				string useWord = ((usesLeft > 1) ? "Uses" : "Use");
				BPOwnUseLeft.text = $"{usesLeft} {useWord} Left";
			}
			else
			{
				BPOwnUseLeft.text = "0 Use left";
			}
			if (mCard != null)
			{
				if (bjsn.isBuildingPowerLock())
				{
					BPTitle.text = bjsn.buildingPower.Title + "<color=#D7BB80> Cannot Use</color>";
					BPCannotUse.SetActive(true);
					BPIcon.SetActive(false);
					BPUseButton.interactable = false;
				}
				else
				{
					BPCannotUse.SetActive(false);
					BPIcon.SetActive(true);
					// Usable only when unlocked, with uses left, no action locked, on the local
					// player's turn, and before the game ends.
					BPUseButton.interactable = !bjsn.isBuildingPowerLock() && usesLeft > 0 && !GameManager.current.m_actionLocked && GameManager.current.m_currentPlayerName == Player.current.m_playerName && GameManager.current.m_dataJson.GameEnd == 0;
				}
			}
			else
			{
				BPUseButton.interactable = usesLeft > 0 && !GameManager.current.m_actionLocked && GameManager.current.m_currentPlayerName == Player.current.m_playerName && GameManager.current.m_dataJson.GameEnd == 0;
			}
			Debug.Log("numUse " + usesLeft);
			Debug.Log("GameManager.current.m_historyForUndo null? " + (GameManager.current.m_historyForUndo == null));
			Debug.Log("BPUseButton.interactable " + BPUseButton.interactable);
			// Clearing old listeners stops repeated redraws from stacking several handlers on one
			// click.
			BPUseButton.onClick.RemoveAllListeners();
			if (usesLeft > 0)
			{
				// The handler uses the bjsn and position captured here, so it acts on the entry
				// and rank found during this redraw.
				BPUseButton.onClick.AddListener(delegate
				{
					// Clicks are ignored while the turn block overlay is showing.
					if (!GameManager.current.TurnBlock.activeSelf)
					{
						// The use is spent before the redraw, so the recursive call shows the new
						// count and re-registers the listener.
						bjsn.buildingPower.UsesLeft[position]--;
						Debug.Log($"USING BP {bjsn.buildingPower.Title} of {bjsn.CardDetails.Name}; {bjsn.buildingPower.UsesLeft[position]} uses left.");
						DisplayBPInfo();
						// Locks further actions and records this card's object as the undo target
						// before the power runs.
						GameManager.current.m_actionLocked = true;
						GameManager.current.m_historyForUndo = mCard.gameObject;
						Debug.Log(GameManager.current.m_historyForUndo);
						bjsn.buildingPower.UsePower(null);
						GameManager.current.OnBuildingPowerUse(bjsn);
						if (!GameManager.current.m_glowStarted)
						{
							// Starts EndActionGlow at once, repeating every second; the flag makes
							// sure it is started only once.
							GameManager.current.InvokeRepeating("EndActionGlow", 0f, 1f);
							GameManager.current.m_glowStarted = true;
						}
					}
				});
			}
		}
	}

	/// <summary>
	/// Shows the faction power icon only when the building has an ECO_BUILDING status.
	/// </summary>
	public void DisplayFP()
	{
		bool hasBrownPower = false;
		foreach (Status status in mCard.m_buildingInfo.statuses)
		{
			if (status.m_statusType == StatusType.ECO_BUILDING)
			{
				Debug.Log("hasBrownPower : " + hasBrownPower);
				hasBrownPower = true;
				break;
			}
		}
		Debug.Log("hasBrownPower : " + hasBrownPower);
		FactionPowerIcon.SetActive(hasBrownPower);
	}

	/// <summary>
	/// Passes a teardown click to the card, then closes the panel if that finished the teardown or
	/// redraws it if not.
	/// </summary>
	public void Action_TearDown()
	{
		mCard.BuildingClicked(false, true);
		if (mCard.m_teardownComplete)
		{
			transform.parent.gameObject.SetActive(false);
		}
		else
		{
			GetInfo(mCard);
		}
	}
}
