/*
 * Thin wrapper over Resources loading and GameObject creation that caches sprites by path.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class IVResourceManager
{
    public Dictionary<string, Sprite> _sprites = new Dictionary<string, Sprite>();

	public void Init()
	{
		// NOP
	}

	/// <summary>
	/// Sprites are cached per path, including a null result from a failed load, which is then
	/// returned for that path without retrying; other types load from Resources on every call.
	/// </summary>
	public T Load<T>(string path) where T : Object
	{
		if (typeof(T) == typeof(Sprite))
		{
			if (_sprites.TryGetValue(path, out Sprite sprite))
			{
				return sprite as T;
			}
			else
			{
				Sprite t = Resources.Load<Sprite>(path);
				_sprites.Add(path, t);
				return t as T;
			}
		}
		return Resources.Load<T>(path);
	}

	public GameObject Instantiate(string path, Transform parent = null)
	{
		GameObject prefab = Load<GameObject>($"Prefabs/{path}");
		if (prefab == null)
		{
			Debug.Log($"Failed to load prefab : {path}");
			return null;
		}

		return Instantiate(prefab, parent);
	}

	/// <summary>
	/// Copying the prefab name keeps Unity's "(Clone)" suffix off the new object.
	/// </summary>
	public GameObject Instantiate(GameObject prefab, Transform parent = null)
	{
		GameObject go = Object.Instantiate(prefab, parent);
		go.name = prefab.name;
		return go;
	}

	public void Destroy(GameObject go)
	{
		if (go == null)
			return;

		Object.Destroy(go);
	}
}
