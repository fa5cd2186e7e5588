using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs actions queued from any thread on the main thread, in Update.
/// </summary>
public class Loom : MonoBehaviour
{
	private static readonly List<Action> s_queue = new List<Action>();

	public static void QueueOnMainThread(Action _action)
	{
		lock (s_queue) { s_queue.Add(_action); }
	}

	void Update()
	{
		Action[] actions;
		lock (s_queue)
		{
			actions = s_queue.ToArray();
			s_queue.Clear();
		}
		foreach (Action action in actions) { action(); }
	}
}
