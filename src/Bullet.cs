using UnityEngine;

/// <summary>
/// A shot flying in a straight line from startPosition to endPosition in flightTime seconds,
/// with an optional figure that follows it.
/// </summary>
public class Bullet
{
	public Vector3 startPosition;
	public Vector3 endPosition;
	public float flightTime;
	public bool IsPetBullet;
	public GameObject graphicalObject;

	private float elapsed;

	public bool ReachedTarget
	{
		get { return elapsed >= flightTime; }
	}

	private Vector3 CurrentPosition
	{
		get { return flightTime <= 0f ? endPosition : Vector3.Lerp(startPosition, endPosition, elapsed / flightTime); }
	}

	public void Update(float delta)
	{
		elapsed = Mathf.Min(elapsed + delta, flightTime);
		if (graphicalObject != null)
		{
			graphicalObject.transform.position = CurrentPosition;
		}
	}

	public void Cleanup()
	{
		if (graphicalObject != null)
		{
			Object.Destroy(graphicalObject);
		}
		graphicalObject = null;
	}
}
