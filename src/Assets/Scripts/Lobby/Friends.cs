using UnityEngine;
using UnityEngine.UI;

public class Friends : MonoBehaviour
{
    private Text m_friendsText;
    private string m_name;

    // Start is called before the first frame update
    void Start()
    {

        m_friendsText = gameObject.GetComponentInChildren<Text>();

    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetDisplay(string name)
    {
        // Looked up again because SetDisplay can be called before Start has run, when
        // m_friendsText is still unset.
        m_friendsText = gameObject.GetComponentInChildren<Text>();
        m_name = name;
        m_friendsText.text = m_name;
    }


}
