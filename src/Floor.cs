/*
 * Combines the lengths of all child FloorPatch pieces into one floor length, less an error offset.
 * totalLength uses the lengths each patch cached in its Awake. CalculateTotalLength fetches the
 * children again and reads their live collider bounds, so it also works before those Awakes have
 * run.
 */
using UnityEngine;
using ZenvaVio;

public class Floor : DataComponent
{
    FloorPatch[] m_patches;

    [SerializeField]
    private float m_errorOffset = 0.5f;
    
    public float errorOffset { get { return m_errorOffset; } set { m_errorOffset = value; } }
    public float totalLength
    {
        get
        {
            // Until Awake fills m_patches, this reports 0.
            if (!isDataValid) return 0.0f;

            float sum = 0.0f;
            for (int i = 0; i < m_patches.Length; ++i)
            {
                sum += m_patches[i].length;
            }
            return sum - m_errorOffset;
        }
    }

    public bool isDataValid { get { return null != m_patches; } }

    void Awake()
    {
        m_patches = GetComponentsInChildren<FloorPatch>();

        if(!isDataValid)
        {
            Debug.LogError("[Floor] One of the data is invalid!");
            return;
        }
    }

    public float CalculateTotalLength()
    {
        float sum = 0.0f;
        m_patches = GetComponentsInChildren<FloorPatch>();
        for (int i = 0; i < m_patches.Length; ++i)
        {
            sum += m_patches[i].CalculateLength();
        }
        return sum - m_errorOffset;
    }
}
