/*
 * Base for achievements driven by item pickups: it subscribes to ItemManager's pickup and
 * effect-stop events and routes each event to a virtual hook according to whether the item's type
 * matches m_itemType. Subscription happens at Start and again on each gameplay or waterpark scene
 * load once a non-gameplay scene has cleared m_wasInit.
 */
using UnityEngine;

public class ItemAchievement : AchievementLogic
{
    [SerializeField] ItemData.ItemType m_itemType = ItemData.ItemType.NONE;

    private bool m_wasInit = false; // Control initialize condition.

    protected virtual void Start()
    {
        Init();

        // Disable until the scene is ready
        enabled = false;
    }

    /// <summary>
    /// Events still reach the hooks while the component is disabled; subclasses that need per-frame
    /// work enable themselves from a hook.
    /// </summary>
    void OnLevelWasLoaded(int _scene)
    {
        Global.Scene scene = (Global.Scene)_scene;
        if(Global.Scene.GAMEPLAY == scene || Global.Scene.WATERPARK == scene)
        {
            if(!m_wasInit)
            {
                Init();
            }
        }
        else
        {
            // The scene has been left, need to re-initialize.
            m_wasInit = false;
        }
    }

    private void Init() 
    {
        var instance = ItemManager.instance;
        if(null != instance)
        {
            instance.onPlayerPickupItem += OnPlayerPickupItem;
            instance.onEffectStop += OnItemEffectStop;
            m_wasInit = true;
        }
    }

    private void OnPlayerPickupItem(ItemData _item)
    {
        if(_item.itemType == m_itemType)
        {
            OnTargetItemCollected(_item);
        }
        else
        {
            OnNonTargetItemCollected(_item);
        }
    }

    private void OnItemEffectStop(ItemData _item)
    {
        if(_item.itemType == m_itemType)
        {
            OnTargetItemEffectStop(_item);
        }
    }

    protected virtual void OnTargetItemCollected(ItemData _item)
    {
    }

    protected virtual void OnNonTargetItemCollected(ItemData _item)
    {
    }

    protected virtual void OnTargetItemEffectStop(ItemData _item)
    {

    }
}
