using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps objects that come and go often (the floating damage texts) for reuse: Destroy hides an
/// object and keeps it, Spawn shows a kept one or makes a new one.
/// </summary>
public class ObjectPoolManager
{
	private static ObjectPoolManager _instance;

	private Dictionary<PoolId, Stack<GameObject>> pools = new Dictionary<PoolId, Stack<GameObject>>();

	public static ObjectPoolManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new ObjectPoolManager();
			}
			return _instance;
		}
	}

	public GameObject Spawn(PoolId id)
	{
		Stack<GameObject> pool = GetPool(id);
		GameObject go = null;
		// Objects destroyed with their scene since they were kept compare equal to null and are dropped.
		while (go == null && pool.Count > 0)
		{
			go = pool.Pop();
		}
		if (go == null)
		{
			go = Create(id);
		}
		go.SetActive(true);
		go.transform.SetAsLastSibling();
		return go;
	}

	public void Destroy(PoolId id, GameObject go)
	{
		if (go == null)
		{
			return;
		}
		go.SetActive(false);
		Stack<GameObject> pool = GetPool(id);
		if (!pool.Contains(go))
		{
			pool.Push(go);
		}
	}

	private Stack<GameObject> GetPool(PoolId id)
	{
		Stack<GameObject> pool;
		if (!pools.TryGetValue(id, out pool))
		{
			pool = new Stack<GameObject>();
			pools[id] = pool;
		}
		return pool;
	}

	private GameObject Create(PoolId id)
	{
		switch (id)
		{
		case PoolId.DamageText:
			return CreateDamageText();
		default:
			throw new ArgumentOutOfRangeException("id");
		}
	}

	/// <summary>
	/// The damage text: a root that callers place, with the animated text (Text, Animator,
	/// DamageText) as child 0, under the scene's UI root.
	/// </summary>
	private GameObject CreateDamageText()
	{
		GameObject root = new GameObject("DamageText", typeof(RectTransform));
		GameObject text = new GameObject("Text", typeof(RectTransform), typeof(Text), typeof(Animator), typeof(DamageText));
		text.transform.SetParent(root.transform, false);
		if (GameplayScene.Instance != null)
		{
			root.transform.SetParent(GameplayScene.Instance.uiRoot, false);
		}
		return root;
	}
}
