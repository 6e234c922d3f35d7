/*
 * Panel that deactivates itself once its first child holds no entries.
 */
using UnityEngine;
using UnityEngine.UI;

public class TearDownPanelScript : MonoBehaviour
{
    public Transform m_teardownDistributionPanel;
    public Transform m_teardownReplacementDistributionPanel;
    public GameObject m_investorDistributionPrefab;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Checked every frame, so the panel closes as soon as the last entry under the first child
        // is removed; the object needs at least one child or GetChild(0) throws.
        if (transform.GetChild(0).childCount == 0)
        {
            gameObject.SetActive(false);
        }
    }

    public void SetUpDisplay(CardJson teardownBuilding, CardJson replacementBuilding)
    {
        
    }

    public void NetworkSetupDisplay(BuildingJson buildingInfo)
    {
       
    }

    public async void UpdateDisplay(BuildingJson buildingInfo)
    {
      
    }

    public void ResetDistributionDisplay(BuildingJson buildingInfo)
    {

    }

    public void DestroyDistributionDisplay()
    {

    }
}
