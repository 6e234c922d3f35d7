/*
 * Holds references for one player row and its active and inactive sprites; other code fills them
 * in.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_PlayerList : MonoBehaviour
{
    public Image PlayerIcon;
    public Text PlayerName;
    public Image MainAlleng;
    public Image SecondAlleng;
    public Text AP;
    public Text Income;

    public Sprite Inactive;
    public Sprite Active;
}
