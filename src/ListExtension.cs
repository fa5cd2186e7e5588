/*
 * Picks a uniformly random element of a list with Unity's random generator, and returns default(T)
 * when the list is empty.
 */
using System.Collections.Generic;

using UnityEngine;

public static class ListExtension 
{
	public static T GetRandomItem<T>(this List<T> _list)
	{
		T _object = default(T);

		if (_list.Count > 0)
		{
			var _idx = UnityEngine.Random.Range(0, _list.Count);
			_object = _list[_idx];
		}
		
		return _object;
	}
}
