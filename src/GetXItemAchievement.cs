/*
 * Adds one unit of progress for each pickup of the configured item type.
 */
using UnityEngine;

public class GetXItemAchievement : ItemAchievement
{
    protected override void OnTargetItemCollected(ItemData _item)
    {
        IncreaseProgress(1.0f);
    }
}
