/*
 * Owns the pooled card objects and the two blueprint panels. Awake publishes the static current.
 * Start runs a coroutine that waits for BlueprintDatabase and for GameManager to finish loading,
 * then creates the cards in saved deck order, indexes them by card Id, builds the blueprint and
 * future-blueprint panels, marks cards already used by saved buildings and finally sets isReady.
 * Slots then take inactive cards with GetCard and give them back with AddToPool, while the
 * upcoming-card queries read positions in m_pool or in the collector's child order and treat the
 * first five as the current blueprints.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CardPool : MonoBehaviour
{
    public static CardPool current;

    /// <summary>
    /// Becomes true only at the end of Start_IE; until then the pool and the panel references may
    /// be empty or null.
    /// </summary>
    public bool isReady = false;

    // Pooling
    public int m_amountOfPooledObject = 45;

    public GameObject m_pooledObject;

    /// <summary>
    /// When true, GetCard creates a new card instead of returning null once every pooled card is
    /// active.
    /// </summary>
    public bool m_willGrow;

    public List<GameObject> m_pool;

    public GameObject m_blueprintSlotPrefab;
    public GameObject m_futureBlueprintSlotPrefab;

    public GameObject m_CardPoolCollector;

    //Optimisation purposes (Get card nearly instant) - This helps us get the gameobject cards instantly instead of going through the pool list
    private Dictionary<int, GameObject> cardDict;

    private GameObject blueprintsPanel;
    private GameObject futureBlueprintsPanel;

    // Start is called before the first frame update
 
    private void Awake()
    {
        // Set in Awake so that other components' Start methods can already reach the pool.
        current = this;
    }

    void Start()
    {
        StartCoroutine(Start_IE());
    }

    IEnumerator Start_IE()
    {
        // Read before the first yield, so GameManager.current must already exist when this Start
        // runs.
        m_CardPoolCollector = GameManager.current.m_cardPoolCollector;

        cardDict = new Dictionary<int, GameObject>();
        
        yield return null;

        // Waits for a parsed deck, then for GameManager to clear its loading flag, then one more
        // frame before reading.
        while (BlueprintDatabase.instance == null)
            yield return null;

        while (GameManager.current.m_justLoadedGame)
            yield return null;

        yield return null;

        // The JsonUtility round trip produces new card objects, separate from those in
        // BlueprintDatabase's deck.
        Deck temp = JsonUtility.FromJson<Deck>(JsonUtility.ToJson(BlueprintDatabase.instance.m_deckJson));

        // Each Decks entry is an index into the Card list, so the pool follows the saved deck
        // order: if Decks begins with 7 and 2, the first pooled card holds Card[7]. Decks needs at
        // least m_amountOfPooledObject entries, and each card Id must be unique or cardDict.Add
        // throws.
        for (int i = 0; i < m_amountOfPooledObject; i++)
        {
            GameObject tmp = Instantiate(m_pooledObject);
            tmp.transform.SetParent(m_CardPoolCollector.transform);
            tmp.SetActive(false);
            tmp.GetComponent<CardScript>().m_cardInfo = temp.Card[GameManager.current.m_dataJson.Decks[i]];
            tmp.GetComponent<CardScript>().UpdateCardDetails();
            m_pool.Add(tmp);
            cardDict.Add(tmp.GetComponent<CardScript>().m_cardInfo.Id, tmp);
        }

        // The prefab's anchored position is read first and set again after SetParent, because
        // SetParent keeps the world position by default. As the first sibling, the panel draws
        // behind the canvas's other children.
        Vector3 pos = m_blueprintSlotPrefab.GetComponent<RectTransform>().anchoredPosition3D;
        blueprintsPanel = Instantiate(m_blueprintSlotPrefab);
        GameManager.current.SelectBluePrint = blueprintsPanel.GetComponentInChildren<AudioSource>();
        blueprintsPanel.transform.SetParent(GameObject.Find("ResizeableCanvas").transform);
        blueprintsPanel.transform.SetAsFirstSibling();
        blueprintsPanel.GetComponent<RectTransform>().anchoredPosition3D = pos;
        blueprintsPanel.transform.localScale = Vector3.one;

        Vector3 futureBPPanelPos = m_futureBlueprintSlotPrefab.GetComponent<RectTransform>().anchoredPosition3D;
        // The future panel is built the same way but starts hidden.
        futureBlueprintsPanel = Instantiate(m_futureBlueprintSlotPrefab);
        futureBlueprintsPanel.transform.SetParent(GameObject.Find("ResizeableCanvas").transform);
        futureBlueprintsPanel.GetComponent<RectTransform>().anchoredPosition3D = futureBPPanelPos;
        futureBlueprintsPanel.transform.localScale = Vector3.one;
        futureBlueprintsPanel.SetActive(false);

        Debug.Log(GameManager.current.m_dataJson.Buildings.Count);
        Debug.Log(current.m_pool.Count);
        // Adjust the blueprint card and building according to the data json
        for (int i = 0; i < GameManager.current.m_dataJson.Buildings.Count; i++)
        {
            if (GameManager.current.m_dataJson.Buildings[i].CardDetails.Id != -1)
            {
                for (int j = 0; j < current.m_pool.Count; j++)
                {
                    if (current.m_pool[j].GetComponent<CardScript>().m_cardInfo.Id == GameManager.current.m_dataJson.Buildings[i].CardDetails.Id)
                    {
                        current.m_pool[j].GetComponent<CardScript>().m_selected = true;
                        break;
                    }
                }

                if(GameManager.current.m_slots[i].m_cardRef == null)
                {
                    GameManager.current.m_slots[i].SetupBuilding();
                }
            }
        }

        if (!GameManager.current.IsAdmin)
        {
            Player.current.UpdateIncomeBasedOnBuilding();
            Player.current.UpdatePlayerDetails();
            GameManager.current.UpdateFutureBlueprintsButton();
        }

        isReady = true;
    }

    /// <summary>
    /// Inactive cards are moved one after another to the end of the collector in Decks order, while
    /// active children keep their places. This order matters because ShowUpcomingCards reads the
    /// collector's first five children.
    /// </summary>
    public void ArrangeCards()
    {
        foreach(int i in GameManager.current.m_dataJson.Decks)
        {
            if (cardDict.ContainsKey(i) && !cardDict[i].activeSelf)
            {
                cardDict[i].transform.SetParent(m_CardPoolCollector.transform);
                cardDict[i].transform.SetAsLastSibling();
            }
        }
    }
    // Update is called once per frame    

    void Update()
    {
        
    }

    /// <summary>
    /// Linear scan for the first inactive card; the caller activates it to mark it as taken. A card
    /// created by growth is added to m_pool but not to cardDict, and gets no parent or card info
    /// here.
    /// </summary>
    public GameObject GetCard()
    {
        for (int i = 0; i < m_pool.Count; i++)
        {
            if (!m_pool[i].activeSelf)
            {
                return m_pool[i];
            }
        }

        if (m_willGrow)
        {
            GameObject temp = Instantiate(m_pooledObject);
            m_pool.Add(temp);
            return temp;
        }

        return null;
    }

    /// <summary>
    /// Throws KeyNotFoundException if the Id is not in cardDict, for example after RemoveFromPool;
    /// returns null while that card is active.
    /// </summary>
    public GameObject GetCard(int id)
    {
        if (!cardDict[id].activeSelf)
        {
            return cardDict[id];
        }

        return null;
    }
    /// <summary>
    /// Removes the card from both the list and the Id index; the object itself is neither destroyed
    /// nor moved.
    /// </summary>
    public void RemoveFromPool(GameObject poolObj)
    {
        m_pool.Remove(poolObj);
        cardDict.Remove(poolObj.GetComponent<CardScript>().m_cardInfo.Id);
    }

    /// <summary>
    /// Adding the same card twice leaves the list and index unchanged, but the card is always moved
    /// under GameManager's collector. It is not deactivated here.
    /// </summary>
    public void AddToPool(GameObject poolObj)
    {
        Debug.Log("Card Pool - Add to Pool: " + poolObj.name);
        if (!m_pool.Contains(poolObj))
        {
            m_pool.Add(poolObj);
            int id = poolObj.GetComponent<CardScript>().m_cardInfo.Id;
            if (!cardDict.ContainsKey(id))
            {
                cardDict.Add(id, poolObj);
            }
        }

        poolObj.transform.SetParent(GameManager.current.m_cardPoolCollector.transform);
        
    }

    public List<int> GetUpcomingCards(int numberOfCards)
    {
        List<int> cardIdList = new List<int>();
        // For example, numberOfCards 5 with 45 pooled cards reads indices 5 to 9, and with only 7
        // cards it reads just 5 and 6.
        for (int i = 5; i < Math.Min(numberOfCards + 5, m_pool.Count); i++) // the first 5 cards are the blueprint 
        {
            cardIdList.Add(m_pool[i].GetComponent<CardScript>().m_cardInfo.Id);
        }
        return cardIdList;
    }

    public List<int> GetUpcomingCardsOfFaction(FactionType factionType)
    {
        List<int> cardIdList = new List<int>();
        // Scans the whole pool, including the first five and any active cards, and compares
        // MainAllegiance with the faction's enum value.
        for (int i = 0; i < m_pool.Count; i++)
        {
            if(m_pool[i].GetComponent<CardScript>().m_cardInfo.MainAllegiance == (int)factionType)
            cardIdList.Add(m_pool[i].GetComponent<CardScript>().m_cardInfo.Id);
        }
        return cardIdList;
    }

    public void UpdateAllCardDetails()
    {
        for (int i = 0; i < m_pool.Count; i++)
        {
            m_pool[i].GetComponent<CardScript>().UpdateCardDetails();
        }
    }

    public void ShowUpcomingCards(List<int> upcomingCardIds)
    {
        // Works as a toggle: an open future panel is closed and the blueprint panel comes back.
        // Otherwise the requested Ids are looked for among the collector's first five children,
        // and only if some match are they shown in the future panel in place of the blueprints.
        if (futureBlueprintsPanel.activeInHierarchy)
        {
            futureBlueprintsPanel.SetActive(false);
            blueprintsPanel.SetActive(true);
        }
        else
        {
            List<int> ids = new List<int>();
            // the first 5 cards are the blueprint 
            for (int i = 0; i < Math.Min(5, m_CardPoolCollector.transform.childCount); i++)
            {
                if (upcomingCardIds.Contains(m_CardPoolCollector.transform.GetChild(i).GetComponent<CardScript>().m_cardInfo.Id))
                {
                    ids.Add(m_CardPoolCollector.transform.GetChild(i).GetComponent<CardScript>().m_cardInfo.Id);
                }
            }

            if (ids.Count == 0) return;

            if (!futureBlueprintsPanel.activeInHierarchy)
            {
                futureBlueprintsPanel.GetComponent<FutureBlueprintsPanel>().SetFutureDisplay(ids);
                futureBlueprintsPanel.SetActive(true);
                blueprintsPanel.SetActive(false);
            }
        }
    }

    public bool CheckUpcomingCards(List<int> visibleCards)
    {
        // Returns true as soon as any of the five cards after the current blueprints in m_pool is
        // visible; an empty visibleCards gives false.
        List<int> next5Cards = GetUpcomingCards(5);

        foreach (int i in next5Cards)
        {
            if (visibleCards.Contains(i))
            {
                return true;
            }
        }
            
        return false;
    }

    public void SetFutureBlueprintsPanelActive(bool isActive)
    {
        // Both panels are null until Start_IE builds them, so earlier calls are ignored. The two
        // panels are always set to opposite states.
        if (futureBlueprintsPanel == null || blueprintsPanel == null)
        {
            return;
        }

        futureBlueprintsPanel.SetActive(isActive);
        blueprintsPanel.SetActive(!isActive);
    }
}
