/*
 * Holds a serialized list of model GameObjects and matches scene objects back to them by name,
 * checking the models in list order and returning the first acceptable one.
 */
using UnityEngine;
using System.Collections.Generic;
using ZenvaVio;

public class LevelObjectTemplates : SingletonBehaviour<LevelObjectTemplates>
{
	[SerializeField]
	private List<GameObject>	m_models = new List<GameObject>();

	public List<GameObject> 	models
	{
		get { return m_models; }
	}

	/// <summary>
	/// Iterates from the end so RemoveAt does not shift entries that are still to be checked.
	/// </summary>
	public void Refresh()
	{
		// remove missing references
		for (int i = m_models.Count - 1; i >= 0; --i)
		{
			if (null == m_models[i])
			{
				m_models.RemoveAt(i);
			}
		}
	}

	public bool Contains(string _objectName)
	{
		foreach (GameObject obj in m_models)
		{
			if (null == obj)
			{
				Debug.LogWarning("There is a missing reference in template list.");
			}
			else if (obj.name == _objectName)
			{
				return true;
			}
		}

		return false;
	}

	public GameObject GetTemplate(GameObject _object)
	{
		foreach (GameObject obj in m_models)
		{
			if (null == obj)
			{
				Debug.LogWarning("There is a missing reference in template list.");
			}

			// Can be exact, and some are appended with number, divided by an underscore.
			else if (_object.name.Contains(obj.name))
			{
				// For model Rock, Rock_12 leaves _12 and matches, while Rock_a leaves _a and does
				// not; an exact name leaves no tail and passes.
				string suffix = _object.name.Substring(obj.name.Length);
				bool suffixIsOK = true;
				foreach (char c in suffix)
				{
					if (c == '_')
					{
						continue;
					}

					if (c < '0' || '9' < c)
					{
						suffixIsOK = false;
					}
				}

				if (suffixIsOK)
				{
					return obj;
				}
			}
		}

		return null;
	}
}
