using UnityEngine;

/// <summary>
/// Animated figure of the stage (monster, hero, pet). The art is missing here, so the figure is
/// blank: it keeps the animation it was told to play and whether it is paused.
/// </summary>
public class TBGraphicalObject : MonoBehaviour
{
	public bool Paused { get; set; }

	/// <summary>
	/// The animation last played; null after InitGraphicalObject.
	/// </summary>
	public string CurrentAnimation { get; private set; }

	public virtual void InitGraphicalObject()
	{
		Paused = false;
		CurrentAnimation = null;
	}

	public void PlayAnimation(string animationName)
	{
		CurrentAnimation = animationName;
	}
}
