/*
 * Rebuilds the status panel for a card from the shared game data. It clears the container, then
 * adds one StatusDetail row for each building status that is visible to the local player and has a
 * non-empty description. It then adds one row for each cost change on this card whose first value
 * is not -1, and finally forces a layout rebuild.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UI_StatusList : MonoBehaviour 
{
	public GameObject statusContainer;
	public StatusDetail statusDetailPrefab;
	public void DisplayStatusInfo(CardScript mCard)
	{
		// Old rows are destroyed first so that repeated calls don't stack duplicates.
		foreach (Transform child in statusContainer.transform) 
		{
			Destroy (child.gameObject);
		}

		if (mCard == null || mCard.m_buildingInfo == null)
			return;
		


		// The building is matched by the card's SlotName in the shared game data.
		BuildingJson currentBuilding = GameManager.current.m_dataJson.Buildings.Find (x => x.SlotName == mCard.m_buildingInfo.SlotName);

		if (currentBuilding.statuses == null) {
			return;
		}

		foreach (var status in currentBuilding.statuses) 
		{
			// A status is shown only when its viewer list exists and is either empty, meaning
			// everyone, or contains the local player's name. A null list keeps it hidden.
			var visible = false;
			if (status.m_viewablePlayers != null) {
				//check based on username
				if (status.m_viewablePlayers.Count > 0) {
					if (status.m_viewablePlayers.Contains (Player.current.m_veryOwnPlayer.PlayerName)) {
						visible = true;
					}
				} else {
					visible = true;
				}
			}

			if (status.GetDescription () != "" && visible) {
				StatusDetail status_Instance = Instantiate (statusDetailPrefab, statusContainer.transform);
				status_Instance.DisplayStatusInfo (status);
			}
		}


		if (GameManager.current.m_dataJson.cardCostChanges != null) {
			if (GameManager.current.m_dataJson.cardCostChanges.ContainsKey (mCard.m_cardInfo.Id)) {

				Debug.Log ("Card Cost Change ID: " + mCard.m_cardInfo.Id);

				foreach (var status in GameManager.current.m_dataJson.cardCostChanges [mCard.m_cardInfo.Id]) {
					// Entries whose first value is -1 get no row.
					if (status.Item1 != -1) {
						StatusDetail status_Instance = Instantiate (statusDetailPrefab, statusContainer.transform);
						status_Instance.DisplayStatusInfoCardCost (status.Item1, status.Item2, status.Item3);
					}
				}
			}
		}
		// Forces the layout to recompute now, so the new rows are sized and placed this frame.
		LayoutRebuilder.ForceRebuildLayoutImmediate(statusContainer.transform as RectTransform);
	}
}
