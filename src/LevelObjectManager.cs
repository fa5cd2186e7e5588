using System.Collections.Generic;
using UnityEngine;
using ZenvaVio;

/// <summary>
/// Base for pooled track objects: anything the camera has moved past along z is sent to
/// OnCameraPass every frame.
/// </summary>
public class LevelObjectManager<T> : SingletonBehaviour<T> where T : ZenvaVio.CustomBehaviour
{
	private static Transform ms_mainCameraTransform = null;
	protected static Transform mainCameraTransform
	{
		get
		{
			// The camera transform is cached once found and stays null until a GamePlayCamera
			// exists.
			if (null == LevelObjectManager<T>.ms_mainCameraTransform
				&& null != GamePlayCamera.instance)
			{
				LevelObjectManager<T>.ms_mainCameraTransform = GamePlayCamera.instance.transform;
			}
			return LevelObjectManager<T>.ms_mainCameraTransform;
		}
	}


	private List<LevelObject>			m_objectInstances = new List<LevelObject>();
	protected List<LevelObject> objectInstances
	{
		get { return m_objectInstances; }
	}


	
	protected virtual void Update()
	{
		// If the object has been passed by the camera
		// ( this is a simple and efficient approach to check, as we assume level will be stretching along z axis. )
		// We will style it with interface and flush it to where it should be.
		// ( In order for object to be found in its position in terms of transform.position.z. )

		if (null != mainCameraTransform)
		{
			for (int i = 0; i < objectInstances.Count; ++i)
			{
				LevelObject instance = objectInstances[i];
				if (!instance.gameObject.activeSelf)
				{
					continue;
				}

				// Only z is compared because the level stretches along z; an object level with the
				// camera counts as passed.
				if (mainCameraTransform.position.z >= instance.cachedTransform.position.z)
				{
					this.OnCameraPass(instance);
				}
			}
		}
	}

	public void PurgeLessUsedInstances()
	{
		// purge a hidden object
		LevelObject hide = null;
		for(int i = 0; i < objectInstances.Count; ++i)
		{
			LevelObject item = objectInstances[i];
			if(!item.isHidden)
			{
				continue;
			}

			// Among hidden instances the one with the latest timeStamp is chosen, not the oldest.
			if(null == hide || hide.timeStamp < item.timeStamp)
			{
				hide = item;
			}
		}

		if(null != hide)
		{
			// Subclasses remove the instance from their own pools before it is destroyed.
			OnItemPurged(hide);
			objectInstances.Remove(hide);

			Debug.LogWarning(hide + " has been purged.");
			Destroy(hide.gameObject);
		}
	}

	protected virtual void OnItemPurged(LevelObject _instance)
	{
	}

	public virtual void Stash(LevelObject _object)
	{
		_object.Hide();
	}

	protected virtual void OnCameraPass(LevelObject _object)
	{
		Stash(_object);
	}
}
