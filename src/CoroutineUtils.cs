/*
 * Provides a wait that measures real time since startup, so it keeps counting while Time.timeScale
 * is zero, and yields once per frame until the duration has passed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CoroutineUtils 
{
	public static IEnumerator WaitForRealSeconds(float duration)
	{
		float _start = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup < _start + duration)  
		{  
			yield return null;  
		} 
	}
}
