/*
 * Plays the wheel-spin presentation for a result. The panel flies toward the screen centre and
 * grows, the animator runs the clip chosen for the result, and the panel then shrinks and returns
 * to its cached start position. SpinTheWheel builds the whole timeline, and SpinWheelAnimation is
 * its mid-point callback.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class SocialWheelUIPanel : MonoBehaviour
{
    public static SocialWheelUIPanel current;
    public Animator m_animator;
    private Vector3 originalPos;

    public float tweenTime = 1.5f;
    public float wheelSpinTime = 2.5f;

    void Awake()
    {
        current = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        originalPos = GetComponent<RectTransform>().position;
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SpinWheelAnimation()
    {
        m_animator.enabled = true;
    }

    public void SpinTheWheel(int resultOfWheel)
    {
        m_animator.runtimeAnimatorController = null;
        if (resultOfWheel > (int)SocialType.DONATIONS)
        {
            // Results past DONATIONS reuse the DONATIONS controller; results are expected to be
            // non-negative indices into wheelSpin.
            m_animator.runtimeAnimatorController = GameManager.current.wheelSpin[(int)SocialType.DONATIONS];
        }
        else
            m_animator.runtimeAnimatorController = GameManager.current.wheelSpin[resultOfWheel];

        // Kept disabled so the clip starts only when the sequence calls SpinWheelAnimation.
        m_animator.enabled = false;

        Sequence allAnimations = DOTween.Sequence();
        allAnimations.Append(gameObject.transform.DOMove(new Vector3(Screen.width / 2 - 10, Screen.height / 2 + 50, 0), tweenTime));
        allAnimations.Insert(0, gameObject.transform.DOScale(new Vector3(1.5f, 1.5f), tweenTime));

        allAnimations.AppendCallback(() => SpinWheelAnimation());
        allAnimations.AppendInterval(wheelSpinTime);
        allAnimations.Append(gameObject.transform.DOScale(new Vector3(1f, 1f), tweenTime));
        // With the defaults, the spin starts at 1.5 s, and the panel shrinks and moves back from
        // 4.0 s to 5.5 s.
        allAnimations.Insert(tweenTime + wheelSpinTime, gameObject.transform.DOMove(originalPos, tweenTime));

    }

}
