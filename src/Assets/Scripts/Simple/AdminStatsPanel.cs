/*
 * Totals the victory points that each of seven allegiances gets from completed buildings in the
 * current game data, then writes each total to its matching display.
 */
using UnityEngine;

public class AdminStatsPanel : MonoBehaviour
{

    public AllengianceManager[] AllengiancePower;
    public int[] m_allegiancesCount;

    public static AdminStatsPanel current;
    private void Awake()
    {
        current = this;
    }

    public void UpdateUIDisplay()
    {
        // The array is recreated on every call, so totals never add up across calls. Each
        // building's AllegiancesVictoryPoint needs at least 7 entries, and AllengiancePower may
        // hold at most 7.
        m_allegiancesCount = new int[7];
        
        for (int i = 0; i < m_allegiancesCount.Length; i++) {
            for (int j = 0; j < GameManager.current.m_dataJson.Buildings.Count; j++) {
                if (GameManager.current.m_dataJson.Buildings[j].Completed == 1) {
                    m_allegiancesCount[i] += GameManager.current.m_dataJson.Buildings[j].CardDetails.AllegiancesVictoryPoint[i];
                }
            }
        }

        for (int i = 0; i < AllengiancePower.Length; ++i) {
            AllengiancePower[i].updateValue(m_allegiancesCount[i].ToString());
        }
    }
}
