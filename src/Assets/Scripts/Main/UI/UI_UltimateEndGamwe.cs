/*
 * Fills the end-game castle dialog each time it is enabled. isWarning picks a not-enough-gold
 * message instead of the confirmation. Both messages quote the current minimum cost from
 * GameManager and style their title with rich-text color and size tags.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_UltimateEndGamwe : MonoBehaviour
{
    public bool isWarning = false;
    public Text msgText;

    void OnEnable()
    {
        if (isWarning) { 
            msgText.text = "<color=#FFF0CF><size=36>Not Enough Gold!</size></color>\n\n" + "You do not have enough gold to use the End Game Castle. You need at least " + GameManager.current.getEndGameCastleCost() + " gold to do this.";
        }
        else
        {
            msgText.text = "<color=#FFF0CF><size=36>End Game Castle?</size></color>\n\n" + "This will end the game and award 1 bonus AP for every 5 gold spent. You need at least " + GameManager.current.getEndGameCastleCost() + " gold to do this. Are you sure?";
        }
    }
}
