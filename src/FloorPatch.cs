/*
 * Measures a floor piece's length along z from its collider bounds, and turns off shadow casting
 * and receiving on every renderer on it and its children.
 */
using UnityEngine;
using ZenvaVio;

[RequireComponent(typeof(Collider))]
public class FloorPatch : DataComponent
{
    [SerializeField]
    private float m_length = 0.0f;

    public float length { get { return m_length; } }

    // Use this for initialization
    void Awake()
    {
        Collider collider = gameObject.GetComponent<Collider>();
        Vector3 extent = collider.bounds.extents;
        // Extents are half sizes, so doubling gives the full z size, the same value
        // CalculateLength reads from bounds.size.
        m_length = extent.z * 2;

        Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
        foreach(Renderer r in renderers)
        {
            r.receiveShadows = false;
            r.castShadows = false;
        }
    }

    public float CalculateLength()
    {
        Collider collider = gameObject.GetComponent<Collider>();
        return collider.bounds.size.z;
    }
}
