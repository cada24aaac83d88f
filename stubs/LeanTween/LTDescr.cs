// Stand-in for LeanTween's LTDescr (the LeanTween tweening library is not available here): one tween and its
// chained settings. LeanTween's runner steps it once a frame.
using System;
using UnityEngine;

public class LTDescr
{
	internal enum Kind
	{
		Move,
		MoveLocal,
		Value
	}

	internal readonly GameObject target;
	private Kind kind;
	private readonly Vector3 toPosition;
	private Vector3 fromPosition;
	private readonly float fromValue;
	private readonly float toValue;
	private readonly float duration;
	private float elapsed;
	private bool started;
	private LeanTweenType ease = LeanTweenType.linear;
	// Passes still to run, this one included; below 0 runs forever.
	private int loopsLeft = 1;
	private Action<float> onUpdate;
	internal Action onComplete;

	internal LTDescr(GameObject target, Kind kind, Vector3 toPosition, float fromValue, float toValue, float duration)
	{
		this.target = target;
		this.kind = kind;
		this.toPosition = toPosition;
		this.fromValue = fromValue;
		this.toValue = toValue;
		this.duration = duration;
	}

	public LTDescr setEase(LeanTweenType easeType)
	{
		ease = easeType;
		return this;
	}

	public LTDescr setEaseInOutCubic()
	{
		return setEase(LeanTweenType.easeInOutCubic);
	}

	public LTDescr setEaseOutQuad()
	{
		return setEase(LeanTweenType.easeOutQuad);
	}

	/// <summary>Runs the tween loopCount times in all, each pass restarting from the start; below 0 forever.</summary>
	public LTDescr setLoopCount(int loopCount)
	{
		loopsLeft = loopCount == 0 ? 1 : loopCount;
		return this;
	}

	/// <summary>Moves the world position.</summary>
	public LTDescr setMove()
	{
		kind = Kind.Move;
		return this;
	}

	/// <summary>Moves the local position.</summary>
	public LTDescr setMoveLocal()
	{
		kind = Kind.MoveLocal;
		return this;
	}

	public LTDescr setOnUpdate(Action<float> onUpdate)
	{
		this.onUpdate = onUpdate;
		return this;
	}

	public LTDescr setOnComplete(Action onComplete)
	{
		this.onComplete = onComplete;
		return this;
	}

	/// <summary>Advances the tween by deltaTime; true when it has ended.</summary>
	internal bool Step(float deltaTime)
	{
		if (!started)
		{
			started = true;
			fromPosition = CurrentPosition();
		}
		elapsed += deltaTime;
		while (duration > 0f && elapsed >= duration && loopsLeft != 1)
		{
			// A pass ended and another follows: it starts again from the start.
			elapsed -= duration;
			if (loopsLeft > 1)
			{
				loopsLeft--;
			}
		}
		float ratio = duration <= 0f ? 1f : Mathf.Min(elapsed / duration, 1f);
		Apply(Ease(ratio));
		return ratio >= 1f && loopsLeft == 1;
	}

	private Vector3 CurrentPosition()
	{
		return kind == Kind.Move ? target.transform.position : target.transform.localPosition;
	}

	private void Apply(float eased)
	{
		switch (kind)
		{
			case Kind.Move:
				target.transform.position = fromPosition + (toPosition - fromPosition) * eased;
				break;
			case Kind.MoveLocal:
				target.transform.localPosition = fromPosition + (toPosition - fromPosition) * eased;
				break;
			case Kind.Value:
				if (onUpdate != null)
				{
					onUpdate(fromValue + (toValue - fromValue) * eased);
				}
				break;
		}
	}

	private float Ease(float t)
	{
		switch (ease)
		{
			case LeanTweenType.easeOutQuad:
				return t * (2f - t);
			case LeanTweenType.easeInOutQuad:
				return t < 0.5f ? 2f * t * t : 1f - (2f - 2f * t) * (2f - 2f * t) / 2f;
			case LeanTweenType.easeInOutCubic:
				return t < 0.5f ? 4f * t * t * t : 1f - (2f - 2f * t) * (2f - 2f * t) * (2f - 2f * t) / 2f;
			default:
				return t;
		}
	}
}
