// Replaces NGUI's EventDelegate (NGUI is a paid UI library that can't be had): a callback kept in
// the lists of buttons, progress bars and tweens.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class EventDelegate
{
	public delegate void Callback();

	/// <summary>
	/// Kept with the method name so that a cloned prefab's delegate calls the clone.
	/// </summary>
	public MonoBehaviour target;
	public string methodName;
	public bool oneShot = false;

	[NonSerialized] private Callback m_callback;

	public EventDelegate(Callback _call)
	{
		m_callback = _call;
		target = _call.Target as MonoBehaviour;
		methodName = _call.Method.Name;
	}

	public EventDelegate(MonoBehaviour _target, string _methodName)
	{
		target = _target;
		methodName = _methodName;
	}

	public void Execute()
	{
		if ((object)target != null && (null == m_callback || !ReferenceEquals(m_callback.Target, target)))
		{
			m_callback = (Callback)Delegate.CreateDelegate(typeof(Callback), target, methodName);
		}
		if (null != m_callback) { m_callback(); }
	}

	/// <summary>
	/// Equal when they call the same method on the same object.
	/// </summary>
	public override bool Equals(object _obj)
	{
		EventDelegate other = _obj as EventDelegate;
		if (null == other) { return false; }
		if ((object)target != null || (object)other.target != null)
		{
			return ReferenceEquals(target, other.target) && methodName == other.methodName;
		}
		return null != m_callback && m_callback.Equals(other.m_callback);
	}

	public override int GetHashCode()
	{
		return null != methodName ? methodName.GetHashCode() : 0;
	}

	/// <summary>
	/// Adds no duplicates.
	/// </summary>
	public static void Add(List<EventDelegate> _list, EventDelegate _del)
	{
		if (!_list.Contains(_del)) { _list.Add(_del); }
	}

	/// <summary>
	/// Runs each delegate; a callback may change the list while it runs. One-shot delegates are
	/// removed after they run.
	/// </summary>
	public static void Execute(List<EventDelegate> _list)
	{
		for (int i = 0; i < _list.Count; )
		{
			EventDelegate del = _list[i];
			if (null != del)
			{
				del.Execute();
				if (i >= _list.Count) { break; }
				if (_list[i] != del) { continue; }
				if (del.oneShot) { _list.RemoveAt(i); continue; }
			}
			++i;
		}
	}
}
