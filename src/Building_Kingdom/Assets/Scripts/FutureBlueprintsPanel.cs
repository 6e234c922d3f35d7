/*
 * Fills a fixed row of UI slots with copies of upcoming blueprint cards. SetFutureDisplay clears
 * the slots, then instantiates a copy of each id that CardPool supplies.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FutureBlueprintsPanel : MonoBehaviour
{
	[SerializeField] private Transform[] blueprintSlots;

	public void SetFutureDisplay(List<int> upcomingIDs)
	{
		this.ClearBlueprintSlots();
		// Advances only when a card was found, so ids without a pooled card leave no gaps between
		// slots.
		int count = 0;
		for (int i = 0; i < upcomingIDs.Count; i++)
		{
			GameObject classicalCard = CardPool.current.GetCard(upcomingIDs[i]);
			if (classicalCard != null)
			{
				GameObject card = Instantiate(classicalCard);
				card.SetActive(true);
				card.transform.position = transform.position;
				card.transform.SetParent(blueprintSlots[count]);
				card.transform.SetAsFirstSibling();
				// Reset after SetParent, which keeps world placement, so the copy sits at its
				// slot's anchor at unit scale.
				card.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
				card.GetComponent<RectTransform>().localScale = Vector3.one;
				count++;
			}
		}
	}
	void ClearBlueprintSlots()
	{
		foreach (Transform slot in this.blueprintSlots)
		{
			if (slot.childCount != 1)
			{
				Destroy(slot.GetChild(0).gameObject);
			}
		}
	}
}
