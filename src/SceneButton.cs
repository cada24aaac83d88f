/*
 * Switches a scene button between three colour states, with exactly one of green, yellow or red
 * active, and sets its label to a lock text, a countdown or given text. It can also show a
 * notification count badge.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class SceneButton : MonoBehaviour
{
	public GameObject green;
	public GameObject yellow;
	public GameObject red;
	public Text label;

	public GameObject notificationBadge;
	public Text notificationLabel;

	public void SetLocked()
	{
		green.SetActive(true);
		yellow.SetActive(false);
		red.SetActive(false);
		label.text = Locale.GetString("LOCKED");
	}

	/// <summary>
	/// The countdown is computed once against local time, so callers must call again to update it;
	/// a past target gives a negative span.
	/// </summary>
	public void SetWaiting(DateTime target)
	{
		green.SetActive(false);
		yellow.SetActive(true);
		red.SetActive(false);
		TimeSpan ts = target - DateTime.Now;
		label.text = CommonUtils.StringFromTimeInterval(ts);
	}

	public void SetActive(DateTime target)
	{
		green.SetActive(false);
		yellow.SetActive(false);
		red.SetActive(true);
		TimeSpan ts = target - DateTime.Now;
		label.text = CommonUtils.StringFromTimeInterval(ts);
	}
	
	public void SetText(string text)
	{
		green.SetActive(true);
		yellow.SetActive(false);
		red.SetActive(false);
		label.text = text;
	}

	public void SetNotifications(int nCount)
	{
		// The badge is optional; without both references the count is ignored.
		if (notificationBadge == null || notificationLabel == null)
		{
			return;
		}

		// Only zero hides the badge; any other count, including negative, is shown.
		if (nCount == 0)
		{
			notificationBadge.SetActive(false);
		}
		else
		{
			notificationBadge.SetActive(true);
			notificationLabel.text = nCount+"";
		}
	}
}
