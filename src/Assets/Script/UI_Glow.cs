/*
 * Pulses an image's alpha while the object is enabled. OnEnable runs justGlow at once and then
 * every second, and OnDisable cancels it. Each run builds a DOTween sequence that fades to full
 * over 0.5 s and then to zero over 0.5 s, so one cycle fills one interval.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UI_Glow : MonoBehaviour
{
    public Image mImage;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    /// <summary>
    /// With no image assigned, nothing is scheduled.
    /// </summary>
    private void OnEnable()
    {
        if (mImage != null)
        {
            InvokeRepeating("justGlow", 0, 1.0f);
        }
       
    }

    private void OnDisable()
    {
        if (mImage != null)
        {
            CancelInvoke("justGlow");
        }
       
    }

    public void justGlow()
    {
        var seq = DOTween.Sequence();
        seq.Append(mImage.DOFade(1f, 0.5f));
        seq.Append(mImage.DOFade(0f, 0.5f));
    }
}
