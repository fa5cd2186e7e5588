/*
 * Stores, as an editable asset, named locations, each with heights indexed by jump and a start
 * location index. UIPopupOptions lists the location names for a popup, with "None" in slot 0, so
 * popup index i+1 stands for location i. SetLocationNum must run before SetLocationHeight: it
 * replaces the array with null slots, which SetLocationHeight then fills one at a time.
 */
using UnityEngine;

public class CoinHeight : ScriptableObject
{
    [System.Serializable]
    public class HeightArray
    {
        public string m_locationName;
        public float[] m_heights;
        public int m_startLocation;
    }

    public HeightArray[] m_heightArrayForEachLocation;

    string[] m_uiPopupOptions;
    /// <summary>
    /// The list is rebuilt only when it is missing or the location count has changed. Renaming a
    /// location keeps the old label until UpdateUIPopupOptions is called.
    /// </summary>
    public string[] UIPopupOptions
    {
        get
        {
            // Not initialized or size is not equal to count data. Re-initialized.
            if (null == m_uiPopupOptions || m_uiPopupOptions.Length != m_heightArrayForEachLocation.Length + 1)
                UpdateUIPopupOptions();
            return m_uiPopupOptions;
        }
    }

    public void UpdateUIPopupOptions()
    {
        m_uiPopupOptions = new string[m_heightArrayForEachLocation.Length + 1];
        m_uiPopupOptions[0] = "None";

        for (int i = 0; i < m_heightArrayForEachLocation.Length; i++)
        {
            m_uiPopupOptions[i + 1] = m_heightArrayForEachLocation[i].m_locationName;
        }

    }

    /// <summary>
    /// A jumpIndex past the end is clamped to the last height: with 3 heights, jumpIndex 7 reads
    /// index 2. Negative indices are not clamped, and an empty height array yields index -1, which
    /// throws.
    /// </summary>
    public float GetHeight(int loc, int jumpIndex)
    {
		int jumpLen = GetJumpLength (loc);
		jumpIndex = Mathf.Min (jumpIndex, jumpLen - 1);
        return m_heightArrayForEachLocation[loc].m_heights[jumpIndex];
    }

    /// <summary>
    /// This clamps the same way as GetHeight, so writing past the end overwrites the last height
    /// instead of growing the array.
    /// </summary>
    public void SetHeight(int loc, int jumpIndex, float height)
    {
		int jumpLen = GetJumpLength (loc);
		jumpIndex = Mathf.Min (jumpIndex, jumpLen - 1);
        m_heightArrayForEachLocation[loc].m_heights[jumpIndex] = height;
    }

    public int GetJumpLength(int loc)
    {
        return m_heightArrayForEachLocation[loc].m_heights.Length;
    }

    public void SetLocationNum(int numLocation)
    {
        m_heightArrayForEachLocation = new HeightArray[numLocation];
    }

    public int GetJumpStartLocation(int jumpLoc)
    {
        return m_heightArrayForEachLocation[jumpLoc].m_startLocation;
    }

    public void SetLocationHeight(int loc, string name, float height)
    {
        // Each slot gets a fresh entry, so m_startLocation goes back to 0 here and in the overload
        // below.
        m_heightArrayForEachLocation[loc] = new HeightArray();
        m_heightArrayForEachLocation[loc].m_locationName = name;
        m_heightArrayForEachLocation[loc].m_heights = new float[1];
        m_heightArrayForEachLocation[loc].m_heights[0] = height;
    }

    public void SetLocationHeight (int loc, string name, float[] heightArray)
    {
		m_heightArrayForEachLocation[loc] = new HeightArray();
		m_heightArrayForEachLocation[loc].m_locationName = name;
		// The heights are copied element by element, so later edits to the caller's array do not
		// reach the asset.
		m_heightArrayForEachLocation[loc].m_heights = new float[heightArray.Length];
		for (int h = 0; h < heightArray.Length; h++)
        {
			m_heightArrayForEachLocation[loc].m_heights[h] = heightArray[h];
		}
	}
}
