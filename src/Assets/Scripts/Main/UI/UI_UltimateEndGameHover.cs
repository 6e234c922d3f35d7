/*
 * Rebuilds the hover text on each enable, so the minimum castle cost is read fresh from
 * GameManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_UltimateEndGameHover : MonoBehaviour
{
    public Text theHoverText;

    void OnEnable()
    {
        theHoverText.text = "The Summit\n\n" + "Fill the 3 slots below to unlock Castle.\n"
            + "Every 5 gold invested here earns 1 AP only for YOURSELF (min " + GameManager.current.getEndGameCastleCost() + " gold needed).\n"
            + " GAME ENDS.";
    }
}
