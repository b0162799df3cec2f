/*
 * Acts on every descendant of a GameObject, inactive ones included, and passes over the root
 * itself.
 */
using UnityEngine;

public class GameObjectUtils
{
	public GameObjectUtils()
	{
	}
	
	public static void ClearAllSub(GameObject gameObject)
	{
		Transform[] transGameObjects = gameObject.GetComponentsInChildren<Transform>(true);
		for (int i = 0; i < transGameObjects.Length; i++)
		{
			if (transGameObjects[i].gameObject != gameObject)
			{
				// Destroy takes effect after the current update, so the remaining entries still
				// refer to live objects for the rest of the loop.
				GameObject.Destroy(transGameObjects[i].gameObject);
			}
		}
	}
	
	/// <summary>
	/// Returns the first match in GetComponentsInChildren order, or null if none matches.
	/// </summary>
	public static GameObject GetSubGameObject(GameObject gameObject, string gameObjectName)
	{
		Transform[] transGameObjects = gameObject.GetComponentsInChildren<Transform>(true);
		for (int i = 0; i < transGameObjects.Length; i++)
		{
			if (transGameObjects[i].gameObject != gameObject && transGameObjects[i].gameObject.name == gameObjectName)
			{
				return transGameObjects[i].gameObject;
			}
		}
		
		return null;
	}
}
