/*
 * Each time the object is enabled, shows the arrow matching GameManager's diIslandState: 1 shows
 * social, 2 shows popular, and any other value leaves both arrows unchanged.
 */
using UnityEngine;

public class UI_IslandArrowManager : MonoBehaviour {
    public GameObject socialArrow;
    public GameObject popularArrow;

    private void OnEnable()
    {
        if (GameManager.current.m_dataJson.diIslandState == 1)
        {
            popularArrow.SetActive(false);
            socialArrow.SetActive(true);
        }
        else if (GameManager.current.m_dataJson.diIslandState == 2)
        {
            popularArrow.SetActive(true);
            socialArrow.SetActive(false);
        }
    }
}
