/*
 * Singleton holding item tuning values: the invincibility duration and the homing move and
 * steering speeds.
 */
using UnityEngine;
using ZenvaVio;

public class ItemAttribute : SingletonBehaviour<ItemAttribute>
{
    public float        invincibleTime = 5.0f;      // Second

    public float        homingSpeed = 15.0f;
    public float        homingSteeringSpeed = 100.0f;
}
