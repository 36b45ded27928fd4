/*
 * Per-hurdle data: name, leading and trailing gaps, counted flag.
 */
using UnityEngine;

public class Hurdle : MonoBehaviour
{
    public string m_Name = string.Empty;
    public float m_LeadingGap = 1f;
    public float m_TrailingGap = 1f;
    [HideInInspector]
    public bool m_Counted = false;
}
