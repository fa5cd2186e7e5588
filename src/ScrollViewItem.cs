/*
 * Component with no code of its own; its attributes make sure the object has a sprite, a box
 * collider and a drag-scroll component.
 */
using ZenvaVio;
using UnityEngine;

[RequireComponent(typeof(UISprite))]
[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(UIDragScrollView))]
public class ScrollViewItem : CustomBehaviour 
{
}
