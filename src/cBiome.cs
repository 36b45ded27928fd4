/*
 * Data types for level biomes. cSection pairs a GameObject with leading and trailing edge values,
 * and cDistance holds only the two edges. cBiome is serializable, so Unity can edit its name, span
 * limits, start and end objects, and segment and hurdle lists in the inspector.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


//====================================
//  Section
//====================================
public class cSection
{
    public GameObject   m_Object;
    public float        m_LeadingEdge;
    public float        m_TrailingEdge;


    //====================================
    // Constructor
    //====================================
    public cSection(GameObject a_GameObject, float a_Trailing, float a_Leading)
    {
        m_Object = a_GameObject;
        m_LeadingEdge = a_Leading;
        m_TrailingEdge = a_Trailing;
    }
}



//====================================
//  Distance
//====================================
public class cDistance
{
    public float        m_LeadingEdge;
    public float        m_TrailingEdge;


    //====================================
    // Constructor
    //====================================
    public cDistance(float a_Trailing, float a_Leading)
    {
        m_LeadingEdge = a_Leading;
        m_TrailingEdge = a_Trailing;
    }
}


//====================================
//  Biome
//====================================
[Serializable]
public class cBiome
{
    public string               m_Name = string.Empty;
    /// <summary>
    /// Lower and upper span limits, defaulting to 300 and 1500.
    /// </summary>
    public float                m_MinimumSpan = 300.0f;
    public float                m_MaximumSpan = 1500.0f;
    public GameObject           m_StartObject;
    public GameObject           m_EndObject;
    public List<GameObject>     m_Segments;
    public List<GameObject>     m_Hurdles;

    /// <summary>
    /// Edge data hidden from the inspector; nothing in this class assigns it.
    /// </summary>
    [HideInInspector]
    public cDistance            m_StartDistance;
    [HideInInspector]
    public cDistance            m_EndDistance;
    [HideInInspector]
    public List<cDistance>      m_SegmentDistance;
}
