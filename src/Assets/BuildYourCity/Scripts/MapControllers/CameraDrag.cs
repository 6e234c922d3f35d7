/*
 * Pans and zooms the orthographic main camera with mouse drag and scroll wheel, but only while no
 * settings, score or building panel is open and BlockUI has not blocked input. Update handles the
 * input each frame: the scroll wheel changes orthographicSize within its min and max, a left press
 * records the drag origin, and holding the button moves the camera before clamping it to bounds
 * worked out from a 1920 by 1080 area minus the current size, or to the test bounds. LateUpdate
 * applies the same clamp while the settings panel is open, because Update does not move or clamp
 * the camera then.
 */
using UnityEngine;
using UnityEngine.UI;

public class CameraDrag : MonoBehaviour
{
    public float m_dragSpeed = 30f;

    private Vector3 m_dragOrigin;

    /// <summary>
    /// Set each drag frame by comparing the position after the move with the one stored in the
    /// previous drag frame; it is not updated when no drag is held.
    /// </summary>
    public bool cameraIsMoving = false;

    private Vector3 prevPos;

    /// <summary>
    /// Clamp bounds, recalculated from orthographicSize in every drag frame and in LateUpdate.
    /// </summary>
    float xMin, xMax;
    float yMin, yMax;

    /// <summary>
    /// Used in place of the calculated bounds while toggleTestSizes is true.
    /// </summary>
    public float testMinx, testMaxx;
    public float testMiny, testMaxy;
    public bool toggleTestSizes = false;

    public int orthographicSizeMin;
    public int orthographicSizeMax;
    public int mouseScrollSpeed;

    public GameObject GameSetting;
    public GameObject ScoreScreen;
    public GameObject ChatBox;
    private bool block = false;

    // Start is called before the first frame update
    void Start()
    {
        prevPos = transform.position;
    }

    // Update is called once per frame
    void Update()
    {

        RaycastHit hit;
        if (Input.GetMouseButtonDown(0) && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit, 100))
        {

            Debug.Log("You selected the " + hit.transform.name); // ensure you picked right object
        }
        if (canDragandMoveCam())
        {

            // Scrolling forward lowers orthographicSize, which zooms in. The clamp below keeps it
            // in range: with size 5, min 5 and speed 2, a forward scroll gives 3, which is clamped
            // back to 5.
            if (Input.GetAxis("Mouse ScrollWheel") > 0f) // forward
            {
                Camera.main.orthographicSize -= mouseScrollSpeed;
            }
            else if (Input.GetAxis("Mouse ScrollWheel") < 0f) // backwards
            {
                Camera.main.orthographicSize += mouseScrollSpeed;
            }

            Camera.main.orthographicSize = Mathf.Clamp(Camera.main.orthographicSize, orthographicSizeMin, orthographicSizeMax);

            // The press frame only records the origin, and movement starts on the next frame.
            if (Input.GetMouseButtonDown(0))
            {
                m_dragOrigin = Input.mousePosition;
                return;
            }

            if (!Input.GetMouseButton(0)) return;

            // The offset from the press point is turned into viewport units and negated, so the
            // world follows the cursor. The origin stays fixed while the button is held, so the
            // camera keeps moving each frame at a rate set by that distance. For example, half a
            // screen width to the right gives pos.x 0.5 and move.x -15 at speed 30.
            Vector3 pos = Camera.main.ScreenToViewportPoint(Input.mousePosition - m_dragOrigin);
            Vector3 move = new Vector3(pos.x * -m_dragSpeed, pos.y * -m_dragSpeed, 0);

            transform.Translate(move, Space.World);

            if (prevPos != transform.position)
            {
                cameraIsMoving = true;
            }
            else
            {
                cameraIsMoving = false;
            }

            // For example, size 100 gives x between -910 and 910 and y between -490 and 490, so
            // the allowed area shrinks as the view grows.
            xMin = -(1920 - GetComponent<Camera>().orthographicSize) / 2;
            xMax = (1920 - GetComponent<Camera>().orthographicSize) / 2;
            yMin = -(1080 - GetComponent<Camera>().orthographicSize) / 2;
            yMax = (1080 - GetComponent<Camera>().orthographicSize) / 2;

            // Stored before the clamp, so the next cameraIsMoving check compares against the
            // unclamped position.
            prevPos = transform.position;

            if (toggleTestSizes)
            {
                transform.position = new Vector3(Mathf.Clamp(transform.position.x, testMinx, testMaxx), Mathf.Clamp(transform.position.y, testMiny, testMaxy), -10);
            }
            else
            {
                // z is forced to -10 in both branches.
                transform.position = new Vector3(Mathf.Clamp(transform.position.x, xMin, xMax), Mathf.Clamp(transform.position.y, yMin, yMax), -10);
            }
           

        }
    }

    //for mouse pulling and mouse scroll wheel zooming in and out
    public bool canDragandMoveCam()
    {
        // Any one open panel is enough to stop dragging and zooming; the GameManager panels are
        // read last, and all of them must be assigned.
        if (GameSetting.activeInHierarchy)
        {
            return false;
        }else if (ScoreScreen.activeInHierarchy)
        {
            return false;
        }else if (block)
        {
            return false;
        }
        else if (GameManager.current.UIPanel_BuildingCom.gameObject.activeInHierarchy)
        {
            return false;
        }
        else if (GameManager.current.UIPanel_BuildingInfo.gameObject.activeInHierarchy)
        {
            return false;
        }
        else if (GameManager.current.UIPanel_BuildingInfo_DI.gameObject.activeInHierarchy)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// The block stays in place until this is called again with false.
    /// </summary>
    public void BlockUI(bool blocking)
    {
        block = blocking;
    }



    /// <summary>
    /// Update returns before clamping while the settings panel is open, so this clamps the camera
    /// each frame using the current orthographicSize.
    /// </summary>
    private void LateUpdate()
    {
        if(GameSetting.activeInHierarchy)
        {
            xMin = -(1920 - GetComponent<Camera>().orthographicSize) / 2;
            xMax = (1920 - GetComponent<Camera>().orthographicSize) / 2;
            yMin = -(1080 - GetComponent<Camera>().orthographicSize) / 2;
            yMax = (1080 - GetComponent<Camera>().orthographicSize) / 2;

            if (toggleTestSizes)
            {
                transform.position = new Vector3(Mathf.Clamp(transform.position.x, testMinx, testMaxx), Mathf.Clamp(transform.position.y, testMiny, testMaxy), -10);
            }
            else
            {
                transform.position = new Vector3(Mathf.Clamp(transform.position.x, xMin, xMax), Mathf.Clamp(transform.position.y, yMin, yMax), -10);
            }
        }
    }
}
