/*
 * Component that lets a GameObject carry a stack of pooled level objects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ObjectPoolReference : MonoBehaviour
{
	public Stack<LevelObject> objectPool
	{
		get; set;
	}
}
