using UnityEngine;

/// <summary>
/// Animated figure of the stage (monster, hero, pet). The art is missing here, so the figure is
/// blank: it keeps whether it is paused.
/// </summary>
public class TBGraphicalObject : MonoBehaviour
{
	public bool Paused { get; set; }

	public virtual void InitGraphicalObject()
	{
		Paused = false;
	}

	public void PlayAnimation(string animationName)
	{
	}
}
