/*
 * Drives a faction power panel, showing remaining uses and sending a use request through a
 * confirmation box. The RED faction keeps three separate counters, one per martial sub-skill.
 * Selecting a sub-skill switches which counter is shown, highlights its button and records it as
 * the sub-skill passed to FactionPowerActivation. refreshUI_Purple switches the loan panel and pay
 * button between three states based on the purple statuses it is given.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class UI_FactionInfo : MonoBehaviour
{
    public Text UsesLeftTxt;
    public Button Usebtn;
    public GameObject PayBtn;
    public List<Button> SkillButton;
    public List<GameObject> SkillDescription;
    public Sprite UnActiveBtn;
    public Sprite ActiveBtn;
    /// <summary>
    /// Index of the chosen sub-skill. It starts at 0 and is sent with every activation request.
    /// </summary>
    int selectedMartial;
    public int LoanLeft;
    public int TotalLoanReplace,TotalLoanInvest;
    public Text LeftLoan;
    public Text LoanTotal;
    public GameObject LoanPanel;

    public int isAlgMain;
    public int FactionAlg;
    int Martial1, Martial2, Martial3;


    void Awake()
    {
        // PayBtn is optional. When present, it starts hidden and its click is wired once to pay
        // the loan.
        if (PayBtn != null)
        {
            PayBtn.SetActive(false);
            PayBtn.GetComponent<Button>().onClick.RemoveAllListeners();
            PayBtn.GetComponent<Button>().onClick.AddListener(() =>
            {
                activateFactionPay();
            });
        }
    }
    public void CheckUsesLeft(int chance)
    {
        // The singular "USE" is used for both 0 and 1, so 2 gives "- 2 USES LEFT -". A count of 0
        // also disables the use button.
        if (chance == 1 || chance == 0)
        {
            UsesLeftTxt.text = "- " + chance.ToString() + " USE LEFT -";
        }
        else
        {
            UsesLeftTxt.text = "- " + chance.ToString() + " USES LEFT -";
        }
        if (chance == 0)
        {
            Usebtn.interactable = false;
        }
        else
        {
            Usebtn.interactable = true;
        }
    }

    public void UpdateUsageFromPlayerData(List<int> usageList)
    {
        // RED needs at least three entries in usageList, one per sub-skill, and reselects the
        // first sub-skill. Other factions read only the first entry.
        if (FactionAlg == (int)FactionType.RED)
        {
            Martial1 = usageList[0];
            Martial2 = usageList[1];
            Martial3 = usageList[2];
            GetMartialUseLeft(0);
            return;
        }
        // Check Usage-Limit
        int chance = usageList[0];
        CheckUsesLeft(chance);
    }

    public void activateFactionPower()
    {
        FactionManager.instance.FactionPowerActivation(FactionAlg, selectedMartial);
    }
    public void activateFactionPay()
    {
        FactionManager.instance.purpleFaction_PayLoan();
    }
    public void afterUsedPower()
    {
        UI_FactionPower.instance.ChoosePower(GetComponent<UI_FactionInfo>());
    }

    public void GetMartialUseLeft(int i)
    {
        if (i == 0)
        {
            CheckUsesLeft(Martial1);
        }
        else if (i == 1)
        {
            CheckUsesLeft(Martial2);
        }
        else
        {
            CheckUsesLeft(Martial3);
        }

        selectedMartial = i;

        UpdateSubSkillBtn(i);
    }

    /// <summary>
    /// Resets every button to the inactive sprite, colour and x of 25, and hides all descriptions.
    /// It then shifts the selected button to x of -5 and shows its description. The index i must be
    /// valid in both lists.
    /// </summary>
    void UpdateSubSkillBtn(int i)
    {
        Debug.Log("Update Sub Skill: " + i.ToString());

        foreach (Button btn in SkillButton)
        {
            //Reset Description Title Color and Btn Sprite.
            btn.GetComponentInChildren<Text>().color = UI_FactionPower.instance.GetColor("#A87F67");
            btn.GetComponent<Image>().sprite = UnActiveBtn;
            btn.transform.localPosition = new Vector3(25, btn.transform.localPosition.y, 0);
        }

        foreach (GameObject tmp in SkillDescription)
        {
            tmp.SetActive(false);
        }

        SkillButton[i].transform.localPosition = new Vector3(-5, SkillButton[i].transform.localPosition.y, 0);
        SkillButton[i].GetComponent<Image>().sprite = ActiveBtn;
        SkillButton[i].GetComponentInChildren<Text>().color = UI_FactionPower.instance.GetColor("#F4EDD3");
        SkillDescription[i].SetActive(true);
    }

    public void refreshUI_Purple(Status purpleStatus,Status purpleFailedStatus )
    {
        // A live loan status shows the loan panel, the pay button and the second description. A
        // missing loan status shows the first description, and if a failed status exists the use
        // button is hidden as well.
        if (purpleStatus != null)//Normal Power Descriptions
        {
            SkillDescription[0].SetActive(false);
            SkillDescription[1].SetActive(true);

            LeftLoan.text = purpleStatus.m_variable[1].ToString();
            LoanTotal.text = "/" + purpleStatus.m_variable[0];
            LoanPanel.SetActive(true);
            LeftLoan.text = LoanLeft.ToString();
            PayBtn.SetActive(true);
        }
        else if(purpleFailedStatus == null)
        {
            SkillDescription[0].SetActive(true);
            SkillDescription[1].SetActive(false);
            LoanPanel.SetActive(false);
            PayBtn.SetActive(false);
        }
        else
        {
            SkillDescription[0].SetActive(true);
            SkillDescription[1].SetActive(false);
            LoanPanel.SetActive(false);
            Usebtn.gameObject.SetActive(false);
            PayBtn.SetActive(false);
        }
    }

    //Faction POwer
    public void Btn_Use()
    {
        UI_FactionPower.instance.ConfirmationBox.SetActive(true);
        // Old listeners are cleared so repeated clicks do not stack handlers. The power is
        // activated before the box closes, in the order the listeners are added.
        UI_FactionPower.instance.ConfirmUsePowerBtn.onClick.RemoveAllListeners();
        UI_FactionPower.instance.ConfirmUsePowerBtn.onClick.AddListener(() =>
        {
            activateFactionPower();
        });
        UI_FactionPower.instance.ConfirmUsePowerBtn.onClick.AddListener(() =>
        {
            UI_FactionPower.instance.CloseConfirmationBox();
        });
    }
}
