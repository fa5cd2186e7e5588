/*
 * Extension helpers for untyped arrays: picking a random element, or null when the array is empty,
 * and testing membership with Equals.
 */
using System;

public static class ArrayExtension 
{
	public static object GetRandomItem(this Array _array)
	{
		object _object = null;

		if (_array.Length > 0)
		{
			// The int overload of Random.Range excludes its upper bound, so the index stays within
			// 0 to Length - 1.
			var _idx = UnityEngine.Random.Range(0, _array.Length);
			_object = _array.GetValue(_idx);
		}

		return _object;
	}
	
	public static bool Contains(this Array _array, object _object)
	{
		return null != Array.Find(_array as object[], _item => { return _object.Equals(_item); } );
	}
}
