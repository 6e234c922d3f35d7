using UnityEngine;
using UnityEngine.UI;

public class TextChanger : MonoBehaviour
{
    public Font m_defaultFont;
    Text[] m_allTexts;
    /// <summary>
    /// Runs in Awake so existing child Text components get the font before their first draw.
    /// </summary>
    void Awake()
    {
        m_allTexts = gameObject.GetComponentsInChildren<Text>();
        for (int i = 0; i < m_allTexts.Length; i++)
        {
            m_allTexts[i].font = m_defaultFont;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
