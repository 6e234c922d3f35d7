using UnityEngine;

public class JumpingCoinScript : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Returning to the pool only deactivates the object; reuse depends on it being activated
    /// again.
    /// </summary>
    public void PushCoinBackToPool()
    {
        this.gameObject.SetActive(false);
    }
}
