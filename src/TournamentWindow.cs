using UnityEngine;

/// <summary>
/// The arena tournament window. Visible while it is shown.
/// </summary>
public class TournamentWindow : MonoBehaviour
{
	public static bool Visible { get; protected set; }

	void OnEnable()
	{
		Visible = true;
	}

	void OnDisable()
	{
		Visible = false;
	}
}
