/*
 * Swaps the checkbox image to m_sprites[1] when the toggle is on and to m_sprites[0] when it is
 * off, so the array needs at least two sprites.
 */
using UnityEngine;
using UnityEngine.UI;

public class FriendsCheckBox : MonoBehaviour
{
    public Sprite[] m_sprites;
    public Toggle m_toggle;
    public Image m_image;
    
    public void ToggleCheckBox()
    {
        if(m_toggle.isOn)
        {
            m_image.sprite = m_sprites[1];
        }
        else
        {
            m_image.sprite = m_sprites[0];
        }
    }
}
