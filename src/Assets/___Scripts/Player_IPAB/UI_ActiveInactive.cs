/*
 * Drives two kinds of UI item: a faction AP marker, whose background shows active or inactive and
 * whose arrows show a rise or fall, and an investor icon holding a player's portrait and name.
 * ResetHolder clears the icon and every overlay. FactionContributor puts on the closed overlay,
 * and FactionOpenContributor swaps it for the open one only on the named player's icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_ActiveInactive : MonoBehaviour
{
    [Header("Faction AP")]
    public Image m_background;
    public Sprite m_activeSprite;
    public Sprite m_inactiveSprite;
    public GameObject m_upArrow;
    public GameObject m_downArrow;
    public Color DefaultTextColor = Color.white;

    [Header("Investor Icon")]
    public Image m_portrait;
    public GameObject Blacken;
    public GameObject CloseContributor;
    public GameObject OpenContributor;
    public CardScript card;
    public string Holder = "";

    public void ChangeActive(bool active)
    {
        m_background.sprite = active ? m_activeSprite : m_inactiveSprite;
    }

    public void UpDownValue(bool up)
    {
        m_upArrow.SetActive(up);
        // Exactly one arrow shows afterwards.
        m_downArrow.SetActive(!up);
    }

    public void CloseAllFactionPower()
    {
        m_upArrow.SetActive(false);
        m_downArrow.SetActive(false);
    }

    public void setOffset(int index, float offsetX, float offsetY)
    {
        // index steps the item sideways, e.g. index 3 with offsetX 40 lands at x 120.
        GetComponent<RectTransform>().anchoredPosition = new Vector2(index * offsetX, offsetY);
    }

    public void setHolder(Sprite portrait, string playerName)
    {
        m_portrait.sprite = portrait;
        m_portrait.enabled = true;
        Holder = playerName;
    }

    public void ResetHolder()
    {
        m_portrait.sprite = null;
        m_portrait.enabled = false;
        Holder = "";
        card = null;
        Blacken.SetActive(false);
        CloseContributor.SetActive(false);
        OpenContributor.SetActive(false);
    }

    // Investors hidden by a Sneaky Takeover.
    public void FactionContributor()
    {
        CloseContributor.SetActive(true);
    }

    public void FactionOpenContributor(string playerName)
    {
        CloseContributor.SetActive(false);
        // Icons of other holders lose both overlays.
        OpenContributor.SetActive(Holder == playerName);
    }
}
