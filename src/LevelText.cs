using System;
using UnityEngine;

/// <summary>
/// The HUD's animated stage/level caption.
/// </summary>
public class LevelText : MonoBehaviour
{
	public void StopAnimation()
	{
		throw new NotImplementedException("stage");
	}
}
