/*
 * Drives one allegiance indicator in the UI. SetAsMain or SetAsSecond sets a flag, shows the
 * highlight image and writes the count text, and updateValue later rewrites only the text. Hover
 * and MoveAway show and hide the tooltip panel picked by those flags, and SetActive toggles the
 * count and the icon together.
 */
using UnityEngine;
using UnityEngine.UI;

public class AllengianceManager : MonoBehaviour
{
    public GameObject ActiveImage;
    public GameObject Icon;
    public Text Count;

    public bool isMain;
    public bool isSecondary;

    public GameObject MainAllengiance;
    public GameObject SecondAllengiance;

    public void SetAsMain(string algCount)
    {
        isMain = true;
        ActiveImage.SetActive(true);
        Count.text = algCount;
    }

    public void SetAsSecond(string algCount)
    {
        isSecondary = true;
        ActiveImage.SetActive(true);
        Count.text = algCount;
    }

    public void updateValue(string algCount)
    {
        Count.text = algCount;
    }

    public void Hover()
    {
        // Main wins when both flags are set, so a slot marked by both calls only shows the main
        // panel. With neither flag set, nothing is shown.
        if (isMain)
        {
            MainAllengiance.SetActive(true);
            MainAllengiance.transform.position = Input.mousePosition + new Vector3(-200, 15);
        }
        else if (isSecondary)
        {
            SecondAllengiance.SetActive(true);
            SecondAllengiance.transform.position = Input.mousePosition + new Vector3(-200, 15);
        }
    }
    public void MoveAway()
    {
        if (isMain)
        {
            MainAllengiance.SetActive(false);
        }
        else if (isSecondary)
        {
            SecondAllengiance.SetActive(false);
        }
    }

    public void SetActive(bool isActive)
    {
        GameUtils.SetActive(Count, isActive, true);
        GameUtils.SetActive(Icon, isActive);
    }
}
