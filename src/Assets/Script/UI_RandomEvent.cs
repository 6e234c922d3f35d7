/*
 * Shows the earthquake event panel and a blocker over the struck district. earthQuake fills and
 * opens the panel only on the first call after reset, but every call picks a blocker from a
 * case-insensitive part of the name, testing "pop", then "soci", then "start". reset closes the
 * panel, hides all three blockers and re-arms the title.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class UI_RandomEvent : MonoBehaviour
{
    public static UI_RandomEvent instance;
    public GameObject mainPanelObj;
    public Text eventSubTitle;
    bool panelActivated = false;
    public GameObject earthQuakeBlocker_startup;
    public GameObject earthQuakeBlocker_social;
    public GameObject earthQuakeBlocker_popularity;

    // Start is called before the first frame update
    void Start()
    {
        // Assigned in Start rather than Awake, so other scripts that reach instance before this
        // object's first frame will find it null.
        instance = this;
    }

    public void earthQuake(string islandName)
    {
        if (!panelActivated)
        {
            // For example, "Social" produces "Earthquake", "strikes" and "Social district!" on
            // three lines.
            eventSubTitle.text = "Earthquake\n strikes\n" + islandName + " district!";
            mainPanelObj.SetActive(true);
            panelActivated = true;
        }
        // A name matching none of the three parts leaves the blockers as they were.
        if (islandName.ToLower().Contains("pop"))
        {
            earthQuakeBlocker_startup.SetActive(false);
            earthQuakeBlocker_social.SetActive(false);
            earthQuakeBlocker_popularity.SetActive(true);
        }
        else if (islandName.ToLower().Contains("soci"))
        {
            earthQuakeBlocker_startup.SetActive(false);
            earthQuakeBlocker_social.SetActive(true);
            earthQuakeBlocker_popularity.SetActive(false);
        }
        else if (islandName.ToLower().Contains("start"))
        {
            earthQuakeBlocker_startup.SetActive(true);
            earthQuakeBlocker_social.SetActive(false);
            earthQuakeBlocker_popularity.SetActive(false);
        }
    }
    public void reset(){
        panelActivated = false;
        mainPanelObj.SetActive(false);
        earthQuakeBlocker_startup.SetActive(false);
        earthQuakeBlocker_social.SetActive(false);
        earthQuakeBlocker_popularity.SetActive(false);
    }
}
