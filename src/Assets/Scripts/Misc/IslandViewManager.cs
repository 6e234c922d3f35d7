/*
 * Shows one island as a UI Image and swaps its sprite to the spriteSqc frame chosen by
 * updateTime's index.
 */
using UnityEngine;
using UnityEngine.UI;

public class IslandViewManager : MonoBehaviour
{
    public string islandName;
    public Image mImage;
    public Sprite[] spriteSqc;
    // Start is called before the first frame update
    void Start()
    {
        if (mImage == null)
        {
            mImage = GetComponent<Image>();
        }
    }

    public void updateTime(int index)
    {
        // index must lie within spriteSqc's bounds.
        mImage.sprite = spriteSqc[index];
    }
}
