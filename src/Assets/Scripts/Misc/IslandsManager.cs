/*
 * Chooses which three islands are shown and drives their sprite frames. allIslands is filled from
 * this object's children by an editor context-menu command. InitiateIsland hides all of them, then
 * picks the center island, two others and their board objects according to a layout number, and
 * marks itself ready so later calls do nothing. updateTime forwards a frame index to each island
 * in the chosen set, so InitiateIsland must have run first.
 */
using System.Collections.Generic;
using UnityEngine;

public class IslandsManager : MonoBehaviour
{
    /// <summary>
    /// Set once a layout is chosen; while true, InitiateIsland returns without changing anything.
    /// </summary>
    public bool ready;
    public List<IslandViewManager> allIslands;
    public List<IslandViewManager> curIslands;

    [SerializeField]
    private IslandViewManager CenterIsland;

    [SerializeField]
    private IslandViewManager PopularityIsland;
    [SerializeField]
    private GameObject PopularityIsland_board;

    [SerializeField]
    private IslandViewManager SocialIsland;
    [SerializeField]
    private GameObject SocialIsland_board;

    [SerializeField]
    private IslandViewManager DI_PopularityIsland;
    [SerializeField]
    private GameObject DI_PopularityIsland_board;

    [SerializeField]
    private IslandViewManager DI_SocialIsland;
    [SerializeField]
    private GameObject DI_SocialIsland_board;

    private void Awake()
    {
    }

    /// <summary>
    /// Runs from the inspector's context menu rather than at runtime, and collects the direct
    /// children that carry an IslandViewManager, in child order.
    /// </summary>
    [ContextMenu("Get Full List")]
    public void editorUse_getAllChild()
    {
        allIslands = new List<IslandViewManager>();
        allIslands.Clear();
        for (int index = 0; index < transform.childCount; index++)
        {
            if (transform.GetChild(index).GetComponent<IslandViewManager>() != null)
            {
                allIslands.Add(transform.GetChild(index).GetComponent<IslandViewManager>());
            }
        }
    }

    public void InitiateIsland(int inputIndex)
    {
        Debug.Log("InitiateIsland");

        // Only the first call takes effect, so a later call with a different layout number is
        // ignored.
        if(ready)
        {
            return;
        }
        for (int index = 0; index < allIslands.Count; index++)
        {
            allIslands[index].gameObject.SetActive(false);
        }

        curIslands = new List<IslandViewManager>();
        curIslands.Clear();
        // Layout 1 swaps the popularity island for its DI version and layout 2 swaps the social
        // island. Any other number, including 0, shows the plain popularity and social islands,
        // each with its own board.
        switch (inputIndex)
        {
            case 1:
                curIslands.Add(CenterIsland);
                curIslands.Add(SocialIsland);
                curIslands.Add(DI_PopularityIsland);
                SocialIsland_board.SetActive(true);
                DI_SocialIsland_board.SetActive(false);
                PopularityIsland_board.SetActive(false);
                DI_PopularityIsland_board.SetActive(true);
                break;
            case 2:
                curIslands.Add(CenterIsland);
                curIslands.Add(PopularityIsland);
                curIslands.Add(DI_SocialIsland);
                SocialIsland_board.SetActive(false);
                DI_SocialIsland_board.SetActive(true);
                PopularityIsland_board.SetActive(true);
                DI_PopularityIsland_board.SetActive(false);
                break;
            default:
                curIslands.Add(CenterIsland);
                curIslands.Add(PopularityIsland);
                curIslands.Add(SocialIsland);
                SocialIsland_board.SetActive(true);
                DI_SocialIsland_board.SetActive(false);
                PopularityIsland_board.SetActive(true);
                DI_PopularityIsland_board.SetActive(false);
                break;
        }
        for (int index = 0; index < curIslands.Count; index++)
        {
            curIslands[index].gameObject.SetActive(true);
        }

        ready = true;
    }

    public void updateTime(int index)
    {
        // curIslands is null until InitiateIsland has run.
        for (int count = 0; count < curIslands.Count; count++)
        {
            curIslands[count].updateTime(index);
        }
    }
}
