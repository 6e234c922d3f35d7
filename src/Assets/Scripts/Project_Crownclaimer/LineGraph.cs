/*
 * Draws a graph as one UI Image point per value, spread evenly over m_graphWidth and raised to
 * value over m_maxY times m_graphHeight. startDrawGraph destroys the old points before building
 * new ones and reapplies the stored highlight state, so ChangeLineColor can dim or restore a drawn
 * graph without rebuilding it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class LineGraph : MonoBehaviour
{
    public string YNoteInput;
    public Text m_yNoteText;
    public float m_graphWidth = 600f;
    public float m_graphHeight = 300f;
    public Color m_lineColor = Color.white;
    public Color m_dimmedColor = new Color(1f, 1f, 1f, 0.2f);

    // What is drawn: the values, the top of the y axis, one point object per value.
    public List<float> m_data = new List<float>();
    public float m_maxY;
    public bool m_highlighted = true;
    public List<Image> m_points = new List<Image>();

    // maxY <= 0 scales the y axis to the largest value.
    public void startDrawGraph(List<float> data, float maxY)
    {
        m_data = new List<float>(data);
        // E.g. values 2, 8, 5 with maxY 0 scale to 8; an empty list or values all below 1 scale to
        // 1, so the height division is never by zero.
        m_maxY = maxY > 0 ? maxY : System.Math.Max(1f, m_data.DefaultIfEmpty(0f).Max());
        m_yNoteText.text = YNoteInput;

        foreach (Image point in m_points)
        {
            Destroy(point.gameObject);
        }
        m_points.Clear();

        for (int i = 0; i < m_data.Count; i++)
        {
            GameObject point = new GameObject("Point" + i);
            point.transform.SetParent(transform);
            m_points.Add(point.AddComponent<Image>());
            // With width 600, four values sit at x 0, 200, 400 and 600; a single value sits at 0.
            float x = m_data.Count > 1 ? m_graphWidth * i / (m_data.Count - 1) : 0f;
            point.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, m_graphHeight * m_data[i] / m_maxY);
        }
        ChangeLineColor(m_highlighted);
    }

    public void ChangeLineColor(bool highlighted)
    {
        m_highlighted = highlighted;
        foreach (Image point in m_points)
        {
            point.color = highlighted ? m_lineColor : m_dimmedColor;
        }
    }
}
