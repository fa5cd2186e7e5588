/*
 * Measures distance covered while the target item's effect lasts: picking that item enables
 * per-frame updates that add step distance, and another pickup or the effect ending disables them.
 */
using UnityEngine;

public class GlidingAchievement : ItemAchievement
{
    protected override void OnTargetItemCollected(ItemData _item)
    {
        enabled = true;
    }

    protected override void OnNonTargetItemCollected(ItemData _item)
    {
        enabled = false;
    }

    protected override void OnTargetItemEffectStop(ItemData _item)
    {
        enabled = false;
    }

    void Update()
    {
        if(null == GamePlayAttribute.instance)
        {
            return;
        }

        IncreaseProgress(GamePlayAttribute.instance.stepDistance);
    }
}
