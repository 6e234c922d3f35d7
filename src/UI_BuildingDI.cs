using UnityEngine;
using UnityEngine.UI;

public class UI_BuildingDI : MonoBehaviour
{
    public CardScript mCard;
    public Image MainBuilding;
    public Text BuildingTitle, BuildingLevel, BuildingIncome, CurrentGold;
    public GameObject Btn_Contribute;

    /// <summary>
    /// Sends in a Disruptive-Innovation building card to obtain data to display.
    /// </summary>
    public void GetInfo(CardScript card)
    {
        mCard = card;
        BuildingJson building = card.m_buildingInfo;
        MainBuilding.sprite = card.m_buildingImage.sprite;
        BuildingTitle.text = card.m_cardInfo.Name;
        BuildingLevel.text = "Lv. " + Mathf.Max(building.DI_lvl, 0);
        BuildingIncome.text = card.m_cardInfo.Income.ToString();
        CurrentGold.text = "<color=#ffbf3d>" + building.DI_upgradingInvestor.Count + "</color>/" + GameManager.current.GetPriceToBuild(card);
        Btn_Contribute.SetActive(!GameManager.current.IsAdmin && Player.current.m_veryOwnPlayer.Turn == 1);
    }

    /// <summary>
    /// The Contribute button: one gold towards the next level.
    /// </summary>
    public void Action_Contribute()
    {
        mCard.BuildingClicked(false, false);
        GetInfo(mCard);
    }
}
