using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Tooltip shown for a gem of the gems window, with its quick fuse button.
/// </summary>
public class GemTooltip : MonoBehaviour
{
	public Button quickFuseButton;

	//the gem the tooltip describes
	public Gem gem;

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	public bool IsShownForGem(Gem gem)
	{
		return gameObject.activeInHierarchy && this.gem == gem;
	}
}
