/*
 * Plays three splash images in a DOTween sequence. Each waits m_splashShowRate seconds and then
 * fades to transparent over m_splashFadeRate seconds. Each fade's completion callback hides that
 * image and shows the next, and after the last fade the LobbyRemake scene loads.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class SplashScreenManager : MonoBehaviour
{
    public GameObject m_splashScreenBG;
    public GameObject m_unitySplash;
    public GameObject m_brivarixSplash;
    public GameObject m_zaltarelSplash;

    public float m_splashShowRate = 1.0f;
    public float m_splashFadeRate = 1.5f;

    Sequence m_splashSequence;

    // Start is called before the first frame update
    void Start()
    {
        
        m_splashSequence = DOTween.Sequence();
        // With the default rates the sequence lasts 3 × (1 + 1.5) = 7.5 seconds before the lobby
        // loads.
        m_splashSequence.AppendInterval(m_splashShowRate)
        .Append(m_unitySplash.GetComponent<Image>().DOFade(0, m_splashFadeRate).OnComplete(() => UnitySplashDone()))
        .AppendInterval(m_splashShowRate)
        .Append(m_brivarixSplash.GetComponent<Image>().DOFade(0, m_splashFadeRate).OnComplete(() => BrivaRixSplashDone()))
        .AppendInterval(m_splashShowRate)
        .Append(m_zaltarelSplash.GetComponent<Image>().DOFade(0, m_splashFadeRate).OnComplete(() => ZaltaRelSplashDone()));
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// The next splash is activated only here, so it stays off while the previous one fades.
    /// </summary>
    private void UnitySplashDone()
    {
        m_unitySplash.SetActive(false);
        m_brivarixSplash.SetActive(true);
    }

    private void BrivaRixSplashDone()
    {
        m_brivarixSplash.SetActive(false);
        m_zaltarelSplash.SetActive(true);
    }

    private void ZaltaRelSplashDone()
    {
        m_zaltarelSplash.SetActive(false);
        Application.LoadLevel("LobbyRemake");
    }
}
