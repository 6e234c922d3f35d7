using UnityEngine;

public class ToolTip : MonoBehaviour
{
}
