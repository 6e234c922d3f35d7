/*
 * Runs one blueprint slot in the card panel. Each frame it either takes an inactive card from
 * CardPool into itself, but only while the pool list holds more than four cards, or finds the card
 * already parented under it again; the toggle is enabled only when the local player's Turn is 1.
 * SelectCard handles player input: in barrier mode it passes the card Id to GameManager as a
 * barrier target, and otherwise it clears the selected flag on every pooled card before marking
 * this one from the toggle. The slot also shows building-power tooltips and handles the tutorial
 * faction steps of select, confirm and confirm box.
 */
using UnityEngine;
using UnityEngine.UI;

public class BlueprintScript : MonoBehaviour
{
    /// <summary>
    /// Name of the card's building power type, or NONE; checkBP sets it when a card is taken from
    /// the pool.
    /// </summary>
    public string bpTitle = "NONE";
    public int m_useCount = 0;

    // Card related

    public GameObject m_card;
    public Toggle[] m_blueprintToggle;

    public Toggle m_thisToggle;

    public GameObject m_tooltip;
    public Text m_tooltipText;
    public bool gotBP = false;

    public GameObject cardArrowF;
    public GameObject btn_BlueprintConfirm;
    public GameObject BlackOutCardImg;
    public GameObject btn_BlueprintSelect;
    public GameObject BlackenImg;

    public bool isSelected = false;
    // Start is called before the first frame update
    void Start()
    {
        // The tag is what SelectCardFPBox uses to find every slot.
        transform.tag = "Slot";
        // Each click on the confirm button also calls GameManager.CloseFPConfirmCardBox, along
        // with any listener the button already has.
        btn_BlueprintConfirm.GetComponent<Button>().onClick.AddListener(GameManager.current.CloseFPConfirmCardBox);
    }

    // Update is called once per frame
    void Update()
    {
        // Outside production builds, the L key returns this slot's card to the pool, and the next
        // Update then takes a different inactive card.
        if (!(GameManager.current.isProd))
        {
            if (Input.GetKeyDown(KeyCode.L))
            {
                returnCard(); 
            }

        }

        // A child card is recognised by the Card(Clone) name that Unity gives to instantiated
        // prefabs. With none present, GetCard returns the first inactive pooled card, and
        // activating it makes the next slot's GetCard skip it. The count check reads the list
        // size, not how many cards are inactive.
        if (!didCardExist() && CardPool.current.m_pool.Count > 4)
        {

            m_card = CardPool.current.GetCard();
            m_card.SetActive(true);

            // Moving the card to the first sibling draws it behind the slot's other children. The
            // zero anchored position and unit scale remove any offset or scale left from its
            // previous parent.
            m_card.transform.position = transform.position;
            m_card.transform.SetParent(this.gameObject.transform);
            m_card.transform.SetAsFirstSibling();

            m_card.GetComponent<RectTransform>().anchoredPosition3D = Vector3.zero;
            m_card.transform.localScale = Vector3.one;
            checkBP(m_card.GetComponent<CardScript>().m_cardInfo.Id);

        }
        else
        {
            // Reads m_card again every frame, so it follows whichever card is now the child.
            GetBackCard();
        }

        if (!GameManager.current.IsAdmin)
        {
            if (Player.current.m_veryOwnPlayer.Turn != 1)
            {
                m_thisToggle.interactable = false;
            }
            else
            {
                m_thisToggle.interactable = true;
            }
        }

    }

    /// <summary>
    /// Matches by name only, so any child whose name contains Card(Clone) counts.
    /// </summary>
    private bool didCardExist()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).name.Contains("Card(Clone)"))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// If several children match, the last one is used; if none match, m_card keeps its old value.
    /// </summary>
    public void GetBackCard()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).name.Contains("Card(Clone)"))
            {
                m_card = transform.GetChild(i).gameObject;
            }
        }
    }

    public void SelectCard()
    {
        // The guards run in order: admins, players whose Turn is not 1, and slots covered by the
        // blacken image cannot select.
        if (GameManager.current.IsAdmin)
        {
            return;
        }

        if (Player.current.m_veryOwnPlayer.Turn != 1)
        {
            return;
        }

        if(BlackenImg.activeInHierarchy)
        {
            return;
        }

        // In barrier mode, a card already showing its barrier cannot be targeted. Otherwise its Id
        // goes to GameManager and normal selection is skipped. m_card must already be set here.
        if(ModeController.current.modeType == ModeType.BARRIERS)
        {
            CardScript barrierCardScript = m_card.GetComponent<CardScript>();
            if(barrierCardScript != null)
            {
                if(barrierCardScript.cardBarrier.activeInHierarchy)
                {
                    return;
                }
            }
            GameManager.current.SelectCardBarrierTarget(GetComponentInChildren<CardScript>().m_cardInfo.Id);
            return;
        }

        if (GameManager.current.m_actionLocked)
        {
            Debug.Log("Select card but action locked");
            return;
        }

        // Records which slot panel made the last selection.
        GameManager.current.m_historyBlueprintPanel = gameObject;

        //deselecting all the others first
        for (int i = 0; i < CardPool.current.m_pool.Count; i++)
        {
            CardPool.current.m_pool[i].GetComponent<CardScript>().m_selected = false;
        }
        GetComponentInChildren<CardScript>().m_selected = m_thisToggle.isOn;

        Debug.Log("Select card : " + m_thisToggle.isOn.ToString());
    }

    /// <summary>
    /// Switches the toggle and the card's own active state together.
    /// </summary>
    public void SetActive(bool isActive)
    {
        m_thisToggle.interactable = isActive;
        GetComponentInChildren<CardScript>().SetActive(isActive);
    }

    public void SetBarriersModeActive(bool isActive)
    {
        CardScript cardScript = m_card.GetComponent<CardScript>();
        if(cardScript == null)
        {
            return;
        }

        // While barrier mode is on, a card under a barrier is made non-interactable. Leaving
        // barrier mode makes the toggle interactable again, whatever the barrier state.
        if(isActive)
        { 
            if(cardScript.cardBarrier.activeInHierarchy)
            {
                m_thisToggle.interactable = false;
                cardScript.SetBarriersModeActiveCard(false);
            }
            else
            {
                m_thisToggle.interactable = true;
                cardScript.SetBarriersModeActiveCard(true);
            }        
        }
        else
        {
            m_thisToggle.interactable = true; 
            cardScript.SetBarriersModeActiveCard(false);
        }
    }


    #region SetBuildingPower
    public void SetBPTooltipActive(bool isActive)
    {
        if (m_card == null)
        {
            return;
        }

        int cardId = m_card.GetComponent<CardScript>().m_cardInfo.Id;
        string bpTooltip = BuildingPower.GetBPTooltip(GameManager.current.GetBuildingPower(cardId), cardId);
        // The single & evaluates both sides. The tooltip is shown only when there is text and
        // isActive is true, and it is hidden in every other case.
        if (bpTooltip != "" & isActive)
        {
            m_tooltip.SetActive(true);
            m_tooltipText.text = bpTooltip;
        }
        else
        {
            m_tooltip.SetActive(false);
        }
    }

    void checkBP(int cardId)
    {
        // UNKNOWN means the card has no building power, which gives gotBP false and the title
        // NONE.
        BuildingPowerType type = GameManager.current.GetBuildingPower(cardId);
        if (type != BuildingPowerType.UNKNOWN)
        {
            gotBP = true;
            bpTitle = type.ToString();
        }
        else
        {
            gotBP = false;
            bpTitle = "NONE";
        }
    }
    #endregion

    #region New Tutorial Level
    public void BtnFaction_SelectCard(bool selected)
    {
        
        // GameManager.selectCard runs even when the slot has no card. The confirm button and the
        // selected image follow the selected flag, while the arrow shows the opposite.
        GameManager.current.selectCard();
       if (m_card != null)
        {
           
            btn_BlueprintConfirm.SetActive(selected);
            cardArrowF.SetActive(!selected);
            m_card.GetComponent<CardScript>().CardSelectedImg.SetActive(selected);
        }
     
    }

    public void BtnFaction_ConfirmCard()
    {
        // isSelected is set and the card is passed to FactionManager only when the slot holds a
        // card.
        if (m_card != null)
        {
            isSelected = true;
            CardScript c = m_card.GetComponent<CardScript>();
            FactionManager.instance.confirmCardHandler(c);
        }
    }

    public void SelectCardFPBox()
    {
        // Hides the arrow image on every slot-tagged object that has this component.
        foreach (GameObject objcard in GameObject.FindGameObjectsWithTag("Slot"))
        {
            if (objcard.GetComponent<BlueprintScript>() != null)
            {
                objcard.GetComponent<BlueprintScript>().cardArrowF.GetComponent<Image>().enabled = false;

            }
        }

        GameManager.current.ConfirmCardFPBox.SetActive(true);
        // The shared confirm box is given this slot's own onClick event, so confirming there runs
        // this slot's listeners, including CloseFPConfirmCardBox.
        GameManager.current.ConfirmCardFP.onClick = btn_BlueprintConfirm.GetComponent<Button>().onClick;
    }
    #endregion

    private void returnCard()
    {
        // AddToPool moves the card under the pool collector, so the next Update finds no child
        // card here and takes another one.
        CardPool.current.AddToPool(m_card);
    }
}
