/*
 * Keeps the gameplay sound effects as a scene-wide instance in current and plays them on request.
 * Each frame, Update copies the SFX slider value into every child AudioSource and counts
 * completeTimer down. CompleteBuildingSFX uses that timer so the completion sound plays at most
 * once per two seconds, and it is also held back after the owl or rooster sound.
 */
using UnityEngine;

public class SFXManagerGamePlay : MonoBehaviour
{
    public static SFXManagerGamePlay current;
    public AudioSource m_invalidAction;
    public AudioSource m_invest;
    public AudioSource m_teardownInvest;
    public AudioSource m_completeBuilding;
    public AudioSource m_teardownBuilding;
    public AudioSource m_buttonClick;

    public AudioSource m_roosterSFX;
    public AudioSource m_owlSFX;

    float timerInterval = 2f;
    public float completeTimer;

    /// <summary>
    /// Starting the timer full keeps the completion sound silent for the first two seconds.
    /// </summary>
    void Awake()
    {
        current = this;
        completeTimer = timerInterval;
    }

    void Start()
    {
    }
    void Update()
    {
        // Without a GameManager nothing runs, so volumes stay as they were and the completion
        // timer stays frozen.
        if(GameManager.current != null){
            foreach (Transform child in transform)
            {
                if(child.gameObject.GetComponent<AudioSource>() != null){
                    child.gameObject.GetComponent<AudioSource>().volume = GameManager.current.SFXSlider.value;
                }
            }

            if(completeTimer > 0){
                completeTimer -= Time.deltaTime;
            }
        }
    }

    public void InvestSFX(){
        m_invest.Play();
    }

    public void TeardownInvestSFX(){
        m_teardownInvest.Play();
    }

    /// <summary>
    /// A call within two seconds of the last completion, owl or rooster sound is dropped, not
    /// queued.
    /// </summary>
    public void CompleteBuildingSFX(){
        if(completeTimer <= 0){
            Debug.Log("Complete Building");
            m_completeBuilding.Play();
            completeTimer = timerInterval;
        }
        
    }

    public void TeardownBuildingSFX(){
        m_teardownBuilding.Play();
    }

    public void InvalidActionSFX(){
        m_invalidAction.Play();
    }

    public void ButtonClickSFX(){
        m_buttonClick.Play();
    }

    public void OwlSFX(){
        m_owlSFX.Play();
        completeTimer = timerInterval;
    }
    public void RoosterSFX(){
        m_roosterSFX.Play();
        completeTimer = timerInterval;
    }

}
