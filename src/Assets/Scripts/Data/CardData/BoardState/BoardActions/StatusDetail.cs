/*
 * Fills a status detail panel in Unity UI. One path takes a Status object, copies its title,
 * description and remaining time into the text fields, then picks an icon and modifier sprite by
 * status type. The other path builds passive card-cost text from an integer cause, a difference
 * and a card id. The sprite arrays are assigned outside this code and read at fixed indexes, so
 * their order must match the switch cases. Neither path resets a field it does not set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Newtonsoft.Json;

public class StatusDetail : MonoBehaviour
{
    public Image iconImageField;
    public Image modifierImageField;
    public Text titleTextField;
    public Text turnLeftTextField;
    public Text descriptionTextField;

    /// <summary>
    /// iconSprites is read up to index 7 and modifierSprites up to index 8, so shorter arrays throw
    /// for the types that use those entries.
    /// </summary>
    public Sprite[] iconSprites;
    public Sprite[] modifierSprites;

    public void DisplayStatusInfo(Status status)
    {
        titleTextField.text = status.m_title;
        descriptionTextField.text = status.GetDescription();
        turnLeftTextField.text = status.GetTimeLeft();

        DisplayFactionPower(status.m_statusType);
    }

    /// <summary>
    /// Paired types such as MARTIALI and MARTIALII, or SNEAKY_UNDERCOVER and SNEAKY_DONE, get the
    /// same sprites.
    /// </summary>
    public void DisplayFactionPower(StatusType status)
    {
        switch (status)
        {
            case StatusType.MARTIALI:
                iconImageField.sprite = iconSprites[1];
                modifierImageField.sprite = modifierSprites[2];
                break;
            case StatusType.MARTIALII:
                iconImageField.sprite = iconSprites[1];
                modifierImageField.sprite = modifierSprites[2];
                break;
            case StatusType.SNEAKY_UNDERCOVER:
                iconImageField.sprite = iconSprites[7];
                modifierImageField.sprite = modifierSprites[6];
                break;
            case StatusType.SNEAKY_DONE:
                iconImageField.sprite = iconSprites[7];
                modifierImageField.sprite = modifierSprites[6];
                break;
            case StatusType.OPPORTUNITY_BUILDING:
                iconImageField.sprite = iconSprites[2];
                modifierImageField.sprite = modifierSprites[0];
                break;
            case StatusType.ECO_BUILDING:
                iconImageField.sprite = iconSprites[6];
                modifierImageField.sprite = modifierSprites[7];
                break;
            case StatusType.STARPARTNER:
                iconImageField.sprite = iconSprites[5];
                modifierImageField.sprite = modifierSprites[8];
                break;
            case StatusType.DEAL_BUILDING:
                iconImageField.sprite = iconSprites[4];
                modifierImageField.sprite = modifierSprites[5];
                break;
            case StatusType.SANCTIFIED:
                iconImageField.sprite = iconSprites[3];
                modifierImageField.sprite = modifierSprites[0];
                break;
            // Unlisted types get icon 0 and keep whichever modifier sprite was shown before.
            default:
                iconImageField.sprite = iconSprites[0];
                break;
        }
    }

    /// <summary>
    /// cause is cast to StatusType, and difference only changes the wording. identifier is looked
    /// up for DEMOKRATIA and otherwise only appears in the exception message.
    /// </summary>
    public void DisplayStatusInfoCardCost(int cause, int difference, int identifier)
    {
        StatusType type = (StatusType)cause;
        // Set before the switch, so the text reads PASSIVE even when the default case then throws.
        turnLeftTextField.text = "PASSIVE";
        
        switch (type)
        {
            case StatusType.TRANSPORTATION:
                titleTextField.text = "TRANSPORTATION INFRASTRUCTURE";
                descriptionTextField.text = "\r\n- <i>Costs lowered by good infrastructures.</i>";
                
                break;
            case StatusType.DEMOKRATIA:
                titleTextField.text = "DEMOKRATIA";

                // Buildings are searched by CardDetails.Id first. If none matches, the card pool
                // is tried, and if that has no card either, the text names no source.
                var building = GameManager.current.m_dataJson.Buildings.Find(x => x.CardDetails.Id == identifier);

                if(building == null)
                {
                    Debug.Log("Demokrat : " + identifier);

                    if(CardPool.current.GetCard(identifier) != null)
                    {
                        var cardAffected = CardPool.current.GetCard(identifier).GetComponent<CardScript>();
                        // Only a difference of exactly 1 reads "increase"; 0, -1 or 2 all read
                        // "decrease".
                        descriptionTextField.text = "\r\n- <i>1 cost " + ((difference == 1) ? "increase": "decrease") + " from</i> <b>" + cardAffected.m_cardInfo.Name + "</b>.";
                    }
                    else
                    {
                        descriptionTextField.text = "\r\n- <i>1 cost " + ((difference == 1) ? "increase": "decrease") + "</i>.";
                    }

                    break;
                }


                // Reached only when a building matched the identifier.
                descriptionTextField.text = "\r\n- <i>1 cost " + ((difference == 1) ? "increase": "decrease") + " from</i> <b>" + building.CardDetails.Name + "</b>.";
                break;
            case StatusType.MARTIALCOST_UP:
                titleTextField.text = "MARTIAL III";
                // This test is difference > 0, so a difference of 2 reads "increase" here but
                // "decrease" under DEMOKRATIA. Both MARTIALCOST cases take their direction from
                // difference alone.
                descriptionTextField.text = "\r\n- <i>2 cost " + ((difference > 0) ? "increase": "decrease") + " from</i> <b>Martial Power</b>.";
                break;
            case StatusType.MARTIALCOST_DOWN:
                titleTextField.text = "MARTIAL III";
                descriptionTextField.text = "\r\n- <i>2 cost " + ((difference > 0) ? "increase": "decrease") + " from</i> <b>Martial Power</b>.";
                break;
            default:
                // The message carries the identifier, not the unmatched cause.
                throw new Exception("No such cause for card cost changes: " + identifier);
        }
    }
}
