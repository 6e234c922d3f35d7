using UnityEngine;
using UnityEngine.UI;

public class Cloud : MonoBehaviour
{
    private RectTransform m_rectTransform;
    // Start is called before the first frame update
    void Start()
    {
        m_rectTransform = GetComponent<RectTransform>();
    }

    // Update is called once per frame
    void Update()
    {
        Vector2 currPos = m_rectTransform.anchoredPosition;

        // Past -1800 the cloud wraps to 1800 and re-enters from the right; it then drifts left at
        // 50 units per second.
        if (currPos.x < -1800)
        {
            currPos.x = 1800;
            m_rectTransform.anchoredPosition = currPos;
        }

        currPos.x -= 50 * Time.deltaTime;
        m_rectTransform.anchoredPosition = currPos;


    }
}
