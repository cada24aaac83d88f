// Stand-in for LeanTween (the LeanTween tweening library is not available here), global namespace as the library.
// Tweens run on simulated time: a hidden runner object ("~LeanTween", carrying this component) steps every tween
// once a frame by Time.deltaTime. A tween eases its position (or value) from where it is when it first runs to
// its target over its duration, calls onUpdate with the value, and at the end either restarts (loops left) or
// ends and calls onComplete. Tweens whose object has been destroyed are dropped without onComplete.
using System;
using System.Collections.Generic;
using UnityEngine;

public class LeanTween : MonoBehaviour
{
	private static LeanTween runner;
	private static readonly List<LTDescr> tweens = new List<LTDescr>();

	public static LTDescr move(GameObject gameObject, Vector3 to, float time)
	{
		return Push(new LTDescr(gameObject, LTDescr.Kind.Move, to, 0f, 0f, time));
	}

	public static LTDescr move(RectTransform rectTrans, Vector3 to, float time)
	{
		// A RectTransform moves in its parent's space (its anchored position) unless setMove() says otherwise.
		return Push(new LTDescr(rectTrans.gameObject, LTDescr.Kind.MoveLocal, to, 0f, 0f, time));
	}

	public static LTDescr value(GameObject gameObject, float from, float to, float time)
	{
		return Push(new LTDescr(gameObject, LTDescr.Kind.Value, Vector3.zero, from, to, time));
	}

	public static bool isTweening(GameObject gameObject)
	{
		foreach (LTDescr tween in tweens)
		{
			if (tween.target == gameObject)
			{
				return true;
			}
		}
		return false;
	}

	public static void cancel(GameObject gameObject)
	{
		tweens.RemoveAll(tween => tween.target == gameObject);
	}

	private static LTDescr Push(LTDescr tween)
	{
		if (runner == null)
		{
			// First tween, or the scene was reset: tweens of objects that are gone go too.
			tweens.RemoveAll(old => old.target == null);
			GameObject holder = new GameObject("~LeanTween");
			runner = holder.AddComponent<LeanTween>();
		}
		tweens.Add(tween);
		return tween;
	}

	private void Update()
	{
		if (runner != this)
		{
			return;
		}
		float deltaTime = Time.deltaTime;
		// A copy, so that callbacks may start or cancel tweens.
		foreach (LTDescr tween in tweens.ToArray())
		{
			if (!tweens.Contains(tween))
			{
				continue;
			}
			if (tween.target == null)
			{
				tweens.Remove(tween);
				continue;
			}
			if (tween.Step(deltaTime))
			{
				tweens.Remove(tween);
				if (tween.onComplete != null)
				{
					tween.onComplete();
				}
			}
		}
	}

	private void OnDestroy()
	{
		// The runner goes with the scene (Engine.Reset): its tweens go with it.
		if (runner == this)
		{
			runner = null;
			tweens.Clear();
		}
	}
}
