/*
 * Declares an empty behaviour type; all its behaviour comes from CustomBehaviour.
 */
using UnityEngine;
using ZenvaVio;

public class FogController : CustomBehaviour
{
}
