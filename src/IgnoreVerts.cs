/*
 * An empty component, adding no data or behaviour of its own.
 */
using UnityEngine;


public class IgnoreVerts : MonoBehaviour
{  
}
