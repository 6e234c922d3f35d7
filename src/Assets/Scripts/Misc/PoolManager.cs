using System.Collections.Generic;
using UnityEngine;

public class PoolManager : MonoBehaviour
{
    public static PoolManager current;

    public GameObject m_coinPrefab;
    List<GameObject> m_coinPool = new List<GameObject>();

    void Awake()
    {
        current = this;
    }

    // A coin that is back in the pool (inactive), or a new one.
    public GameObject GetCoin()
    {
        GameObject coin = m_coinPool.Find(x => x != null && !x.activeSelf);
        if (coin == null)
        {
            coin = Instantiate(m_coinPrefab, transform);
            coin.SetActive(false);
            m_coinPool.Add(coin);
        }
        return coin;
    }
}
