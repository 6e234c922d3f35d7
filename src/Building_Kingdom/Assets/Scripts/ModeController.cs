/*
 * Switches the game HUD between normal play and the two targeting modes started by the INFORMANTS
 * and BARRIERS powers. Other scripts reach the instance through the static current field, assigned
 * in Awake. Each Set…Mode method records modeType and toggles panels, buttons, the timer, the
 * GameManager slots and the objects tagged "Slot". SetNormalMode also closes the pending power: it
 * either ends the turn or, when resetPower is true, refunds one use and unlocks actions.
 */
using UnityEngine;

public class ModeController : MonoBehaviour
{
	public static ModeController current;

	[SerializeField] private PlayerStatsUIPanel playerStatsUIPanel;
	[SerializeField] private UnityEngine.UI.Button openChatButton;
	[SerializeField] private UnityEngine.UI.Button openMenuButton;
	[SerializeField] private UnityEngine.UI.Button endActionButton;
	[SerializeField] private UnityEngine.UI.Button undoActionButton;
	[SerializeField] private UnityEngine.UI.Button futureBlueprintsButton;
	[SerializeField] private OtherPlayerStatsUIPanel otherPlayerStatsPanel;
	[SerializeField] private UI_Timer timer;
	[SerializeField] private UnityEngine.UI.Image socialWheelPanel;
	[SerializeField] private GameObject buildingInfoPanel;
	[SerializeField] private GameObject buildingReplacePanel;
	[SerializeField] private GameObject informantsPanel;
	[SerializeField] private GameObject barriersPanel;

	/// <summary>
	/// Publicly readable, but changed only by the Set…Mode methods or by subclasses.
	/// </summary>
	public ModeType modeType { get; protected set; }

    void Awake() {
		// Whichever instance runs Awake last becomes current, and current is null until some
		// instance has run Awake.
		current = this;
	}

	public void SetNormalMode(bool resetPower = false)
    {
		this.modeType = ModeType.NORMAL;

		informantsPanel.SetActive(false);
		barriersPanel.SetActive(false);

		playerStatsUIPanel.SetActive(true);
		GameUtils.SetActive(openChatButton, true);
		GameUtils.SetActive(openMenuButton, true);
		GameUtils.SetActive(endActionButton, true);
		GameUtils.SetActive(undoActionButton, true);
		GameUtils.SetActive(futureBlueprintsButton, true);
		GameUtils.SetActive(socialWheelPanel, true);
		timer.SetActive(true);
		otherPlayerStatsPanel.SetInformantsMode(false);
		foreach (SlotScript slot in GameManager.current.m_slots)
        {
			slot.SetBarriersModeActive(false);
        }
		// Refresh the buildings in the slots
		GameObject[] activeInfos = GameObject.FindGameObjectsWithTag("Slot");
		for (int i = 0; i < activeInfos.Length; i++)
		{
			activeInfos[i].GetComponent<BlueprintScript>().SetBarriersModeActive(false);
			activeInfos[i].GetComponent<BlueprintScript>().SetActive(true);
		}

		// Cancelling a targeting mode refunds a use. The refund goes to the player's rank for the
		// card held by m_historyForUndo, and a rank of -1 skips it. For example, a BARRIERS card
		// at rank 1 with 0 uses left goes back to 1. Actions are then unlocked without ending the
		// turn.
		if (resetPower == true)
        {
			CardScript card = GameManager.current.m_historyForUndo.GetComponent<CardScript>();
			int rank = GameManager.current.GetPlayerBuildingRank(card.m_buildingInfo.SlotName);
			if (rank > -1)
            {
				card.m_buildingInfo.buildingPower.UsesLeft[rank]++;
            }
			GameManager.current.m_actionLocked = false;
		}
        else
        {
			// Finishing a mode normally ends the turn, like UsePower's immediate branches do.
			GameManager.current.EndTurnActionButtonClicked();
		}
	}

	public void SetInformantsMode()
    {
		this.modeType = ModeType.INFORMANTS;
		informantsPanel.SetActive(true);
		barriersPanel.SetActive(false);
		playerStatsUIPanel.SetActive(false);
		GameUtils.SetActive(openChatButton, false);
		GameUtils.SetActive(openMenuButton, false);
		GameUtils.SetActive(endActionButton, false);
		GameUtils.SetActive(undoActionButton, false);
		GameUtils.SetActive(futureBlueprintsButton, false);
		GameUtils.SetActive(socialWheelPanel, false);
		timer.SetActive(false);
		this.otherPlayerStatsPanel.SetInformantsMode(true);
		// Hides every blueprint object. Barriers mode keeps them shown and switches them into
		// barrier mode instead.
		GameObject[] activeInfos = GameObject.FindGameObjectsWithTag("Slot");
		for (int i = 0; i < activeInfos.Length; i++)
		{
			activeInfos[i].GetComponent<BlueprintScript>().SetActive(false);
		}
		buildingInfoPanel.SetActive(false);
		buildingReplacePanel.SetActive(false);
	}

	public void SetBarriersMode()
    {
		this.modeType = ModeType.BARRIERS;
		informantsPanel.SetActive(false);
		barriersPanel.SetActive(true);
		playerStatsUIPanel.SetActive(false);
		GameUtils.SetActive(openChatButton, false);
		GameUtils.SetActive(openMenuButton, false);
		GameUtils.SetActive(endActionButton, false);
		GameUtils.SetActive(undoActionButton, false);
		GameUtils.SetActive(futureBlueprintsButton, false);
		GameUtils.SetActive(socialWheelPanel, false);
		timer.SetActive(false);
		this.otherPlayerStatsPanel.SetInformantsMode(false);
		buildingInfoPanel.SetActive(false);
		buildingReplacePanel.SetActive(false);
		// Slots and tagged blueprint objects both enter barrier mode; SetNormalMode switches both
		// back off.
		foreach (SlotScript slot in GameManager.current.m_slots)
		{
			slot.SetBarriersModeActive(true);
		}
		GameObject[] activeInfos = GameObject.FindGameObjectsWithTag("Slot");
		for (int i = 0; i < activeInfos.Length; i++)
		{
			activeInfos[i].GetComponent<BlueprintScript>().SetBarriersModeActive(true);
		}
	}
}
