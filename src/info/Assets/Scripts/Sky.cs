/*
 * Scrolls two cloud images left each frame and jumps each one forward once it moves past the left
 * edge, which gives an endless cloud strip. It also swaps the sky, cloud and island sprites to a
 * time-of-day index. Those sprites come from the GameManager arrays for normal play and from the
 * TutorialManager arrays in the tutorial.
 */
using UnityEngine;
using UnityEngine.UI;

public class Sky : MonoBehaviour
{
    public Image m_skyBackground;
    public Image m_clouds;
    public GameObject m_movingClouds;
    public GameObject m_movingClouds2;
    public Image m_islands;
    public float m_cloudSpeed = 0.05f;

    Vector2 backPosition;
    // Start is called before the first frame update
    void Start()
    {
        backPosition = m_movingClouds2.transform.position;
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 position = m_movingClouds.transform.position;
        // The step is deltaTime times speed, so the rate does not depend on frame rate. At speed
        // 0.05 and 60 fps, each strip moves about 0.00083 units per frame, or 0.05 per second.
        position = new Vector3(Time.deltaTime * m_cloudSpeed, 0);
        m_movingClouds.transform.position -= position;

        Vector3 position2 = m_movingClouds2.transform.position;
        position2 = new Vector3(Time.deltaTime * m_cloudSpeed, 0);
        m_movingClouds2.transform.position -= position2;

        // Both checks use the first strip's width. A jump of two widths puts a strip one width
        // past its partner when both strips are equal in width and side by side. For example, with
        // width 100, x of -101 becomes 99.
        if (m_movingClouds.transform.position.x < -m_movingClouds.GetComponent<RectTransform>().rect.width)
        {
            m_movingClouds.transform.position += new Vector3(m_movingClouds2.GetComponent<RectTransform>().rect.width * 2, 0);
        }
        if (m_movingClouds2.transform.position.x < -m_movingClouds.GetComponent<RectTransform>().rect.width)
        {
            m_movingClouds2.transform.position += new Vector3(m_movingClouds.GetComponent<RectTransform>().rect.width * 2, 0);
        }
    }

    public void UpdateSkyBackground(int index)
    {
        // Negative indices are clamped to 0. An index past the end of the GameManager arrays still
        // throws.
        if (index < 0)
        {
            index = 0;
        }
        m_skyBackground.sprite = GameManager.current.m_skyBackgrounds[index];
        m_clouds.sprite = GameManager.current.m_clouds[index];
        m_islands.sprite = GameManager.current.m_islands[index];
        // Both moving strips take the same cloud sprite as m_clouds.
        m_movingClouds.GetComponent<Image>().sprite = GameManager.current.m_clouds[index];
        m_movingClouds2.GetComponent<Image>().sprite = GameManager.current.m_clouds[index];
    }

    void UpdateTutorialSkyImages(int index)
    {
        // There is no clamp here. The only caller shown passes 0, 1 or 2.
        m_skyBackground.sprite = TutorialManager.current.m_skyBackgrounds[index];
        m_clouds.sprite = TutorialManager.current.m_clouds[index];
        m_islands.sprite = TutorialManager.current.m_islands[index];
        m_movingClouds.GetComponent<Image>().sprite = TutorialManager.current.m_clouds[index];
        m_movingClouds2.GetComponent<Image>().sprite = TutorialManager.current.m_clouds[index];
    }

    public void UpdateTutorialSky(string timeOfDay)
    {
        switch (timeOfDay)
        {
            case "morning":
                {
                    int index = 0;
                    UpdateTutorialSkyImages(index);
                    print("morning");
                    break;
                }
            case "afternoon":
                {
                    int index = 1;
                    UpdateTutorialSkyImages(index);
                    print("afternoon");
                    break;
                }
            case "night":
                {
                    int index = 2;
                    UpdateTutorialSkyImages(index);
                    print("night");
                    break;
                }
            // Any other string, including null, leaves the sprites unchanged.
            default:
                break;
        }
    }

}
