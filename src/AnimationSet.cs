using System;
using UnityEngine;

/// <summary>
/// Names a clip of the Animation component that an AnimationManager plays.
/// </summary>
[Serializable]
public class AnimationSet
{
	[SerializeField] private string m_clipName = string.Empty;

	public string clipName { get { return m_clipName; } }
}
