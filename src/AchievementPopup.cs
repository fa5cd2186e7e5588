/*
 * Fills a scroll list with one item per achievement the manager holds, leaving out hidden ones,
 * and returns quietly if the manager, its array, the item prefab, the grid or the scroll panel is
 * missing.
 */
using UnityEngine;

public class AchievementPopup : Popup
{
    [SerializeField] AchievementPopupItem m_popupItemPrefab;    // Prefab for achievement reward from a to bottom
    [SerializeField] UIGrid m_popupItemRoot;                    // Root to hold all achievement item.
    [SerializeField] UIScrollView m_scrollViewPanel;            // UIScrollView component

    void Start()
    {
        if(null == AchievementManager.instance || null == AchievementManager.instance.achievements)
        {
            return;
        }

        Achievement[] achievements = AchievementManager.instance.achievements;

        if(null == m_popupItemPrefab || null == m_popupItemRoot)
        {
            return;
        }

        if(null == m_scrollViewPanel || null == m_scrollViewPanel.panel)
            return;

        // Panel anchors are updated before any item receives the panel through scrollRoot.
        m_scrollViewPanel.panel.UpdateAnchors();

        for (int i = 0; i < achievements.Length; i++) 
        {
            if(achievements[i].hidden)
            {
                continue;
            }

            // Instantiates a achievement item
            AchievementPopupItem item = Object.Instantiate(m_popupItemPrefab) as AchievementPopupItem;
            item.scrollRoot = m_scrollViewPanel.panel;
            // Assigning the achievement draws the item's current state immediately.
            item.achievement = achievements[i];
            item.transform.parent = m_popupItemRoot.transform;
            item.transform.localScale = Vector3.one;
            item.gameObject.name = "Item " + i;
        }

        // The grid layout is rebuilt once, after all items are parented.
        m_popupItemRoot.Reposition();
    }
}
