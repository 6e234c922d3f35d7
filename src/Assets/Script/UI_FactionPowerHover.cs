/*
 * Shows a remaining-turn count as text; for example, Setup(3) shows "3 LEFT TURNS".
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_FactionPowerHover : MonoBehaviour
{
    public Text LeftTurn;
    public void Setup(int leftTurn)
    {
        LeftTurn.text = leftTurn + " LEFT TURNS";
    }
}
